// Stand-in for Xamarin.CommunityToolkit's Expander: a tap on its header opens or closes it and raises Tapped;
// its content comes from ContentTemplate (in the expander's binding context) the first time it opens. Nothing is animated.
using System;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class Expander : StackLayout
    {
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Expander)b).Show());

        View _header;
        View _content;

        public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }
        public DataTemplate ContentTemplate { get; set; }
        public Easing ExpandAnimationEasing { get; set; }
        public Easing CollapseAnimationEasing { get; set; }
        public uint ExpandAnimationLength { get; set; }
        public uint CollapseAnimationLength { get; set; }
        public event EventHandler Tapped;

        public View Header
        {
            get => _header;
            set
            {
                if (_header != null)
                    Children.Remove(_header);
                _header = value;
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) =>
                {
                    IsExpanded = !IsExpanded;
                    Tapped?.Invoke(this, EventArgs.Empty);
                };
                _header.GestureRecognizers.Add(tap);
                Children.Insert(0, _header);
            }
        }

        public View Content
        {
            get => _content;
            set
            {
                if (_content != null)
                    Children.Remove(_content);
                _content = value;
                if (_content != null)
                    Children.Add(_content);
                Show();
            }
        }

        /// <summary>
        /// Does nothing here, while the toolkit's Expander recalculates its size when this is
        /// called.
        /// </summary>
        public void ForceUpdateSize() { }

        void Show()
        {
            if (IsExpanded && _content == null && ContentTemplate != null)
                Content = (View)ContentTemplate.CreateContent();
            if (_content != null)
                _content.IsVisible = IsExpanded;
        }
    }
}
