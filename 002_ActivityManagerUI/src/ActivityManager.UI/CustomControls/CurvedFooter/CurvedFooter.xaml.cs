/*
 * Builds a footer bar on a five-column grid: four star-sized button columns around a fixed 55-unit
 * centre column, with a 20-unit top row for decoration and a lower row for buttons. Two SkiaSharp
 * canvases paint the decoration: one draws a thin band along the bottom of the top row across all
 * columns, and the other draws an arch above the centre column. Assigning FooterButtons clears the
 * grid, re-adds the line canvas, places one icon label per button by its Location, then re-adds
 * the curve canvas last. Both paint handlers and the buttons use the colours that the constructor
 * reads from the application resources.
 */
using System.Collections.ObjectModel;
using ActivityManager.Core.Models.CommandBinding;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CurvedFooter : Grid
    {
        /// <summary>
        /// Refers to the same grid as ActionBarContent; the static property-changed callback uses
        /// it to rebuild the footer.
        /// </summary>
        private Grid MainContent;
        private SKCanvasView canvasLine;
        private SKCanvasView canvasCurve;
        private Color primaryColor;
        private Color labelColor;

        /// <summary>
        /// The default is an empty collection, so the change callback ignores it and the footer
        /// starts with only the two canvases.
        /// </summary>
        public static readonly BindableProperty FooterButtonsProperty =
            BindableProperty.Create(
                "FooterButtons", 
                typeof(ObservableCollection<CommandButton>), 
                typeof(CurvedFooter), 
                new ObservableCollection<CommandButton>(),
                BindingMode.OneWay, 
                null, 
                FooterButtonsPropertyChanged);
        
        public CurvedFooter()
        {
            InitializeComponent();

            ActionBarContent.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = new GridLength(20)},
                new RowDefinition { Height = new GridLength(1, GridUnitType.Star)},
            };
            ActionBarContent.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength(55) },
                new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) },
            };

            ActionBarContent.ColumnSpacing = 0;
            ActionBarContent.RowSpacing = 0;

            // Both colours must be present in the application resources, or the lookup fails while
            // the control is being built.
            primaryColor = (Color) Application.Current.Resources["primaryColor"];
            labelColor = (Color) Application.Current.Resources["secondaryColor"];

            canvasLine = new SKCanvasView();
            canvasLine.PaintSurface += OnHslCanvasViewPaintSurface;
            ActionBarContent.Children.Add(canvasLine, 0, 0);
            // Spans all five columns so the line runs the full width of the footer.
            SetColumnSpan(canvasLine, 5);

            canvasCurve = new SKCanvasView();
            canvasCurve.PaintSurface += OnHslCurvedCanvasViewPaintSurface;
            // Sits in the centre column of the top row only, so the arch is exactly 55 units wide.
            ActionBarContent.Children.Add(canvasCurve, 2, 0);
            
            MainContent = ActionBarContent;
            Children.Add(ActionBarContent,0,0);
        }

        /// <summary>
        /// Produces an icon label sized 15 above the platform's Large size and places it in the
        /// lower row at the column for its Location. A disabled button is drawn gray. A Location
        /// outside the five cases gets a label that is never added to the grid.
        /// </summary>
        private FontAwesomeLabel GenerateButtons(CommandButton commandButton)
        {
            var baseSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            var commandLabel = new FontAwesomeLabel
            {
                FontSize = baseSize + 15,
                Margin = new Thickness(3),
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = primaryColor,
                Location = commandButton.Location,
                ActionButton = commandButton,
                TextColor = commandButton.Disabled ? Color.Gray : labelColor
            };

            switch (commandButton.Location)
            {
                
                case LocationEnum.Center:
                    // The negative top margin lifts the centre button 10 units into the arch row.
                    commandLabel.Margin = new Thickness(0,-10,0,0);
                    MainContent.Children.Add(commandLabel, 2, 1);
                    break;
                case LocationEnum.Left:
                    commandLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                    commandLabel.Margin = new Thickness(20, 3, 3, 3);
                    MainContent.Children.Add(commandLabel, 0, 1);
                    break;
                case LocationEnum.MidLeft:
                    MainContent.Children.Add(commandLabel, 1, 1);
                    break;
                case LocationEnum.Right:
                    commandLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                    commandLabel.Margin = new Thickness(3, 3, 20, 3);
                    MainContent.Children.Add(commandLabel, 4, 1);
                    break;
                  case LocationEnum.MidRight:
                      MainContent.Children.Add(commandLabel, 3, 1);
                  break;
            }

            return commandLabel;
        }
        
        public ObservableCollection<CommandButton> FooterButtons
        {
            get { return (ObservableCollection<CommandButton>) GetValue(FooterButtonsProperty); }
            set { SetValue(FooterButtonsProperty, value); }
        }

        /// <summary>
        /// Runs only when the property is assigned a new collection, not when items are added to an
        /// existing one.
        /// </summary>
        private static void FooterButtonsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var footer = (CurvedFooter) bindable;
            var commands = (ObservableCollection<CommandButton>) newValue;
            // A null or empty collection leaves the current buttons in place instead of clearing
            // them.
            if (commands == null || commands.Count < 1) return;
            while (footer.MainContent.Children.Count > 0) footer.MainContent.Children.RemoveAt(0);
            footer.MainContent.Children.Add(footer.canvasLine, 0, 0);
            SetColumnSpan(footer.canvasLine, 5);
            foreach (var command in commands)
                footer.GenerateButtons(command);
            // Added after the buttons so the arch draws over the raised centre button where they
            // overlap.
            footer.MainContent.Children.Add(footer.canvasCurve, 2, 0);
        }
        
        private void OnHslCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            var info = args.Info;
            var canvas = args.Surface.Canvas;

            canvas.Clear();
            
            var strokeWidth = 6f;
            // On UWP the stroke is halved to 3.
            if (Device.RuntimePlatform == Device.UWP)
            {
                strokeWidth /= 2;
            }

            var paint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = labelColor.ToSKColor(),
                StrokeWidth = strokeWidth,
                IsAntialias = true
            };
            // The filled rectangle covers the band from Height - strokeWidth to Height, so with a
            // 20-pixel canvas and stroke 6 it paints rows 14 to 20.
            var rectangle = new SKRect(0f,  info.Height, info.Width, info.Height-strokeWidth);
            canvas.DrawRect(rectangle, paint);
        }
        
        private void OnHslCurvedCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            var info = args.Info;
            var canvas = args.Surface.Canvas;

            canvas.Clear();
            
            var strokeWidth = 6f;
            if (Device.RuntimePlatform == Device.UWP)
            {
                strokeWidth /= 2;
            }
            var paint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                Color = labelColor.ToSKColor(),
                StrokeWidth = strokeWidth,
                IsAntialias = true
            };
            // The oval is twice the canvas height and starts at strokeWidth, so only its upper
            // part is visible as an arch. With height 20 and stroke 6 it spans y 6 to 46 and is
            // centred at 26, below the canvas bottom, so less than half of it shows.
            var rectangle = new SKRect(0f,  strokeWidth, info.Width, 2 * info.Height+strokeWidth);
            canvas.DrawOval(rectangle, paint);
        }
    }
}
