// Stand-in for the XAML loader: builds a page's element tree at run time from the .xaml embedded in
// its assembly: elements, attributes with type conversion, property elements, attached properties,
// content properties, x:Name, event handlers and the markup extensions the app's files use.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        static readonly ConcurrentDictionary<Type, XDocument> Documents = new ConcurrentDictionary<Type, XDocument>();

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var document = Documents.GetOrAdd(callingType, FindXaml);
            new XamlLoader(view, document.Root).Load();
            return view;
        }

        static XDocument FindXaml(Type type)
        {
            var assembly = type.Assembly;
            foreach (var name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
            {
                using var stream = assembly.GetManifestResourceStream(name);
                var document = XDocument.Load(stream);
                if ((string)document.Root.Attribute(XamlLoader.X + "Class") == type.FullName)
                    return document;
            }
            throw new InvalidOperationException($"No XAML for {type.FullName}");
        }
    }

    public interface IProvideValueTarget
    {
        object TargetObject { get; }
        object TargetProperty { get; }
    }

    public interface IRootObjectProvider
    {
        object RootObject { get; }
    }

    sealed class XamlLoader
    {
        public static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        const string FormsNamespace = "http://xamarin.com/schemas/2014/forms";

        readonly object _root;
        readonly XElement _rootElement;
        readonly INameScope _nameScope = new NameScope();
        readonly List<object> _ancestors = new List<object>();

        public XamlLoader(object root, XElement rootElement)
        {
            _root = root;
            _rootElement = rootElement;
        }

        public void Load()
        {
            if (_root is Element element)
                element.NameScope = _nameScope;
            Fill(_root, _rootElement);
        }

        static readonly ConcurrentDictionary<string, Type> TypeCache = new ConcurrentDictionary<string, Type>();

        Type ResolveType(XName name, XElement context, IList<Type> typeArguments = null)
        {
            var ns = name.NamespaceName;
            var localName = name.LocalName;
            string clrNamespace;
            // Of the x: language types only String, Double, Int32, Boolean and Object are known
            // below. Others that Xamarin.Forms provides, such as x:Array or x:TimeSpan, throw
            // here.
            if (ns == FormsNamespace)
                clrNamespace = "Xamarin.Forms";
            else if (ns == "http://xamarin.com/schemas/2020/toolkit")
                clrNamespace = "Xamarin.CommunityToolkit.UI.Views";
            else if (ns.StartsWith("clr-namespace:"))
                clrNamespace = ns.Substring("clr-namespace:".Length).Split(';')[0];
            else if (ns == X.NamespaceName)
                return localName switch
                {
                    "String" => typeof(string), "Double" => typeof(double), "Int32" => typeof(int), "Boolean" => typeof(bool),
                    "Object" => typeof(object), _ => throw new InvalidOperationException($"Unknown XAML type x:{localName}")
                };
            else
                clrNamespace = ns;

            var arity = typeArguments?.Count ?? 0;
            var fullName = arity > 0 ? $"{clrNamespace}.{localName}`{arity}" : $"{clrNamespace}.{localName}";
            var type = TypeCache.GetOrAdd(fullName, FindType);
            if (type == null && arity == 0)
                type = TypeCache.GetOrAdd(fullName + "Extension", FindType);
            if (type == null)
                throw new InvalidOperationException($"Unknown XAML type {fullName}");
            return arity > 0 ? type.MakeGenericType(typeArguments.ToArray()) : type;
        }

        /// <summary>
        /// Only assemblies already loaded are searched, and the assembly= part of a clr-namespace
        /// is not used, while Xamarin.Forms loads the named assembly.
        /// </summary>
        static Type FindType(string fullName) =>
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName, false)).FirstOrDefault(t => t != null);

        Type ResolvePrefixedType(string prefixedName, XElement context)
        {
            var parts = prefixedName.Split(':');
            var ns = parts.Length == 2 ? context.GetNamespaceOfPrefix(parts[0]) : context.GetDefaultNamespace();
            return ResolveType(ns + parts[parts.Length - 1], context);
        }

        object Create(XElement element)
        {
            var typeArguments = (string)element.Attribute(X + "TypeArguments");
            var type = ResolveType(element.Name, element, typeArguments?.Split(',').Select(t => ResolvePrefixedType(t.Trim(), element)).ToList());

            if (type == typeof(DataTemplate))
                return CreateTemplate(element);

            object instance;
            var arguments = element.Element(X + "Arguments");
            if (arguments != null)
            {
                var values = arguments.Elements().Select(Create).ToArray();
                instance = Activator.CreateInstance(type, values);
            }
            else if (!element.HasElements && !element.Attributes().Any(a => !a.IsNamespaceDeclaration) && !string.IsNullOrWhiteSpace(element.Value) && (type.IsPrimitive || type == typeof(string)))
                return TypeConversion.FromString(element.Value.Trim(), type);
            else
                instance = Activator.CreateInstance(type);

            Fill(instance, element);
            return instance;
        }

        /// <summary>A DataTemplate written inline builds its content anew for each item.</summary>
        DataTemplate CreateTemplate(XElement element)
        {
            var content = element.Elements().FirstOrDefault(e => !e.Name.LocalName.Contains('.'));
            var ancestors = _ancestors.ToList();
            var template = new DataTemplate();
            template.LoadTemplate = () =>
            {
                var loader = new XamlLoader(_root, _rootElement);
                loader._ancestors.AddRange(ancestors);
                return content == null ? null : loader.Create(content);
            };
            return template;
        }

        void Fill(object instance, XElement element)
        {
            _ancestors.Add(instance);
            try
            {
                foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
                    SetAttribute(instance, element, attribute);

                foreach (var child in element.Elements())
                {
                    if (child.Name.Namespace == X && (child.Name.LocalName == "Arguments"))
                        continue;
                    if (child.Name.LocalName.Contains('.'))
                        SetPropertyElement(instance, element, child);
                    else
                        AddContent(instance, child);
                }

                if (!element.HasElements && !string.IsNullOrWhiteSpace(element.Value) && ContentProperty(instance.GetType()) is string contentName)
                    SetMember(instance, contentName, element.Value.Trim(), element);
            }
            finally
            {
                _ancestors.RemoveAt(_ancestors.Count - 1);
            }
        }

        void SetAttribute(object instance, XElement element, XAttribute attribute)
        {
            var name = attribute.Name;
            if (name.Namespace == X)
            {
                if (name.LocalName == "Name")
                {
                    _nameScope.RegisterName(attribute.Value, instance);
                    if (instance is Element e && e.StyleId == null)
                        e.StyleId = attribute.Value;
                }
                return;
            }
            if (name.LocalName.Contains('.'))
            {
                var parts = name.LocalName.Split('.');
                var ownerNs = name.Namespace == XNamespace.None ? element.GetDefaultNamespace() : name.Namespace;
                var ownerType = ResolveType(ownerNs + parts[0], element);
                SetAttached(instance, ownerType, parts[1], attribute.Value, element);
                return;
            }
            SetMember(instance, name.LocalName, attribute.Value, element);
        }

        void SetAttached(object instance, Type ownerType, string propertyName, object rawValue, XElement element)
        {
            var field = ownerType.GetField(propertyName + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            if (field?.GetValue(null) is BindableProperty property && instance is BindableObject bindable)
            {
                var value = rawValue is string text ? ValueOf(text, property.ReturnType, element, instance, property) : rawValue;
                Assign(bindable, property, value);
                return;
            }
            if (ownerType.IsInstanceOfType(instance))
                SetMember(instance, propertyName, rawValue, element);
        }

        static void Assign(BindableObject bindable, BindableProperty property, object value)
        {
            if (value is BindingBase binding)
                bindable.SetBinding(property, binding);
            else if (value is DynamicResource dynamic)
                bindable.SetDynamicResource(property, dynamic.Key);
            else
                bindable.SetValue(property, value);
        }

        void SetMember(object instance, string name, object rawValue, XElement element)
        {
            var type = instance.GetType();
            var field = type.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            if (field?.GetValue(null) is BindableProperty property && instance is BindableObject bindable)
            {
                var value = rawValue is string text ? ValueOf(text, property.ReturnType, element, instance, property) : rawValue;
                Assign(bindable, property, value);
                return;
            }

            var eventInfo = type.GetEvent(name);
            if (eventInfo != null && rawValue is string handlerName)
            {
                var method = _root.GetType().GetMethod(handlerName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                eventInfo.AddEventHandler(instance, Delegate.CreateDelegate(eventInfo.EventHandlerType, _root, method));
                return;
            }

            var clrProperty = FindProperty(type, name);
            if (clrProperty == null)
                throw new InvalidOperationException($"{type.Name} has no property {name}");
            var clrValue = rawValue is string s ? ValueOf(s, clrProperty.PropertyType, element, instance, null) : rawValue;
            if (clrValue is BindingBase && !typeof(BindingBase).IsAssignableFrom(clrProperty.PropertyType) || clrValue is DynamicResource)
                clrValue = null;
            if (clrProperty.CanWrite)
                clrProperty.SetValue(instance, ValueConversion.ConvertTo(clrValue, clrProperty.PropertyType));
            else if (IsCollection(clrProperty.GetValue(instance)))
                AddItem(clrProperty.GetValue(instance), clrValue);
        }

        void SetPropertyElement(object instance, XElement element, XElement propertyElement)
        {
            var parts = propertyElement.Name.LocalName.Split('.');
            var ownerType = ResolveType(propertyElement.Name.Namespace + parts[0], propertyElement);
            var propertyName = parts[1];
            var children = propertyElement.Elements().ToList();

            if (!ownerType.IsInstanceOfType(instance))
            {
                var attachedValue = children.Count == 0 ? propertyElement.Value.Trim() : Create(children[0]);
                SetAttached(instance, ownerType, propertyName, attachedValue, propertyElement);
                return;
            }

            var clrProperty = FindProperty(instance.GetType(), propertyName);
            var current = clrProperty?.GetValue(instance);
            if (current is ResourceDictionary dictionary)
            {
                foreach (var child in children)
                    AddToDictionary(dictionary, child);
                return;
            }
            if (IsCollection(current) && clrProperty.PropertyType != typeof(View) && !typeof(Element).IsAssignableFrom(clrProperty.PropertyType))
            {
                _ancestors.Add(instance);
                foreach (var child in children)
                    AddItem(current, Create(child));
                _ancestors.RemoveAt(_ancestors.Count - 1);
                return;
            }
            _ancestors.Add(instance);
            var value = children.Count == 0 ? (object)propertyElement.Value.Trim() : Create(children[0]);
            _ancestors.RemoveAt(_ancestors.Count - 1);
            SetMember(instance, propertyName, value, propertyElement);
        }

        void AddToDictionary(ResourceDictionary dictionary, XElement child)
        {
            var key = (string)child.Attribute(X + "Key");
            var value = Create(child);
            // An entry with no x:Key that is neither a Style nor a ResourceDictionary is dropped
            // without error, while Xamarin.Forms rejects it with a parse error.
            if (key != null)
                dictionary.Add(key, value);
            else if (value is Style style)
                dictionary.Add(style);
            else if (value is ResourceDictionary merged)
                dictionary.MergedDictionaries.Add(merged);
        }

        /// <summary>The most derived public property of that name (a property hidden with 'new' wins).</summary>
        static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var property = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null)
                    return property;
            }
            return null;
        }

        static bool IsCollection(object value) =>
            value != null && !(value is string) && value.GetType().GetInterfaces().Any(i => i == typeof(IList) || i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>));

        static void AddItem(object collection, object item)
        {
            if (collection is IList list)
                list.Add(item);
            else
                collection.GetType().GetInterfaces().First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>))
                    .GetMethod("Add").Invoke(collection, new[] { item });
        }

        static string ContentProperty(Type type) =>
            type.GetCustomAttributes(typeof(ContentPropertyAttribute), true).Cast<ContentPropertyAttribute>().FirstOrDefault()?.Name;

        void AddContent(object instance, XElement child)
        {
            if (instance is ResourceDictionary dictionary)
            {
                AddToDictionary(dictionary, child);
                return;
            }
            var contentName = ContentProperty(instance.GetType());
            if (contentName != null)
            {
                var property = FindProperty(instance.GetType(), contentName);
                var current = property.GetValue(instance);
                if (IsCollection(current) && !typeof(View).IsAssignableFrom(property.PropertyType) && property.PropertyType != typeof(object))
                {
                    AddItem(current, Create(child));
                    return;
                }
                SetMember(instance, contentName, Create(child), child);
                return;
            }
            if (IsCollection(instance))
            {
                AddItem(instance, Create(child));
                return;
            }
            throw new InvalidOperationException($"{instance.GetType().Name} takes no content");
        }

        #region Values and markup extensions

        object ValueOf(string text, Type targetType, XElement element, object target, BindableProperty property)
        {
            if (text.StartsWith("{}"))
                return text.Substring(2);
            if (text.StartsWith("{") && text.EndsWith("}"))
                return ProvideMarkup(text, element, target, property, targetType);
            return TypeConversion.FromString(text, targetType);
        }

        object ProvideMarkup(string text, XElement element, object target, BindableProperty property, Type targetType)
        {
            var inner = text.Substring(1, text.Length - 2).Trim();
            var space = inner.IndexOfAny(new[] { ' ', ',' });
            var name = space < 0 ? inner : inner.Substring(0, space);
            var rest = space < 0 ? string.Empty : inner.Substring(space + 1).Trim();
            var arguments = SplitArguments(rest);

            string Positional() => arguments.FirstOrDefault(a => !a.Contains('=') || a.StartsWith("{"))?.Trim();
            string Named(string key) => arguments.Select(a => a.Split(new[] { '=' }, 2)).Where(p => p.Length == 2 && p[0].Trim() == key).Select(p => p[1].Trim()).FirstOrDefault();

            switch (name)
            {
                case "Binding":
                {
                    // Named arguments other than the ones read below, RelativeSource among them,
                    // are dropped without error, while Xamarin.Forms applies RelativeSource as
                    // well.
                    var binding = new Binding(Named("Path") ?? Positional() ?? ".");
                    if (Named("Mode") is string mode) binding.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), mode);
                    if (Named("Converter") is string converter) binding.Converter = (IValueConverter)ProvideMarkup(converter, element, target, property, typeof(IValueConverter));
                    if (Named("ConverterParameter") is string parameter) binding.ConverterParameter = parameter.StartsWith("{") ? ProvideMarkup(parameter, element, target, property, typeof(object)) : Unquote(parameter);
                    if (Named("StringFormat") is string format) binding.StringFormat = Unquote(format);
                    if (Named("Source") is string source) binding.Source = ProvideMarkup(source, element, target, property, typeof(object));
                    if (Named("FallbackValue") is string fallback) binding.FallbackValue = Unquote(fallback);
                    if (Named("TargetNullValue") is string nullValue) binding.TargetNullValue = Unquote(nullValue);
                    return binding;
                }
                case "StaticResource":
                    return FindResource(Named("Key") ?? Positional());
                case "DynamicResource":
                    return new DynamicResource(Named("Key") ?? Positional());
                case "x:Static":
                {
                    var member = Named("Member") ?? Positional();
                    var dot = member.LastIndexOf('.');
                    var type = ResolvePrefixedType(member.Substring(0, dot), element);
                    var memberName = member.Substring(dot + 1);
                    // A member that is not found gives null, while Xamarin.Forms throws a
                    // XamlParseException.
                    return type.GetField(memberName, BindingFlags.Public | BindingFlags.Static)?.GetValue(null)
                        ?? type.GetProperty(memberName, BindingFlags.Public | BindingFlags.Static)?.GetValue(null);
                }
                case "x:Reference":
                    // Names are registered in document order as attributes are read, so only an
                    // element named earlier is found. Xamarin.Forms registers all names before
                    // applying values, so later ones resolve too.
                    return _nameScope.FindByName(Named("Name") ?? Positional());
                case "x:Null":
                    return null;
                case "x:Type":
                    return ResolvePrefixedType(Named("TypeName") ?? Positional(), element);
                case "OnPlatform":
                {
                    var value = Named(Device.RuntimePlatform) ?? Named("Default");
                    // With neither a matching platform nor Default this gives null, while
                    // Xamarin.Forms falls back to the property's default value, for example 0 for
                    // a double.
                    return value == null ? null : ValueOf(Unquote(value), targetType, element, target, property);
                }
                case "OnIdiom":
                {
                    var value = Named(Device.Idiom.ToString()) ?? Named("Default");
                    return value == null ? null : ValueOf(Unquote(value), targetType, element, target, property);
                }
                default:
                {
                    var type = ResolvePrefixedType(name, element);
                    var extension = Activator.CreateInstance(type);
                    var content = ContentProperty(type);
                    foreach (var argument in arguments)
                    {
                        var pair = argument.Split(new[] { '=' }, 2);
                        var memberName = pair.Length == 2 ? pair[0].Trim() : content;
                        // A nested markup extension in an argument reaches the property as its
                        // text, while Xamarin.Forms evaluates it first.
                        var memberValue = Unquote(pair.Length == 2 ? pair[1].Trim() : pair[0].Trim());
                        var member = type.GetProperty(memberName);
                        member?.SetValue(extension, ValueConversion.ConvertTo(memberValue, member.PropertyType));
                    }
                    return extension is IMarkupExtension markup ? markup.ProvideValue(new ServiceProvider(target, property, _root)) : extension;
                }
            }
        }

        static string Unquote(string value) => value.Length >= 2 && value.StartsWith("'") && value.EndsWith("'") ? value.Substring(1, value.Length - 2) : value;

        static List<string> SplitArguments(string text)
        {
            var result = new List<string>();
            int depth = 0, start = 0;
            var quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (c == '\'') quoted = !quoted;
                else if (!quoted && c == '{') depth++;
                else if (!quoted && c == '}') depth--;
                else if (!quoted && depth == 0 && c == ',')
                {
                    result.Add(text.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            if (start < text.Length)
                result.Add(text.Substring(start).Trim());
            return result.Where(a => a.Length > 0).ToList();
        }

        object FindResource(string key)
        {
            for (int i = _ancestors.Count - 1; i >= 0; i--)
            {
                if (_ancestors[i] is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var local))
                    return local;
                if (_ancestors[i] is IResourcesProvider provider && provider.HasResources && provider.Resources.TryGetValue(key, out var value))
                    return value;
            }
            if (_root is IResourcesProvider root && root.HasResources && root.Resources.TryGetValue(key, out var rootValue))
                return rootValue;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                return appValue;
            // Xamarin.Forms reports this as a XamlParseException, not a KeyNotFoundException.
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }

        sealed class ServiceProvider : IServiceProvider, IProvideValueTarget, IRootObjectProvider
        {
            public ServiceProvider(object target, object property, object root) { TargetObject = target; TargetProperty = property; RootObject = root; }
            public object TargetObject { get; }
            public object TargetProperty { get; }
            public object RootObject { get; }
            /// <summary>
            /// Only IServiceProvider, IProvideValueTarget and IRootObjectProvider are answered.
            /// Services that Xamarin.Forms also offers, such as IXamlTypeResolver or
            /// INameScopeProvider, give null here.
            /// </summary>
            public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;
        }

        #endregion
    }
}
