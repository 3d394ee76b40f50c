using ActivityManager.Core.API.APIService;
using ActivityManager.Core.InternalServices;
using ActivityManager.Core.InternalServices.Shared;
using ActivityManager.Core.Models.CommandBinding;
using ActivityManager.Core.Models.MenuItems;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ActivityManager.Core.ViewModels
{
    /// <summary>
    /// Side menu view model. The current, next and previous view model names are static, so they
    /// are shared by every instance and readable without one.
    /// </summary>
    public class MenuViewModel : MvxViewModel<RefreshMenuItems>
    {
        #region Declarations

        private readonly ISharedVariables _sharedVarsService;
        private readonly ITranslationService _translationService;
        private readonly IMvxNavigationService _navigationService;
        private readonly IAPIService _apiService;
        private readonly IMvxMessenger _messengerService;

        /// <summary>
        /// Menu subscription token from messenger
        /// </summary>
        readonly MvxSubscriptionToken MenuToken;
        /// <summary>
        /// This holds the value from Prepare and is read only by Initialize.
        /// </summary>
        private RefreshMenuItems Parameter;
        #endregion

        #region Constructor
        public MenuViewModel(ISharedVariables sharedVariables, ITranslationService translationService,  IMvxNavigationService navigationService, IMvxMessenger messengerService, IAPIService apiService)
        {
            _sharedVarsService = sharedVariables;
            _translationService = translationService;
            _navigationService = navigationService;
            _messengerService = messengerService;
            _apiService = apiService;

            // Shows the X icon on the toggle.
            HamburgerButton = new CommandButton { Icon = Models.FontAwesomeIcon.X };
            // All four commands are assigned before the messenger subscription and before any menu
            // is built, because every MenuItemModel receives the command instance at creation
            // time. These properties are static, so each new instance replaces the commands used
            // by menus built later.
            NavigateCommand = new MvxAsyncCommand<object>(ShowViewModel);
            LogOutCommand = new MvxAsyncCommand<object>(LogOut);
            TasksCommand = new MvxAsyncCommand<object>(BackToTasks);
            SecretMenuCommand = new MvxAsyncCommand(GoToLogs);

            // message subscriptions
            MenuToken = _messengerService.SubscribeOnMainThread<RefreshMenuItems>(SetMenuList);
        }
        #endregion

        #region Lifecycle and Initialize
        public override void Prepare(RefreshMenuItems parameter)
        {
            Parameter = parameter;
        }
        public override async Task Initialize()
        {
            // Prepare runs before Initialize in the MvvmCross lifecycle, so Parameter is already
            // set here. It is null when this view model was opened without a RefreshMenuItems.
            if (Parameter != null)
            {
                // since the menuitem has changed
                SetMenuList(Parameter);
            }
            else
            {
                // source the menu first.. but we know the name would always be Job so no error here.
                MenuItems = await CreateGlobalMenu();
            }

            // get the client config
            ClientConfig = await _sharedVarsService.GetClientConfig();
        }
        #endregion

        #region Bindable Properties
        /// <summary>
        /// Gets or sets the menu toggle button (not a real one).
        /// </summary>
        public CommandButton HamburgerButton
        {
            get => hamburgerButton;
            set
            {
                hamburgerButton = value;
                RaisePropertyChanged(() => HamburgerButton);
            }
        }
        private CommandButton hamburgerButton;

        /// <summary>
        /// Gets or sets the client configuration for the device.
        /// Most properties should be strings, but we want to be sure it's available
        /// </summary>
        public Models.ClientService.ClientConfiguration ClientConfig
        {
            get => clientConfig;
            set
            {
                clientConfig = value;
                RaisePropertyChanged(() => ClientConfig);
            }
        }
        private Models.ClientService.ClientConfiguration clientConfig;

        /// <summary>
        /// The menu items this user is allowed to see
        /// </summary>
        public ObservableCollection<MenuItemModel> MenuItems
        {
            get => menuItems;
            set
            {
                menuItems = value;
                RaisePropertyChanged(() => MenuItems);
            }
        }
        private ObservableCollection<MenuItemModel> menuItems;

        /// <summary>
        /// The current selected Viewmodel
        /// </summary>
        public static string CurrentViewModel { get; set; }

        /// <summary>
        /// The previous selected Viewmodel
        /// </summary>
        public static string PreviousViewModel { get; set; }

        /// <summary>
        /// The next selected Viewmodel
        /// </summary>
        public static string NextViewModel { get; set; }
        #endregion

        #region Binding Commands
        /// <summary>
        /// The generic command for all global menu items.
        /// The list of menu item is determined by the API.
        /// </summary>
        public static IMvxAsyncCommand<object> NavigateCommand { get; private set; }

        /// <summary>
        /// Show a new viewmodel.
        /// On Each ViewModel page (not the child pages).
        /// It is always available inside the pages to allow the page shift to another page
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private async Task ShowViewModel(object arg)
        {
            // Null, empty and non-string arguments are ignored, with no state change and no
            // navigation.
            if (arg is string viewModel && !string.IsNullOrEmpty(viewModel))
            {
                // save the selected viewmodel
                CurrentViewModel = viewModel;

                // get the next Viewmodel
                NextViewModel = GetNextViewModel();

                // get the previous Viewmobel
                PreviousViewModel = GetPreviousViewModel();

                // Navigation resolves the target by its view model name.
                await _navigationService.Navigate(viewModel).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Gets the Next View model from the CurrentViewModel.
        /// </summary>
        /// <returns></returns>
        private string GetNextViewModel()
        {
            // A null or empty menu gives an empty string, which callers treat as "no next page".
            if(MenuItems != null && MenuItems.Count > 0)
            {
                // get the MenuItemModel from the list
                var currentMenuItem = MenuItems.FirstOrDefault(x => x.ViewModel == CurrentViewModel);
                if (currentMenuItem == null)
                {
                    return string.Empty;
                }

                // now get the index of the current ViewModel
                var index = MenuItems.IndexOf(currentMenuItem); // returns -1 if not found
                // The entry was already found above, so this only covers IndexOf reporting no
                // position.
                if (index < 0)
                {
                    return string.Empty;
                }

                // get the next index for viewmodel if we're no already at the end
                if (MenuItems.Count <= (index + 1))
                {
                    return string.Empty;
                }

                // now get the next menu item
                var nextMenuItem = MenuItems[(index + 1)];

                // if this is the Jobs Viewmodel, return empty for nothing returned
                if (nextMenuItem.ViewModel == typeof(JobsViewModel).Name)
                {
                    return string.Empty;
                }

                // return the ViewModel name of the next thing
                return nextMenuItem.ViewModel;
            }
            return string.Empty;
        }
        /// <summary>
        /// Gets the Previous View model from the current ViewModel
        /// </summary>
        /// <returns></returns>
        private string GetPreviousViewModel()
        {
            // The same empty-menu rule applies as in GetNextViewModel.
            if (MenuItems != null && MenuItems.Count > 0)
            {
                // get the MenuItemModel from the list
                var currentMenuItem = MenuItems.FirstOrDefault(x => x.ViewModel == CurrentViewModel);
                if (currentMenuItem == null)
                {
                    return string.Empty;
                }

                // now get the index of the current ViewModel
                var index = MenuItems.IndexOf(currentMenuItem);   // -1 if not found
                // Index 0 has no previous page. For example, index 2 (NotesViewModel) gives index
                // 1, SubmittedViewModel.
                if (index <= 0) // since any value below 0, return the current viewmodel
                {
                    return string.Empty;
                }

                // we're sure we're not on the first item on the list, so we can have a previous viewmodel
                return MenuItems[(index - 1)].ViewModel;
            }
            return string.Empty;
        }

        //-------------------------------------------------------------------

        /// <summary>
        /// Logs out the user
        /// </summary>
        public static IMvxAsyncCommand<object> LogOutCommand { get; private set; }

        /// <summary>
        /// Logout the user from the system by removing its details from the Api and the secure storage
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private async Task LogOut(object arg)
        {
            if (arg is string viewmodel)
            {
                // reset the current Viewmodel to TasksViewModel
                // based on the request we want the Tasks page to be first loaded
                CurrentViewModel = typeof(JobsViewModel).Name;

                await _apiService.Logout(false).ConfigureAwait(false);
                // web view clients log out through the web view, all others go to the given page
                if (ClientConfig.IsWebView)
                {
                    // Navigation here is by name, so this string has to match a view model name
                    // known to the navigation service.
                    await _navigationService.Navigate("LogoutWebViewModel").ConfigureAwait(false);
                }
                else
                {
                    await _navigationService.Navigate(viewmodel).ConfigureAwait(false);
                }
            }
        }

        //-------------------------------------------------------------------

        /// <summary>
        /// Get back to tasks by sourcing a new menu for global use
        /// </summary>
        public static IMvxAsyncCommand<object> TasksCommand { get; private set; }

        /// <summary>
        /// Send the user back to the tasks list again
        /// </summary>
        /// <returns></returns>
        private async Task BackToTasks(object arg)
        {
            if (arg is string viewmodel)
            {
                // get the global menu
                MenuItems = await CreateGlobalMenu();

                // reset the current Viewmodel to TasksViewModel
                // based on the request we want the Tasks page to be first loaded
                // so we know the MvxViewModel will never be null
                 CurrentViewModel = viewmodel;

                await _navigationService.Navigate<MasterDetailViewModel>().ConfigureAwait(false);
            }
        }
        #endregion

        #region Section Claims Navigation

        /// <summary>
        /// Send the user back to the claims list again
        /// </summary>
        public static IMvxAsyncCommand<object> ClaimsCommand { get; private set; }
        /// <summary>
        /// Send the user back to the claims list again
        /// </summary>
        /// <returns></returns>
        private async Task BackToClaimSections(object arg)
        {
            if (arg is string viewmodel)
            {
                // set the current Viewmodel to the one passed in
                CurrentViewModel = viewmodel;

                // Only the current name changes here; the menu is left as it is.
                await _navigationService.Navigate<MasterDetailViewModel>().ConfigureAwait(false);
            }
        }
        #endregion

        //-------------------------------------------------------------------
        #region Private Methods
        
        /// <summary>
        /// Create the global Menu
        /// </summary>
        /// <returns></returns>
        private async Task<ObservableCollection<MenuItemModel>> CreateGlobalMenu()
        {
            // The order of these entries is the order that GetNextViewModel and
            // GetPreviousViewModel step through. The translations are awaited one after another in
            // list order.
            var menuItem = new ObservableCollection<MenuItemModel>
            {
                new MenuItemModel(await _translationService.GetString("Tasks", "Tasks").ConfigureAwait(false), NavigateCommand, typeof(JobsViewModel).Name, FontAttributes.None, Models.FontAwesomeIcon.Calendar, Models.FontAwesomeIcon.None, true),
                new MenuItemModel(await _translationService.GetString("Submitted", "Submitted").ConfigureAwait(false), NavigateCommand, typeof(SubmittedViewModel).Name, FontAttributes.None, Models.FontAwesomeIcon.ClipboardList, Models.FontAwesomeIcon.None, true),
                new MenuItemModel(await _translationService.GetString("Notes", "Notes").ConfigureAwait(false), NavigateCommand, typeof(NotesViewModel).Name, FontAttributes.None, Models.FontAwesomeIcon.Notes, Models.FontAwesomeIcon.None, true),
                new MenuItemModel(await _translationService.GetString("Notifications", "Notifications").ConfigureAwait(false), NavigateCommand, typeof(NotificationsViewModel).Name, FontAttributes.None, Models.FontAwesomeIcon.Notifications, Models.FontAwesomeIcon.None, true),
                new MenuItemModel(await _translationService.GetString("MyAccount","My Account").ConfigureAwait(false), NavigateCommand, typeof(AccountViewModel).Name, FontAttributes.None, Models.FontAwesomeIcon.User, Models.FontAwesomeIcon.None, false, true),
                new MenuItemModel(await _translationService.GetString("LogOut","Log Out").ConfigureAwait(false), LogOutCommand, typeof(LoginViewModel).Name, FontAttributes.Bold, Models.FontAwesomeIcon.SignOut, Models.FontAwesomeIcon.None)
            };

            // Because of ConfigureAwait(false), the collection may be built off the UI thread.
            // Callers that await without ConfigureAwait resume on their own context before
            // assigning MenuItems.
            return menuItem;
        }

        //-------------------------------------------------------------------

        /// <summary>
        /// Create the audit manager menu
        /// </summary>
        /// <returns></returns>
        private async Task<ObservableCollection<MenuItemModel>> CreateAuditManagerMenu()
        {
            var AuditManagerMenu = new ObservableCollection<MenuItemModel>
            {
                new MenuItemModel(await _translationService.GetString("Profile", "Profile").ConfigureAwait(false), NavigateCommand, typeof(AuditDetailsViewModel).Name, FontAttributes.None, Models.FontAwesomeIcon.InfoSquare, Models.FontAwesomeIcon.None, true),
                new MenuItemModel(await _translationService.GetString("Checklist", "Checklist").ConfigureAwait(false), NavigateCommand, typeof(ChecklistViewModel).Name, FontAttributes.None, Models.FontAwesomeIcon.ClipboardList, Models.FontAwesomeIcon.None, true),
                new MenuItemModel(await _translationService.GetString("Summary", "Summary").ConfigureAwait(false), NavigateCommand, typeof(SummaryViewModel).Name, FontAttributes.None, Models.FontAwesomeIcon.ClipboardListCheck, Models.FontAwesomeIcon.None, true),
                new MenuItemModel(await _translationService.GetString("Appendices", "Appendices").ConfigureAwait(false), NavigateCommand, typeof(AttachmentsViewModel).Name, FontAttributes.None, Models.FontAwesomeIcon.FileEdit, Models.FontAwesomeIcon.None, false, true),
                new MenuItemModel(await _translationService.GetString("Tasks", "Tasks").ConfigureAwait(false), TasksCommand, typeof(JobsViewModel).Name, FontAttributes.Bold, Models.FontAwesomeIcon.Calendar, Models.FontAwesomeIcon.None)
            };

            return AuditManagerMenu;
        }

        //-------------------------------------------------------------------

        /// <summary>
        /// Create the Warranty Manager Menu
        /// </summary>
        /// <returns></returns>
        private async Task<ObservableCollection<MenuItemModel>> CreateWarrantyMenu()
        {
            var WarrantyMenu = new ObservableCollection<MenuItemModel>
            {
                new MenuItemModel(await _translationService.GetString("Profile", "Profile").ConfigureAwait(false), NavigateCommand, typeof(AuditDetailsViewModel).Name, FontAttributes.None, Models.FontAwesomeIcon.InfoSquare, Models.FontAwesomeIcon.None, true),
                new MenuItemModel(await _translationService.GetString("Claims", "Claims").ConfigureAwait(false), NavigateCommand, typeof(ClaimsViewModel).Name, FontAttributes.None, Models.FontAwesomeIcon.ClipboardList, Models.FontAwesomeIcon.None, true),
                new MenuItemModel(await _translationService.GetString("Summary", "Summary").ConfigureAwait(false), NavigateCommand, typeof(SummaryViewModel).Name, FontAttributes.None, Models.FontAwesomeIcon.ClipboardListCheck, Models.FontAwesomeIcon.None, true),
                new MenuItemModel(await _translationService.GetString("Appendices", "Appendices").ConfigureAwait(false), NavigateCommand, typeof(AttachmentsViewModel).Name, FontAttributes.None, Models.FontAwesomeIcon.FileEdit, Models.FontAwesomeIcon.None, false, true),
                new MenuItemModel(await _translationService.GetString("Tasks", "Tasks").ConfigureAwait(false), TasksCommand, typeof(JobsViewModel).Name, FontAttributes.Bold, Models.FontAwesomeIcon.Calendar, Models.FontAwesomeIcon.None)
            };

            return WarrantyMenu;
        }

        //-------------------------------------------------------------------

        /// <summary>
        /// Create activity manager menu list
        /// </summary>
        /// <returns></returns>
        private async Task<ObservableCollection<MenuItemModel>> CreateActivityManagerMenu()
        {
            var ItemList = new ObservableCollection<MenuItemModel>
            {
                new MenuItemModel(await _translationService.GetString("Profile", "Profile").ConfigureAwait(false), NavigateCommand, typeof(ProfileViewModel).Name, FontAttributes.None, Models.FontAwesomeIcon.InfoSquare, Models.FontAwesomeIcon.None, true),
                new MenuItemModel(await _translationService.GetString("Agenda", "Agenda").ConfigureAwait(false), NavigateCommand, typeof(AgendaViewModel).Name, FontAttributes.None, Models.FontAwesomeIcon.ListUL, Models.FontAwesomeIcon.None, true),
                new MenuItemModel(await _translationService.GetString("Actions", "Actions").ConfigureAwait(false), NavigateCommand, "ActionsViewModel", FontAttributes.None, Models.FontAwesomeIcon.Tasks, Models.FontAwesomeIcon.None, true)
            };

            // menu options that aren't central to the process must be checked if the user has access
            // these may change from time to time
            var hasPriceEnquiryMenu = await _apiService.HasRole("Menu_PriceEnquiry").ConfigureAwait(false);
            if (hasPriceEnquiryMenu)
            {
                ItemList.Add(new MenuItemModel(await _translationService.GetString("PriceEnquiry", "Price Enquiry").ConfigureAwait(false), NavigateCommand, typeof(PriceEnquiryViewModel).Name, FontAttributes.None, Models.FontAwesomeIcon.Receipt, Models.FontAwesomeIcon.None, true));
            }

            var hasOpportunityCalculatorMenu = await _apiService.HasRole("Menu_OpportunityCalculator").ConfigureAwait(false);
            if (hasOpportunityCalculatorMenu)
            {
                ItemList.Add(new MenuItemModel(await _translationService.GetString("Calculator", "Calculator").ConfigureAwait(false), NavigateCommand, typeof(OpportunityCalculatorViewModel).Name, FontAttributes.None, Models.FontAwesomeIcon.Calculator, Models.FontAwesomeIcon.None, true));
            }

            var hasSalesOpportunityCalculatorMenu = await _apiService.HasRole("Menu_SalesOpportunityCalculator").ConfigureAwait(false);
            if (hasSalesOpportunityCalculatorMenu)
            {
                ItemList.Add(new MenuItemModel(await _translationService.GetString("SalesCalculator", "Sales Calculator").ConfigureAwait(false), NavigateCommand, typeof(SalesPenetrationCalculatorViewModel).Name, FontAttributes.None, Models.FontAwesomeIcon.Calculator, Models.FontAwesomeIcon.None, true));
            }

            var hasPurchaseReportMenu = await _apiService.HasRole("Menu_PurchaseReport").ConfigureAwait(false);
            if (hasPurchaseReportMenu)
            {
                ItemList.Add(new MenuItemModel(await _translationService.GetString("PurchaseReport", "Purchase Report").ConfigureAwait(false), NavigateCommand, typeof(PurchaseReportViewModel).Name, FontAttributes.None, Models.FontAwesomeIcon.ChartBar, Models.FontAwesomeIcon.None, true));
            }

            // These three entries always close the list, so Tasks stays last whatever roles the
            // user has.
            ItemList.Add(new MenuItemModel(await _translationService.GetString("NextVisit", "Next Visit").ConfigureAwait(false), NavigateCommand, typeof(NextAppointmentViewModel).Name, FontAttributes.None, Models.FontAwesomeIcon.CalendarPlus, Models.FontAwesomeIcon.None, true));
            ItemList.Add(new MenuItemModel(await _translationService.GetString("Appendices", "Appendices").ConfigureAwait(false), NavigateCommand, typeof(AttachmentsViewModel).Name, FontAttributes.None, Models.FontAwesomeIcon.FileEdit, Models.FontAwesomeIcon.None, false, true));
            ItemList.Add(new MenuItemModel(await _translationService.GetString("Tasks", "Tasks").ConfigureAwait(false), TasksCommand, typeof(JobsViewModel).Name, FontAttributes.Bold, Models.FontAwesomeIcon.Calendar, Models.FontAwesomeIcon.None));

            return ItemList;
        }

        //-------------------------------------------------------------------

        /// <summary>
        /// Sets the MenuItem List if needed using the items from the selected tasks
        /// </summary>
        /// <param name="message"></param>
        private async void SetMenuList(RefreshMenuItems message)
        {
            if (message != null)
            {
                // check the selected menu
                switch (message.SelectedMenu)
                {
                    case MenuOptions.Global:
                        MenuItems = await CreateGlobalMenu();
                        break;
                    case MenuOptions.AuditManager:
                        MenuItems = await CreateAuditManagerMenu();
                        break;
                    case MenuOptions.ActivityManager:
                        MenuItems = await CreateActivityManagerMenu();
                        break;
                    case MenuOptions.Warranty:
                        MenuItems = await CreateWarrantyMenu();
                        break;
                    default:
                        MenuItems = await CreateGlobalMenu();
                        break;
                }

                // set the default current viewModel
                CurrentViewModel = string.IsNullOrEmpty(message.SelectedViewModel) ? MenuItems.FirstOrDefault().ViewModel : message.SelectedViewModel;

                // set the Next ViewModel
                NextViewModel = GetNextViewModel();

                // get the previous viewmodel
                PreviousViewModel = GetPreviousViewModel();
            }
        }
        #endregion

        //-------------------------------------------------------------------

        #region SecretMenu
        public IMvxAsyncCommand SecretMenuCommand { get; private set; }

        /// <summary>
        /// Opens the log view.
        /// </summary>
        private async Task GoToLogs()
        {
            // This is reached through SecretMenuCommand.
            await _navigationService.Navigate<LogViewModel>().ConfigureAwait(false);
        }
        #endregion
    }
}
