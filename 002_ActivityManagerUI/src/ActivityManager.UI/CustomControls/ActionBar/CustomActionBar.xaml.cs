/*
 * Builds a three-column action bar with navigation buttons on the left, a title label with a
 * countdown timer in the middle, and command buttons on the right. Assigning ActionBarButtons
 * clears both button stacks and creates one BadgeIcon per CommandButton, placing each by its
 * Location. Each BadgeIcon rebuilds its own children whenever its ActionButton changes: an icon
 * label, plus a red badge frame showing the button's Value when that is non-empty. Badges that
 * have a value play a short scale-and-spin animation when created, except on UWP. The static
 * change handlers work through the stacks and title label that the constructor stores in fields.
 */
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.CommandBinding;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomActionBar : Grid
    {
        /// <summary>
        /// The default is an empty collection. The change handler runs only when a new collection
        /// object is assigned, so items added to an already assigned collection stay hidden until
        /// the property is set again.
        /// </summary>
        public static readonly BindableProperty ActionBarButtonsProperty =
            BindableProperty.Create(nameof(ActionBarButtons), typeof(ObservableCollection<CommandButton>), typeof(CustomActionBar), new ObservableCollection<CommandButton>(), BindingMode.OneWay, propertyChanged: ActionBarButtonsPropertyChanged);

        /// <summary>
        ///Titel der Page anzeigen
        /// </summary>
        public static readonly BindableProperty ActionBarTitleProperty =
            BindableProperty.Create(nameof(ActionBarTitle), typeof(string), typeof(CustomActionBar), string.Empty, BindingMode.TwoWay, propertyChanged: ActionBarTitlePropertyChanged);

        /// <summary>
        /// This is plain storage with no change callback. The timer label built in the constructor
        /// binds to paths with these names on its binding context.
        /// </summary>
        public static readonly BindableProperty ActionBarTimerCompletedProperty =
            BindableProperty.Create(nameof(ActionBarTimerCompleted), typeof(bool), typeof(CustomActionBar), false, BindingMode.OneWay);

        public static readonly BindableProperty ActionBarTimerInitProperty =
            BindableProperty.Create(nameof(ActionBarTimerInit), typeof(bool), typeof(CustomActionBar), false, BindingMode.OneWay);

        public static readonly BindableProperty ActionBarTimerResetProperty =
                                    BindableProperty.Create(nameof(ActionBarTimerReset), typeof(bool), typeof(CustomActionBar), false, BindingMode.OneWay);

        /// <summary>
        /// Set once by the constructor. The change handlers reach the grid, both button stacks and
        /// the title label through these references.
        /// </summary>
        private Grid MainContent;

        private StackLayout StackContent;

        private StackLayout StackNavigation;

        private StackLayout StackTitle;

        private FontAwesomeLabel TitleText;

        public CustomActionBar()
        {
            InitializeComponent();
            // A dynamic resource, so a style registered or replaced under this key later is still
            // applied.
            this.SetDynamicResource(StyleProperty, "actionBarStyle");

            // Shared by the right-hand stack, the title stack and the title label's line height.
            int height = 60;

            // Holds every button whose Location is not Left. The 5-unit right margin keeps them
            // off the edge.
            StackLayout stackContent = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(0, 0, 5, 0),
                HeightRequest = height

            };
            // Holds the buttons whose Location is Left.
            StackLayout stackNavigation = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            StackLayout stackTitle = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = height
            };
            // The timer is preset to count down one minute and zero seconds.
            CustomTimerLabel customTimer = new CustomTimerLabel()
            {
                CountDownMinutes = 1,
                CountDownSeconds = 0,
                LineHeight = 0
            };

            // OneWayToSource lets the timer push its completed flag outward. Init and reset are
            // TwoWay so either side can set them. All three paths resolve against the timer's
            // binding context.
            customTimer.SetBinding(CustomTimerLabel.TimerCompletedProperty, "ActionBarTimerCompleted", BindingMode.OneWayToSource);
            customTimer.SetBinding(CustomTimerLabel.TimerInitProperty, "ActionBarTimerInit", BindingMode.TwoWay);
            customTimer.SetBinding(CustomTimerLabel.TimerResetProperty, "ActionBarTimerReset", BindingMode.TwoWay);
            FontAwesomeLabel iconLabel = new FontAwesomeLabel
            {
                TextColor = Color.FromHex("#444444"),
                LineHeight = height,
                Icon = FontAwesomeIcon.Save,
                FontSize = 12
            };

            // Clears any binding already on Text before binding it to ActionBarTitle, so only one
            // binding drives the label.
            iconLabel.RemoveBinding(FontAwesomeLabel.TextProperty);
            iconLabel.SetBinding(FontAwesomeLabel.TextProperty, "ActionBarTitle", BindingMode.TwoWay);

            stackTitle.Children.Add(iconLabel);
            stackTitle.Children.Add(customTimer);
            // Add(view, column, row) puts navigation in column 0, the title in column 1 and the
            // buttons in column 2, all in row 0.
            ActionBarContent.Children.Add(stackContent, 2, 0);
            ActionBarContent.Children.Add(stackTitle, 1, 0);
            ActionBarContent.Children.Add(stackNavigation, 0, 0);
            this.Children.Add(ActionBarContent, 0, 0);

            // Keeps references so the static change handlers can reach these views through the
            // control instance.
            TitleText = iconLabel;
            MainContent = ActionBarContent;
            StackContent = stackContent;
            StackNavigation = stackNavigation;
            StackTitle = stackTitle;
        }

        /// <summary>
        /// Adds one badge for a CommandButton to the left or right stack and returns it.
        /// </summary>
        private BadgeIcon GenerateButtons(CommandButton commandButton)
        {
            // Setting ActionButton in the initializer already builds the badge's children, so the
            // Frame lookup below can find them.
            var menuItem = new BadgeIcon
            {
                ActionButton = commandButton
            };

            // Only LocationEnum.Left goes to the navigation stack; every other location ends up on
            // the right.
            if (commandButton.Location == LocationEnum.Left)
            {
                StackNavigation.Children.Add(menuItem);
            }
            else
            {
                StackContent.Children.Add(menuItem);
            }
            if (!string.IsNullOrEmpty(menuItem.ActionButton.Value))
            {
                // A Frame is present only when Value is non-empty, because BadgeIcon adds the red
                // badge frame only in that case.
                var frame = menuItem.Children.Where(x => x is Frame).FirstOrDefault();
                ////////////////
                //
                // ANIMATION
                //
                ////////////////
                if (frame != null && Device.RuntimePlatform != Device.UWP)
                {
                    // The task is not awaited, so the badge is returned before the animation ends.
                    Task.Run(async () =>
                    {
                        // Scales to 1.3 in 50 ms, spins a full turn in 600 ms, then shrinks back
                        // to 1 over 700 ms.
                        await frame.ScaleTo(1.3, 50);
                        await frame.RotateTo(360, 600, Easing.SpringOut);
                        // 360 and 0 look the same, so this reset cannot be seen, but it leaves
                        // Rotation at 0 so the next RotateTo(360) spins again.
                        await frame.RotateTo(0, 0);

                        await frame.ScaleTo(1, 700, Easing.CubicIn);

                    });
                }
            }
            return menuItem;
        }

        public string ActionBarTitle
        {
            get { return (string)GetValue(ActionBarTitleProperty); }
            set { SetValue(ActionBarTitleProperty, value); }
        }

        public ObservableCollection<CommandButton> ActionBarButtons
        {
            get { return (ObservableCollection<CommandButton>)GetValue(ActionBarButtonsProperty); }
            set { SetValue(ActionBarButtonsProperty, value); }
        }

        /// <summary>
        /// Rebuilds both stacks from scratch: it removes every child, then adds one badge per item
        /// in collection order.
        /// </summary>
        private static void ActionBarButtonsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (CustomActionBar)bindable;

            var collection = (ObservableCollection<CommandButton>)newValue;

            while (control.StackContent.Children.Count > 0)
            {
                control.StackContent.Children.RemoveAt(0);
            }
            while (control.StackNavigation.Children.Count > 0)
            {
                control.StackNavigation.Children.RemoveAt(0);
            }

            // A null or empty collection leaves both stacks empty.
            if (collection == null || collection.Count == 0)
            {
                return;
            }

            foreach (var commandButton in collection)
            {
                control.GenerateButtons(commandButton);
            }
        }

        private static void ActionBarTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (CustomActionBar)bindable;
            // Null, non-string or empty values are ignored, so the label keeps its last title.
            if (newValue is string title)
            {
                if (!string.IsNullOrEmpty(title))
                {
                    control.TitleText.Text = title;
                }
            }
        }

        public bool ActionBarTimerCompleted
        {
            get { return (bool)GetValue(ActionBarTimerCompletedProperty); }
            set { SetValue(ActionBarTimerCompletedProperty, value); }
        }

        public bool ActionBarTimerInit
        {
            get { return (bool)GetValue(ActionBarTimerInitProperty); }
            set { SetValue(ActionBarTimerInitProperty, value); }
        }

        public bool ActionBarTimerReset
        {
            get { return (bool)GetValue(ActionBarTimerResetProperty); }
            set { SetValue(ActionBarTimerResetProperty, value); }
        }
    }

    /// <summary>
    /// A grid holding an icon label and, when the button carries a Value, a red badge frame placed
    /// at its top end.
    /// </summary>
    public class BadgeIcon : Grid
    {
        public static readonly BindableProperty ActionButtonProperty =
            BindableProperty.Create(nameof(ActionButton), typeof(CommandButton), typeof(BadgeIcon),
                new CommandButton(), BindingMode.OneWay, propertyChanged: ActionButtonPropertyChanged
                );

        /// <summary>
        /// 60 is the base for the badge size: 60 / 4 gives a 15 by 15 frame. It is set before an
        /// initializer assigns ActionButton, so the change handler sees it.
        /// </summary>
        public BadgeIcon()
        {
            HeightRequest = 60;
        }

        public CommandButton ActionButton
        {
            get { return (CommandButton)GetValue(ActionButtonProperty); }
            set { SetValue(ActionButtonProperty, value); }
        }

        private static void ActionButtonPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (BadgeIcon)bindable;
            // Removing all children first means a new ActionButton replaces the visuals instead of
            // adding to them. A null button leaves the grid empty.
            while (control.Children.Count > 0)
            {
                control.Children.RemoveAt(0);
            }

            var commandButton = (CommandButton)newValue;
            if (commandButton == null)
            {
                return;
            }
            FontAwesomeLabel iconLabel = new FontAwesomeLabel()
            {
                Margin = new Thickness(4),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.Transparent,
                Location = commandButton.Location
            };
            iconLabel.ActionButton = commandButton;
            if (!string.IsNullOrEmpty(commandButton.Value))
            {
                int radius = 10;
                var heightRequest = control.HeightRequest / 4;
                var widthRequest = control.HeightRequest / 4;
                int labelFontSize = 12;
                // The label margin is tuned by platform and by Value length. Other platforms keep
                // the default bottom margin of 2.5.
                Thickness padding = new Thickness(0, 0, 0, 2.5);
                // On Android, one character gets a top margin of -1.75. Two characters also get a
                // right margin of -1.75. Three or more fall back to the top -1.75 only.
                if (Device.RuntimePlatform == Device.Android)
                {
                    padding = new Thickness(0, -1.75, 0, 0);
                    if (commandButton.Value.Length > 1)
                    {
                        padding = new Thickness(0, -1.75, -1.75, 0);
                    }
                    if (commandButton.Value.Length > 2)
                    {
                        padding = new Thickness(0, -1.75, 0, 0);
                    }
                }
                // On iOS, the right margin is -1, -1.75 or -2.5 for one, two, or three or more
                // characters.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    padding = new Thickness(0, 0, -1, 0);
                    if (commandButton.Value.Length > 1)
                    {
                        padding = new Thickness(0, 0, -1.75, 0);
                    }
                    if (commandButton.Value.Length > 2)
                    {
                        padding = new Thickness(0, 0, -2.5, 0);
                    }
                }
                // Three or more characters widen the badge, for example 15 * 1.4 = 21, while the
                // height stays 15.
                if (commandButton.Value.Length > 2)
                {
                    widthRequest = widthRequest * 1.4;
                }
                Frame BadgeFrame = new Frame
                {
                    CornerRadius = radius,
                    HeightRequest = heightRequest,
                    WidthRequest = widthRequest,
                    BackgroundColor = Color.Red,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Start,
                    HasShadow = false,
                    Padding = 3,
                    Margin = new Thickness(0, 5, 0, 0),
                    Content = new Label
                    {
                        Text = commandButton.Value,
                        TextColor = Color.White,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        FontSize = labelFontSize,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        Margin = padding,
                        LineBreakMode = LineBreakMode.TailTruncation
                    }
                };
                // The tap recognizer goes on the badge frame only, and only when a Command is set.
                if (commandButton.Command != null)
                {
                    var viewTouchEvents = new TapGestureRecognizer
                    {
                        Command = commandButton.Command,
                        CommandParameter = commandButton.CommandParameter
                    };
                    BadgeFrame.GestureRecognizers.Add(viewTouchEvents);
                }
                // The icon is added first and then the badge, so the frame is drawn on top in the
                // same grid cell.
                control.Children.Add(iconLabel);
                control.Children.Add(BadgeFrame);
            }
            else
            {
                control.Children.Add(iconLabel);
            }
        }
    }
}
