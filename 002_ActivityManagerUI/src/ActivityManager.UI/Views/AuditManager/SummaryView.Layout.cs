/*
 * Builds the summary page in code: a three-row grid with a bound action bar, a scrolling middle
 * and a bound footer. The middle holds a translated title, a colour legend, and two blocks of
 * which only one shows, chosen by DisplayedSummary.HasClaims: the claims list or a framed sections
 * table. Each list item's view comes from a data template whose loader calls back into the page.
 */
using ActivityManager.Core.InternalServices.Translation;
using ActivityManager.Core.Models;
using ActivityManager.UI.CustomControls;
using MvvmCross.Forms.Views;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views
{
    public partial class SummaryView : MvxContentPage
    {
        /// <summary>
        /// InitializeComponent creates these four layouts, registers each under its own name in the
        /// page's name scope, and sets a matching StyleId.
        /// </summary>
        private CustomScrollView ScrollContent;
        private StackLayout DisplayedClaimsView;
        private StackLayout DisplayedSectionView;
        private StackLayout SectionView;

        /// <summary>A claim of the summary: its header and, opened, its sections.</summary>
        private sealed class ClaimTemplateLoader
        {
            internal object[] parentValues;
            internal SummaryView root;

            /// <summary>
            /// Runs once for each item of DisplayedSummary.Claims to build that item's view.
            /// </summary>
            internal object LoadDataTemplate() => root.LoadClaimTemplate();
        }

        /// <summary>A section of the summary: its totals and, opened, its questions.</summary>
        private sealed class SectionTemplateLoader
        {
            internal object[] parentValues;
            internal SummaryView root;

            internal object LoadDataTemplate() => root.CreateSectionItemView();
        }

        /// <summary>
        /// Gives each built sections view its own name scope, so "SectionView" there names the
        /// first child's SectionView child and not the page's. If that shape is missing, the casts
        /// or First throw.
        /// </summary>
        private object LoadClaimDetailsTemplate()
        {
            var sections = CreateSectionsView();
            var nameScope = new NameScope();
            NameScope.SetNameScope(sections, nameScope);
            nameScope.RegisterName("SectionView", ((Layout<View>)((Layout<View>)sections).Children[0]).Children.First(x => x.StyleId == "SectionView"));
            return sections;
        }

        private View CreateSectionItemView() => (View)CreateSectionExpander();

        /// <summary>
        /// Must run before anything reads the four layout fields, which stay null until then.
        /// </summary>
        private void InitializeComponent()
        {
            ScrollContent = new CustomScrollView();
            DisplayedClaimsView = new StackLayout();
            DisplayedSectionView = new StackLayout();
            SectionView = new StackLayout();

            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("ScrollContent", ScrollContent);
            ScrollContent.StyleId = "ScrollContent";
            nameScope.RegisterName("DisplayedClaimsView", DisplayedClaimsView);
            DisplayedClaimsView.StyleId = "DisplayedClaimsView";
            nameScope.RegisterName("DisplayedSectionView", DisplayedSectionView);
            DisplayedSectionView.StyleId = "DisplayedSectionView";
            nameScope.RegisterName("SectionView", SectionView);
            SectionView.StyleId = "SectionView";

            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = (Color)GetResource("primaryColor");

            var pageGrid = new Grid
            {
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                RowSpacing = 0,
                Margin = new Thickness(0)
            };

            var actionBarRow = new RowDefinition();
            actionBarRow.SetBinding(RowDefinition.HeightProperty, new Binding(".", source: GetResource("actionBarHeight")));
            pageGrid.RowDefinitions.Add(actionBarRow);
            pageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            var footerRow = new RowDefinition();
            footerRow.SetBinding(RowDefinition.HeightProperty, new Binding(".", source: GetResource("footerBarHeight")));
            pageGrid.RowDefinitions.Add(footerRow);

            var actionBar = new CustomActionBar();
            Grid.SetRow(actionBar, 0);
            actionBar.SetBinding(CustomActionBar.ActionBarButtonsProperty, new Binding("ActionButtons", BindingMode.TwoWay));
            pageGrid.Children.Add(actionBar);

            Grid.SetRow(ScrollContent, 1);
            var contentStack = new StackLayout
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            var summaryLabel = new CustomLabel
            {
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            summaryLabel.FontSize = Device.GetNamedSize(NamedSize.Large, summaryLabel);
            summaryLabel.Text = Translate("Summary");
            contentStack.Children.Add(summaryLabel);

            var legendStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 8,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(4, 0, 0, 0),
                BackgroundColor = Color.Transparent
            };
            legendStack.Children.Add(CreateLegendIcon(Color.Green, FontAwesomeIcon.CheckCircle));
            legendStack.Children.Add(CreateLegendLabel("Passed"));
            legendStack.Children.Add(CreateLegendIcon(Color.Orange, FontAwesomeIcon.MinusCircle));
            legendStack.Children.Add(CreateLegendLabel("Incomplete"));
            legendStack.Children.Add(CreateLegendIcon(Color.Red, FontAwesomeIcon.TimesCircle));
            legendStack.Children.Add(CreateLegendLabel("Failed"));
            contentStack.Children.Add(legendStack);

            DisplayedClaimsView.Margin = new Thickness(5);
            DisplayedClaimsView.HorizontalOptions = LayoutOptions.FillAndExpand;
            DisplayedClaimsView.VerticalOptions = LayoutOptions.StartAndExpand;
            DisplayedClaimsView.BackgroundColor = Color.Transparent;
            DisplayedClaimsView.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("DisplayedSummary.Claims"));
            DisplayedClaimsView.SetBinding(VisualElement.IsVisibleProperty, new Binding("DisplayedSummary.HasClaims"));
            var claimsTemplate = new DataTemplate();
            var claimsTemplateLoader = new ClaimTemplateLoader
            {
                parentValues = new object[] { claimsTemplate, DisplayedClaimsView, contentStack, ScrollContent, pageGrid, this },
                root = this
            };
            ((IDataTemplate)claimsTemplate).LoadTemplate = claimsTemplateLoader.LoadDataTemplate;
            DisplayedClaimsView.SetValue(BindableLayout.ItemTemplateProperty, claimsTemplate);
            contentStack.Children.Add(DisplayedClaimsView);

            DisplayedSectionView.Margin = new Thickness(5);
            DisplayedSectionView.HorizontalOptions = LayoutOptions.FillAndExpand;
            DisplayedSectionView.VerticalOptions = LayoutOptions.StartAndExpand;
            DisplayedSectionView.BackgroundColor = Color.Transparent;
            DisplayedSectionView.SetBinding(VisualElement.IsVisibleProperty, new Binding("DisplayedSummary.HasClaims", converter: (IValueConverter)GetResource("InverseBool")));

            var sectionFrame = new Frame
            {
                HasShadow = false,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(8),
                Margin = new Thickness(0)
            };
            sectionFrame.BorderColor = (Color)GetResource("secondaryColor");
            sectionFrame.CornerRadius = 4f;
            sectionFrame.BackgroundColor = Color.Transparent;

            var sectionStack = new StackLayout { Margin = new Thickness(0, 8, 0, 0) };

            var sectionGrid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            sectionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100, GridUnitType.Star) });
            sectionGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            sectionGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            sectionGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            sectionGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

            var topLine = new BoxView
            {
                IsVisible = true,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1,
                BackgroundColor = Color.Gray
            };
            Grid.SetRow(topLine, 0);
            Grid.SetColumn(topLine, 0);
            sectionGrid.Children.Add(topLine);

            var headerGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(headerGrid, 1);
            Grid.SetColumn(headerGrid, 0);
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

            headerGrid.Children.Add(CreateHeaderLabel("State", 0, LayoutOptions.CenterAndExpand));
            headerGrid.Children.Add(CreateHeaderLabel("Number", 1, LayoutOptions.StartAndExpand));
            headerGrid.Children.Add(CreateHeaderLabel("Name", 2, LayoutOptions.StartAndExpand));
            headerGrid.Children.Add(CreateHeaderLabel("Answered", 3, LayoutOptions.StartAndExpand));
            headerGrid.Children.Add(CreateHeaderLabel("Compliance", 4, LayoutOptions.StartAndExpand));

            var headerLine = new BoxView
            {
                IsVisible = true,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 2,
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Black
            };
            Grid.SetColumnSpan(headerLine, 6);
            Grid.SetRow(headerLine, 1);
            headerGrid.Children.Add(headerLine);
            sectionGrid.Children.Add(headerGrid);

            Grid.SetRow(SectionView, 2);
            Grid.SetColumn(SectionView, 0);
            SectionView.HorizontalOptions = LayoutOptions.FillAndExpand;
            SectionView.VerticalOptions = LayoutOptions.FillAndExpand;
            SectionView.BackgroundColor = Color.Transparent;
            SectionView.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("DisplayedSummary.Sections"));
            var sectionsTemplate = new DataTemplate();
            var sectionsTemplateLoader = new SectionTemplateLoader
            {
                parentValues = new object[] { sectionsTemplate, SectionView, sectionGrid, sectionStack, sectionFrame, DisplayedSectionView, contentStack, ScrollContent, pageGrid, this },
                root = this
            };
            ((IDataTemplate)sectionsTemplate).LoadTemplate = sectionsTemplateLoader.LoadDataTemplate;
            SectionView.SetValue(BindableLayout.ItemTemplateProperty, sectionsTemplate);
            sectionGrid.Children.Add(SectionView);

            sectionStack.Children.Add(sectionGrid);
            sectionFrame.Content = sectionStack;
            DisplayedSectionView.Children.Add(sectionFrame);
            contentStack.Children.Add(DisplayedSectionView);
            ScrollContent.Content = contentStack;
            pageGrid.Children.Add(ScrollContent);

            var footer = new CurvedFooter();
            Grid.SetRow(footer, 2);
            footer.SetBinding(CurvedFooter.FooterButtonsProperty, new Binding("BottomButtons", BindingMode.TwoWay));
            pageGrid.Children.Add(footer);

            Content = pageGrid;
        }

        private FontAwesomeLabel CreateLegendIcon(Color color, FontAwesomeIcon icon)
        {
            var iconLabel = new FontAwesomeLabel
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            iconLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, iconLabel);
            iconLabel.Margin = new Thickness(0, 0, 0, 0);
            iconLabel.TextColor = color;
            iconLabel.SetValue(FontAwesomeLabel.IconProperty, icon);
            return iconLabel;
        }

        private CustomLabel CreateLegendLabel(string text)
        {
            var label = new CustomLabel { VerticalOptions = LayoutOptions.Center };
            label.Text = Translate(text);
            return label;
        }

        private CustomLabel CreateHeaderLabel(string text, int column, LayoutOptions horizontalOptions)
        {
            var label = new CustomLabel();
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, column);
            label.Text = Translate(text);
            label.Margin = new Thickness(0, 0, 0, 0);
            label.BackgroundColor = Color.Transparent;
            label.VerticalOptions = LayoutOptions.CenterAndExpand;
            label.HorizontalOptions = horizontalOptions;
            label.TextColor = (Color)GetResource("labelTextColor");
            label.FontAttributes = FontAttributes.Bold;
            // OnIdiom converts to 10 on phones and 12 on tablets and desktops.
            label.FontSize = new OnIdiom<double> { Phone = 10, Tablet = 12, Desktop = 12 };
            return label;
        }

        /// <summary>
        /// Looks in the page's resources first, then the application's, and returns null if neither
        /// has the key. Callers that cast the result to Color will then throw.
        /// </summary>
        private object GetResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        private static string Translate(string text)
        {
            // Each text is a key such as "Summary" or "Passed". It goes through the same markup
            // extension XAML would use, with no service provider passed.
            return (string)new TranslateExtension { Text = text }.ProvideValue(null);
        }
    }
}
