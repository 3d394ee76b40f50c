/*
 * Drives a day-by-day job list. When the view appears it loads translated strings; when online it
 * checks the app version, pushes pending work to the server and then reloads jobs, and when
 * offline it reloads straight away. UpdateUi fetches all jobs and keeps the incomplete ones in
 * Jobs. It picks today, or the latest earlier day that has jobs, as SelectedDate and fills
 * DisplayedJobs; each item gets a pass/fail/let chart built from its stored answers. The arrow
 * commands and swipes step SelectedDate to the nearest earlier or later day with jobs, and they
 * grey out an arrow when nothing lies beyond it. Background downloads of notes, activities,
 * brands, customers, dealers and per-job additional data are guarded by boolean flags so that a
 * second run is skipped while one is still going, and finished jobs turn their circle green
 * through a progress callback.
 */
using ActivityManager.Core.API.Exceptions;
using ActivityManager.Core.API.HttpClient;
using ActivityManager.Core.Constants;
using ActivityManager.Core.Helpers;
using ActivityManager.Core.InternalServices.DeviceService;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.Brand;
using ActivityManager.Core.Models.ClientService;
using ActivityManager.Core.Models.CommandBinding;
using ActivityManager.Core.Models.Customer;
using ActivityManager.Core.Models.Dealer;
using ActivityManager.Core.Models.Job;
using ActivityManager.Core.Models.OpportunityCalculator;
using ActivityManager.Core.ViewModels.Base;
using Acr.UserDialogs;
using Microcharts;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Serilog;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ActivityManager.Core.ViewModels
{
    /// <summary>
    /// Uses _sharedVariables, _apiService, _translationService, _mapper, ClientConfig,
    /// EnabledLabelColor and WorkingTranslated from the base class; none of them is declared here.
    /// </summary>
    public class JobsViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IDeviceService _deviceService;
        /// <summary>
        /// Incomplete jobs mapped to list models and sorted by Date in UpdateUi, and the source for
        /// all date navigation; it stays null until UpdateUi first runs, which is why the arrow
        /// handlers test it for null.
        /// </summary>
        private List<JobListModel> Jobs;
        /// <summary>
        /// Raw job models from the API, completed ones included; GetAdditionalData filters out
        /// completed jobs itself.
        /// </summary>
        private List<JobModel> AllJobs;
        /// <summary>
        /// Holding any one of these roles turns on opportunity calculator downloads in
        /// GetBackgroundTasks and rolling sales downloads in GetAdditionalData.
        /// </summary>
        private readonly List<string> _calculatorMenuRoles = new List<string>
        {
            "Menu_OpportunityCalculator",
            "Menu_SalesOpportunityCalculator",
        };
        /// <summary>
        /// Built in ViewAppearing from the translated offline message, then shown by CheckOnline
        /// whenever the connection test fails.
        /// </summary>
        private AlertConfig Alert;
        /// <summary>
        /// Re-entry guard for GetBackgroundTasks. It is cleared when no downloads are started, when
        /// an exception is caught, or by OnBackgroundDownloaded once the brand, dealer and customer
        /// downloads have finished.
        /// </summary>
        private bool _isBackgroundTaskRunning = false;
        /// <summary>
        /// Re-entry guard for GetAdditionalData; a call made while it is set only logs and returns.
        /// </summary>
        private bool _isTSRDataTaskRunning = false;
        /// <summary>
        /// Records whether the current push came from the sync button, so that OnPushedCompleted
        /// can pass it on as the refresh flag; it is reset after the reload.
        /// </summary>
        private bool _fullSync = false;
        /// <summary>
        /// Kept in fields so that OnBackgroundDownloaded can read the brand result, and so that
        /// GetAdditionalData can wait for the dealer and customer downloads before marking a job
        /// done.
        /// </summary>
        private Task<List<BrandModel>> BrandTask;
        private Task<List<DealerModel>> DealerTask;
        private Task<List<CustomerModel>> CustomerTask;
        /// <summary>
        /// Push progress dialog. PushPullJobs creates it, QueueProgress_ProgressChanged updates it,
        /// and PushPullJobs, OnPushedCompleted and UpdateUi all dispose it.
        /// </summary>
        private IProgressDialog Progress;
        private CommandButton arrowLeft;
        private CommandButton arrowRight;
        private DateTime selectedDate;
        private JobListModel selectedItem;
        /// <summary>
        /// Starts as an empty collection, so the count checks and bindings work before the first
        /// load.
        /// </summary>
        private ObservableCollection<JobListModel> displayedJobs = new ObservableCollection<JobListModel>();
        private bool noTasksToday;
        private bool loadView;
        private bool _isSyncing = false;

        //local translated strings for uidialog confirm
        private string SendingPendingText = string.Empty;
        /// <summary>
        /// Filled in ViewAppearing and shown by UpdateUi as its loading message.
        /// </summary>
        private string LoadingText = string.Empty;
        private string NewVersionText = string.Empty;
        private string NewVersionOfAppAvailableText = string.Empty;
        private string YesTranslated = string.Empty;
        private string NoTranslated = string.Empty;
        /// <summary>
        /// Chart labels used by CreateJobListModel. They stay empty until ViewAppearing loads them,
        /// so any chart built before then carries blank labels.
        /// </summary>
        private string PassedTranslated = string.Empty;
        private string FailedTranslated = string.Empty;
        private string LetTranslated = string.Empty;

        /// <summary>
        /// On iOS the device service comes from the Xamarin.Forms DependencyService; on other
        /// platforms it comes from the MvvmCross IoC container, and TryResolve leaves it null if
        /// nothing is registered.
        /// </summary>
        public JobsViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;

            if (Device.RuntimePlatform == "iOS")
            {
                _deviceService = DependencyService.Get<IDeviceService>();
            }
            else
            {
                Mvx.IoCProvider.TryResolve<IDeviceService>(out var tempInstance);
                _deviceService = tempInstance;
            }

            // Each command wraps a private handler; SwipeCommand further down reuses the two arrow
            // commands, so swipes and arrow taps share the same logic.
            ArrowLeftCommand = new MvxAsyncCommand<object>(LoadPreviousJobs);
            ArrowRightCommand = new MvxAsyncCommand<object>(LoadNextJobsAsync);
            AddJobCommand = new MvxAsyncCommand<object>(AddJob);
            SyncCommand = new MvxAsyncCommand<object>(Sync);
            // The initializer reads ArrowLeft before the property is assigned, so CommandParameter
            // is null here; LoadPreviousJobs ignores its parameter anyway.
            ArrowLeft = new CommandButton
            {
                Icon = FontAwesomeIcon.AngleLeft,
                Command = ArrowLeftCommand,
                CommandParameter = ArrowLeft,
            };

            ArrowRight = new CommandButton
            {
                Icon = FontAwesomeIcon.AngleRight,
                Command = ArrowRightCommand,
                CommandParameter = ArrowRight,
            };

            // Starting bottom bar: the centre plus button has no command and is disabled.
            // GetBackgroundTasks and OnBackgroundDownloaded later replace the whole collection
            // rather than editing these buttons.
            BottomButtons = new ObservableCollection<CommandButton>
            {
                new CommandButton
                {
                    Location = LocationEnum.Center,
                    Icon = FontAwesomeIcon.Plus,
                    Disabled = true
                },
                new CommandButton
                {
                    Command = SyncCommand,
                    Location = LocationEnum.Right,
                    Icon = FontAwesomeIcon.Sync
                }
            };

            // Maps swipe gestures onto the arrow commands through SwipedJob.
            SwipeCommand = new MvxAsyncCommand<SwipeDirection>(SwipedJob);
        }

        public IMvxAsyncCommand<object> ArrowLeftCommand { get; private set; }
        public IMvxAsyncCommand<object> ArrowRightCommand { get; private set; }
        public IMvxAsyncCommand<object> AddJobCommand { get; private set; }
        public IMvxAsyncCommand<SwipeDirection> SwipeCommand { get; private set; }

        /// <summary>
        /// Grey when no day with jobs lies in that direction, EnabledLabelColor otherwise.
        /// </summary>
        private Color arrowLeftColor;
        public Color ArrowLeftColor
        {
            get => arrowLeftColor;
            set
            {
                arrowLeftColor = value;
                RaisePropertyChanged(() => ArrowLeftColor);
            }
        }

        public CommandButton ArrowLeft
        {
            get => arrowLeft;
            set
            {
                arrowLeft = value;
                RaisePropertyChanged(() => ArrowLeft);
            }
        }

        private Color arrowRightColor;
        public Color ArrowRightColor
        {
            get => arrowRightColor;
            set
            {
                arrowRightColor = value;
                RaisePropertyChanged(() => ArrowRightColor);
            }
        }

        public CommandButton ArrowRight
        {
            get => arrowRight;
            set
            {
                arrowRight = value;
                RaisePropertyChanged(() => ArrowRight);
            }
        }

        public DateTime SelectedDate
        {
            get => selectedDate;
            set
            {
                selectedDate = value;
                RaisePropertyChanged(() => SelectedDate);
            }
        }

        /// <summary>
        /// Setting a non-null item starts navigation to the details screen without awaiting it.
        /// NavigateToDetails then sets the property back to null, which re-enters this setter with
        /// null and does nothing more, so the same row can be tapped again.
        /// </summary>
        public JobListModel SelectedItem
        {
            get => selectedItem;
            set
            {
                selectedItem = value;
                RaisePropertyChanged(() => SelectedItem);
                NavigateToDetails();
            }
        }

        /// <summary>
        /// Passes the tapped list model to JobDetailsViewModel as its BaseModel parameter.
        /// </summary>
        private async Task NavigateToDetails()
        {
            if (SelectedItem != null)
            {
                await _navigationService.Navigate<JobDetailsViewModel, BaseModel>((BaseModel)SelectedItem).ConfigureAwait(false);
                SelectedItem = null;
            }
        }

        public ObservableCollection<JobListModel> DisplayedJobs
        {
            get => displayedJobs;
            set
            {
                displayedJobs = value;
                RaisePropertyChanged(() => DisplayedJobs);
            }
        }

        /// <summary>
        /// Compares calendar dates only and sorts by appointment start hour, then fills chart data
        /// for each matching job before wrapping them in a new collection. For example, with jobs
        /// at 14:00 and 09:00 on Monday and 08:00 on Tuesday, asking for Monday 17:30 returns the
        /// 09:00 job, then the 14:00 one. It reads Jobs, so UpdateUi must have set it first.
        /// </summary>
        public async Task<ObservableCollection<JobListModel>> GetJobsForDate(DateTime date)
        {
            var jobDisplayList = new ObservableCollection<JobListModel>();
            var jobsOnDate = Jobs.Where(x => x.Date.Date == date.Date).ToList();
            if (jobsOnDate != null)
            {
                jobsOnDate = jobsOnDate.OrderBy(x => x.AppointmentTime.StartHour).ToList();
                foreach (var job in jobsOnDate)
                {
                    // Each stored-job lookup is awaited in turn; the chart data is written onto
                    // the same objects that go into the returned collection.
                    await CreateJobListModel(job);
                }

                jobDisplayList = new ObservableCollection<JobListModel>(jobsOnDate);
            }

            return jobDisplayList;
        }

        /// <summary>
        /// Looks up the stored full job by id and counts its answered questions by result. It adds
        /// a fail entry and a pass entry, plus a let entry only when some question shows a let
        /// button, and sets the chart maximum to the total number of questions. Example: 10
        /// questions, 4 answered as passed and 1 as failed, with no let buttons, gives the entries
        /// [1 fail, 4 pass] with a maximum of 10. A job with no stored sections keeps whatever
        /// chart data it already had.
        /// </summary>
        private async Task CreateJobListModel(JobListModel job)
        {
            var jobData = await _sharedVariables.GetJobById(job.JobId.ToString());

            if (jobData?.Sections != null && jobData.Sections.Any())
            {
                // Only answered questions are counted, and questions with no Passed value never
                // match any of the three results.
                var passed = jobData.Sections.SelectMany(x => x.Questions.Where(y => y.Passed?.Value == "Pass" && y.Answered.Value)).Count();
                var failed = jobData.Sections.SelectMany(x => x.Questions.Where(y => y.Passed?.Value == "Fail" && y.Answered.Value)).Count();
                var letted = jobData.Sections.SelectMany(x => x.Questions.Where(y => y.Passed?.Value == "Let" && y.Answered.Value)).Count();
                // Whether a let entry is shown depends on the let button being offered, not on the
                // let count, so a zero-height let bar can appear.
                var hasLet = jobData.Sections.Any(x => x.Questions.Any(y => y.ShowLetButton));
                // Unanswered questions count towards the total, so the bars read as progress
                // against the whole questionnaire.
                var total = jobData.Sections.SelectMany(x => x.Questions).Count();

                // ChartEntry-ies in graph will be in order of their position in their lists

                var chartData = new List<ChartEntry>();

                // Failed uses red for both the bar and its value label; passed below uses green.
                chartData.Add(new ChartEntry(failed)
                {
                    Label = FailedTranslated,
                    ValueLabel = failed.ToString(),
                    ValueLabelColor = SKColor.Parse(Color.Red.ToHex()),
                    Color = SKColor.Parse(Color.Red.ToHex())
                });

                chartData.Add(new ChartEntry(passed)
                {
                    Label = PassedTranslated,
                    ValueLabelColor = SKColor.Parse(Color.Green.ToHex()),
                    ValueLabel = passed.ToString(),
                    Color = SKColor.Parse(Color.Green.ToHex())
                });

                // The let entry uses a fixed hex colour for both the bar and its label.
                if (hasLet)
                {
                    chartData.Add(new ChartEntry(letted)
                    {
                        Label = LetTranslated,
                        ValueLabelColor = SKColor.Parse("#f39c12"),
                        ValueLabel = letted.ToString(),
                        Color = SKColor.Parse("#f39c12"),
                    });
                }

                job.ChartData = chartData;
                // The maximum is the question count, so a fully answered job fills the chart.
                job.ChartMaxValue = total;
            }
        }


        /// <summary>
        /// Rebuilds the bottom bar with the add command wired but still disabled, starts the notes
        /// download without waiting for it, reads the roles and awaits the activities download.
        /// When the user holds the create-appointment role or a calculator role, it starts the
        /// brand, customer and dealer downloads and hands their completion to
        /// OnBackgroundDownloaded. It does not wait for those downloads, so it returns while
        /// _isBackgroundTaskRunning is still set.
        /// </summary>
        private async Task GetBackgroundTasks(bool refresh = false)
        {
            if (!_isBackgroundTaskRunning)
            {
                _isBackgroundTaskRunning = true;
                try
                {
                    // Only the job screen owns the bottom bar, so it is left alone when another
                    // view is active.
                    if (_sharedVariables.IsJobView)
                    {
                        BottomButtons = new ObservableCollection<CommandButton>
                        {
                            new CommandButton
                            {
                                Command = AddJobCommand,
                                Location = LocationEnum.Center,
                                Icon = FontAwesomeIcon.Plus,
                                Disabled = true
                            },
                            new CommandButton
                            {
                                Command = SyncCommand,
                                Location = LocationEnum.Right,
                                Icon = FontAwesomeIcon.Sync
                            }
                        };
                    }

                    // The notes download runs on the thread pool and is never awaited here, so its
                    // result and any failure go unobserved by this method.
                    var updateNotesTask = Task.Run(async () => await _apiService.GetNotes(refresh).ConfigureAwait(false));

                    var claimsCreateNewAppointment = await _apiService.HasRole("Create_NewAppointment").ConfigureAwait(false);

                    var claimsOppCalc = await _apiService.HasAnyRole(_calculatorMenuRoles).ConfigureAwait(false);


                    // Activities are awaited, so they have been requested before the role branch
                    // and before UpdateUi runs in the callers.
                    await _apiService.GetActivities(refresh).ConfigureAwait(false);


                    if (claimsCreateNewAppointment || claimsOppCalc)
                    {

                        if (claimsOppCalc)
                        {
                            var getOpportunityCalculatorProductGroupsTask = _apiService.GetOpportunityCalculator(refresh);

                            // The calculator download is wrapped in Task.Run and not awaited;
                            // nothing here reads its result.
                            Task.Run(async () => await Task.WhenAll(new[] { getOpportunityCalculatorProductGroupsTask }).ConfigureAwait(false));

                        }

                        // All three downloads are started before anything waits on them, so they
                        // run concurrently.
                        BrandTask =  _apiService.GetBrands(refresh);
                        CustomerTask = _apiService.GetCustomers(refresh);
                        DealerTask = _apiService.GetDealers(refresh);

                        // WhenAll finishes once all three tasks have ended, whether or not they
                        // succeeded, and OnBackgroundDownloaded then runs either way; it is the
                        // one that clears the guard flag on this path.
                        Task.Run(async () => await Task.WhenAll(new Task[] { BrandTask, DealerTask, CustomerTask }).ContinueWith(OnBackgroundDownloaded).ConfigureAwait(false));
                    }
                    else
                    {
                        // No downloads were started, so the guard is cleared here instead of in
                        // OnBackgroundDownloaded.
                        _isBackgroundTaskRunning = false;
                    }
                }
                catch (Exception e)
                {
                    // The flag is reset so that a later call can try again.
                    Log.Error("Background Tasks failed: {0}", e.Message);
                    _isBackgroundTaskRunning = false;
                }
            }
        }

        /// <summary>
        /// Turns the add-job button on only when the brand download succeeded with at least one
        /// brand, the view is still the job view and the create-appointment role is still held. The
        /// dealer and customer outcomes are not checked here. Every exit clears
        /// _isBackgroundTaskRunning.
        /// </summary>
        private async Task OnBackgroundDownloaded(Task args)
        {
            if (!BrandTask.IsCompletedSuccessfully)
            {
                _isBackgroundTaskRunning = false;
                return;
            }

            var brands = BrandTask.Result;
            if (brands == null || brands.Count == 0)
            {
                _isBackgroundTaskRunning = false;
                return;
            }

            var claimsCreateNewAppointment = await _apiService.HasRole("Create_NewAppointment").ConfigureAwait(false);
            if (_sharedVariables.IsJobView && claimsCreateNewAppointment)
            {
                // Same layout as before but without Disabled, which is what makes the add button
                // usable.
                BottomButtons = new ObservableCollection<CommandButton>
                {
                    new CommandButton
                    {
                        Command = AddJobCommand,
                        Location = LocationEnum.Center,
                        Icon = FontAwesomeIcon.Plus
                    },
                    new CommandButton
                    {
                        Command = SyncCommand,
                        Location = LocationEnum.Right,
                        Icon = FontAwesomeIcon.Sync
                    }
                };
            }

            _isBackgroundTaskRunning = false;
        }

        /// <summary>
        /// Collects the incomplete jobs: those on SelectedDate come first, by start hour, and the
        /// rest follow in date order. Without refresh it keeps only jobs whose additional data is
        /// not yet downloaded. With refresh it clears that flag on every job, saves the jobs and
        /// turns all circles red. Each job is then processed in turn, and one job's failure does
        /// not stop the loop.
        /// </summary>
        private async Task GetAdditionalData(IProgress<int> progress = null, bool refresh = false)
        {
            if (!_isTSRDataTaskRunning)
            {
                _isTSRDataTaskRunning = true;
                // AllJobs must already be set by UpdateUi; this method does not load it.
                var allOpId = AllJobs.Where(x => !x.IsComplete).ToList();
                if (allOpId != null && allOpId.Any())
                {
                    var todaysJobs = allOpId.Where(x => x.AppointmentDate.Date == SelectedDate.Date)
                        .OrderBy(x => x.AppointmentTime.StartHour).ToList();

                    // A job is left out only when some selected-date job shares its JobId and some
                    // selected-date job shares its OfflineAppointmentId. The selected-date jobs
                    // meet both tests, so they are not appended a second time.
                    var allDates = allOpId.OrderBy(x => x.AppointmentDate)
                        .Where(x => !todaysJobs.Any(y => y.JobId == x.JobId)
                                    || !todaysJobs.Any(y => y.OfflineAppointmentId == x.OfflineAppointmentId)).ToList();

                    todaysJobs.AddRange(allDates);

                    if (!refresh)
                    {
                        // Jobs already marked as downloaded are skipped, so repeated loads pick up
                        // where earlier runs stopped.
                        todaysJobs = todaysJobs.Where(x => !x.AdditionalDataDownloaded).ToList();
                    }
                    else
                    {
                        // Clearing the flags and painting every circle red lets
                        // JobProgress_ProgressChanged turn each one green again as its data is
                        // fetched afresh.
                        todaysJobs.ForEach(x => x.AdditionalDataDownloaded = false);
                        await _sharedVariables.SetJobs(todaysJobs);
                        await ResetJobCircle();
                    }

                    // The loop works on a copy, so the list itself is not being enumerated while
                    // jobs are saved.
                    foreach (var job in todaysJobs.ToList())
                    {
                        try
                        {
                            if (job.Type == 2) // if job is tsr
                            {
                                // The role is checked again for each job rather than once per run.
                                if (await _apiService.HasAnyRole(_calculatorMenuRoles).ConfigureAwait(false))
                                {
                                    // A null list is replaced with an empty one so that the Any()
                                    // test below can run.
                                    job.Customer.RollingSales = job.Customer.RollingSales ??
                                                                new List<RollingSaleModel>();
                                    // Rolling sales are fetched only when none are held yet or a
                                    // refresh was asked for; a null or empty reply leaves the
                                    // existing list in place.
                                    if (!job.Customer.RollingSales.Any() || refresh)
                                    {
                                        var rollingSales = await _apiService.GetServerRollingSales(job.Customer.DealershipId,
                                            job.Customer.CustomerId);
                                        if (rollingSales != null && rollingSales.Any())
                                        {
                                            // If even one sale has no product group, the whole
                                            // list is passed through the name-to-group mapping.
                                            if (rollingSales.Any(x => string.IsNullOrEmpty(x.ProductGroup)))
                                            {
                                                rollingSales = MockOpportunityCalculatorProductGroups(rollingSales);
                                            }

                                            job.Customer.RollingSales = rollingSales;
                                        }

                                    }
                                }

                                if (await _apiService.HasRole("Menu_PurchaseReport").ConfigureAwait(false) && job.Customer != null)
                                {
                                    // As with rolling sales, the sales data is fetched only when
                                    // empty or refreshing, and an empty reply keeps the old list.
                                    job.Customer.SalesDatas = job.Customer.SalesDatas ?? new List<Models.PurchaseReport.SalesDataModel>();
                                    if (!job.Customer.SalesDatas.Any() || refresh)
                                    {
                                        var salesDataList = await _apiService.GetPurchaseReportSalesData(job.Customer.DealershipId,
                                            job.Customer.CustomerId,
                                            refresh);
                                        if (salesDataList != null && salesDataList.Any())
                                        {
                                            job.Customer.SalesDatas = salesDataList;
                                        }

                                    }
                                }


                            }

                            // The job is not marked done until any pending dealer and customer
                            // downloads have finished. These tasks are null if GetBackgroundTasks
                            // never started them, and then there is nothing to wait for.
                            if (DealerTask != null && !DealerTask.IsCompleted)
                            {
                                await DealerTask;
                            }

                            if (CustomerTask != null && !CustomerTask.IsCompleted)
                            {
                                await CustomerTask;
                            }
                            // The flag is set before UpdateJob stores the job, so the stored copy
                            // records it as downloaded.
                            job.AdditionalDataDownloaded = true;
                            await _sharedVariables.UpdateJob(job, false);

                            // Reports the JobId so that JobProgress_ProgressChanged can colour
                            // that job's circle green.
                            progress?.Report(job.JobId);
                        }
                        catch (Exception shoot)
                        {
                            // The exception details are not logged. A job whose step throws before
                            // it is flagged stays undownloaded and is tried again on the next run
                            // without refresh.
                            Log.Warning("Additional data task conflicted with Jobs");
                        }
                    }

                }

                // The guard is cleared only after every job has been processed.
                _isTSRDataTaskRunning = false;
            }
            else
            {
                Log.Information("Additional data task still running");
            }
        }

        /// <summary>
        /// Assigns one of five fixed group names based on the product name, changing the list in
        /// place and returning that same list. Every sale whose product name matches a case is
        /// overwritten, including sales that already had a group, while unknown names keep their
        /// current ProductGroup. For example, "Clutch" becomes "Fast Mechanical" and "Battery"
        /// becomes "Medium Mechanical".
        /// </summary>
        private List<RollingSaleModel> MockOpportunityCalculatorProductGroups(List<RollingSaleModel> rollingSales)
        {
            foreach (var sale in rollingSales)
            {
                switch (sale.Product)
                {
                    case "Air / Pollen Filters":
                    case "Brake Pads and Shoes":
                    case "Oil Filter":
                    case "Fuel Filter":
                    case "Brake Discs":
                    case "Clutch":
                    case "Fan Belt":
                    case "Timing Belts / Chains":
                    case "Wheel Bearings":
                        sale.ProductGroup = "Fast Mechanical";
                        break;

                    case "Hand Brake":
                    case "Suspension":
                    case "Alternator":
                    case "Brake Other":
                    case "Shock Absorber":
                    case "Brake Caliper":
                    case "Starter Motor":
                    case "Battery":
                    case "Plugs":
                    case "Wiper":
                    case "Emissions":
                        sale.ProductGroup = "Medium Mechanical";
                        break;

                    case "Water Pump":
                    case "Electricals":
                    case "Radiator":
                    case "Steering":
                    case "Exhaust":
                    case "Engines":
                    case "Air Con":
                    case "Transmission":
                    case "Oil":
                    case "Misc":
                        sale.ProductGroup = "Slow Mechanical";
                        break;

                    case "Body Other":
                    case "Mirror":
                    case "Bumper":
                    case "Tailgate":
                    case "Interior":
                    case "Glass":
                    case "Wheel":
                    case "Mat":
                    case "Lamp":
                        sale.ProductGroup = "Body";
                        break;

                    case "Non-vehicle related":
                        sale.ProductGroup = "Other";
                        break;
                }
            }

            return rollingSales;
        }

        /// <summary>
        /// Shows the loading message, fetches all jobs and maps the incomplete ones into Jobs. It
        /// starts from today's UTC date; if today has no jobs but an earlier day does, it jumps to
        /// the latest earlier day. It then sets both arrow colours and the no-tasks flag, starts
        /// GetAdditionalData in the background and finally hides the loading dialog and resets the
        /// shared selection.
        /// </summary>
        private async Task UpdateUi(bool syncButton = false)
        {
            // Any loading dialog still showing is hidden first, so only the LoadingText one is
            // displayed.
            UserDialogs.Instance.HideLoading();
            UserDialogs.Instance.ShowLoading(LoadingText);

            AllJobs = await _apiService.GetAllJobs(syncButton);
            // A null reply produces a failure toast and an empty job list, which is also stored,
            // so the rest of the method runs with nothing to show.
            if (AllJobs == null)
            {
                var toast = new ToastConfig(await _translationService.GetString("PleaseTryAgain", "Please try again"));
                toast.SetBackgroundColor(ColorConstants.ToastFail);
                toast.Position = ToastPosition.Top;
                UserDialogs.Instance.Toast(toast);

                AllJobs = new List<JobModel>();
                await _sharedVariables.SetJobs(AllJobs);
            }

            Jobs = _mapper.Map<List<JobListModel>>(AllJobs.Where(x => !x.IsComplete));
            // Only the date part is compared later, so the time of day here does not matter.
            SelectedDate = DateTime.UtcNow;

            if (Jobs != null && Jobs.Count > 0)
            {
                Jobs = Jobs.OrderBy(x => x.Date).ToList();
                var jobsForSameDay = await GetJobsForDate(SelectedDate);
                // The latest job that falls strictly before the selected day, used to decide the
                // left arrow colour.
                var previousJob = Jobs.OrderByDescending(x => x.Date).FirstOrDefault(x => x.Date.Date < SelectedDate.Date);

                if (jobsForSameDay.Count == 0 && previousJob != null)
                {
                    // Example: today is Wednesday with no jobs and the latest earlier job is on
                    // Monday, so the view switches to Monday's jobs.
                    SelectedDate = previousJob.Date;
                    jobsForSameDay = await GetJobsForDate(SelectedDate);
                    // Jobs is sorted ascending, so Find returns the earliest earlier job; only
                    // whether one exists is used afterwards.
                    previousJob = Jobs.Find(x => x.Date.Date < SelectedDate.Date);
                }

                // The earliest job after the selected day; if there is none, the right arrow goes
                // grey.
                var nextJob = Jobs.OrderBy(x => x.Date).FirstOrDefault(x => x.Date.Date > SelectedDate.Date);
                ArrowRightColor = nextJob != null ? EnabledLabelColor : Color.Gray;
                ArrowLeftColor = previousJob != null ? EnabledLabelColor : Color.Gray;
                DisplayedJobs = jobsForSameDay;
            }
            else
            {
                ArrowRightColor = Color.Gray;
                ArrowLeftColor = Color.Gray;
                DisplayedJobs = new ObservableCollection<JobListModel>();
            }

            // The empty-list message depends only on the displayed day, which may not be today.
            NoTasksToday = DisplayedJobs.Count == 0;

            try
            {
                // The Task.Run result is not awaited, so UpdateUi carries on straight away and its
                // finally block runs before the additional data finishes. Inside, the task polls
                // every 500 ms until GetAdditionalData completes and then unsubscribes the
                // progress handler.
                Task.Run(async () =>
                {
                    // Progress<int> is created on a thread-pool thread with no synchronization
                    // context, so its callbacks are not posted back to the UI thread.
                    var jobProgress = new Progress<int>();
                    jobProgress.ProgressChanged += JobProgress_ProgressChanged;
                    // The sync-button flag becomes the refresh flag, so a manual sync downloads
                    // all additional data again.
                    var additionalDataTask = GetAdditionalData(jobProgress, syncButton);
                    var running = true;
                    while (running)
                    {
                        running = !additionalDataTask.IsCompleted;
                        await Task.Delay(500);
                    }

                    await additionalDataTask.ConfigureAwait(false);
                    jobProgress.ProgressChanged -= JobProgress_ProgressChanged;
                });
            }
            catch (Exception e)
            {
                Log.Error("Error processing additional data: {0}", e.Message);
            }
            finally
            {
                // Disposes any push progress dialog that is left and clears the syncing indicator.
                Progress?.Dispose();
                IsSyncing = false;
            }

            // Lets the view show its content once the first load has finished.
            LoadView = true;
            UserDialogs.Instance.HideLoading();
            _sharedVariables.SetSelectedClaim(null);
            await _sharedVariables.SetSelectedJob(string.Empty);
        }

        /// <summary>
        /// Moves SelectedDate to the earliest day after the current one that has jobs, and reloads
        /// the displayed list. Example: with jobs on the 3rd, 5th and 9th and the 5th selected, it
        /// moves to the 9th, greys the right arrow because nothing follows, and enables the left
        /// arrow because the 5th is earlier. With no later job, the date and list stay as they are.
        /// </summary>
        private async Task LoadNextJobsAsync(object param)
        {
            if (Jobs != null)
            {
                // The no-tasks flag is cleared before leaving today and then recomputed at the
                // end.
                if (SelectedDate.Date == DateTime.Today)
                {
                    NoTasksToday = false;
                }

                var nextJob = Jobs.OrderBy(x => x.Date).FirstOrDefault(x => x.Date.Date > SelectedDate.Date);
                if (nextJob != null)
                {
                    SelectedDate = nextJob.Date;
                    DisplayedJobs = await GetJobsForDate(SelectedDate);
                    // Only whether a later job exists matters here, so the first match in the
                    // sorted list is enough.
                    nextJob = Jobs.FirstOrDefault(x => x.Date.Date > SelectedDate.Date);
                    if (nextJob == null)
                    {
                        ArrowRightColor = Color.Gray;
                    }
                }

                if (Jobs.OrderByDescending(x => x.Date).FirstOrDefault(x => x.Date.Date < SelectedDate.Date) != null)
                {
                    ArrowLeftColor = EnabledLabelColor;
                }

                NoTasksToday = DisplayedJobs.Count == 0;
            }
        }

        /// <summary>
        /// Mirror of LoadNextJobsAsync: it moves to the latest earlier day that has jobs, greys the
        /// left arrow when nothing earlier remains, and enables the right arrow when a later day
        /// exists.
        /// </summary>
        private async Task LoadPreviousJobs(object param)
        {
            if (Jobs != null)
            {
                if (SelectedDate.Date == DateTime.Today)
                {
                    NoTasksToday = false;
                }

                var previousJob = Jobs.OrderByDescending(x => x.Date).FirstOrDefault(x => x.Date.Date < SelectedDate.Date);

                if (previousJob != null)
                {
                    SelectedDate = previousJob.Date;
                    DisplayedJobs = await GetJobsForDate(SelectedDate);
                    // Only whether an earlier job exists matters, so the first match in ascending
                    // order is enough.
                    previousJob = Jobs.FirstOrDefault(x => x.Date.Date < SelectedDate.Date);
                    if (previousJob == null)
                    {
                        ArrowLeftColor = Color.Gray;
                    }
                }

                if (Jobs.OrderBy(x => x.Date).FirstOrDefault(x => x.Date.Date > SelectedDate.Date) != null)
                {
                    ArrowRightColor = EnabledLabelColor;
                }

                NoTasksToday = DisplayedJobs.Count == 0;
            }
        }

        /// <summary>
        /// Navigates by view model name and, once navigation returns, records this screen as
        /// MenuViewModel's current view model.
        /// </summary>
        private async Task AddJob(object arg)
        {
            await _navigationService.Navigate(nameof(CreateJobViewModel)).ConfigureAwait(false);

            MenuViewModel.CurrentViewModel = "JobsViewModel";
        }

        /// <summary>
        /// Runs as async void each time the view appears. It loads the client config if it is
        /// missing, shows the working dialog, loads all translated strings one after another, marks
        /// the job view as active and builds the offline alert. When online it runs the version
        /// check and then PushPullJobs; otherwise it starts the background downloads and reloads
        /// the list from the API service.
        /// </summary>
        public override async void ViewAppearing()
        {
            if (ClientConfig == null)
            {
                ClientConfig = await _sharedVariables.GetClientConfig();
            }

            base.ViewAppearing();
            UserDialogs.Instance.ShowLoading(WorkingTranslated);

            // ConfigureAwait(false) means the code after these awaits may run off the UI thread,
            // including the property setters and dialog calls that follow.
            LoadingText = await _translationService.GetString("LoadingTasks", "Loading Tasks").ConfigureAwait(false);
            SendingPendingText = await _translationService.GetString("SendingCompletedTasksToServer", "Sending completed tasks to server").ConfigureAwait(false);
            var alertMessage = await _translationService.GetString("UnableToSendOrReceiveAnyNewTasksAsWereCurrentlyNotOnline", "Unable to send or receive any new tasks, as we're currently not online").ConfigureAwait(false);
            NewVersionText = await _translationService.GetString("NewVersion", "New Version").ConfigureAwait(false);
            NewVersionOfAppAvailableText = await _translationService.GetString("NewVersionOfAppAvailable", "There is a new version of this app available. Would you like to update now?").ConfigureAwait(false);
            YesTranslated = await _translationService.GetString("Yes", "Yes").ConfigureAwait(false);
            NoTranslated = await _translationService.GetString("No", "No").ConfigureAwait(false);
            PassedTranslated = await _translationService.GetString("Passed", "Passed").ConfigureAwait(false);
            FailedTranslated = await _translationService.GetString("Failed", "Failed").ConfigureAwait(false);
            LetTranslated = await _translationService.GetString("Let", "Let").ConfigureAwait(false);

            // The shared view flags let GetBackgroundTasks and OnBackgroundDownloaded know that
            // the job screen owns the bottom bar.
            _sharedVariables.IsJobView = true;
            _sharedVariables.IsAuditView = false;

            IsSyncing = false;

            Alert = new AlertConfig
            {
                Message = alertMessage
            };

            if (ClientConfig != null)
            {
                if (!string.IsNullOrEmpty(ClientConfig.SecondaryColor))
                {
                    // The enabled arrow colour changes only when the config gives a non-empty
                    // secondary colour; otherwise the base default is kept.
                    EnabledLabelColor = Color.FromHex(ClientConfig.SecondaryColor);
                }
            }
            else
            {
                Log.Error("Client config was null in JobsViewModel");

            }

            // CheckOnline shows the offline alert itself when it returns false.
            if (await CheckOnline())
            {
                try 
                { 

                    // On Android the version check is started through the main thread with a
                    // 10-second limit. A faulted result is logged as a timeout, and a false result
                    // hides the loading dialog and asks whether to open the store. The
                    // continuation returns a Task that is not unwrapped, so the await ends once
                    // the continuation reaches its first pending await, and the store prompt can
                    // still be open when PushPullJobs starts.
                    if (Device.RuntimePlatform == "Android")
                    {
                        await MainThread.InvokeOnMainThreadAsync(
                            async () => await AsyncHelpers.TimeoutAfter(_deviceService.IsUsingLatestVersion(), new TimeSpan(0, 0, 10)).ConfigureAwait(false)).ContinueWith(
                            async a =>
                            {
                                if (a.IsFaulted)
                                {
                                    Log.Error("Unable to check for latest version due to timeout");
                                }
                                else if (!await a)
                                {
                                    UserDialogs.Instance.HideLoading();
                                    if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                                    {
                                        Title = NewVersionText,
                                        Message = NewVersionOfAppAvailableText,
                                        OkText = YesTranslated,
                                        CancelText = NoTranslated
                                    }))
                                    {
                                        await _deviceService.OpenAppInStore();
                                    }
                                }
                            });
                    }
                    else
                    {
                        // On other platforms the check runs on the thread pool and is not awaited,
                        // so PushPullJobs starts straight away. The store is opened through the
                        // main thread.
                        Task.Run(async () => await AsyncHelpers.TimeoutAfter(_deviceService.IsUsingLatestVersion(), new TimeSpan(0, 0, 10)).ConfigureAwait(false)).ContinueWith(
                            async a =>
                            {
                                if (a.IsFaulted)
                                {
                                    Log.Error("Unable to check for latest version due to timeout");
                                }
                                else if (!await a)
                                {
                                    UserDialogs.Instance.HideLoading();
                                    if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                                    {
                                        Title = NewVersionText,
                                        Message = NewVersionOfAppAvailableText,
                                        OkText = YesTranslated,
                                        CancelText = NoTranslated
                                    }))
                                    {
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            await _deviceService.OpenAppInStore();
                                        });
                                    }
                                }
                            });
                    }
                }
                catch (LatestVersionException latestVersion)
                {
                    Log.Error(latestVersion.Message, "Unable to check for latest version");
                }
                catch (Exception e)
                {
                    Log.Error(e.Message, "Unable to check for latest version");
                }

                // Pending work is pushed first, and OnPushedCompleted then runs the background
                // downloads and UpdateUi.
                await PushPullJobs();
            }
            else
            {
                // Offline, nothing is pushed; the background downloads are started before the list
                // is rebuilt.
                await GetBackgroundTasks();
                await UpdateUi();
            }
        }

        /// <summary>
        /// Returns false only when a stored login and a client config both exist, auto logout is
        /// on, and the login time plus LoginTimeSpan is earlier than the current UTC time. Example:
        /// logged in at 08:00 UTC with a 12-hour span, at 21:00 the limit of 20:00 has passed, so
        /// it returns false. A missing login or config, or an exception, counts as still verified.
        /// </summary>
        private async Task<bool> IsUserStillVerified()
        {
            var storedUser = await _sharedVariables.GetStoredLogin();
            var cc = await _sharedVariables.GetClientConfig();
            try
            {
                if (storedUser != null)
                {
                    if (cc != null)
                    {
                        if (cc.AutoLogoutEnabled)
                        {
                            if (storedUser.LoggedInDate.Add(cc.LoginTimeSpan) < DateTime.UtcNow)
                            {
                                return false;
                            }
                        }
                    }
                    
                }
            }
            catch (Exception e)
            {
                Log.Error("IsUserStillVerified failed: {0}", e.Message);
            }

            return true;
        }

        public bool NoTasksToday
        {
            get => noTasksToday;
            set
            {
                noTasksToday = value;
                RaisePropertyChanged(() => NoTasksToday);
            }
        }

        public bool LoadView
        {
            get => loadView;
            set
            {
                loadView = value;
                RaisePropertyChanged(() => LoadView);
            }
        }

        public bool IsSyncing
        {
            get => _isSyncing;
            set
            {
                _isSyncing = value;
                RaisePropertyChanged(() => IsSyncing);
            }
        }

        /// <summary>
        /// Manual sync: the same push and reload as on appearing, but with refresh turned on
        /// throughout.
        /// </summary>
        private async Task Sync(object arg)
        {
            UserDialogs.Instance.ShowLoading(WorkingTranslated);
            IsSyncing = true;
            await PushPullJobs(true);
            IsSyncing = false;
        }

        /// <summary>
        /// Stops early when offline, logging only the pending job count, and logs the user out when
        /// the login has expired. Otherwise it cancels any running server save, shows a progress
        /// dialog, pushes pending work, then waits for OnPushedCompleted to reload. Errors are
        /// logged, and the progress dialog is disposed on every path.
        /// </summary>
        private async Task PushPullJobs(bool syncButton = false)
        {
            _fullSync = syncButton;
            if (!await CheckOnline())
            {
                var pendingCount = (await _sharedVariables.GetStoredPendingJobs()).Count;
                Log.Information("Pending jobs: {0}", pendingCount);
                IsSyncing = false;
                UserDialogs.Instance.HideLoading();
                return;
            }

            if (!await IsUserStillVerified())
            {
                await MenuViewModel.LogOutCommand.ExecuteAsync(nameof(LoginViewModel));
                IsSyncing = false;
                UserDialogs.Instance.HideLoading();
                return;
            }

            if (_sharedVariables.IsServerSaving())
            {
                // The running save is cancelled, followed by a two-second pause. A fresh source is
                // then installed so that the push below is not started with a token that is
                // already cancelled.
                _sharedVariables.ServerSaveCancellationSource.Cancel();
                await Task.Delay(2000);
                _sharedVariables.ServerSaveCancellationSource = new CancellationTokenSource();
            }

            UserDialogs.Instance.HideLoading();
            try
            {
                // Progress is assigned here so that QueueProgress_ProgressChanged can move this
                // dialog's percentage.
                using (Progress = UserDialogs.Instance.Progress(SendingPendingText, null, null))
                {
                    var queueProgress = new Progress<double>();
                    queueProgress.ProgressChanged += QueueProgress_ProgressChanged;
                    var pushSendingTask = _apiService.PushPendingToServer(_sharedVariables.ServerSaveCancellationSource.Token, queueProgress);
                    var done = true;
                    // In spite of its name, done stays true while the push is still running; the
                    // loop ends when the push finishes or the dialog reaches 100 percent, checking
                    // every 500 ms.
                    while (done && Progress.PercentComplete < 100)
                    {
                        done = !pushSendingTask.IsCompleted;
                        await Task.Delay(500);
                    }

                    UserDialogs.Instance.ShowLoading(WorkingTranslated);
                    // The continuation runs whatever the push's outcome. Unwrap makes this await
                    // cover the whole of OnPushedCompleted, including its rethrow, which ends in
                    // the catch below.
                    await pushSendingTask.ContinueWith(OnPushedCompleted).Unwrap().ConfigureAwait(false);
                    queueProgress.ProgressChanged -= QueueProgress_ProgressChanged;
                }
            }
            catch (Exception e)
            {
                Serilog.Log.Error("Error processing image uploading: {0}", e.Message);
            }
            finally
            {
                Progress?.Dispose();
            }
        }

        /// <summary>
        /// Disposes the push dialog first, then runs the background downloads and UpdateUi, both
        /// with _fullSync as the refresh flag. Failures are logged and rethrown to PushPullJobs.
        /// </summary>
        private async Task OnPushedCompleted(Task args)
        {
            Progress?.Dispose();
            try
            {
                await GetBackgroundTasks(_fullSync);
                await UpdateUi(_fullSync);
                _fullSync = false;
            }
            catch (Exception e)
            {
                Log.Error("OnPushedCompleted failed: {0}", e.Message);
                throw;
            }
        }

        /// <summary>
        /// A right swipe shows earlier jobs and a left swipe shows later ones; other directions do
        /// nothing.
        /// </summary>
        private async Task SwipedJob(SwipeDirection arg)
        {

            switch (arg)
            {
                case SwipeDirection.Right:
                    await ArrowLeftCommand?.ExecuteAsync(null);
                    break;
                case SwipeDirection.Left:
                    await ArrowRightCommand?.ExecuteAsync(null);
                    break;
            }
        }

        /// <summary>
        /// Convert.ToInt32 rounds halves to the nearest even number, so 42.5 becomes 42 and 43.5
        /// becomes 44.
        /// </summary>
        private void QueueProgress_ProgressChanged(object sender, double e)
        {
            if (Progress != null)
            {
                Progress.PercentComplete = Convert.ToInt32(e);
            }
        }

        /// <summary>
        /// Finds the list model whose JobId matches the reported value and turns its circle green;
        /// an id not found in Jobs is ignored.
        /// </summary>
        private void JobProgress_ProgressChanged(object sender, int e)
        {

            var job = Jobs.AsEnumerable().FirstOrDefault(x => x.JobId == e);
            if (job != null)
                job.CircleColor = Color.Green;
        }

        /// <summary>
        /// Turns every listed job's circle red; it runs synchronously and returns a task that has
        /// already completed.
        /// </summary>
        private Task ResetJobCircle()
        {
            Jobs.ToList().ForEach(x => x.CircleColor = Color.Red);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns false and shows the offline alert when there is no connection; an exception also
        /// counts as offline but shows no alert.
        /// </summary>
        private async Task<bool> CheckOnline()
        {
            try
            {
                if (!await HttpService.IsConnected())
                {
                    UserDialogs.Instance.Alert(Alert);
                    return false;
                }
            }
            catch (Exception e)
            {
                Log.Error("CheckOnline failed: {0}", e.Message);
                return false;
            }

            return true;
        }
    }
}
