// Stand-in for Xamarin.Forms' property system: bindable properties with defaults and change
// callbacks, bindings (path, source, mode, converter, string format) that follow INotifyPropertyChanged,
// BindingContext inherited down the element tree, dynamic resources and styles.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);

        public static readonly object UnsetValue = new object();

        BindableProperty() { }

        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public Type DeclaringType { get; private set; }
        public object DefaultValue { get; private set; }
        public BindingMode DefaultBindingMode { get; private set; }
        public bool IsAttached { get; private set; }
        internal BindingPropertyChangedDelegate PropertyChanged;
        internal CoerceValueDelegate CoerceValue;
        internal ValidateValueDelegate ValidateValue;
        internal CreateDefaultValueDelegate DefaultValueCreator;

        /// <summary>
        /// The propertyChanging callback is accepted but never stored or called, and validateValue
        /// is stored but SetValueCore never checks it; Xamarin.Forms calls the changing callback
        /// and throws ArgumentException when validation fails.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            if (defaultValue == null && returnType.IsValueType)
                defaultValue = Activator.CreateInstance(returnType);
            else if (defaultValue != null && returnType.IsValueType && defaultValue.GetType() != returnType && !returnType.IsInstanceOfType(defaultValue))
                defaultValue = ValueConversion.ConvertTo(defaultValue, returnType);
            return new BindableProperty
            {
                PropertyName = propertyName,
                ReturnType = returnType,
                DeclaringType = declaringType,
                DefaultValue = defaultValue,
                DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode,
                ValidateValue = validateValue,
                PropertyChanged = propertyChanged,
                CoerceValue = coerceValue,
                DefaultValueCreator = defaultValueCreator
            };
        }

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            var property = Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator);
            property.IsAttached = true;
            return property;
        }

        /// <summary>
        /// Returns a plain BindableProperty that any caller can set, while Xamarin.Forms returns a
        /// BindablePropertyKey, and SetValue on its property throws unless the key is used.
        /// </summary>
        public static BindableProperty CreateReadOnly(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWayToSource) =>
            Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode);

        public override string ToString() => $"{DeclaringType?.Name}.{PropertyName}";
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; } = BindingMode.Default;
        public string StringFormat { get; set; }
        public object FallbackValue { get; set; }
        public object TargetNullValue { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public Binding() { }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null)
        {
            Path = path;
            Mode = mode;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
            Source = source;
        }

        public string Path { get; set; } = ".";
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }
    }

    /// <summary>A binding applied to one property of one object: reads its source path, follows its changes, writes back on two-way.</summary>
    sealed class BindingExpression
    {
        readonly BindableObject _target;
        readonly BindableProperty _property;
        readonly Binding _binding;
        readonly List<(INotifyPropertyChanged Source, PropertyChangedEventHandler Handler)> _subscriptions = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        bool _applying;

        public BindingExpression(BindableObject target, BindableProperty property, Binding binding)
        {
            _target = target;
            _property = property;
            _binding = binding;
        }

        public Binding Binding => _binding;

        BindingMode Mode => _binding.Mode == BindingMode.Default ? _property.DefaultBindingMode : _binding.Mode;

        string[] Parts => string.IsNullOrEmpty(_binding.Path) || _binding.Path == "." ? new string[0] : _binding.Path.Split('.');

        public void Apply()
        {
            Unsubscribe();
            var source = _binding.Source ?? _target.BindingContext;
            if (Mode == BindingMode.OneWayToSource)
            {
                Push(_target.GetValue(_property));
                return;
            }

            var value = source;
            var ok = true;
            foreach (var part in Parts)
            {
                if (value == null) { ok = false; break; }
                if (Mode != BindingMode.OneTime && value is INotifyPropertyChanged notify)
                {
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == part)
                            Apply();
                    };
                    notify.PropertyChanged += handler;
                    _subscriptions.Add((notify, handler));
                }
                value = ReadMember(value, part, out ok);
                if (!ok) break;
            }

            if (!ok || source == null)
                value = _binding.FallbackValue ?? _property.DefaultValue;
            else
            {
                if (_binding.Converter != null)
                    value = _binding.Converter.Convert(value, _property.ReturnType, _binding.ConverterParameter, CultureInfo.CurrentUICulture);
                if (value == null && _binding.TargetNullValue != null)
                    value = _binding.TargetNullValue;
                if (_binding.StringFormat != null && value != null)
                    value = string.Format(CultureInfo.CurrentCulture, _binding.StringFormat, value);
            }
            _applying = true;
            try { _target.SetValueCore(_property, value, fromBinding: true); }
            finally { _applying = false; }
        }

        static object ReadMember(object value, string part, out bool ok)
        {
            ok = true;
            var index = part.IndexOf('[');
            var name = index >= 0 ? part.Substring(0, index) : part;
            if (name.Length > 0)
            {
                var property = FindProperty(value.GetType(), name);
                if (property == null) { ok = false; return null; }
                value = property.GetValue(value);
            }
            if (index >= 0 && value != null)
            {
                var key = part.Substring(index + 1, part.IndexOf(']') - index - 1);
                if (value is System.Collections.IList list && int.TryParse(key, out var i))
                    value = i < list.Count ? list[i] : null;
                else if (value is System.Collections.IDictionary dictionary)
                    value = dictionary[key];
            }
            return value;
        }

        /// <summary>The most derived public property of that name (a property hidden with 'new' wins).</summary>
        internal static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var property = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null)
                    return property;
            }
            return null;
        }

        /// <summary>Called when the target property changed: two-way bindings write the value back to the source.</summary>
        public void TargetChanged(object value)
        {
            if (_applying || (Mode != BindingMode.TwoWay && Mode != BindingMode.OneWayToSource))
                return;
            Push(value);
        }

        void Push(object value)
        {
            var source = _binding.Source ?? _target.BindingContext;
            var parts = Parts;
            if (source == null || parts.Length == 0)
                return;
            for (int i = 0; i < parts.Length - 1 && source != null; i++)
                source = ReadMember(source, parts[i], out _);
            var property = source == null ? null : FindProperty(source.GetType(), parts[parts.Length - 1]);
            if (property == null || !property.CanWrite)
                return;
            if (_binding.Converter != null)
                value = _binding.Converter.ConvertBack(value, property.PropertyType, _binding.ConverterParameter, CultureInfo.CurrentUICulture);
            property.SetValue(source, ValueConversion.ConvertTo(value, property.PropertyType));
        }

        public void Unsubscribe()
        {
            foreach (var (source, handler) in _subscriptions)
                source.PropertyChanged -= handler;
            _subscriptions.Clear();
        }
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        public static readonly BindableProperty BindingContextProperty =
            BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject), null,
                propertyChanged: (b, o, n) => b.OnBindingContextChangedCore());

        readonly Dictionary<BindableProperty, object> _values = new Dictionary<BindableProperty, object>();
        readonly Dictionary<BindableProperty, BindingExpression> _bindings = new Dictionary<BindableProperty, BindingExpression>();
        readonly Dictionary<BindableProperty, string> _dynamicResources = new Dictionary<BindableProperty, string>();
        internal bool BindingContextSetExplicitly;

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set
            {
                BindingContextSetExplicitly = value != null;
                SetValue(BindingContextProperty, value);
            }
        }

        /// <summary>Sets the inherited binding context from the parent unless this object has its own.</summary>
        internal void SetInheritedBindingContext(object context)
        {
            if (BindingContextSetExplicitly)
                return;
            SetValueCore(BindingContextProperty, context, fromBinding: false);
        }

        public object GetValue(BindableProperty property)
        {
            if (_values.TryGetValue(property, out var value))
                return value;
            if (property.DefaultValueCreator != null)
            {
                value = property.DefaultValueCreator(this);
                _values[property] = value;
                return value;
            }
            return property.DefaultValue;
        }

        public bool IsSet(BindableProperty property) => _values.ContainsKey(property);

        public void SetValue(BindableProperty property, object value)
        {
            if (value is DynamicResource dynamicResource)
            {
                SetDynamicResource(property, dynamicResource.Key);
                return;
            }
            if (value is BindingBase binding)
            {
                SetBinding(property, binding);
                return;
            }
            SetValueCore(property, value, fromBinding: false);
        }

        public void ClearValue(BindableProperty property)
        {
            var old = GetValue(property);
            _values.Remove(property);
            var now = GetValue(property);
            if (!Equals(old, now))
                Changed(property, old, now);
        }

        internal void SetValueCore(BindableProperty property, object value, bool fromBinding)
        {
            if (value == BindableProperty.UnsetValue)
                value = property.DefaultValue;
            // A value that cannot be converted is not rejected here, while Xamarin.Forms' SetValue
            // throws ArgumentException when a value cannot be converted to the property's return
            // type.
            value = ValueConversion.ConvertTo(value, property.ReturnType);
            if (property.CoerceValue != null)
                value = property.CoerceValue(this, value);
            var old = GetValue(property);
            var hadValue = _values.ContainsKey(property);
            _values[property] = value;
            if (!Equals(old, value) || !hadValue && value != null && property == BindingContextProperty)
            {
                PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(property.PropertyName));
                Changed(property, old, value);
            }
            if (!fromBinding && _bindings.TryGetValue(property, out var expression))
                expression.TargetChanged(value);
        }

        void Changed(BindableProperty property, object old, object value)
        {
            property.PropertyChanged?.Invoke(this, old, value);
            OnPropertyChanged(property.PropertyName);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null) =>
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (_bindings.TryGetValue(targetProperty, out var old))
                old.Unsubscribe();
            // Only Binding is accepted, so any other BindingBase fails this cast with
            // InvalidCastException, while Xamarin.Forms also applies other binding kinds such as
            // TypedBinding.
            var expression = new BindingExpression(this, targetProperty, (Binding)binding);
            _bindings[targetProperty] = expression;
            expression.Apply();
        }

        public void RemoveBinding(BindableProperty property)
        {
            if (_bindings.TryGetValue(property, out var old))
            {
                old.Unsubscribe();
                _bindings.Remove(property);
            }
        }

        public void SetDynamicResource(BindableProperty property, string key)
        {
            _dynamicResources[property] = key;
            ResourceDictionary.ValuesChanged -= OnResourcesChanged;
            ResourceDictionary.ValuesChanged += OnResourcesChanged;
            ApplyDynamicResources();
        }

        void OnResourcesChanged(object sender, EventArgs e) => ApplyDynamicResources();

        internal void ApplyDynamicResources()
        {
            foreach (var pair in _dynamicResources.ToList())
                if (TryFindResource(pair.Value, out var value))
                    SetValueCore(pair.Key, value, fromBinding: false);
        }

        /// <summary>
        /// This base lookup reads only Application.Current.Resources, while Xamarin.Forms resolves
        /// a dynamic resource from the element's own resources and its ancestors' resources before
        /// the application's.
        /// </summary>
        internal virtual bool TryFindResource(string key, out object value)
        {
            value = null;
            return Application.Current != null && Application.Current.Resources.TryGetValue(key, out value);
        }

        void OnBindingContextChangedCore()
        {
            foreach (var expression in _bindings.Where(b => b.Key != BindingContextProperty).Select(b => b.Value).ToList())
                expression.Apply();
            OnBindingContextChanged();
            BindingContextChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnBindingContextChanged() { }
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default,
            IValueConverter converter = null, string stringFormat = null) =>
            self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
    }

    public sealed class DynamicResource
    {
        public DynamicResource(string key) { Key = key; }
        public string Key { get; }
    }

    /// <summary>Converts a value to a property's type: numbers, enums, strings and the type converters of Forms' values.</summary>
    public static class ValueConversion
    {
        public static object ConvertTo(object value, Type type)
        {
            if (value == null)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value) || type == typeof(object))
                return value;
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            var onPlatform = value.GetType();
            if (onPlatform.IsGenericType && onPlatform.GetGenericTypeDefinition() == typeof(OnPlatform<>))
                return ConvertTo(onPlatform.GetMethod("GetValue").Invoke(value, null), type);
            if (onPlatform.IsGenericType && onPlatform.GetGenericTypeDefinition() == typeof(OnIdiom<>))
                return ConvertTo(onPlatform.GetMethod("GetValue").Invoke(value, null), type);
            var implicitOperator = underlying.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Concat(value.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => (m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.ReturnType == underlying
                    && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
            if (implicitOperator != null)
                return implicitOperator.Invoke(null, new[] { value });
            if (value is string text)
                return Xaml.TypeConversion.FromString(text, underlying);
            if (underlying == typeof(string))
                return System.Convert.ToString(value, CultureInfo.CurrentCulture);
            if (underlying.IsEnum)
                return Enum.ToObject(underlying, value);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying))
                return System.Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
            return value;
        }
    }
}
