using ActivityManager.UI.CustomControls;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail, NoHistory = false, Animated = true)]
    public partial class SummaryView : MvxContentPage
    {
        public SummaryView()
        {
            InitializeComponent();
        }

        private object FindResource(string key)
        {
            if (this.Resources != null && this.Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }

        private DataTemplate CreateSectionTemplate()
        {
            return new DataTemplate(() =>
            {
                var sectionExpander = new Expander
                {
                    StyleId = "SectionExpander",
                    ExpandAnimationEasing = Easing.CubicOut,
                    ExpandAnimationLength = 500,
                    CollapseAnimationEasing = Easing.CubicIn,
                    CollapseAnimationLength = 500
                };
                sectionExpander.SetBinding(Expander.IsExpandedProperty, "IsExpanded");
                sectionExpander.ContentTemplate = (DataTemplate)FindResource("SummaryQuestionContentTemplate");
                sectionExpander.Tapped += SectionOnTapped;

                var header = new Grid
                {
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    Margin = new Thickness(0),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(30) },
                        new RowDefinition { Height = new GridLength(1) }
                    }
                };

                var sectionIcon = new FontAwesomeLabel
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(FontAwesomeLabel)),
                    Margin = new Thickness(0, 0, 0, 0)
                };
                Grid.SetRow(sectionIcon, 0);
                Grid.SetColumn(sectionIcon, 0);
                sectionIcon.SetBinding(Label.TextColorProperty, "IconColor");
                sectionIcon.SetBinding(FontAwesomeLabel.IconProperty, "Icon");
                header.Children.Add(sectionIcon);

                header.Children.Add(CreateHeaderLabel(1, "Number", (Color)FindResource("labelTextColor")));

                var sectionName = CreateHeaderLabel(2, "Name", (Color)FindResource("labelTextColor"));
                sectionName.StyleId = "SectionName";
                header.Children.Add(sectionName);

                header.Children.Add(CreateHeaderLabel(3, "QuestionsComplete", (Color)FindResource("labelTextColor")));
                header.Children.Add(CreateHeaderLabel(4, "PercentComplete", (Color)FindResource("labelTextColor")));

                var sectionArrow = new FontAwesomeLabel
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    TextColor = Color.Green,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(FontAwesomeLabel)),
                    Margin = new Thickness(0, 0, 0, 0)
                };
                Grid.SetRow(sectionArrow, 0);
                Grid.SetColumn(sectionArrow, 5);
                Grid.SetRowSpan(sectionArrow, 2);
                sectionArrow.SetBinding(FontAwesomeLabel.IconProperty, new Binding("SectionAccordionArrow", BindingMode.TwoWay));
                sectionArrow.SetBinding(VisualElement.IsVisibleProperty, "IsSectionAccordionArrowVisible");
                header.Children.Add(sectionArrow);

                var separator = new BoxView
                {
                    IsVisible = true,
                    VerticalOptions = LayoutOptions.Start,
                    HeightRequest = 1,
                    Margin = new Thickness(0, 0, 0, 0),
                    BackgroundColor = Color.Gray
                };
                Grid.SetColumnSpan(separator, 5);
                Grid.SetRow(separator, 1);
                header.Children.Add(separator);

                sectionExpander.Header = header;
                return sectionExpander;
            });
        }

        private static CustomLabel CreateHeaderLabel(int column, string path, Color textColor)
        {
            var label = new CustomLabel
            {
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = textColor,
                FontAttributes = FontAttributes.Bold,
                FontSize = new OnIdiom<double> { Phone = 10d, Tablet = 12d, Desktop = 12d }
            };
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, column);
            label.SetBinding(Label.TextProperty, path);
            return label;
        }
    }
}
