/*
 * Builds the purchase report page in code: an action bar, a scrolling body and a curved footer in
 * a three-row grid. The body shows a loading message, a no-sales message, or the chart, the totals
 * grid and the per-group volumes with a comments box, each shown by a visibility binding. Label
 * text comes from the translate extension and colours from page or application resources.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ActivityManager.UI.CustomControls;
using ActivityManager.Core.InternalServices.Translation;
using MvvmCross.Forms.Views;
using OxyPlot.Xamarin.Forms;

namespace ActivityManager.UI.Views {
    public partial class PurchaseReportView : MvxContentPage {
        private CustomScrollView ScrollContent;
        private Grid PurchasePerGrid;
        private StackLayout PurchaseLoyaltyListView;

        /// <summary>A product group of the report: its header and, opened, its products' units.</summary>
        private sealed class PurchaseItemTemplateLoader {
            internal object[] parentValues;
            internal PurchaseReportView root;

            internal object LoadDataTemplate() => root.LoadPurchaseItemTemplate();
        }

        /// <summary>
        /// The new name scope lets the section's named lookups reach the list whose StyleId is
        /// VolumeSoldListView.
        /// </summary>
        private object LoadPurchaseDetailTemplate() {
            var section = (View)CreateVolumeSoldSection();
            var nameScope = new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(section, nameScope);
            nameScope.RegisterName("VolumeSoldListView", FindStyled(section, "VolumeSoldListView"));
            return section;
        }

        /// <summary>
        /// Depth-first over logical children; returns the first element whose StyleId matches, or
        /// null.
        /// </summary>
        private static Element FindStyled(Element element, string styleId) =>
            element.StyleId == styleId ? element : element.LogicalChildren.Select(x => FindStyled(x, styleId)).FirstOrDefault(x => x != null);

        /// <summary>A product's units: the row this page's XAML holds.</summary>
        private object CreateVolumeSoldItem() {
            // Loads this page's XAML into a throwaway ContentPage, then detaches the content so
            // the row can take a new parent.
            var holder = new ContentPage().LoadFromXaml(typeof(PurchaseReportView));
            var row = holder.Content;
            holder.Content = null;
            return row;
        }

        /// <summary>
        /// ScrollContent, PurchasePerGrid and PurchaseLoyaltyListView are assigned at the end, so
        /// they are null until this has run. Amounts use {0:C0}, currency with no decimals, with
        /// each amount's colour bound separately.
        /// </summary>
        private void InitializeComponent() {
            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = (Color)FindResource("primaryColor");

            var layoutGrid = new Grid();
            var actionBarRow = new RowDefinition();
            actionBarRow.SetBinding(RowDefinition.HeightProperty, new Binding(".", source: FindResource("actionBarHeight")));
            layoutGrid.RowDefinitions.Add(actionBarRow);
            layoutGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            var footerBarRow = new RowDefinition();
            footerBarRow.SetBinding(RowDefinition.HeightProperty, new Binding(".", source: FindResource("footerBarHeight")));
            layoutGrid.RowDefinitions.Add(footerBarRow);

            var actionBar = new CustomActionBar();
            Grid.SetRow(actionBar, 0);
            actionBar.SetBinding(CustomActionBar.ActionBarButtonsProperty, "ActionButtons", BindingMode.OneWay);
            layoutGrid.Children.Add(actionBar);

            var scrollView = new CustomScrollView();
            Grid.SetRow(scrollView, 1);
            var contentStack = new StackLayout {
                Margin = new Thickness(10, 0),
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            contentStack.Children.Add(new CustomLabel {
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 5, 0, 0),
                VerticalOptions = LayoutOptions.Start,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                Text = Translate("PurchaseReport")
            });

            var loadingStack = new StackLayout();
            loadingStack.SetBinding(VisualElement.IsVisibleProperty, "LoadingVisible", BindingMode.OneWay);
            loadingStack.Children.Add(CreateMessageLabel("Loading"));
            contentStack.Children.Add(loadingStack);

            var noSalesStack = new StackLayout();
            noSalesStack.SetBinding(VisualElement.IsVisibleProperty, "NoRollingSalesVisible", BindingMode.OneWay);
            noSalesStack.Children.Add(CreateMessageLabel("NoSalesDataForThisCustomer"));
            contentStack.Children.Add(noSalesStack);

            var salesStack = new StackLayout();
            salesStack.SetBinding(VisualElement.IsVisibleProperty, "RollingSalesVisible");

            var chartStack = new StackLayout {
                Margin = new Thickness(0, 5, 0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 450d
            };
            var barChart = new PlotView {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                HeightRequest = 450d,
                WidthRequest = 450d,
                IsVisible = true
            };
            barChart.SetBinding(PlotView.ModelProperty, "BarGraphModel", BindingMode.OneWay);
            barChart.SetBinding(PlotView.ControllerProperty, "BarGraphController");
            chartStack.Children.Add(barChart);
            salesStack.Children.Add(chartStack);

            var totalsStack = new StackLayout();
            totalsStack.Children.Add(new CustomLabel {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 5, 0, 0),
                VerticalOptions = LayoutOptions.Start,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                Text = Translate("TotalSalesYTD")
            });

            var purchaseGrid = new Grid {
                Margin = new Thickness(0, 5, 0, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            for (int row = 0; row < 5; row++) {
                purchaseGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            for (int column = 0; column < 4; column++) {
                purchaseGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            }

            purchaseGrid.Children.Add(CreateCaptionLabel(Translate("PurchasesPriorYTD"), LayoutOptions.CenterAndExpand), 0, 0);
            purchaseGrid.Children.Add(CreateValueLabel("PurchasesPriorYTD", "{0:C0}", "PurchasesPriorYTDLabelTextColor", LayoutOptions.CenterAndExpand), 1, 0);
            purchaseGrid.Children.Add(CreateCaptionLabel(Translate("PurchasesPriorMonth"), LayoutOptions.StartAndExpand), 2, 0);
            purchaseGrid.Children.Add(CreateValueLabel("PurchasesPriorMonth", "{0:C0}", "PurchasesPriorMonthLabelTextColor", LayoutOptions.StartAndExpand), 3, 0);

            purchaseGrid.Children.Add(CreateCaptionLabel(Translate("PurchasesYTD"), LayoutOptions.StartAndExpand), 0, 1);
            purchaseGrid.Children.Add(CreateValueLabel("PurchasesYTD", "{0:C0}", "PurchasesYTDLabelTextColor", LayoutOptions.StartAndExpand), 1, 1);
            purchaseGrid.Children.Add(CreateCaptionLabel(Translate("PurchasesCurrentMonth"), LayoutOptions.StartAndExpand), 2, 1);
            purchaseGrid.Children.Add(CreateValueLabel("PurchasesCurrentMonth", "{0:C0}", "PurchasesCurrentMonthLabelTextColor", LayoutOptions.StartAndExpand), 3, 1);

            purchaseGrid.Children.Add(CreateCaptionLabel("+ / -", LayoutOptions.StartAndExpand), 0, 2);
            purchaseGrid.Children.Add(CreateValueLabel("PurchasesYTDDelta", "{0:C0}", "PurchasesYTDDeltaLabelTextColor", LayoutOptions.StartAndExpand), 1, 2);
            purchaseGrid.Children.Add(CreateCaptionLabel("+ / -", LayoutOptions.StartAndExpand), 2, 2);
            purchaseGrid.Children.Add(CreateValueLabel("PurchasesMonthDelta", "{0:C0}", "PurchasesMonthDeltaLabelTextColor", LayoutOptions.StartAndExpand), 3, 2);

            purchaseGrid.Children.Add(CreateCaptionLabel(Translate("LastInvoiceDate"), LayoutOptions.StartAndExpand), 2, 3);
            purchaseGrid.Children.Add(CreateValueLabel("LastInvoiceDate", "{0:dd/MM/yyyy}", null, LayoutOptions.StartAndExpand), 3, 3);

            purchaseGrid.Children.Add(CreateCaptionLabel(Translate("ElapsedDaysLastInvoice"), LayoutOptions.StartAndExpand), 2, 4);
            purchaseGrid.Children.Add(CreateValueLabel("ElapsedDaysLastInvoice", "{0}", null, LayoutOptions.StartAndExpand), 3, 4);

            totalsStack.Children.Add(purchaseGrid);
            salesStack.Children.Add(totalsStack);
            contentStack.Children.Add(salesStack);

            var volumeStack = new StackLayout();
            volumeStack.SetBinding(VisualElement.IsVisibleProperty, "RollingSalesVisible");
            volumeStack.Children.Add(new CustomLabel {
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 5),
                VerticalOptions = LayoutOptions.Start,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                Text = Translate("CurrentYearVolumeSold")
            });

            var volumeGrid = new Grid {
                ColumnSpacing = 0d,
                RowSpacing = 0d
            };
            volumeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(12, GridUnitType.Star) });
            volumeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(22, GridUnitType.Star) });
            volumeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            volumeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            volumeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            volumeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            volumeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            volumeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(12, GridUnitType.Star) });
            volumeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            volumeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            volumeGrid.Children.Add(CreateHeaderLabel("ProductGroup"), 1, 0);
            volumeGrid.Children.Add(CreateHeaderLabel("Q1"), 2, 0);
            volumeGrid.Children.Add(CreateHeaderLabel("Q2"), 3, 0);
            volumeGrid.Children.Add(CreateHeaderLabel("Q3"), 4, 0);
            volumeGrid.Children.Add(CreateHeaderLabel("Q4"), 5, 0);
            volumeGrid.Children.Add(CreateHeaderLabel("SalesPreviousYear"), 6, 0);
            volumeStack.Children.Add(volumeGrid);

            var separator = new BoxView {
                IsVisible = true,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 1d,
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Gray
            };
            Grid.SetRow(separator, 0);
            Grid.SetColumnSpan(separator, 6);
            volumeStack.Children.Add(separator);

            var purchaseList = new StackLayout {
                Margin = new Thickness(5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };
            purchaseList.SetBinding(BindableLayout.ItemsSourceProperty, "DisplayedPurchaseReportList");
            var itemTemplateLoader = new PurchaseItemTemplateLoader();
            var itemTemplate = new DataTemplate(itemTemplateLoader.LoadDataTemplate);
            itemTemplateLoader.parentValues = new object[] { itemTemplate, purchaseList, volumeStack, contentStack, scrollView, layoutGrid, this };
            itemTemplateLoader.root = this;
            BindableLayout.SetItemTemplate(purchaseList, itemTemplate);
            volumeStack.Children.Add(purchaseList);

            volumeStack.Children.Add(new CustomLabel {
                Text = Translate("Comments"),
                Margin = new Thickness(0),
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = (Color)FindResource("labelTextColor")
            });

            var commentEditor = new CustomEditor {
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 100d,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(10, 0, 10, 0)
            };
            commentEditor.SetBinding(Editor.TextProperty, "CommentText", BindingMode.TwoWay);
            volumeStack.Children.Add(commentEditor);

            contentStack.Children.Add(volumeStack);
            scrollView.Content = contentStack;
            layoutGrid.Children.Add(scrollView);

            var footer = new CurvedFooter();
            Grid.SetRow(footer, 2);
            footer.SetBinding(CurvedFooter.FooterButtonsProperty, "BottomButtons", BindingMode.OneWay);
            layoutGrid.Children.Add(footer);

            ScrollContent = scrollView;
            PurchasePerGrid = purchaseGrid;
            PurchaseLoyaltyListView = purchaseList;

            Content = layoutGrid;
        }

        private CustomLabel CreateMessageLabel(string textKey) {
            return new CustomLabel {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Margin = new Thickness(10, 10, 10, 10),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Translate(textKey)
            };
        }

        private CustomLabel CreateCaptionLabel(string text, LayoutOptions verticalOptions) {
            return new CustomLabel {
                VerticalOptions = verticalOptions,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = text,
                TextColor = (Color)FindResource("labelTextColor")
            };
        }

        /// <summary>
        /// Without a colour path the label takes the fixed labelTextColor resource; LastInvoiceDate
        /// and ElapsedDaysLastInvoice pass null and so never change colour.
        /// </summary>
        private CustomLabel CreateValueLabel(string path, string stringFormat, string textColorPath, LayoutOptions verticalOptions) {
            var label = new CustomLabel {
                VerticalOptions = verticalOptions,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
            if (textColorPath != null) {
                label.SetBinding(Label.TextColorProperty, textColorPath);
            } else {
                label.TextColor = (Color)FindResource("labelTextColor");
            }
            return label;
        }

        private CustomLabel CreateHeaderLabel(string textKey) {
            return new CustomLabel {
                Text = Translate(textKey),
                Margin = new Thickness(0),
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = (Color)FindResource("labelTextColor"),
                FontSize = new OnIdiom<double> { Phone = 10d, Tablet = 12d, Desktop = 12d }
            };
        }

        /// <summary>
        /// Calls the translate extension directly with a null service provider, so the text is
        /// fixed when the label is built.
        /// </summary>
        private static string Translate(string key) {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        /// <summary>
        /// A key in the page's own resources wins over the same key in the application's.
        /// </summary>
        private object FindResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value)) {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
