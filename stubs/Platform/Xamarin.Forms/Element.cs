// Stand-in for Xamarin.Forms' element tree: parents and children (the binding context flows down),
// names registered in the XAML root's name scope, resources looked up to Application.Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public class ResourceDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        /// <summary>Raised when any dictionary's value changes, so dynamic resources refresh.</summary>
        internal static event EventHandler ValuesChanged;

        public ICollection<ResourceDictionary> MergedDictionaries { get; } = new List<ResourceDictionary>();

        public object this[string key]
        {
            get
            {
                if (TryGetValue(key, out var value))
                    return value;
                throw new KeyNotFoundException($"The resource '{key}' is not present in the dictionary.");
            }
            set
            {
                _values[key] = value;
                ValuesChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Add(string key, object value) => this[key] = value;

        /// <summary>
        /// Every style is keyed by its target type's full name and Class is ignored, while
        /// Xamarin.Forms keys a style with a Class under a style-class key instead.
        /// </summary>
        public void Add(Style style) => this[style.TargetType.FullName] = style;

        public bool ContainsKey(string key) => TryGetValue(key, out _);

        public bool TryGetValue(string key, out object value)
        {
            if (_values.TryGetValue(key, out value))
                return true;
            // Merged dictionaries are searched first-added first here, while Xamarin.Forms
            // searches them last-added first, so the later one wins.
            foreach (var merged in MergedDictionaries)
                if (merged.TryGetValue(key, out value))
                    return true;
            return false;
        }

        public IEnumerable<string> Keys => _values.Keys;

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class Element : BindableObject
    {
        Element _parent;
        internal INameScope NameScope;

        public string AutomationId { get; set; }
        public string ClassId { get; set; }
        public IList<Effect> Effects { get; } = new List<Effect>();
        public string StyleId { get; set; }

        public Element Parent
        {
            get => _parent;
            set
            {
                _parent = value;
                if (value != null)
                {
                    SetInheritedBindingContext(value.BindingContext);
                    ApplyDynamicResources();
                }
                OnParentSet();
            }
        }

        protected virtual void OnParentSet() { }

        /// <summary>The children the binding context flows to and the host walks.</summary>
        public virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var child in LogicalChildren.ToList())
                child?.SetInheritedBindingContext(BindingContext);
        }

        protected void Adopt(Element child)
        {
            if (child != null)
                child.Parent = this;
        }

        public T FindByName<T>(string name) where T : class => FindByName(name) as T;

        public object FindByName(string name)
        {
            // With no name scope on this element or any parent this returns null, where
            // Xamarin.Forms throws InvalidOperationException.
            for (Element element = this; element != null; element = element.Parent)
                if (element.NameScope != null)
                    return element.NameScope.FindByName(name);
            return null;
        }

        internal override bool TryFindResource(string key, out object value)
        {
            for (Element element = this; element != null; element = element.Parent)
                if (element is IResourcesProvider provider && provider.HasResources && provider.Resources.TryGetValue(key, out value))
                    return true;
            return base.TryFindResource(key, out value);
        }
    }

    public interface IResourcesProvider
    {
        bool HasResources { get; }
        ResourceDictionary Resources { get; set; }
    }

    /// <summary>A list of child elements that become children of their owner when added.</summary>
    public class ElementCollection<T> : ObservableCollection<T> where T : Element
    {
        readonly Element _owner;

        public ElementCollection(Element owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, T item)
        {
            if (item != null && Contains(item))
                return;
            base.InsertItem(index, item);
            if (item != null)
                item.Parent = _owner;
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            if (item != null)
                item.Parent = _owner;
        }
    }

    public partial class Application : Element, IResourcesProvider
    {
        Page _mainPage;
        ResourceDictionary _resources = new ResourceDictionary();

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; set; }

        public bool HasResources => true;

        public ResourceDictionary Resources
        {
            get => _resources;
            set => _resources = value;
        }

        /// <summary>
        /// Kept in memory only here; Xamarin.Forms loads these properties from the device's storage
        /// and can save them back.
        /// </summary>
        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        /// <summary>The page shown; the one it replaces disappears and the new one appears.</summary>
        public Page MainPage
        {
            get => _mainPage;
            set
            {
                // Null is accepted here and leaves no page shown, where Xamarin.Forms throws
                // ArgumentNullException.
                if (_mainPage == value)
                    return;
                var old = _mainPage;
                _mainPage = value;
                if (value != null)
                    value.Parent = this;
                old?.SendDisappearing();
                value?.SendAppearing();
                PageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Raised whenever what the screen shows may have changed.</summary>
        public static event EventHandler PageChanged;

        internal static void RaisePageChanged() => PageChanged?.Invoke(Current, EventArgs.Empty);

        public override IEnumerable<Element> LogicalChildren => _mainPage == null ? Enumerable.Empty<Element>() : new Element[] { _mainPage };

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }

        public void SendStart() => OnStart();
        public void SendSleep() => OnSleep();
        public void SendResume() => OnResume();
    }
}

namespace Xamarin.Forms.Internals
{
    public interface IDataTemplate
    {
        Func<object> LoadTemplate { get; set; }
    }

    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
    }

    public class NameScope : INameScope
    {
        public static INameScope GetNameScope(BindableObject bindable) => (bindable as Element)?.NameScope;

        public static void SetNameScope(BindableObject bindable, INameScope value)
        {
            if (bindable is Element element)
                element.NameScope = value;
        }

        readonly Dictionary<string, object> _names = new Dictionary<string, object>();
        public object FindByName(string name) => _names.TryGetValue(name, out var value) ? value : null;
        /// <summary>
        /// A repeated name replaces the earlier element here, where Xamarin.Forms throws
        /// ArgumentException.
        /// </summary>
        public void RegisterName(string name, object scopedElement) => _names[name] = scopedElement;
    }
}
