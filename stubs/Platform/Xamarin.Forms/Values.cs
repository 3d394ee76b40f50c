// Stand-in for Xamarin.Forms' value types, styles and platform values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Xamarin.Forms
{
    public struct Thickness : IEquatable<Thickness>
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public bool Equals(Thickness o) => Left == o.Left && Top == o.Top && Right == o.Right && Bottom == o.Bottom;
        public override bool Equals(object obj) => obj is Thickness t && Equals(t);
        public override int GetHashCode() => HashCode.Combine(Left, Top, Right, Bottom);
        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public struct LayoutOptions : IEquatable<LayoutOptions>
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
        public bool Equals(LayoutOptions o) => Alignment == o.Alignment && Expands == o.Expands;
        public override bool Equals(object obj) => obj is LayoutOptions l && Equals(l);
        public override int GetHashCode() => HashCode.Combine(Alignment, Expands);
    }

    public enum TextAlignment { Start, Center, End }
    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum NamedSize { Default, Micro, Small, Medium, Large, Body, Header, Title, Subtitle, Caption }
    public enum SeparatorVisibility { Default, None }
    public enum ListViewSelectionMode { None, Single }
    public enum ListViewCachingStrategy { RetainElement, RecycleElement, RecycleElementAndDataTemplate }
    public enum TextTransform { None, Default, Lowercase, Uppercase }

    public static partial class Device_NamedSizes
    {
        /// <summary>
        /// One fixed table for every platform; Body, Caption, Subtitle and Default all fall to 14.
        /// </summary>
        public static double Size(NamedSize size) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Title => 24, NamedSize.Header => 20, _ => 14
        };
    }

    public class Keyboard
    {
        public static Keyboard Default { get; } = new Keyboard();
        public static Keyboard Numeric { get; } = new Keyboard();
        public static Keyboard Email { get; } = new Keyboard();
        public static Keyboard Text { get; } = new Keyboard();
        public static Keyboard Telephone { get; } = new Keyboard();
        public static Keyboard Chat { get; } = new Keyboard();
        public static Keyboard Plain { get; } = new Keyboard();
        public static Keyboard Url { get; } = new Keyboard();
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public struct GridLength
    {
        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public bool IsAbsolute => GridUnitType == GridUnitType.Absolute;
        public bool IsStar => GridUnitType == GridUnitType.Star;
        public bool IsAuto => GridUnitType == GridUnitType.Auto;
        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);
        public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);
    }

    public class TypeConverter
    {
        public virtual object ConvertFromInvariantString(string value) => value;
    }

    public class GridLengthTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            value = value.Trim();
            if (string.Equals(value, "auto", StringComparison.OrdinalIgnoreCase))
                return GridLength.Auto;
            if (value.EndsWith("*"))
                return new GridLength(value.Length == 1 ? 1 : double.Parse(value.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            return new GridLength(double.Parse(value, CultureInfo.InvariantCulture));
        }
    }

    public class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
    }

    public abstract class TriggerBase
    {
        public IList<Setter> Setters { get; } = new List<Setter>();
    }

    /// <summary>Applies its setters while its property has the value.</summary>
    public class Trigger : TriggerBase
    {
        public Trigger(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; }
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
    }

    public class DataTrigger : TriggerBase
    {
        public DataTrigger(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; }
        public BindingBase Binding { get; set; }
        public object Value { get; set; }
    }

    public class Style
    {
        public Style(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; }
        public Style BasedOn { get; set; }
        public bool ApplyToDerivedTypes { get; set; }
        public bool CanCascade { get; set; }
        public string Class { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        public IList<TriggerBase> Triggers { get; } = new List<TriggerBase>();
        public IList<Behavior> Behaviors { get; } = new List<Behavior>();

        /// <summary>Sets each setter's value (a DynamicResource follows its key) on the element, base style first.</summary>
        internal void ApplyTo(BindableObject bindable)
        {
            BasedOn?.ApplyTo(bindable);
            // This method applies only the setters, BasedOn's first, and not the style's triggers
            // or behaviors, which Xamarin.Forms also attaches when it applies a style.
            foreach (var setter in Setters.Where(s => s.Property != null))
                bindable.SetValue(setter.Property, setter.Value);
        }
    }

    /// <summary>A platform effect; the renderers that resolve it are not here, so it only travels with its element.</summary>
    public class Effect
    {
    }

    public class RoutingEffect : Effect
    {
        protected RoutingEffect(string effectId) { ResolveId = effectId; }
        public string ResolveId { get; }
    }

    public abstract class Behavior : BindableObject
    {
        /// <summary>
        /// Only attaching is defined in this stub; Xamarin.Forms also detaches behaviors and calls
        /// OnDetachingFrom then.
        /// </summary>
        internal abstract void Attach(BindableObject bindable);
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        internal override void Attach(BindableObject bindable)
        {
            if (bindable is T typed)
                OnAttachedTo(typed);
        }

        protected virtual void OnAttachedTo(T bindable) { }
        protected virtual void OnDetachingFrom(T bindable) { }
    }

    public class VisualState
    {
        public string Name { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        public Type TargetType { get; set; }
    }

    public class VisualStateGroup
    {
        public string Name { get; set; }
        public IList<VisualState> States { get; } = new List<VisualState>();
        public Type TargetType { get; set; }
    }

    public class VisualStateGroupList : List<VisualStateGroup>
    {
    }

    public static class VisualStateManager
    {
        public static readonly BindableProperty VisualStateGroupsProperty =
            BindableProperty.CreateAttached("VisualStateGroups", typeof(VisualStateGroupList), typeof(VisualElement), null);
        public static IList<VisualStateGroup> GetVisualStateGroups(VisualElement visualElement) => (IList<VisualStateGroup>)visualElement.GetValue(VisualStateGroupsProperty);
        public static void SetVisualStateGroups(VisualElement visualElement, VisualStateGroupList value) => visualElement.SetValue(VisualStateGroupsProperty, value);
        /// <summary>
        /// Always returns true and sets nothing, while Xamarin.Forms applies the named state's
        /// setters and returns false when no such state exists.
        /// </summary>
        public static bool GoToState(VisualElement visualElement, string name) => true;
    }

    public class On
    {
        public IList<string> Platform { get; set; } = new List<string>();
        public object Value { get; set; }
    }

    /// <summary>A value per platform; the host is Android.</summary>
    [ContentProperty("Platforms")]
    public class OnPlatform<T>
    {
        bool _hasAndroid, _hasIOS, _hasWinPhone;
        T _android, _iOS, _winPhone;

        public IList<On> Platforms { get; } = new List<On>();
        public T Default { get; set; }
        public T Android { get => _android; set { _android = value; _hasAndroid = true; } }
        public T iOS { get => _iOS; set { _iOS = value; _hasIOS = true; } }
        public T WinPhone { get => _winPhone; set { _winPhone = value; _hasWinPhone = true; } }

        public T GetValue()
        {
            var on = Platforms.FirstOrDefault(p => p.Platform.Contains(Device.RuntimePlatform));
            if (on != null)
                return (T)ValueConversion.ConvertTo(on.Value, typeof(T));
            if (Device.RuntimePlatform == Device.Android && _hasAndroid) return _android;
            if (Device.RuntimePlatform == Device.iOS && _hasIOS) return _iOS;
            if (Device.RuntimePlatform == Device.UWP && _hasWinPhone) return _winPhone;
            return Default;
        }

        public static implicit operator T(OnPlatform<T> onPlatform) => onPlatform.GetValue();
    }

    /// <summary>A value per idiom; the host is a phone.</summary>
    public class OnIdiom<T>
    {
        public T Phone { get; set; }
        public T Tablet { get; set; }
        public T Desktop { get; set; }
        public T Default { get; set; }
        /// <summary>
        /// Only Tablet and Phone are ever returned here: Desktop, TV, Watch and unsupported idioms
        /// all get Phone, and Desktop and Default are never read, unlike Xamarin.Forms.
        /// </summary>
        public T GetValue() => Device.Idiom == TargetIdiom.Tablet ? Tablet : Phone;
        public static implicit operator T(OnIdiom<T> onIdiom) => onIdiom.GetValue();
    }

    public static class NavigationPage_Attached { }
}

namespace Xamarin.Forms.Internals
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}

namespace Xamarin.Forms.Xaml
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class XamlFilePathAttribute : Attribute
    {
        public XamlFilePathAttribute(string filePath = "") { FilePath = filePath; }
        public string FilePath { get; }
    }

    [Flags]
    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }
}
