/*
 * Shows one selected job on a details screen and starts that job from it. Navigation hands the job
 * in through Prepare. ViewAppearing then copies its agenda, activity, appointment time and company
 * fields into bindable properties, and builds a map pin when coordinates exist. The three bottom
 * buttons either return to the job list or open the job's screen. Before opening that screen, the
 * start command publishes a menu refresh and records the selected job id.
 */
using Acr.UserDialogs;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.Agenda;
using ActivityManager.Core.Models.CommandBinding;
using ActivityManager.Core.Models.Job;
using ActivityManager.Core.Models.MenuItems;
using ActivityManager.Core.ViewModels.Base;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms.Maps;

namespace ActivityManager.Core.ViewModels
{
    /// <summary>
    /// Each bindable property below raises PropertyChanged on every set, even when the new value
    /// equals the old one.
    /// </summary>
    public class JobDetailsViewModel : BaseViewModel
    {
        private JobListModel SelectedJobList;
        ObservableCollection<AgendaModel> agendas;
        string activityName;
        bool hasActivityName;
        string appointmentTime;
        string companyDetails;
        string companyAddress;
        string companyContact;
        string companyPhone;
        int agendaListHeight;
        Pin companyLocation;

        bool hasAgenda;
        readonly IMvxMessenger _messengerService;
        readonly IMvxNavigationService _navigationService;

        string headerTitle;
        bool noLocationAvailable;
        public JobDetailsViewModel(IMvxNavigationService navigationService, IMvxMessenger messengerService)
        {
            _navigationService = navigationService;
            _messengerService = messengerService;

            GoHomeCommand = new MvxAsyncCommand<object>(GoHome);
            NavigateToJobCommand = new MvxAsyncCommand<object>(NavigateToJob);
            // The left button goes home and the right button starts the job. The center button has
            // no command and is created disabled.
            BottomButtons = new System.Collections.ObjectModel.ObservableCollection<CommandButton>()
            {
                new CommandButton(){ Location = LocationEnum.Left, Command = GoHomeCommand, Icon = FontAwesomeIcon.Home},
                new CommandButton(){ Location = LocationEnum.Center, Icon = FontAwesomeIcon.Plus, Disabled = true },
                new CommandButton(){ Location = LocationEnum.Right, Command = NavigateToJobCommand, Icon = FontAwesomeIcon.Play},
            }; 
            // Starts with no agenda shown. HasAgenda only becomes true in ViewAppearing when the
            // job carries at least one agenda item.
            HasAgenda = false;
            _sharedVariables.IsJobView = false;
            _sharedVariables.IsAuditView = false;
        }
        /// <summary>
        /// Any parameter that is not a JobListModel is ignored. SelectedJobList then keeps its
        /// previous value, which is null on a fresh instance, so ViewAppearing does nothing.
        /// </summary>
        public override void Prepare(BaseModel parameter)
        {
            if (parameter is JobListModel job)
            {
                SelectedJobList = job;
            }
        }
        /// <summary>
        /// This is async void, so callers cannot await it. The loading dialog is shown only after
        /// the null check, so an early return never leaves it open.
        /// </summary>
        public override async void ViewAppearing()
        {
            if (SelectedJobList == null)
                return;
            UserDialogs.Instance.ShowLoading(WorkingTranslated);

            // Agendas is assigned only for a non-empty agenda. Otherwise it keeps its earlier
            // value, which is null the first time, and GetListHeight turns that into a height of
            // 0.
            if (SelectedJobList.Agenda != null && SelectedJobList.Agenda.Count > 0)
            {
                Agendas = new ObservableCollection<AgendaModel>(SelectedJobList.Agenda);
                if (Agendas.Count > 0)
                {
                    // The header comes from the first agenda item, by passing its localisation key
                    // and its plain title to the translation service. With ConfigureAwait(false),
                    // the property updates after this await may run off the original
                    // synchronization context.
                    HeaderTitle = await _translationService.GetString(Agendas[0].JobDetailsTitleLocalisationKey, Agendas[0].JobDetailsTitle).ConfigureAwait(false);
                }

                HasAgenda = true;
            }

            ActivityName = SelectedJobList.ActivityName;
            // Null and empty activity names both give false.
            HasActivityName = !string.IsNullOrEmpty(SelectedJobList.ActivityName);

            AppointmentTime = SelectedJobList.AppointmentTimeString;

            if (SelectedJobList.Company != null)
            {
                CompanyDetails = SelectedJobList.Company.CompanyName;
                CompanyAddress = SelectedJobList.Company.Address1;
                CompanyContact = SelectedJobList.Company.ContactName;
                CompanyPhone = SelectedJobList.Company.Phone;
                // A pin is built only when both coordinates have values. CompanyLocation is never
                // cleared here, so a pin set on an earlier appearance stays in place.
                if (SelectedJobList.Company.Latitude != null
                    && SelectedJobList.Company.Longitude != null)
                {
                    CompanyLocation = new Xamarin.Forms.Maps.Pin()
                    {
                        Position = new Xamarin.Forms.Maps.Position(SelectedJobList.Company.Latitude.Value, SelectedJobList.Company.Longitude.Value),
                        Label = CompanyDetails,
                    };
                }
            }

            // This must run after the company block, because it reflects whether a pin was built
            // there or before.
            NoLocationAvailable = CompanyLocation == null;
            AgendaListHeight = GetListHeight(Agendas);

            UserDialogs.Instance.HideLoading();
        }




        #region commands

        public IMvxAsyncCommand<object> GoHomeCommand { get; private set; }
        private async Task GoHome(object parameter)
        {
            // The view name is stored before navigating so that MenuViewModel can use it when the
            // master-detail page is shown.
            MenuViewModel.CurrentViewModel = "JobsViewModel";
            await _navigationService.Navigate<MasterDetailViewModel>().ConfigureAwait(false);
        }

        public IMvxAsyncCommand<object> NavigateToJobCommand { get; private set; }
        private async Task NavigateToJob(object parameter)
        {
            if (SelectedJobList != null)
            {

                // The job's numeric Type is cast straight to MenuOptions. This assumes the two
                // share the same numbering.
                var menu = (MenuOptions)SelectedJobList.Type;

                _messengerService.Publish(new RefreshMenuItems(this)
                {
                    SelectedMenu = menu
                });
                // The 200 ms pause gives RefreshMenuItems subscribers time to react before the job
                // is stored and navigation starts.
                await Task.Delay(200);
                // set the job id
                string jobId = SelectedJobList.JobId == 0 ? SelectedJobList.OfflineAppointmentId.ToString() : SelectedJobList.JobId.ToString();
                await _sharedVariables.SetSelectedJob(jobId);

                // Only ActivityManager, AuditManager and Warranty lead to a screen. For any other
                // menu value, the message is still published and the job id is still stored, but
                // no navigation happens.
                if (menu == MenuOptions.ActivityManager)
                {
                    await _navigationService.Navigate("ProfileViewModel").ConfigureAwait(false);
                }
                else if (menu == MenuOptions.AuditManager
                    || menu == MenuOptions.Warranty)
                {
                    await _navigationService.Navigate("AuditDetailsViewModel").ConfigureAwait(false);
                }
            }
        }
        #endregion

        #region properties
        public ObservableCollection<AgendaModel> Agendas
        {
            get { return agendas; }
            set
            {
                agendas = value;
                RaisePropertyChanged(() => Agendas);
            }
        }
        public string ActivityName
        {
            get { return activityName; }
            set
            {
                activityName = value;
                RaisePropertyChanged(() => ActivityName);
            }
        }
        public bool HasActivityName
        {
            get { return hasActivityName; }
            set
            {
                hasActivityName = value;
                RaisePropertyChanged(() => HasActivityName);
            }
        }
        public string AppointmentTime
        {
            get { return appointmentTime; }
            set
            {
                appointmentTime = value;
                RaisePropertyChanged(() => AppointmentTime);
            }
        }
        public string CompanyDetails
        {
            get { return companyDetails; }
            set
            {
                companyDetails = value;
                RaisePropertyChanged(() => CompanyDetails);
            }
        }
        public string CompanyAddress
        {
            get { return companyAddress; }
            set
            {
                companyAddress = value;
                RaisePropertyChanged(() => CompanyAddress);
            }
        }
        public string CompanyContact
        {
            get { return companyContact; }
            set
            {
                companyContact = value;
                RaisePropertyChanged(() => CompanyContact);
            }
        }
        public string CompanyPhone
        {
            get { return companyPhone; }
            set
            {
                companyPhone = value;
                RaisePropertyChanged(() => CompanyPhone);
            }
        }

        public int AgendaListHeight
        {
            get { return agendaListHeight; }
            set
            {
                agendaListHeight = value;
                RaisePropertyChanged(() => AgendaListHeight);
            }
        }
        public Xamarin.Forms.Maps.Pin CompanyLocation
        {
            get { return companyLocation; }
            set
            {
                companyLocation = value;
                RaisePropertyChanged(() => CompanyLocation);
            }
        }
        public bool HasAgenda
        {
            get { return hasAgenda; }
            set
            {
                hasAgenda = value;
                RaisePropertyChanged(() => HasAgenda);
            }
        }
        public string HeaderTitle
        {
            get { return headerTitle; }
            set
            {
                headerTitle = value;
                RaisePropertyChanged(() => HeaderTitle);
            }
        }

        public bool NoLocationAvailable
        {
            get { return noLocationAvailable; }
            set
            {
                noLocationAvailable = value;
                RaisePropertyChanged(() => NoLocationAvailable);
            }
        }
        #endregion

        /// <summary>
        /// Returns the agenda list's height as 20 per row plus a fixed 30, or 0 for a null or empty
        /// list. For example, 3 agendas give 3 * 20 + 30 = 90.
        /// </summary>
        private int GetListHeight<T>(ObservableCollection<T> list)
        {
            if (list == null || list.Count == 0)
                return 0;

            return (list.Count) * 20 + 30;
        }
    }
}
