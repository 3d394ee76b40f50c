/*
 * Backs a screen that shows the app's log files and lets the user pick a file and a Serilog level,
 * send the logs to the server, and flip two stored switches: forced online/offline and HD mock
 * images. ViewAppearing fills the file list, level list and log text while a loading dialog is
 * shown. Setting SelectedLogFile or SelectedLogLevel re-reads the log through ILogReaderService.
 * _currentLogFile records which file RefreshLogs re-reads after each command writes a log entry.
 * Both toggles persist in the Plugin.Settings store and then redraw their button's text and
 * colour.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ActivityManager.Core.API.HttpClient;
using ActivityManager.Core.InternalServices;
using ActivityManager.Core.InternalServices.Logs;
using ActivityManager.Core.InternalServices.Shared;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.CommandBinding;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Plugin.Settings.Abstractions;
using Serilog;
using Serilog.Events;
using Xamarin.Forms;
using APIService = ActivityManager.Core.API.APIService;

namespace ActivityManager.Core.ViewModels
{
    public class LogViewModel : MvxViewModel
    {
        private ObservableCollection<CommandButton> actionButtons;
        private readonly APIService.IAPIService _apiService;
        private readonly ILogReaderService _logReader;
        private readonly ISharedVariables _sharedVarService;
        private readonly IMvxNavigationService _navigationService;
        private readonly ITranslationService _translationService;
        /// <summary>
        /// Settings keys and their defaults; SetHDButton reads HDToggleKey with a literal false
        /// that matches HDToggleDefault, so changing the default means changing both.
        /// </summary>
        private const string OnlineToggleKey = "OnlineToggle";
        private const string HDToggleKey = "HDToggle";
        private const bool OnlineToggleDefault = true;
        private const bool HDToggleDefault = false;
        /// <summary>
        /// The file RefreshLogs re-reads; ReadNewLog keeps it in step with SelectedLogFile once a
        /// read finishes.
        /// </summary>
        private string _currentLogFile;
        private string logText;
        private string selectedLogFile;
        private string onlineText;
        private string hdText;
        private string selectedLogLevel;
        private Color onlineColor;
        private Color hdColor;
        /// <summary>
        /// Caption for the loading dialog, fetched from the translation service on each appearance.
        /// </summary>
        private string WorkingTranslated = string.Empty;
        private ObservableCollection<string> logFiles = new ObservableCollection<string>();
        private ObservableCollection<string> logLevels = new ObservableCollection<string>();

        public LogViewModel(
            ILogReaderService logReader,
            ISharedVariables sharedVarService,
            APIService.IAPIService apiService,
            IMvxNavigationService navigationService,
            ITranslationService translationService)
        {
            _logReader = logReader;
            _sharedVarService = sharedVarService;
            _apiService = apiService;
            _navigationService = navigationService;
            _translationService = translationService;
            ToggleOnlineCommand = new MvxAsyncCommand(ToggleOnline);
            ToggleHDCommand = new MvxAsyncCommand(ToggleHD);
            SendLogsCommand = new MvxAsyncCommand(SendLogs);
            CloseCommand = new MvxAsyncCommand<object>(Close);
            // A single left-side back-arrow button bound to CloseCommand.
            ActionButtons = new ObservableCollection<CommandButton>()
            {
                new CommandButton()
                {
                    Location = LocationEnum.Left,
                    Icon = FontAwesomeIcon.ArrowLeft,
                    Command = CloseCommand
                }
            };
        }

        public override async Task Initialize()
        {
            await base.Initialize();
        }


        /// <summary>
        /// This is async void, so the caller does not await it and the loads below complete after
        /// the view has appeared.
        /// </summary>
        public override async void ViewAppearing()
        {
            base.ViewAppearing();
            WorkingTranslated = await _translationService.GetString("Working", "Working...");
            UserDialogs.Instance.ShowLoading(WorkingTranslated);
            var files = await _logReader.AvailableLogFiles();
            // When no files come back, LogFiles and _currentLogFile keep whatever they held
            // before.
            if (files != null && files.Count > 0)
            {
                // _currentLogFile starts as the last listed file, while the picker below is set to
                // the first one; setting SelectedLogFile starts ReadNewLog, which moves
                // _currentLogFile to that file once its read completes.
                _currentLogFile = files.Last();
                LogFiles.Clear();
                foreach (var file in files)
                {
                    LogFiles.Add(file);
                }
                if (LogFiles != null && LogFiles.Count > 0)
                    SelectedLogFile = LogFiles.FirstOrDefault();
            }

            LogLevels.Clear();
            // Enum.GetNames returns Serilog's levels in declaration order, so the list starts with
            // Verbose and the SelectedLogLevel assignment below picks Verbose.
            foreach (var name in Enum.GetNames(typeof(LogEventLevel)))
            {
                LogLevels.Add(name);
            }
            var currentLog = await _logReader.ReadFile(_currentLogFile);
            LogText = string.IsNullOrEmpty(currentLog) ? string.Empty : currentLog;
            // Setting the level also passes it to the reader and re-reads the selected file.
            SelectedLogLevel = LogLevels.FirstOrDefault();
            // Each of these waits 500 ms, so the dialog stays up about a second longer.
            await SetOnlineButton();
            await SetHDButton();
            UserDialogs.Instance.HideLoading();
        }

        private async Task SetOnlineButton()
        {
            // The label reflects the HttpService connectivity check rather than reading the stored
            // online toggle here.
            var connected = await HttpService.IsConnected();
            await Task.Delay(500);
            OnlineText = connected ? "Online" : "Offline";
            OnlineColor = connected ? Color.Green : Color.Red;
        }

        private async Task SetHDButton()
        {
            var hd = AppSettings.GetValueOrDefault(HDToggleKey, false);
            await Task.Delay(500);
            HDText = hd ? "High-definition" : "Standard-definition";
            HDColor = hd ? Color.Green : Color.Red;
        }

        public ObservableCollection<CommandButton> ActionButtons
        {
            get => actionButtons;
            set
            {
                actionButtons = value;
                RaisePropertyChanged(() => ActionButtons);
            }
        }

        public IMvxCommand ToggleOnlineCommand { get; private set; }
        
        public IMvxCommand ToggleHDCommand { get; private set; }

        public IMvxAsyncCommand SendLogsCommand { get; private set; }
        public IMvxAsyncCommand<object> CloseCommand { get; private set; }

        /// <summary>
        /// The command argument is ignored.
        /// </summary>
        private async Task Close(object arg)
        {
            await _navigationService.Close(this).ConfigureAwait(false);
        }


        public string LogText
        {
            get => logText;
            set
            {
                logText = value;
                RaisePropertyChanged(() => LogText);
            }
        }
        public ObservableCollection<string> LogFiles
        {
            get => logFiles;
            set
            {
                logFiles = value;
                RaisePropertyChanged(() => LogFiles);
            }
        }
        public ObservableCollection<string> LogLevels
        {
            get => logLevels;
            set
            {
                logLevels = value;
                RaisePropertyChanged(() => LogLevels);
            }
        }
        public string SelectedLogFile
        {
            get => selectedLogFile;
            set
            {
                // Null is ignored, so the previous selection and text stay.
                if (value == null)
                {
                    return;
                }

                selectedLogFile = value;
                this.RaisePropertyChanged(() => SelectedLogFile);
                // ReadNewLog is started without being awaited, so LogText changes when the read
                // completes, after this setter has returned.
                ReadNewLog();
            }
        }
        public string OnlineText
        {
            get => onlineText;
            set
            {
                onlineText = value;
                RaisePropertyChanged(() => OnlineText);
            }
        }
        public Color OnlineColor
        {
            get => onlineColor;
            set
            {
                onlineColor = value;
                RaisePropertyChanged(() => OnlineColor);
            }
        }
        public string HDText
        {
            get => hdText;
            set
            {
                hdText = value;
                RaisePropertyChanged(() => HDText);
            }
        }
        public Color HDColor
        {
            get => hdColor;
            set
            {
                hdColor = value;
                RaisePropertyChanged(() => HDColor);
            }
        }
        public string SelectedLogLevel
        {
            get => selectedLogLevel;
            set
            {
                if (value == null)
                {
                    return;
                }

                selectedLogLevel = value;
                // Enum.Parse throws for a name that is not a LogEventLevel member; names taken
                // from LogLevels as filled in ViewAppearing parse.
                var level = (LogEventLevel)Enum.Parse(typeof(LogEventLevel), SelectedLogLevel);
                // The reader gets the new level before the re-read, so that read happens with it
                // set.
                _logReader.SetLogLevel(level);
                ReadNewLog();
                this.RaisePropertyChanged(() => SelectedLogLevel);
            }
        }

        private async Task ReadNewLog()
        {
            var read = await _logReader.ReadFile(SelectedLogFile);
            // Recorded only after the read, so from then on RefreshLogs re-reads this file.
            _currentLogFile = SelectedLogFile;
            LogText = read;
        }
        
        private async Task RefreshLogs()
        {
            LogText = await _logReader.ReadFile(_currentLogFile);
        }
        private async Task SendLogs()
        {
            // Login and client are fetched outside the try, so their exceptions propagate out of
            // the command.
            var login = await _sharedVarService.GetStoredLogin().ConfigureAwait(false);
            var client = await _apiService.GetClient(false).ConfigureAwait(false);
            // Only a cancelled task is caught (HttpClient timeouts surface as
            // TaskCanceledException); a false result from SendLogs logs nothing.
            try
            {
                if (await _logReader.SendLogs(client, login))
                {
                    Log.Information("Log file sent successfully");
                }
            }
            catch(TaskCanceledException)
            {
                Log.Warning("Log file failed to send");
            }

            // Re-reads the current file after the attempt so the text shows the file as it now
            // stands.
            await RefreshLogs();
        }
        
        private async Task ToggleOnline()
        {
            // Worked example: with no stored value the read gives true, false is stored and "App
            // forced offline" is logged; the next press stores true and logs "online".
            var onlineToggleValue = AppSettings.GetValueOrDefault(OnlineToggleKey,
                OnlineToggleDefault);
            AppSettings.AddOrUpdateValue(OnlineToggleKey,
                !onlineToggleValue);
            var status = !onlineToggleValue ? "online" : "offline";
            Log.Information($"App forced {status}");
            await RefreshLogs();
            await SetOnlineButton();
        }
        
        private async Task ToggleHD()
        {
            // With no stored value the read gives false, so the first press stores true and logs
            // high-definition.
            var toggleValue = AppSettings.GetValueOrDefault(HDToggleKey,
                HDToggleDefault);
            AppSettings.AddOrUpdateValue(HDToggleKey,
                !toggleValue);
            var quality = !toggleValue ? "high-definition" : "standard-definition";
            Log.Information($"Mock images will now be in {quality}");
            await RefreshLogs();
            await SetHDButton();
        }

        /// <summary>
        /// Read on each access from the cross-platform settings store, whose values persist between
        /// app runs.
        /// </summary>
        private static ISettings AppSettings => Plugin.Settings.CrossSettings.Current;
    }
}
