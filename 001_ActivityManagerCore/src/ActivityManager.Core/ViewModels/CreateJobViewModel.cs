/*
 * Drives the screen for creating a job. The user picks an activity, then a dealer, then a customer
 * where one is needed, then an appointment date and time window. Saving builds an appointment,
 * maps it into a job, attaches profile data, stores the job locally and returns to the main
 * screen. Selection setters drive the steps: an activity loads dealers, a dealer loads customers
 * or shows the appointment fields, and a customer fills the customer fields. Each load hides later
 * sections. Date and time setters check against current UTC time and correct values by calling
 * themselves again. ViewAppearing must run first so translations and activities exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.Activity;
using ActivityManager.Core.Models.Appointment;
using ActivityManager.Core.Models.CommandBinding;
using ActivityManager.Core.Models.Customer;
using ActivityManager.Core.Models.Dealer;
using ActivityManager.Core.Models.Job;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Acr.UserDialogs;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using Serilog;
using AnyForms.Data.Models.V3;
using ActivityManager.Core.InternalServices.Storage;
using Newtonsoft.Json.Linq;
using ActivityManager.Core.Models.ClientService;
using CustomerModel = ActivityManager.Core.Models.Customer.CustomerModel;
using DealerModel = ActivityManager.Core.Models.Dealer.DealerModel;
using ActivityModel = ActivityManager.Core.Models.Activity.ActivityModel;
using ClientConfiguration = ActivityManager.Core.Models.ClientService.ClientConfiguration;
using JobModel = ActivityManager.Core.Models.Job.JobModel;

namespace ActivityManager.Core.ViewModels
{
    /// <summary>
    /// Uses _translationService, _apiService, _sharedVariables, _mapper and WorkingTranslated
    /// without declaring them, so they come from BaseViewModel.
    /// </summary>
    public class CreateJobViewModel : Base.BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IFileSystemService _fileSystemService;

        /// <summary>
        /// Alert and loading texts start empty and are filled in ViewAppearing; until then, any
        /// alert raised by the date or time checks shows empty text.
        /// </summary>
        string WarningTranslated = string.Empty;
        string OkTranslated = string.Empty;
        string DateBeforeTodayTranslated = string.Empty;
        string DateBeforeNowTranslated = string.Empty;
        string EndBeforeStartTranslated = string.Empty;
        string AddNewTranslated = string.Empty;
        string LoadingRetailersTranslated = string.Empty;
        string LoadingCustomersTranslated = string.Empty;

        /// <summary>
        /// Last unfiltered lists returned by the API. CreateJob reads them to find the dealer and
        /// to decide whether to map a customer. Each load replaces them, and a load can leave them
        /// null.
        /// </summary>
        List<DealerModel> AllDealers = new List<DealerModel>();
        List<CustomerModel> AllCustomers = new List<CustomerModel>();

        /// <summary>
        /// Activity types that need a customer: CreateJob will not save without a selected customer
        /// for these, and LoadCustomersDropDown fetches customers for them.
        /// </summary>
        private readonly List<ActivityType> CustomerActivityTypes = new List<ActivityType>()
        {
            ActivityType.Both,
            ActivityType.Customer
        };

        public CreateJobViewModel(IMvxNavigationService navigationService, IFileSystemService fileSystemService)
        {
            _navigationService = navigationService;
            _fileSystemService = fileSystemService;

            // The commands are created before BottomButtons because each button stores the command
            // reference at the time it is built; built the other way round, the buttons would hold
            // null commands.
            GoHomeCommand = new MvxAsyncCommand<object>(GoHome);
            CreateJobCommand = new MvxAsyncCommand<object>(CreateJob);

            ActivityTextChangedCommand = new MvxAsyncCommand<object>(FilterActivities);
            DealerTextChangedCommand = new MvxAsyncCommand<object>(FilterDealers);
            CustomerTextChangedCommand = new MvxAsyncCommand<object>(FilterCustomers);

            // Three bottom buttons: home on the left, save on the right, and a centre plus icon
            // that is disabled and has no command.
            BottomButtons = new ObservableCollection<CommandButton>
            {
                new CommandButton()
                {
                    Command = GoHomeCommand,
                    Location = LocationEnum.Left,
                    Icon = ActivityManager.Core.Models.FontAwesomeIcon.Home
                },
                new CommandButton()
                {
                    Location = LocationEnum.Center,
                    Icon = ActivityManager.Core.Models.FontAwesomeIcon.Plus,
                    Disabled = true
                },
                new CommandButton()
                {
                    Command = CreateJobCommand,
                    Location = LocationEnum.Right,
                    Icon = ActivityManager.Core.Models.FontAwesomeIcon.Save
                }
            };
        }

        /// <summary>
        /// Runs each time the view appears. It shows the loading dialog, hides every section, loads
        /// translations one after another, sets the appointment defaults and then loads activities.
        /// Every exit path hides the loading dialog.
        /// </summary>
        public override async void ViewAppearing()
        {
            base.ViewAppearing();

            UserDialogs.Instance.ShowLoading(WorkingTranslated);

            ActivityVisible = false;
            DealerVisible = false;
            CustomerVisible = false;

            CustomerFieldsVisible = false;
            RestOfFieldsVisible = false;
            NoCustomerVisible = false;
            CustomerAccountCodeVisible = false;

            WarningTranslated = await _translationService.GetString("Warning", "Warning").ConfigureAwait(false);
            OkTranslated = await _translationService.GetString("OK", "OK").ConfigureAwait(false);
            DateBeforeTodayTranslated = await _translationService.GetString("DateBeforeToday", "The date for the appointment cannot be before today").ConfigureAwait(false);
            DateBeforeNowTranslated = await _translationService.GetString("DateBeforeNow", "The start date for the appointment cannot be before current moment").ConfigureAwait(false);
            EndBeforeStartTranslated = await _translationService.GetString("EndBeforeStart", "The end time for the appointment cannot be before the start time").ConfigureAwait(false);
            AddNewTranslated = await _translationService.GetString("AddNew", "Add New...").ConfigureAwait(false);
            LoadingRetailersTranslated = await _translationService.GetString("LoadingRetailers", "Loading Retailers").ConfigureAwait(false);
            LoadingCustomersTranslated = await _translationService.GetString("LoadingCustomers", "Loading Customers").ConfigureAwait(false);

            _sharedVariables.IsJobView = false;
            _sharedVariables.IsAuditView = false;

            //Set defaults:
            NewAppointmentDate = DateTime.UtcNow.Date.AddDays(7);
            NewAppointmentTimeFrom = new TimeSpan(9, 0, 0);
            NewAppointmentTimeTo = new TimeSpan(10, 0, 0);

            // The stored "Activities" object only decides whether to continue: when it is missing
            // the screen stays empty, and the shown list comes from the API call below.
            List<ActivityModel> activities = await _fileSystemService.RetrieveObject<List<ActivityModel>>("Activities");

            if (activities == null)
            {
                Log.Warning("There are no stored activities on the device");
                UserDialogs.Instance.HideLoading();
                return;
            }
            
            var availableActivities = await _apiService.GetActivities(false).ConfigureAwait(false);

            // Activities is the master list the filter searches; FilteredActivities is the list
            // the user sees and is rebuilt from it.
            Activities = new ObservableCollection<ActivityModel>(availableActivities);
            FilteredActivities = new ObservableCollection<ActivityModel>(availableActivities);

            ActivityVisible = true;

            UserDialogs.Instance.HideLoading();
        }

        public IMvxAsyncCommand<object> GoHomeCommand { get; private set; }
        public IMvxAsyncCommand<object> CreateJobCommand { get; private set; }
        public IMvxAsyncCommand<object> ActivityTextChangedCommand { get; private set; }
        public IMvxAsyncCommand<object> DealerTextChangedCommand { get; private set; }
        public IMvxAsyncCommand<object> CustomerTextChangedCommand { get; private set; }

        private async Task GoHome(object parameter)
        {
            await _navigationService.Navigate<MasterDetailViewModel>().ConfigureAwait(false);
        }

        /// <summary>
        /// Returns without any message when the dealer or activity is missing, or when the activity
        /// type needs a customer and none is chosen. Otherwise it builds an appointment from the
        /// selections, turns it into a job, adds profile data, stores the job and navigates home.
        /// </summary>
        private async Task CreateJob(object parameter)
        {
            //Check mandatory fields are set...
            if (SelectedDealer == null || SelectedActivity == null)
            {
                return;
            }

            if (CustomerActivityTypes.Any(x => x == SelectedActivity.ActivityType) && SelectedCustomer == null)
            {
                return;
            }

            //Set the job model 
            var myStoredLogin = await _sharedVariables.GetStoredLogin();

            if (myStoredLogin == null)
            {
                Log.Warning("The stored login was null!");
                return;
            }

            // Start and end are the picked date, at midnight, plus each time of day; for example,
            // the date plus 09:00 gives 09:00 that day. CustomerId is 0 when there is no customer
            // and JobId is always 0 for a new job.
            var myAppointment = new AppointmentModel
            {
                AppointmentId = Guid.NewGuid(),
                StartDate = NewAppointmentDate + newAppointmentTimeFrom,
                EndDate = NewAppointmentDate + newAppointmentTimeTo,
                CampaignWave = 0,
                AppointmentComplete = null,
                UserId = myStoredLogin.UserId,
                DealershipId = SelectedDealer.DealerId,
                CustomerId = SelectedCustomer != null ? SelectedCustomer.CustomerId : 0,
                JobId = 0,
                IsDeleted = false,
                ActivityId = SelectedActivity.ActivityId,
                Type = 2,
                ActivityName = SelectedActivity.Description,
            };

            // The mapper turns the appointment into the job, and the activity's compulsory agendas
            // become the job's agenda.
            var myNewJob = _mapper.Map<JobModel>(myAppointment);
            myNewJob.Agenda = SelectedActivity.CompulsoryAgendas;

            // The mapping source is this view model, so the customer fields on screen feed the
            // job's customer. It runs whenever a customer list was loaded.
            if (AllCustomers != null && AllCustomers.Count > 0)
            {
                myNewJob.Customer = _mapper.Map<CustomerModel>(this);
            }

            if (AllDealers != null && AllDealers.Count > 0)
            {
                // Looks the dealer up by the id just stored on the appointment; FirstOrDefault
                // gives null if it is not in the loaded list.
                DealerModel myDealer = AllDealers.Where(a => a.DealerId == myAppointment.DealershipId).FirstOrDefault();
                myNewJob.Company = _mapper.Map<Core.Models.Company.CompanyModel>(myDealer);
                myNewJob.Dealer = myDealer;
            }

            // The client configuration is used only when the selected activity has no usable
            // metadata of its own.
            ClientConfiguration config = await _sharedVariables.GetClientConfig();

            //Check to see if there is a custom config for the activity
            if (SelectedActivity.JobModelMetadata != null && SelectedActivity.JobModelMetadata.ActivityId != Guid.Empty && SelectedActivity.JobModelMetadata.ProfileData != null)
            {
                // Entries whose Value is a raw JObject are converted to DynamicQuestionModel in
                // place. This changes the selected activity's own metadata, so a later save finds
                // no JObject values left and skips this step.
                if (SelectedActivity.JobModelMetadata.ProfileData.Any(x => x.Value is JObject))
                {
                    // ToList copies only the references, so assigning sub.Value changes the
                    // entries inside ProfileData itself.
                    var subConfigs = SelectedActivity.JobModelMetadata.ProfileData.Where(x => x.Value is JObject).ToList();

                    if (subConfigs != null && subConfigs.Any())
                    {
                        foreach (var sub in subConfigs)
                        {
                            sub.Value = _mapper.Map<JObject, DynamicQuestionModel>(sub.Value);
                        }
                    }
                }

                // The converted list is mapped into the core DynamicFieldModel type that the job
                // holds.
                myNewJob.ProfileData = _mapper.Map<List<DynamicFieldModel>, List<Core.Models.DynamicFields.DynamicFieldModel>>(SelectedActivity.JobModelMetadata.ProfileData);

                List<string> ExcludedDynamicFields = new List<string>() { "" };

                myNewJob.ProfileData = myNewJob.ProfileData.Where(x => !ExcludedDynamicFields.Contains(x.Id)).ToList();
            }
            else if (config != null)
            {
                if (config.ProfileData != null)
                {
                    if (config.ProfileData.Any(x => x.Value is JObject))
                    {
                        var subConfigs = config.ProfileData.Where(x => x.Value is JObject).ToList();

                        if (subConfigs != null && subConfigs.Any())
                        {
                            foreach (var sub in subConfigs)
                            {
                                sub.Value = _mapper.Map<JObject, DynamicQuestionModel>(sub.Value);
                            }
                        }
                    }
                }

                myNewJob.ProfileData = config.ProfileData ?? myNewJob.ProfileData;
            }

            // With no customer, every profile field whose Id contains "Customer" is dropped. The
            // match is case-sensitive.
            if (SelectedCustomer == null)
            {
                myNewJob.ProfileData = myNewJob.ProfileData.Where(x => !x.Id.Contains("Customer")).ToList();
            }

            // The job is stored in the local job list before going home, so it is saved even if
            // navigation fails.
            await _sharedVariables.AddToLocalJobs(myNewJob);

            await _navigationService.Navigate<MasterDetailViewModel>().ConfigureAwait(false);
        }

        #region Activity

        private ObservableCollection<ActivityModel> filteredActivities;
        public ObservableCollection<ActivityModel> FilteredActivities
        {
            get => filteredActivities;
            set
            {
                filteredActivities = value;
                RaisePropertyChanged(() => FilteredActivities);
            }
        }

        private ObservableCollection<ActivityModel> activities;
        public ObservableCollection<ActivityModel> Activities
        {
            get => activities;
            set
            {
                activities = value;
                RaisePropertyChanged(() => Activities);
            }
        }

        private ActivityModel selectedActivity;
        public ActivityModel SelectedActivity
        {
            get => selectedActivity;
            set
            {
                // Null and the already selected instance are ignored, so a selection can be
                // replaced but never cleared. LoadDealersDropDown is started without awaiting; it
                // runs until its first pending await, and then SetIsProspect runs.
                if (value != null && value != SelectedActivity)
                {
                    selectedActivity = value;
                    RaisePropertyChanged(() => SelectedActivity);

                    LoadDealersDropDown();

                    SetIsProspect();
                }
            }
        }

        /// <summary>
        /// True when the activity name contains "Prospect" or "Conquest". This changes dealer
        /// routing, the customer query and how customer fields are filled.
        /// </summary>
        private bool isProspect;
        public bool IsProspect
        {
            get => isProspect;
            set
            {
                isProspect = value;
                RaisePropertyChanged(() => IsProspect);
            }
        }

        private bool activityVisible;
        public bool ActivityVisible
        {
            get => activityVisible;
            set
            {
                activityVisible = value;
                RaisePropertyChanged(() => ActivityVisible);
            }
        }

        /// <summary>
        /// Acts only on TextChangedEventArgs; any other parameter leaves the list unchanged. Empty
        /// text restores the full list. Other text keeps activities whose non-empty Name contains
        /// it, ignoring case: typing "AUD" matches a name "Audit". Work is synchronous and a
        /// completed task is returned.
        /// </summary>
        private Task FilterActivities(object parameter)
        {
            if (parameter is TextChangedEventArgs myEvent)
            {
                if (!string.IsNullOrEmpty(myEvent.NewTextValue))
                {
                    var searchValue = myEvent.NewTextValue.ToLowerInvariant();

                    var myFilteredActivities = Activities.Where(x => !string.IsNullOrEmpty(x.Name) && x.Name.ToLowerInvariant().Contains(searchValue));

                    if (myFilteredActivities != null && myFilteredActivities.Any())
                    {
                        FilteredActivities = new ObservableCollection<ActivityModel>(myFilteredActivities);
                    }
                    else
                    {
                        FilteredActivities = new ObservableCollection<ActivityModel>();
                    }
                }
                else
                {
                    FilteredActivities = new ObservableCollection<ActivityModel>(Activities);
                }
            }


            return Task.CompletedTask;
        }

        #endregion

        #region Dealers

        private ObservableCollection<DealerModel> filteredDealers;
        public ObservableCollection<DealerModel> FilteredDealers
        {
            get => filteredDealers;
            set
            {
                filteredDealers = value;
                RaisePropertyChanged(() => FilteredDealers);
            }
        }

        private ObservableCollection<DealerModel> dealers;
        public ObservableCollection<DealerModel> Dealers
        {
            get => dealers;
            set
            {
                dealers = value;
                RaisePropertyChanged(() => Dealers);
            }
        }

        private DealerModel selectedDealer;
        public DealerModel SelectedDealer
        {
            get => selectedDealer;
            set
            {
                // Routes by activity. A Dealer-type activity that is not a prospect skips
                // customers and shows the appointment fields with reset defaults. Everything else
                // goes to LoadCustomersDropDown, which loads only for customer types or prospects,
                // so a Dealer-type prospect still gets a customer list. This setter reads
                // SelectedActivity.ActivityType, so an activity must already be selected.
                if (value != null && value != SelectedDealer)
                {
                    selectedDealer = value;
                    RaisePropertyChanged(() => SelectedDealer);

                    if (SelectedActivity.ActivityType == ActivityType.Dealer && !IsProspect)
                    {
                        LoadRestOfFields();
                    }
                    else
                    {
                        LoadCustomersDropDown();
                    }
                }
            }
        }

        private bool dealerVisible;
        public bool DealerVisible
        {
            get => dealerVisible;
            set
            {
                dealerVisible = value;
                RaisePropertyChanged(() => DealerVisible);
            }
        }

        /// <summary>
        /// Matches the text against DealerCode or DealerName, ignoring case. A dealer with an empty
        /// DealerCode is left out even when its name matches.
        /// </summary>
        private Task FilterDealers(object parameter)
        {
            if (parameter is TextChangedEventArgs myEvent)
            {
                if (!string.IsNullOrEmpty(myEvent.NewTextValue))
                {
                    var searchValue = myEvent.NewTextValue.ToLowerInvariant();

                    var myFilteredDealers = Dealers.Where(x => !string.IsNullOrEmpty(x.DealerCode) && (x.DealerCode.ToLowerInvariant().Contains(searchValue) || x.DealerName.ToLowerInvariant().Contains(searchValue)));

                    if (myFilteredDealers != null && myFilteredDealers.Any())
                    {
                        FilteredDealers = new ObservableCollection<DealerModel>(myFilteredDealers);
                    }
                    else
                    {
                        FilteredDealers = new ObservableCollection<DealerModel>();
                    }
                }
                else
                {
                    FilteredDealers = new ObservableCollection<DealerModel>(Dealers);
                }
            }

            return Task.CompletedTask;
        }

        #endregion

        #region Customers

        private ObservableCollection<CustomerModel> filteredCustomers;
        public ObservableCollection<CustomerModel> FilteredCustomers
        {
            get => filteredCustomers;
            set
            {
                filteredCustomers = value;
                RaisePropertyChanged(() => FilteredCustomers);
            }
        }

        private ObservableCollection<CustomerModel> customers;
        public ObservableCollection<CustomerModel> Customers
        {
            get => customers;
            set
            {
                customers = value;
                RaisePropertyChanged(() => Customers);
            }
        }

        private CustomerModel selectedCustomer;
        public CustomerModel SelectedCustomer
        {
            get => selectedCustomer;
            set
            {
                // A new customer fills the customer fields from its details, then shows the
                // appointment fields with fresh defaults.
                if (value != null && value != SelectedCustomer)
                {
                    selectedCustomer = value;
                    RaisePropertyChanged(() => SelectedCustomer);

                    LoadCustomerFields();
                    LoadRestOfFields();
                }
            }
        }

        private bool customerVisible;
        public bool CustomerVisible
        {
            get => customerVisible;
            set
            {
                customerVisible = value;
                RaisePropertyChanged(() => CustomerVisible);
            }
        }

        private bool noCustomerVisible;
        public bool NoCustomerVisible
        {
            get => noCustomerVisible;
            set
            {
                noCustomerVisible = value;
                RaisePropertyChanged(() => NoCustomerVisible);
            }
        }

        private bool customerAccountCodeVisible;
        public bool CustomerAccountCodeVisible
        {
            get => customerAccountCodeVisible;
            set
            {
                customerAccountCodeVisible = value;
                RaisePropertyChanged(() => CustomerAccountCodeVisible);
            }
        }

        private bool restOfFieldsVisible;
        public bool RestOfFieldsVisible
        {
            get => restOfFieldsVisible;
            set
            {
                restOfFieldsVisible = value;
                RaisePropertyChanged(() => RestOfFieldsVisible);
            }
        }

        private bool customerFieldsVisible;
        public bool CustomerFieldsVisible
        {
            get => customerFieldsVisible;
            set
            {
                customerFieldsVisible = value;
                RaisePropertyChanged(() => CustomerFieldsVisible);
            }
        }

        private string customerName;
        public string CustomerName
        {
            get => customerName;
            set
            {
                customerName = value;
                RaisePropertyChanged(() => CustomerName);
            }
        }

        private string street;
        public string Street
        {
            get => street;
            set
            {
                street = value;
                RaisePropertyChanged(() => Street);
            }
        }

        private string city;
        public string City
        {
            get => city;
            set
            {
                city = value;
                RaisePropertyChanged(() => City);
            }
        }

        private string postcode;
        public string Postcode
        {
            get => postcode;
            set
            {
                postcode = value;
                RaisePropertyChanged(() => Postcode);
            }
        }

        private string accountCode;
        public string AccountCode
        {
            get => accountCode;
            set
            {
                accountCode = value;
                RaisePropertyChanged(() => AccountCode);
            }
        }

        private string contactForename;
        public string ContactForename
        {
            get => contactForename;
            set
            {
                contactForename = value;
                RaisePropertyChanged(() => ContactForename);
            }
        }

        private string contactSurname;
        public string ContactSurname
        {
            get => contactSurname;
            set
            {
                contactSurname = value;
                RaisePropertyChanged(() => ContactSurname);
            }
        }

        private string contactEmail;
        public string ContactEmail
        {
            get => contactEmail;
            set
            {
                contactEmail = value;
                RaisePropertyChanged(() => ContactEmail);
            }
        }

        private string contactPhone;
        public string ContactPhone
        {
            get => contactPhone;
            set
            {
                contactPhone = value;
                RaisePropertyChanged(() => ContactPhone);
            }
        }

        private string customerType;
        public string CustomerType
        {
            get => customerType;
            set
            {
                customerType = value;
                RaisePropertyChanged(() => CustomerType);
            }
        }

        private Task FilterCustomers(object parameter)
        {
            if (parameter is TextChangedEventArgs myEvent)
            {
                if (!string.IsNullOrEmpty(myEvent.NewTextValue))
                {
                    var searchValue = myEvent.NewTextValue.ToLowerInvariant();

                    // Matches only CompanyName, ignoring case; customers with an empty company
                    // name never appear in filtered results.
                    var myFilteredCustomers = Customers.Where(x => !string.IsNullOrEmpty(x.CompanyName) && (x.CompanyName.ToLowerInvariant().Contains(searchValue)));

                    if (myFilteredCustomers != null && myFilteredCustomers.Any())
                    {
                        FilteredCustomers = new ObservableCollection<CustomerModel>(myFilteredCustomers);
                    }
                    else
                    {
                        FilteredCustomers = new ObservableCollection<CustomerModel>();
                    }
                }
                else
                {
                    FilteredCustomers = new ObservableCollection<CustomerModel>(Customers);
                }
            }


            return Task.CompletedTask;
        }

        #endregion

        #region Appointment

        private DateTime newAppointmentDate;
        public DateTime NewAppointmentDate
        {
            get => newAppointmentDate;
            set
            {
                // DateTime.MinValue is ignored, so a default DateTime pushed by the binding cannot
                // replace the chosen date or trigger the checks.
                if (value == DateTime.MinValue) { return; }

                newAppointmentDate = value;
                RaisePropertyChanged(() => NewAppointmentDate);

                CheckNewAppointmentDate();
            }
        }

        /// <summary>
        /// Today's UTC date moves the start to the next whole hour: at 14:37 UTC the start becomes
        /// 15:00. A past date raises an alert and resets to today. That reset runs the setter
        /// again, and this check then hits the today case and sets the start.
        /// </summary>
        private void CheckNewAppointmentDate()
        {
            if (NewAppointmentDate == DateTime.UtcNow.Date)
            {
                // Setting the start runs CheckNewAppointmentTimeFrom, which passes because the
                // next hour is after now, and then adjusts the end.
                NewAppointmentTimeFrom = new TimeSpan(DateTime.UtcNow.Hour + 1, 0, 0);
            }

            if (NewAppointmentDate < DateTime.UtcNow.Date)
            {
                UserDialogs.Instance.Alert(DateBeforeTodayTranslated, WarningTranslated, OkTranslated);
                NewAppointmentDate = DateTime.UtcNow.Date;
            }
        }

        private TimeSpan newAppointmentTimeFrom;
        public TimeSpan NewAppointmentTimeFrom
        {
            get => newAppointmentTimeFrom;
            set
            {
                newAppointmentTimeFrom = value;
                RaisePropertyChanged(() => NewAppointmentTimeFrom);

                CheckNewAppointmentTimeFrom();
            }
        }

        /// <summary>
        /// Fires only when the date is today or earlier and the start is at or before the current
        /// UTC time of day. For example, date today, now 14:37, picked start 14:00: an alert shows
        /// and the start becomes 15:00. That assignment runs this check again, which passes and
        /// adjusts the end. The return stops this outer call from adjusting the end a second time.
        /// </summary>
        private void CheckNewAppointmentTimeFrom()
        {
            if (NewAppointmentDate <= DateTime.UtcNow.Date && NewAppointmentTimeFrom <= DateTime.UtcNow.TimeOfDay)
            {
                UserDialogs.Instance.Alert(DateBeforeNowTranslated, WarningTranslated, OkTranslated);
                NewAppointmentTimeFrom = new TimeSpan(DateTime.UtcNow.Hour + 1, 0, 0);
                return;
            }

            AdjustNewAppointmentTimeTo();

        }
        /// <summary>
        /// DefaultLength is a DateTime whose distance from DateTime.MinValue is the activity's
        /// duration. MinValue plus 1:30 gives 1:30, so a 09:00 start ends at 10:30. A zero length
        /// makes the end equal the start, which raises the end-before-start alert. With no activity
        /// selected the end is left alone.
        /// </summary>
        private void AdjustNewAppointmentTimeTo()
        {
            if (SelectedActivity != null)
            {
                var defaultLengthAsTimeSpan = SelectedActivity.DefaultLength - DateTime.MinValue;
                NewAppointmentTimeTo = NewAppointmentTimeFrom + defaultLengthAsTimeSpan;
            }
        }

        private TimeSpan newAppointmentTimeTo;
        public TimeSpan NewAppointmentTimeTo
        {
            get => newAppointmentTimeTo;
            set
            {
                newAppointmentTimeTo = value;
                RaisePropertyChanged(() => NewAppointmentTimeTo);

                CheckNewAppointmentTimeTo();
            }
        }

        /// <summary>
        /// An end at or before the start raises an alert. When the activity has a positive default
        /// length, the end is reset to start plus that length; running this check again then
        /// passes. With no activity or a zero length, the value stays as entered.
        /// </summary>
        private void CheckNewAppointmentTimeTo()
        {
            if (NewAppointmentTimeTo <= NewAppointmentTimeFrom)
            {
                UserDialogs.Instance.Alert(EndBeforeStartTranslated, WarningTranslated, OkTranslated);

                if (SelectedActivity != null && SelectedActivity.DefaultLength > DateTime.MinValue)
                {
                    var defaultLengthAsTimeSpan = SelectedActivity.DefaultLength - DateTime.MinValue;
                    NewAppointmentTimeTo = NewAppointmentTimeFrom + defaultLengthAsTimeSpan;
                }
            }
        }

        #endregion

        /// <summary>
        /// Search box texts; LoadDealersDropDown clears them so a new list does not open with the
        /// previous filter text.
        /// </summary>
        private string searchDealerText;
        public string SearchDealerText
        {
            get { return searchDealerText; }
            set
            {
                searchDealerText = value;
                RaisePropertyChanged(() => SearchDealerText);
            }
        }

        private string searchCustomerText;
        public string SearchCustomerText
        {
            get { return searchCustomerText; }
            set
            {
                searchCustomerText = value;
                RaisePropertyChanged(() => SearchCustomerText);
            }
        }

        #region Private Methods

        /// <summary>
        /// The name match is case-sensitive; with no activity selected, IsProspect is false.
        /// </summary>
        private void SetIsProspect()
        {
            if (SelectedActivity != null)
            {
                IsProspect = SelectedActivity.Name.Contains("Prospect") || SelectedActivity.Name.Contains("Conquest");
                return;
            }

            IsProspect = false;
        }

        /// <summary>
        /// The stored "Dealers" object only decides whether to continue; the list itself comes from
        /// the API for the selected activity. The using block closes the loading dialog even if the
        /// API call throws.
        /// </summary>
        private async Task LoadDealersDropDown()
        {
            var storedDealers = await _fileSystemService.RetrieveObject<List<DealerModel>>("Dealers");

            if (storedDealers == null)
            {
                Log.Warning("There are no stored dealers on the device");
                return;
            }

            using (UserDialogs.Instance.Loading(LoadingRetailersTranslated))
            {
                AllDealers = await _apiService.GetDealers(SelectedActivity.ActivityId).ConfigureAwait(false);

                // On success both dealer lists are sorted by DealerName, and the customer and
                // appointment sections are hidden because a new activity voids them. On a null or
                // empty result the outcome is only logged and visibility stays unchanged.
                if (AllDealers != null && AllDealers.Count > 0)
                {
                    Dealers = new ObservableCollection<DealerModel>(AllDealers.OrderBy(x => x.DealerName).ToList());
                    FilteredDealers = new ObservableCollection<DealerModel>(AllDealers.OrderBy(x => x.DealerName).ToList());
                    DealerVisible = true;

                    CustomerVisible = false;
                    CustomerFieldsVisible = false;
                    RestOfFieldsVisible = false;
                    NoCustomerVisible = false;

                    SearchDealerText = string.Empty;

                    // Customer search text is cleared only when a customer list has been loaded
                    // before.
                    if (Customers != null ) { SearchCustomerText = string.Empty; }
                }
                else { Log.Information($"No list of Dealers retrieved for the ActivityId {SelectedActivity.ActivityId}"); }
            }
        }

        /// <summary>
        /// Runs only for customer-type activities or prospects, and the stored "Customers" object
        /// only decides whether to continue. For prospects the translated "Add New..." text is
        /// passed to GetCustomers; other activities pass an empty string.
        /// </summary>
        private async Task LoadCustomersDropDown()
        {
            if (CustomerActivityTypes.Any(x => x == SelectedActivity.ActivityType) || IsProspect)
            {
                var storedCustomers = await _fileSystemService.RetrieveObject<List<CustomerModel>>("Customers");

                if (storedCustomers == null)
                {
                    Log.Warning("There are no stored customers on the device");
                    return;
                }

                var myAddNewCustomerOption = string.Empty;

                if (IsProspect)
                {
                    myAddNewCustomerOption = AddNewTranslated;
                }

                using (UserDialogs.Instance.Loading(LoadingCustomersTranslated))
                {
                    AllCustomers = await _apiService.GetCustomers(SelectedDealer.DealerId, myAddNewCustomerOption).ConfigureAwait(false);

                    // On success customers are sorted by CompanyName. AllCustomers keeps the
                    // sorted list too, so CreateJob and both bound lists share one order.
                    if (AllCustomers != null && AllCustomers.Count > 0)
                    {
                        AllCustomers = AllCustomers.OrderBy(x => x.CompanyName).ToList();
                        Customers = new ObservableCollection<CustomerModel>(AllCustomers);
                        FilteredCustomers = new ObservableCollection<CustomerModel>(AllCustomers);
                        CustomerVisible = true;
                        RestOfFieldsVisible = false;
                        CustomerFieldsVisible = false;
                        NoCustomerVisible = false;
                    }
                    else
                    {
                        // No customers returned: the list becomes empty, customer and appointment
                        // fields are cleared and hidden, and the no-customer flag is raised.
                        Customers = new ObservableCollection<CustomerModel>(AllCustomers ?? new List<CustomerModel>());
                        CustomerVisible = false;
                        RestOfFieldsVisible = false;
                        CustomerFieldsVisible = false;

                        ResetCustomerFields();
                        ResetRestOfFields();

                        NoCustomerVisible = true;

                        Log.Information($"No list of Customers retrieved for the DealerId {SelectedDealer.DealerId}");
                    }
                }
            }
        }

        /// <summary>
        /// The date becomes tomorrow in UTC, so the date and start checks never alert here. The
        /// start becomes the next whole hour and the end is start plus the activity length. At
        /// 14:37 UTC with a one-hour activity, the result is tomorrow 15:00 to 16:00.
        /// </summary>
        private void ResetRestOfFields()
        {
            NewAppointmentDate = DateTime.UtcNow.Date.AddDays(1);
            NewAppointmentTimeFrom = new TimeSpan(DateTime.UtcNow.Hour + 1, 0, 0);

            //Set the appointment defaults from the selected activity (if there is one)
            if (newAppointmentTimeFrom != null && SelectedActivity != null)
            {
                var defaultLengthAsTimeSpan = SelectedActivity.DefaultLength - DateTime.MinValue;
                NewAppointmentTimeTo = newAppointmentTimeFrom + defaultLengthAsTimeSpan;
            }
        }

        /// <summary>
        /// Clears every customer text field except CustomerType and hides the account code.
        /// </summary>
        private void ResetCustomerFields()
        {
            CustomerName = string.Empty;
            Street = string.Empty;
            City = string.Empty;
            Postcode = string.Empty;
            AccountCode = string.Empty;
            ContactForename = string.Empty;
            ContactSurname = string.Empty;
            ContactEmail = string.Empty;
            ContactPhone = string.Empty;
            CustomerAccountCodeVisible = false;
        }

        /// <summary>
        /// Shows the appointment section and resets it, so each new dealer or customer starts from
        /// fresh defaults.
        /// </summary>
        private void LoadRestOfFields()
        {
            RestOfFieldsVisible = true;
            ResetRestOfFields();
        }

        /// <summary>
        /// Copies the selected customer's details into the editable fields; null or empty values
        /// become empty strings and City comes from AddressLine4. A prospect gets a blank name and
        /// an account code set to "Prospect", which stays hidden.
        /// </summary>
        private void LoadCustomerFields()
        {
            CustomerFieldsVisible = true;
            ResetCustomerFields();

            CustomerName = IsProspect ? string.Empty : SelectedCustomer.CompanyName;
            Street = !string.IsNullOrEmpty(SelectedCustomer.Details.AddressLine1) ? SelectedCustomer.Details.AddressLine1 : string.Empty;
            City = !string.IsNullOrEmpty(SelectedCustomer.Details.AddressLine4) ? SelectedCustomer.Details.AddressLine4 : string.Empty;
            Postcode = !string.IsNullOrEmpty(SelectedCustomer.Details.Postcode) ? SelectedCustomer.Details.Postcode : string.Empty;
            AccountCode = !string.IsNullOrEmpty(SelectedCustomer.Details.DMSAccountCode) ? SelectedCustomer.Details.DMSAccountCode : string.Empty;
            ContactForename = !string.IsNullOrEmpty(SelectedCustomer.Details.FirstName) ? SelectedCustomer.Details.FirstName : string.Empty;
            ContactSurname = !string.IsNullOrEmpty(SelectedCustomer.Details.Surname) ? SelectedCustomer.Details.Surname : string.Empty;
            ContactEmail = !string.IsNullOrEmpty(SelectedCustomer.Details.Email) ? SelectedCustomer.Details.Email : string.Empty;
            ContactPhone = !string.IsNullOrEmpty(SelectedCustomer.Details.Telephone) ? SelectedCustomer.Details.Telephone : string.Empty;
            CustomerType = SelectedCustomer.Details.Type.ToString();

            if (IsProspect)
            {
                CustomerAccountCodeVisible = false;
                AccountCode = "Prospect";
            }
        }

        #endregion
    }
}
