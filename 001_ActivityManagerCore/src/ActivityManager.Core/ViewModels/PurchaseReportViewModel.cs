/*
 * Builds a purchase report for the selected job's customer. It loads sales rows from the
 * customer's cached data or from the API, then folds them into year-to-date and month totals,
 * quarterly unit counts per product group and product, and a twelve-month OxyPlot bar chart that
 * compares each month with the same month a year earlier. ViewAppearing starts the flow by calling
 * UpdateList, which calls MapPurchaseReport, which uses MapIcon and CreateBarChart. UpdateList
 * then copies the results into bindable properties, whose setters turn negative figures red. The
 * comment typed on the page is written back to the customer by SaveJob, which runs from the save
 * button, from the action bar timer and, unless skipped, when the view disappears. The _saving
 * flag keeps two saves from overlapping, and the toasts SaveJob shows are configured in
 * ViewAppearing.
 */
using Acr.UserDialogs;
using ActivityManager.Core.Constants;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.ClientService;
using ActivityManager.Core.Models.CommandBinding;
using ActivityManager.Core.Models.PurchaseReport;
using ActivityManager.Core.ViewModels.Base;
using MvvmCross.Commands;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Legends;
using OxyPlot.Series;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;

namespace ActivityManager.Core.ViewModels
{
    public partial class PurchaseReportViewModel : ActivityBaseViewModel
    {
        /// <summary>
        /// Wraps SaveJob. A parameter of false suppresses the success toast, and any other value,
        /// including null or a non-bool, shows it.
        /// </summary>
        public IMvxAsyncCommand<object> SaveCommand { get; private set; }
        /// <summary>
        /// Set while SaveJob is persisting, so a second save that starts meanwhile takes the
        /// failure branch instead of running twice.
        /// </summary>
        private bool _saving;
        /// <summary>
        /// Backing value for ActionBarTimerCompleted. Setting the property to true starts a save,
        /// and no change notification is raised for it.
        /// </summary>
        private bool _actionBarTimerCompleted;
        /// <summary>
        /// Set to true on every ViewAppearing and exposed for binding.
        /// </summary>
        private bool _actionBarTimerInit;

        /// <summary>
        /// Starts empty and is only ever replaced whole, by UpdateList and ViewDisappearing, so
        /// every change goes through the setter that also notifies the height.
        /// </summary>
        private ObservableCollection<PurchaseReportPresentationModel> displayedPurchaseReportList = new ObservableCollection<PurchaseReportPresentationModel>();
        private PurchaseReportPresentationModel selectedItem;
        private PlotModel barGraphModel;
        private bool accordionDefaultOpen;
        private bool loadingVisible;
        private bool noRollingSalesVisible;
        private bool rollingSalesVisible;
        private bool scrollBack;
        private double _purchasesPriorYTD;
        private double _purchasesYTD;
        private double _purchasesYTDDelta;
        private double _purchasesPriorMonth;
        private double _purchasesCurrentMonth;
        private double _purchasesMonthDelta;
        private DateTime _lastInvoiceDate;
        private int _elapsedDaysLastInvoice;
        private string _commentText;
        private PlotController _barGraphController;

        public ObservableCollection<PurchaseReportPresentationModel> DisplayedPurchaseReportList
        {
            get => displayedPurchaseReportList;
            // Also raises PurchaseReportListViewHeight, because that height is computed from this
            // collection and has no setter of its own.
            set
            {
                displayedPurchaseReportList = value;
                RaisePropertyChanged(() => DisplayedPurchaseReportList);
                RaisePropertyChanged(() => PurchaseReportListViewHeight);
            }
        }

        public PurchaseReportPresentationModel SelectedItem
        {
            get => selectedItem;
            set
            {
                selectedItem = value;
                RaisePropertyChanged(() => SelectedItem);
            }
        }

        /// <summary>
        /// Height for the list view, computed on each read: 50 per group row plus 10, and, when
        /// rows open by default, 25 per visible product line plus another 10. For example, 3 groups
        /// with 7 visible items give 160 collapsed, or 160 + 185 = 345 expanded. A null list gives
        /// 0.
        /// </summary>
        public int PurchaseReportListViewHeight
        {
            get
            {
                int height = 0;
                if (displayedPurchaseReportList != null)
                {
                    height = 50 * displayedPurchaseReportList.Count + 10;
                    if (AccordionDefaultOpen)
                        height += 25 * displayedPurchaseReportList.Sum(x => x.VolumeSoldList.Count(y => y.IsVisible)) + 10;
                }
                return height;
            }
        }

        public PlotModel BarGraphModel
        {
            get => barGraphModel;
            set
            {
                barGraphModel = value;
                RaisePropertyChanged(() => BarGraphModel);
            }
        }

        public bool AccordionDefaultOpen
        {
            get => accordionDefaultOpen;
            set
            {
                accordionDefaultOpen = value;
                RaisePropertyChanged(() => AccordionDefaultOpen);
            }
        }

        public bool LoadingVisible
        {
            get => loadingVisible;
            set
            {
                loadingVisible = value;
                RaisePropertyChanged(() => LoadingVisible);
            }
        }

        public bool NoRollingSalesVisible
        {
            get => noRollingSalesVisible;
            set
            {
                noRollingSalesVisible = value;
                RaisePropertyChanged(() => NoRollingSalesVisible);
            }
        }

        public bool RollingSalesVisible
        {
            get => rollingSalesVisible;
            set
            {
                rollingSalesVisible = value;
                RaisePropertyChanged(() => RollingSalesVisible);
            }
        }

        public bool ScrollBack
        {
            get => scrollBack;
            set
            {
                scrollBack = value;
                RaisePropertyChanged(() => ScrollBack);
            }
        }

        /// <summary>
        /// Each of the six purchase figures picks its label colour before raising its own change.
        /// Below zero the colour is red; zero and above use the app's labelTextColor resource. The
        /// resource lookup casts directly, so it needs Application.Current and that key to be
        /// present.
        /// </summary>
        public double PurchasesPriorYTD
        {
            get => _purchasesPriorYTD;
            set
            {
                _purchasesPriorYTD = value;
                if (value < 0)
                {
                    PurchasesPriorYTDLabelTextColor = Xamarin.Forms.Color.Red;
                }
                else
                {
                    PurchasesPriorYTDLabelTextColor = (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["labelTextColor"];
                }
                RaisePropertyChanged(() => PurchasesPriorYTD);
            }
        }

        private Xamarin.Forms.Color _purchasesPriorYTDLabelTextColor;
        public Xamarin.Forms.Color PurchasesPriorYTDLabelTextColor
        {
            get => _purchasesPriorYTDLabelTextColor;
            set
            {
                _purchasesPriorYTDLabelTextColor = value;
                RaisePropertyChanged(() => PurchasesPriorYTDLabelTextColor);
            }
        }

        public double PurchasesYTD
        {
            get => _purchasesYTD;
            set
            {
                _purchasesYTD = value;
                if (value < 0)
                {
                    PurchasesYTDLabelTextColor = Xamarin.Forms.Color.Red;
                }
                else
                {
                    PurchasesYTDLabelTextColor = (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["labelTextColor"];
                }
                RaisePropertyChanged(() => PurchasesYTD);
            }
        }

        private Xamarin.Forms.Color _purchasesYTDLabelTextColor;
        public Xamarin.Forms.Color PurchasesYTDLabelTextColor
        {
            get => _purchasesYTDLabelTextColor;
            set
            {
                _purchasesYTDLabelTextColor = value;
                RaisePropertyChanged(() => PurchasesYTDLabelTextColor);
            }
        }

        /// <summary>
        /// The delta is this year's total minus last year's. For example, 800 against 1000 gives
        /// -200, which turns the label red.
        /// </summary>
        public double PurchasesYTDDelta
        {
            get => _purchasesYTDDelta;
            set
            {
                _purchasesYTDDelta = value;
                if (value < 0)
                {
                    PurchasesYTDDeltaLabelTextColor = Xamarin.Forms.Color.Red;
                }
                else
                {
                    PurchasesYTDDeltaLabelTextColor = (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["labelTextColor"];
                }
                RaisePropertyChanged(() => PurchasesYTDDelta);
            }
        }

        private Xamarin.Forms.Color _purchasesYTDDeltaLabelTextColor;
        public Xamarin.Forms.Color PurchasesYTDDeltaLabelTextColor
        {
            get => _purchasesYTDDeltaLabelTextColor;
            set
            {
                _purchasesYTDDeltaLabelTextColor = value;
                RaisePropertyChanged(() => PurchasesYTDDeltaLabelTextColor);
            }
        }

        public double PurchasesPriorMonth
        {
            get => _purchasesPriorMonth;
            set
            {
                _purchasesPriorMonth = value;
                if (value < 0)
                {
                    PurchasesPriorMonthLabelTextColor = Xamarin.Forms.Color.Red;
                }
                else
                {
                    PurchasesPriorMonthLabelTextColor = (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["labelTextColor"];
                }
                RaisePropertyChanged(() => PurchasesPriorMonth);
            }
        }

        private Xamarin.Forms.Color _purchasesPriorMonthLabelTextColor;
        public Xamarin.Forms.Color PurchasesPriorMonthLabelTextColor
        {
            get => _purchasesPriorMonthLabelTextColor;
            set
            {
                _purchasesPriorMonthLabelTextColor = value;
                RaisePropertyChanged(() => PurchasesPriorMonthLabelTextColor);
            }
        }

        public double PurchasesCurrentMonth
        {
            get => _purchasesCurrentMonth;
            set
            {
                _purchasesCurrentMonth = value;
                if (value < 0)
                {
                    PurchasesCurrentMonthLabelTextColor = Xamarin.Forms.Color.Red;
                }
                else
                {
                    PurchasesCurrentMonthLabelTextColor = (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["labelTextColor"];
                }
                RaisePropertyChanged(() => PurchasesCurrentMonth);
            }
        }

        private Xamarin.Forms.Color _purchasesCurrentMonthLabelTextColor;
        public Xamarin.Forms.Color PurchasesCurrentMonthLabelTextColor
        {
            get => _purchasesCurrentMonthLabelTextColor;
            set
            {
                _purchasesCurrentMonthLabelTextColor = value;
                RaisePropertyChanged(() => PurchasesCurrentMonthLabelTextColor);
            }
        }

        /// <summary>
        /// The month delta is current minus prior month. For example, 1200 against 1500 gives -300
        /// and a red label, while 0 keeps the normal colour.
        /// </summary>
        public double PurchasesMonthDelta
        {
            get => _purchasesMonthDelta;
            set
            {
                _purchasesMonthDelta = value;
                if (value < 0)
                {
                    PurchasesMonthDeltaLabelTextColor = Xamarin.Forms.Color.Red;
                }
                else
                {
                    PurchasesMonthDeltaLabelTextColor = (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["labelTextColor"];
                }
                RaisePropertyChanged(() => PurchasesMonthDelta);
            }
        }

        private Xamarin.Forms.Color _purchasesMonthDeltaLabelTextColor;
        public Xamarin.Forms.Color PurchasesMonthDeltaLabelTextColor
        {
            get => _purchasesMonthDeltaLabelTextColor;
            set
            {
                _purchasesMonthDeltaLabelTextColor = value;
                RaisePropertyChanged(() => PurchasesMonthDeltaLabelTextColor);
            }
        }

        public DateTime LastInvoiceDate
        {
            get => _lastInvoiceDate;
            set
            {
                _lastInvoiceDate = value;
                RaisePropertyChanged(() => LastInvoiceDate);
            }
        }

        public int ElapsedDaysLastInvoice
        {
            get => _elapsedDaysLastInvoice;
            set
            {
                _elapsedDaysLastInvoice = value;
                RaisePropertyChanged(() => ElapsedDaysLastInvoice);
            }
        }

        public string CommentText
        {
            get => _commentText;
            set
            {
                _commentText = value;
                RaisePropertyChanged(() => CommentText);
            }
        }

        /// <summary>
        /// Setting true launches SaveCommand with false on a thread-pool task that is not awaited,
        /// so the setter returns at once and no success toast is shown. Setting false only stores
        /// the value.
        /// </summary>
        public bool ActionBarTimerCompleted
        {
            get => _actionBarTimerCompleted;
            set
            {
                _actionBarTimerCompleted = value;

                if (value)
                {
                    Task.Run(async () =>
                    {
                        await SaveCommand.ExecuteAsync(false);
                    }).ConfigureAwait(false);
                }
            }
        }

        public bool ActionBarTimerInit
        {
            get => _actionBarTimerInit;
            set
            {
                _actionBarTimerInit = value;
                RaisePropertyChanged(() => ActionBarTimerInit);
            }
        }

        /// <summary>
        /// UpdateList replaces this with a controller whose input bindings have all been removed
        /// with UnbindAll, so the chart does not react to pan, zoom or tracker gestures.
        /// </summary>
        public PlotController BarGraphController
        {
            get => _barGraphController;
            set
            {
                _barGraphController = value;
                RaisePropertyChanged(() => BarGraphController);
            }
        }

        public PurchaseReportViewModel()
        {
            // Whether there is a page to go back or forward to is read once here. The arrow
            // buttons' targets and enabled state therefore reflect the menu as it was at
            // construction time.
            var nextViewModelEmpty = string.IsNullOrEmpty(MenuViewModel.NextViewModel);
            var previousViewModelEmpty = string.IsNullOrEmpty(MenuViewModel.PreviousViewModel);

            SaveCommand = new MvxAsyncCommand<object>(SaveJob);

            // Five bottom buttons: back, save, a disabled add button with no command, submit from
            // the base class, and forward. The arrows pass the previous or next view model name to
            // the menu's navigate command and are disabled when that name is null or empty.
            BottomButtons = new ObservableCollection<CommandButton>
            {
                new CommandButton
                {
                    Location = LocationEnum.Left,
                    Icon = FontAwesomeIcon.AngleLeft,
                    Command = MenuViewModel.NavigateCommand,
                    CommandParameter = MenuViewModel.PreviousViewModel,
                    Disabled = previousViewModelEmpty
                },
                new CommandButton
                {
                    Location = LocationEnum.MidLeft,
                    Icon = FontAwesomeIcon.Save,
                    Command = SaveCommand,
                },
                new CommandButton
                {
                    Location = LocationEnum.Center,
                    Icon = FontAwesomeIcon.Plus,
                    Disabled = true
                },
                new CommandButton
                {
                    Location = LocationEnum.MidRight,
                    Icon = FontAwesomeIcon.Submit,
                    Command = SubmitCommand,
                },
                new CommandButton
                {
                    Location = LocationEnum.Right,
                    Command = MenuViewModel.NavigateCommand,
                    CommandParameter = MenuViewModel.NextViewModel,
                    Icon = FontAwesomeIcon.AngleRight,
                    Disabled = nextViewModelEmpty
                }
            };
        }

        /// <summary>
        /// Shows the busy dialog and hides both result panels before loading, so results from an
        /// earlier visit are not shown while UpdateList runs. Because the method is async void, its
        /// caller does not wait for the load to finish.
        /// </summary>
        public override async void ViewAppearing()
        {
            base.ViewAppearing();

            UserDialogs.Instance.ShowLoading(WorkingTranslated);
            LoadingVisible = true;
            NoRollingSalesVisible = false;
            RollingSalesVisible = false;

            // Toast setup
            SuccessToast = new ToastConfig(PageSavedTranslated);
            SuccessToast.SetBackgroundColor(ColorConstants.ToastSuccess);
            SuccessToast.Position = ToastPosition.Bottom;
            // The success toast closes after 1000 milliseconds, while the failure toast keeps the
            // library's default duration.
            SuccessToast.SetDuration(1000);
            FailToast = new ToastConfig(ErrorSavingPageTranslated);
            FailToast.SetBackgroundColor(ColorConstants.ToastFail);
            FailToast.Position = ToastPosition.Bottom;

            ActionBarTimerInit = true;

            // Without a selected job there is no dealer or customer to report on, so loading stops
            // once the busy dialog is closed.
            if (SelectedJob == null)
            {
                Log.Error("Failed getting the selected job");
                UserDialogs.Instance.HideLoading();
                return;
            }

            // The busy dialog stays up until the totals, list and chart have been assigned.
            await UpdateList();

            UserDialogs.Instance.HideLoading();
        }

        public override void ViewDisappearing()
        {
            base.ViewDisappearing();

            // Replacing the list with an empty one as the page leaves also notifies the height.
            // The next visit therefore starts empty until UpdateList fills the list again.
            DisplayedPurchaseReportList = new ObservableCollection<PurchaseReportPresentationModel>();
        }

        /// <summary>
        /// On leaving, saves without a toast unless ShouldSave was cleared, then sets it back to
        /// true. Clearing it therefore skips exactly one automatic save.
        /// </summary>
        public async override void ViewDisappeared()
        {
            base.ViewDisappeared();

            if (ShouldSave)
            {
                await SaveJob(false);
            }
            ShouldSave = true;
        }

        /// <summary>
        /// Fills the page for SelectedJob's customer, choosing the empty-state panel or the report
        /// panel depending on whether any sales rows are found.
        /// </summary>
        private async Task UpdateList()
        {
            // Reset first, so a missing client configuration leaves rows closed rather than
            // keeping the previous value.
            AccordionDefaultOpen = false;

            var clientSetting = await _sharedVariables.GetClientConfig();

            if (clientSetting != null)
            {
                AccordionDefaultOpen = clientSetting.AccordionDefaultOpen;
            }

            ObservableCollection<PurchaseReportPresentationModel> newModelList = new ObservableCollection<PurchaseReportPresentationModel>();

            // With no customer there is nothing to look up, so only the empty-state panel is
            // shown.
            if (SelectedJob.Customer != null)
            {
                var salesDataList = SelectedJob.Customer.SalesDatas;

                // The sales data cached on the customer is used first. The API is called only when
                // that list is null or empty.
                if (salesDataList == null || !salesDataList.Any())
                    salesDataList = await _apiService.GetPurchaseReportSalesData(SelectedJob.Dealer.DealerId, SelectedJob.Customer.CustomerId, true);

                // If neither source yields any rows, the loader is hidden and the empty-state
                // panel is shown.
                if (salesDataList != null && salesDataList.Any())
                {
                    var purchaseReport = await MapPurchaseReport(salesDataList, SelectedJob.Dealer.DealerId, SelectedJob.Customer.CustomerId);

                    // The chart and the comment are assigned before the identifier check, so they
                    // are in place even on the early return below.
                    BarGraphModel = purchaseReport.BarChartGraph;
                    BarGraphController = new PlotController();
                    BarGraphController.UnbindAll();

                    CommentText = SelectedJob.Customer.PurchaseReportComment;
                    // Both identifiers come straight from the job's dealer and customer, because
                    // MapPurchaseReport copies its arguments into the model. When both are zero
                    // the method returns here, so the totals, list and panel flags below are not
                    // set.
                    if (purchaseReport.CustomerId == 0 && purchaseReport.DealershipId == 0)
                    {
                        Log.Information("Purchase Report has no data for that dealer / customer combo");
                        return;
                    }
                    else
                    {
                        // Each assignment goes through a setter that also recolours its label when
                        // the value is negative.
                        PurchasesPriorYTD = purchaseReport.PurchasesPriorYTD;
                        PurchasesYTD = purchaseReport.PurchasesYTD;
                        PurchasesYTDDelta = purchaseReport.PurchasesYTDDelta;
                        PurchasesPriorMonth = purchaseReport.PurchasesPriorMonth;
                        PurchasesCurrentMonth = purchaseReport.PurchasesCurrentMonth;
                        PurchasesMonthDelta = purchaseReport.PurchasesMonthDelta;
                        LastInvoiceDate = purchaseReport.LastInvoiceDate;
                        ElapsedDaysLastInvoice = purchaseReport.ElapsedDaysLastInvoice;

                        // Adds one presentation row per product group, carrying its quarterly
                        // units, prior-year units and product lines. Each row opens or closes by
                        // default according to AccordionDefaultOpen and is tinted with
                        // labelTextColor converted to a System.Drawing.Color.
                        foreach (var volumeSold in purchaseReport.VolumeSolds)
                        {
                            var newModel = new PurchaseReportPresentationModel(volumeSold.Description, volumeSold.Q1, volumeSold.Q2, volumeSold.Q3,
                                volumeSold.Q4, volumeSold.SalesPreviousYear, volumeSold.Items, (Color)(Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["labelTextColor"],
                                AccordionDefaultOpen, volumeSold.Icon);
                            newModelList.Add(newModel);
                        }
                    }

                    // Assigning the new list whole raises the list and height notifications once,
                    // rather than once per added row.
                    DisplayedPurchaseReportList = newModelList;
                    // Exactly one of the two panels ends up visible, chosen by whether the new
                    // list has any rows.
                    NoRollingSalesVisible = (DisplayedPurchaseReportList == null || !(DisplayedPurchaseReportList.Count > 0));
                    RollingSalesVisible = !NoRollingSalesVisible;
                }
                else
                {
                    LoadingVisible = false;
                    NoRollingSalesVisible = true;
                }
            }
            else
            {
                NoRollingSalesVisible = true;
                RollingSalesVisible = false;
            }

            // Reached on every path except the early returns, so the loading indicator is hidden
            // after the panel flags are set.
            LoadingVisible = false;
        }

        /// <summary>
        /// Turns raw sales rows into a report. Every window is a calendar range built from
        /// DateTime.UtcNow, with an inclusive start and an exclusive end. Money figures sum
        /// SalesValue, while quarterly and prior-year figures sum Units. A null or empty list
        /// returns a new PurchaseReportModel with no chart.
        /// </summary>
        public async Task<PurchaseReportModel> MapPurchaseReport(List<SalesDataModel> items, int dealershipId, int customerId)
        {
            if (items == null || !items.Any())
            {
                return await Task.FromResult(new PurchaseReportModel());
            }

            // Year to date covers every row dated on or after 1 January of the current UTC year,
            // with no upper bound, so rows dated later in the year are included too.
            var salesYTD = items.Where(x => x.PeriodDate >= new DateTime(DateTime.UtcNow.Year, 1, 1))
              .Sum(y => y.SalesValue);

            // Prior year to date runs from 1 January of last year up to the first day of the month
            // after the current month, a year back, so the whole of that month is counted. If
            // today is in March of year Y, this covers January through March of Y-1.
            var salesPriorYTD = items.Where(x => x.PeriodDate >= new DateTime(DateTime.UtcNow.Year, 1, 1).AddYears(-1) &&
            x.PeriodDate < new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1).AddYears(-1).AddMonths(1))
              .Sum(y => y.SalesValue);

            var salesYTDDelta = salesYTD - salesPriorYTD;

            // Covers the current calendar month, from its first day up to the first day of next
            // month.
            var salesCurrent = items.Where(x => x.PeriodDate >= new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1) &&
            x.PeriodDate < new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1).AddMonths(1))
              .Sum(y => y.SalesValue);

            // Covers the previous calendar month. In January, AddMonths(-1) rolls back to December
            // of the previous year, so the DateTime arithmetic handles the year boundary.
            var salesPrior = items.Where(x => x.PeriodDate >= new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1).AddMonths(-1) &&
            x.PeriodDate < new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1))
              .Sum(y => y.SalesValue);

            var salesPriorDelta = salesCurrent - salesPrior;

            // Latest invoice date across all rows. Max would throw on an empty sequence, but the
            // early return above rules that out.
            var lastInvoiceDate = items.Max(x => x.LastInvoiceDate);

            // Whole days since the last invoice, rounded up: 2.1 days becomes 3, and exactly 48
            // hours gives 2.
            var elapsedDaysLastInvoice = (int)Math.Ceiling((DateTime.UtcNow - lastInvoiceDate).TotalDays);


            var volumeSoldList = new List<VolumeSoldModel>();

            // Rows are grouped by product group here and, inside each group, by product below.
            // Each VolumeSoldModel therefore holds its products' lines in the same quarterly
            // layout.
            var volumeGroups = items.GroupBy(x => x.ProductGroup).ToList();

            foreach (var volumeGroup in volumeGroups)
            {
                // Quarters are fixed calendar quarters of the current UTC year: January to March,
                // April to June, July to September and October to December. Each starts on the
                // first day and ends before the first day three months later. Quarters that have
                // not begun sum to zero.
                var volumeSoldSum1Q = volumeGroup.Where(x => x.PeriodDate >= new DateTime(DateTime.UtcNow.Year, 1, 1) &&
                x.PeriodDate < new DateTime(DateTime.UtcNow.Year, 1, 1).AddMonths(3)).Sum(x => x.Units);
                var volumeSoldSum2Q = volumeGroup.Where(x => x.PeriodDate >= new DateTime(DateTime.UtcNow.Year, 4, 1) &&
                x.PeriodDate < new DateTime(DateTime.UtcNow.Year, 4, 1).AddMonths(3)).Sum(x => x.Units);
                var volumeSoldSum3Q = volumeGroup.Where(x => x.PeriodDate >= new DateTime(DateTime.UtcNow.Year, 7, 1) &&
                x.PeriodDate < new DateTime(DateTime.UtcNow.Year, 7, 1).AddMonths(3)).Sum(x => x.Units);
                var volumeSoldSum4Q = volumeGroup.Where(x => x.PeriodDate >= new DateTime(DateTime.UtcNow.Year, 10, 1) &&
                x.PeriodDate < new DateTime(DateTime.UtcNow.Year, 10, 1).AddMonths(3)).Sum(x => x.Units);
                // The previous-year window covers the whole of last calendar year, unlike the
                // prior year-to-date sales window above.
                var volumeSoldSumPrevYear = volumeGroup.Where(x => x.PeriodDate >= new DateTime(DateTime.UtcNow.Year, 1, 1).AddYears(-1) &&
                x.PeriodDate < new DateTime(DateTime.UtcNow.Year, 1, 1)).Sum(x => x.Units);

                var volumeSoldItems = new List<VolumeSoldItem>();

                var itemGroups = volumeGroup.GroupBy(x => x.Product).ToList();

                foreach (var itemGroup in itemGroups)
                {
                    var itemSoldSum1Q = itemGroup.Where(x => x.PeriodDate >= new DateTime(DateTime.UtcNow.Year, 1, 1) &&
                    x.PeriodDate < new DateTime(DateTime.UtcNow.Year, 1, 1).AddMonths(3)).Sum(x => x.Units);
                    var itemSoldSum2Q = itemGroup.Where(x => x.PeriodDate >= new DateTime(DateTime.UtcNow.Year, 4, 1) &&
                    x.PeriodDate < new DateTime(DateTime.UtcNow.Year, 4, 1).AddMonths(3)).Sum(x => x.Units);
                    var itemSoldSum3Q = itemGroup.Where(x => x.PeriodDate >= new DateTime(DateTime.UtcNow.Year, 7, 1) &&
                    x.PeriodDate < new DateTime(DateTime.UtcNow.Year, 7, 1).AddMonths(3)).Sum(x => x.Units);
                    var itemSoldSum4Q = itemGroup.Where(x => x.PeriodDate >= new DateTime(DateTime.UtcNow.Year, 10, 1) &&
                    x.PeriodDate < new DateTime(DateTime.UtcNow.Year, 10, 1).AddMonths(3)).Sum(x => x.Units);
                    var itemSoldSumPrevYear = itemGroup.Where(x => x.PeriodDate >= new DateTime(DateTime.UtcNow.Year, 1, 1).AddYears(-1) &&
                    x.PeriodDate < new DateTime(DateTime.UtcNow.Year, 1, 1)).Sum(x => x.Units);

                    // Every product line starts visible, so every line counts toward the expanded
                    // list height.
                    volumeSoldItems.Add(new VolumeSoldItem
                    {
                        Description = itemGroup.Key,
                        IsVisible = true,
                        Q1 = itemSoldSum1Q,
                        Q2 = itemSoldSum2Q,
                        Q3 = itemSoldSum3Q,
                        Q4 = itemSoldSum4Q,
                        SalesPreviousYear = itemSoldSumPrevYear
                    });
                }

                // The group name picks the icon, using the matching rules in MapIcon.
                var icon = MapIcon(volumeGroup.Key);

                volumeSoldList.Add(new VolumeSoldModel
                {
                    Description = volumeGroup.Key,
                    Icon = icon,
                    Q1 = volumeSoldSum1Q,
                    Q2 = volumeSoldSum2Q,
                    Q3 = volumeSoldSum3Q,
                    Q4 = volumeSoldSum4Q,
                    SalesPreviousYear = volumeSoldSumPrevYear,
                    Items = volumeSoldItems
                });
            }

            // The customer and dealership identifiers are copied from the arguments, not taken
            // from the rows. The chart is built unstacked with an empty title from the same full
            // row list.
            var model = new PurchaseReportModel
            {
                CustomerId = customerId,
                DealershipId = dealershipId,
                MarketId = 1,
                PurchasesPriorYTD = salesPriorYTD,
                PurchasesYTD = salesYTD,
                PurchasesYTDDelta = salesYTDDelta,
                PurchasesPriorMonth = salesPrior,
                PurchasesCurrentMonth = salesCurrent,
                PurchasesMonthDelta = salesPriorDelta,
                LastInvoiceDate = lastInvoiceDate,
                ElapsedDaysLastInvoice = elapsedDaysLastInvoice,
                VolumeSolds = volumeSoldList,
                BarChartGraph = await CreateBarChart(false, "", items)
            };

            return await Task.FromResult(model);
        }

        /// <summary>
        /// Matches the group name case-insensitively after ToLowerInvariant, accepting each name
        /// with or without a trailing parts word. Any unmatched name, including spacing or spelling
        /// variants, falls back to the same icon as fast mechanical. A null name throws
        /// NullReferenceException at the ToLowerInvariant call.
        /// </summary>
        private FontAwesomeIcon MapIcon(string productGroup)
        {
            switch (productGroup.ToLowerInvariant())
            {
                case "fast mechanical":
                case "fast mechanical parts":
                    {
                        return FontAwesomeIcon.Filter;
                    }
                case "medium mechanical":
                case "medium mechanical parts":
                    {
                        return FontAwesomeIcon.CarBattery;
                    }
                case "slow mechanical":
                case "slow mechanical parts":
                    {
                        return FontAwesomeIcon.EngineWarning;
                    }
                case "body":
                case "body parts":
                    {
                        return FontAwesomeIcon.CarSide;
                    }
                case "other":
                    {
                        return FontAwesomeIcon.Cogs;
                    }
                default:
                    return FontAwesomeIcon.Filter;
            }
        }

        /// <summary>
        /// Builds a twelve-bar comparison chart in the app's label colour. A gray series shows the
        /// same months a year earlier, and a green series shows the last twelve months including
        /// the current one. Unlike MapPurchaseReport, the bars bucket rows by LastInvoiceDate
        /// rather than PeriodDate.
        /// </summary>
        private async Task<PlotModel> CreateBarChart(bool stacked, string title, List<SalesDataModel> items)
        {
            var labelTextColor = (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["labelTextColor"];
            // OxyPlot uses its own colour type, so the Xamarin colour is converted through its hex
            // string.
            var colorsTextColor = OxyColor.Parse(labelTextColor.ToHex());

            //LEGEND
            var legend = new Legend
            {
                LegendTitleColor = colorsTextColor,
                LegendTextColor = colorsTextColor,
                LegendPlacement = LegendPlacement.Outside,
                LegendPosition = LegendPosition.BottomCenter,
                LegendOrientation = LegendOrientation.Horizontal,
                LegendBorderThickness = 0
            };

            // The title is whatever the caller passes, and MapPurchaseReport passes an empty
            // string.
            var plotModel = new PlotModel
            {
                Title = title,
                PlotAreaBorderColor = colorsTextColor,
                TitleColor = colorsTextColor
            };

            plotModel.Legends.Add(legend);


            // Labels run from eleven months ago to the current month (i - 12 gives offsets -11 to
            // 0), in the same order as the bars added below. They use the local DateTime.Now and
            // the current culture's month abbreviations.
            var dates = Enumerable.Range(1, 12).Select(i => DateTime.Now.AddMonths(i - 12));
            var monthList = dates.Select(date => date.ToString("MMM"));

            BarSeries barseries1;

            // The bar labels use the "{0:C0}" format, which prints currency with no decimals in
            // the current culture. The series titles are fetched from the translation service by
            // key.
            barseries1 = new BarSeries
            {
                Title = await _translationService.GetString("PriorRolling12Months", "Prior Rolling 12 months"),

                IsStacked = stacked,
                StrokeColor = colorsTextColor,
                StrokeThickness = 1,
                LabelPlacement = LabelPlacement.Inside,
                LabelMargin = 10,
                LabelFormatString = "{0:C0}",
                FillColor = OxyColors.Gray,
                TextColor = colorsTextColor
            };

            BarSeries barseries2;

            barseries2 = new BarSeries
            {
                Title = await _translationService.GetString("Rolling12Months", "Rolling 12 months"),
                IsStacked = stacked,
                StrokeColor = colorsTextColor,
                StrokeThickness = 1,
                LabelPlacement = LabelPlacement.Middle,
                LabelMargin = 10,
                LabelFormatString = "{0:C0}",
                FillColor = OxyColors.Green,
                TextColor = colorsTextColor
            };

            // Counts down from 11 to 0 so the oldest month's bar is added first, matching the
            // label order. When monthAgo is 11, the current bar covers one calendar month starting
            // 11 months before the first of this month, and the prior bar covers the same span a
            // year earlier.
            int monthAgo = 11;
            while (monthAgo >= 0)
            {
                var salesCurrent = items.Where(x => x.LastInvoiceDate >= new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1).AddMonths(-monthAgo) &&
                x.LastInvoiceDate < new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1).AddMonths(-monthAgo + 1))
              .Sum(y => y.SalesValue);

                var salesPrior = items.Where(x => x.LastInvoiceDate >= new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1).AddYears(-1).AddMonths(-monthAgo) &&
                x.LastInvoiceDate < new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1).AddYears(-1).AddMonths(-monthAgo + 1))
                  .Sum(y => y.SalesValue);

                // Both series get exactly one item per pass, so their indexes line up with the
                // twelve category labels.
                barseries1.Items.Add(new BarItem
                {
                    Value = salesPrior
                });

                barseries2.Items.Add(new BarItem
                {
                    Value = salesCurrent
                });

                monthAgo--;
            }

            var categoryAxis = new CategoryAxis();
            // The position helpers test the runtime type, so passing a BarSeries puts the
            // categories at the bottom and the values on the left.
            categoryAxis.Position = CategoryAxisPosition(barseries1);            //CATEGORY AXIS
            categoryAxis.TextColor = colorsTextColor;
            categoryAxis.AxislineColor = colorsTextColor;
            categoryAxis.TicklineColor = colorsTextColor;
            categoryAxis.TitleColor = colorsTextColor;
            categoryAxis.MajorGridlineColor = colorsTextColor;
            categoryAxis.ExtraGridlineColor = colorsTextColor;
            categoryAxis.MinorGridlineColor = colorsTextColor;
            categoryAxis.MinorTicklineColor = colorsTextColor;

            foreach (var month in monthList)
            {
                categoryAxis.Labels.Add(month);
            }

            // Tick labels are currency without decimals. MaximumPadding 0.06 leaves 6 percent of
            // the range as headroom above the tallest bar.
            var linearAxisSales = new LinearAxis
            {
                Position = ValueAxisPosition(barseries1),                Title = await _translationService.GetString("InvoiceValue", "Invoice Value"),
                LabelFormatter = s => string.Format("{0:C0}", s),

                TextColor = colorsTextColor,
                TicklineColor = colorsTextColor,
                TitleColor = colorsTextColor,
                MajorGridlineColor = colorsTextColor,
                ExtraGridlineColor = colorsTextColor,
                MinorGridlineColor = colorsTextColor,
                AxislineColor = colorsTextColor,
                MinorTicklineColor = colorsTextColor,
                MinimumPadding = 0, // To keep top of serie bar aligned with top of it category label
                MaximumPadding = 0.06
            };

            plotModel.Series.Add(barseries1);
            plotModel.Series.Add(barseries2);

            plotModel.Axes.Add(categoryAxis);
            plotModel.Axes.Add(linearAxisSales);

            return plotModel;
        }

        /// <summary>
        /// Only the exact BarSeries type matches, so a subclass or any other series gets the
        /// opposite layout. ValueAxisPosition mirrors this, so the two axes never share a side.
        /// </summary>
        private AxisPosition CategoryAxisPosition(object series)
        {
            if (series.GetType() == typeof(BarSeries))
                return AxisPosition.Bottom;

            return AxisPosition.Left;
        }

        private AxisPosition ValueAxisPosition(object series)
        {
            if (series.GetType() == typeof(BarSeries))
                return AxisPosition.Left;

            return AxisPosition.Bottom;
        }

        /// <summary>
        /// Copies the typed comment into the customer, persists the job through the shared
        /// variables, then requests a server save. A missing job and a save already in progress
        /// both take the failure branch and show the failure toast.
        /// </summary>
        private async Task SaveJob(object arg)
        {
            if (SelectedJob != null && !_saving)
            {
                _saving = true;
                // With no customer, the null-conditional assignment drops the comment, but the job
                // is still saved.
                SelectedJob.Customer?.PurchaseReportComment = CommentText;
                await _sharedVariables.UpdateJob(SelectedJob, false);
                ServerSave("PurchaseReportViewModel: SaveJob");
                _saving = false;
                // Only an explicit bool false hides the success toast. The save button passes no
                // parameter, so it shows the toast, while the timer and ViewDisappeared pass
                // false.
                if (!(arg is bool showdialog) || showdialog)
                {
                    UserDialogs.Instance.Toast(SuccessToast);
                }
            }
            else
            {
                UserDialogs.Instance.Toast(FailToast);
            }
        }
    }
}
