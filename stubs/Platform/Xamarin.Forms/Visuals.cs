// Stand-in for Xamarin.Forms' visual elements, layouts and pages: they hold their properties and
// children, run styles and gesture commands, and raise page lifecycle events. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class VisualElement : Element, IResourcesProvider
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true, propertyChanged: (b, o, n) => Application.RaisePageChanged());
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.Create(nameof(MinimumHeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty MinimumWidthRequestProperty = BindableProperty.Create(nameof(MinimumWidthRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create(nameof(InputTransparent), typeof(bool), typeof(VisualElement), false);
        public static readonly BindableProperty IsFocusedProperty = BindableProperty.Create(nameof(IsFocused), typeof(bool), typeof(VisualElement), false);
        public static readonly BindableProperty RotationProperty = BindableProperty.Create(nameof(Rotation), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty ScaleProperty = BindableProperty.Create(nameof(Scale), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty TranslationXProperty = BindableProperty.Create(nameof(TranslationX), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty TranslationYProperty = BindableProperty.Create(nameof(TranslationY), typeof(double), typeof(VisualElement), 0d);
        /// <summary>
        /// Applies only the new style; the old style's setters are not removed first, unlike
        /// Xamarin.Forms, which unapplies the previous style.
        /// </summary>
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(VisualElement), null,
            propertyChanged: (b, o, n) => ((Style)n)?.ApplyTo(b));

        ResourceDictionary _resources;

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double MinimumHeightRequest { get => (double)GetValue(MinimumHeightRequestProperty); set => SetValue(MinimumHeightRequestProperty, value); }
        public double MinimumWidthRequest { get => (double)GetValue(MinimumWidthRequestProperty); set => SetValue(MinimumWidthRequestProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public bool InputTransparent { get => (bool)GetValue(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }
        public bool IsFocused => (bool)GetValue(IsFocusedProperty);
        public double Rotation { get => (double)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }
        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public double TranslationX { get => (double)GetValue(TranslationXProperty); set => SetValue(TranslationXProperty, value); }
        public double TranslationY { get => (double)GetValue(TranslationYProperty); set => SetValue(TranslationYProperty, value); }
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
        /// <summary>
        /// Returns the requested size, so it is -1 unless a request was set; in Xamarin.Forms Width
        /// and Height hold the size given by layout, which this stub never runs.
        /// </summary>
        public double Height => HeightRequest;
        public double Width => WidthRequest;

        public IList<Behavior> Behaviors { get; } = new AttachingCollection<Behavior>(b => b.Attach(null));
        /// <summary>
        /// A plain list, so added triggers are never attached and never fire; in Xamarin.Forms
        /// adding a trigger attaches it to the element.
        /// </summary>
        public IList<TriggerBase> Triggers { get; } = new List<TriggerBase>();

        public bool HasResources => _resources != null;

        public ResourceDictionary Resources
        {
            get => _resources ?? (_resources = new ResourceDictionary());
            set => _resources = value;
        }

        /// <summary>
        /// Only sets IsFocused and always returns true; Focused and Unfocused are never raised
        /// here, unlike Xamarin.Forms, which asks the platform for focus and raises those events
        /// when focus changes.
        /// </summary>
        public bool Focus() { SetValue(IsFocusedProperty, true); return true; }
        public void Unfocus() => SetValue(IsFocusedProperty, false);

        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;
        public event EventHandler SizeChanged;

        protected virtual void OnSizeAllocated(double width, double height) { }
        protected virtual SizeRequest OnMeasure(double widthConstraint, double heightConstraint) => new SizeRequest(new Size(WidthRequest, HeightRequest));

        public VisualElement()
        {
            ((AttachingCollection<Behavior>)Behaviors).Owner = this;
        }
    }

    public struct Size
    {
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct SizeRequest
    {
        public SizeRequest(Size request) { Request = request; Minimum = request; }
        public SizeRequest(Size request, Size minimum) { Request = request; Minimum = minimum; }
        public Size Request { get; set; }
        public Size Minimum { get; set; }
    }

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused) { VisualElement = visualElement; IsFocused = isFocused; }
        public VisualElement VisualElement { get; }
        public bool IsFocused { get; }
    }

    /// <summary>A list whose items are attached to its owner (behaviors).</summary>
    class AttachingCollection<T> : ObservableCollection<T> where T : class
    {
        public BindableObject Owner;
        public AttachingCollection(Action<T> unused) { }
        /// <summary>
        /// Items are attached on insert, but removing or replacing a behavior never detaches it;
        /// Xamarin.Forms detaches behaviors removed from the collection.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            (item as Behavior)?.Attach(Owner);
        }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);

        public View()
        {
            GestureRecognizers = new ElementCollection<GestureRecognizer>(this);
        }

        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public IList<GestureRecognizer> GestureRecognizers { get; }

        public override IEnumerable<Element> LogicalChildren => GestureRecognizers;
    }

    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout), default(Thickness));
        public static readonly BindableProperty IsClippedToBoundsProperty = BindableProperty.Create(nameof(IsClippedToBounds), typeof(bool), typeof(Layout), false);
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public bool IsClippedToBounds { get => (bool)GetValue(IsClippedToBoundsProperty); set => SetValue(IsClippedToBoundsProperty, value); }
        /// <summary>
        /// Empty, so no layout pass happens and OnSizeAllocated and LayoutChildren are never
        /// called; in Xamarin.Forms this forces the children to be laid out again.
        /// </summary>
        public void ForceLayout() { }
        protected virtual void LayoutChildren(double x, double y, double width, double height) { }
    }

    [ContentProperty("Children")]
    public class Layout<T> : Layout where T : View
    {
        public Layout()
        {
            Children = new ElementCollection<T>(this);
            ((ElementCollection<T>)Children).CollectionChanged += (s, e) => Application.RaisePageChanged();
        }

        public IList<T> Children { get; }

        public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(Children);
    }

    public enum StackOrientation { Vertical, Horizontal }

    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(StackLayout), StackOrientation.Vertical);
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(StackLayout), 6d);
        public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
    }

    /// <summary>
    /// Has no LayoutBounds or LayoutFlags attached properties, and children are never positioned,
    /// unlike the Xamarin.Forms AbsoluteLayout.
    /// </summary>
    public class AbsoluteLayout : Layout<View>
    {
    }

    public class FlexLayout : Layout<View>
    {
    }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentView), null,
            propertyChanged: (b, o, n) => { ((Element)b).AdoptChild((Element)n); Application.RaisePageChanged(); });

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        public override IEnumerable<Element> LogicalChildren => Content == null ? base.LogicalChildren : base.LogicalChildren.Concat(new Element[] { Content });
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Frame), Color.Default);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(Frame), -1f);
        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(Frame), true);
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public Color OutlineColor { get => BorderColor; set => BorderColor = value; }
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public bool HasShadow { get => (bool)GetValue(HasShadowProperty); set => SetValue(HasShadowProperty, value); }
    }

    public enum ScrollOrientation { Vertical, Horizontal, Both, Neither }

    public class ScrollView : ContentView
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(ScrollOrientation), typeof(ScrollView), ScrollOrientation.Vertical);
        public ScrollOrientation Orientation { get => (ScrollOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        /// <summary>
        /// Both overloads return a completed task without moving anything or raising a scroll
        /// event; Xamarin.Forms scrolls the view and raises Scrolled.
        /// </summary>
        public System.Threading.Tasks.Task ScrollToAsync(double x, double y, bool animated) => System.Threading.Tasks.Task.CompletedTask;
        public System.Threading.Tasks.Task ScrollToAsync(Element element, ScrollToPosition position, bool animated) => System.Threading.Tasks.Task.CompletedTask;
    }

    public enum ScrollToPosition { MakeVisible, Start, Center, End }

    public abstract class GestureRecognizer : Element
    {
    }

    public class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TapGestureRecognizer), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TapGestureRecognizer), null);
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public int NumberOfTapsRequired { get; set; } = 1;
        public event EventHandler Tapped;

        /// <summary>What a tap on the view does.</summary>
        public void SendTapped(View sender)
        {
            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);
            Tapped?.Invoke(sender, new TappedEventArgs(CommandParameter));
        }
    }

    public class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter) { Parameter = parameter; }
        public object Parameter { get; }
    }

    public class SwipeGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SwipeGestureRecognizer), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(SwipeGestureRecognizer), null);
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public SwipeDirection Direction { get; set; }
        public event EventHandler<SwipedEventArgs> Swiped;
        public void SendSwiped(View sender, SwipeDirection direction)
        {
            // Runs the command without checking CanExecute, and passes the direction when
            // CommandParameter is null; Xamarin.Forms checks CanExecute first and passes
            // CommandParameter unchanged.
            Command?.Execute(CommandParameter ?? direction);
            Swiped?.Invoke(sender, new SwipedEventArgs(CommandParameter, direction));
        }
    }

    public class SwipedEventArgs : EventArgs
    {
        public SwipedEventArgs(object parameter, SwipeDirection direction) { Parameter = parameter; Direction = direction; }
        public object Parameter { get; }
        public SwipeDirection Direction { get; }
    }

    static class ElementExtensions
    {
        public static void AdoptChild(this Element parent, Element child)
        {
            if (child != null)
                child.Parent = parent;
        }
    }
}
