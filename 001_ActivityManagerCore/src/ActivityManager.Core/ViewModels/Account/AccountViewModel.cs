/*
 * Backs the account screen, showing the user's name, app version, when logs were last sent and
 * translated labels, and offering commands to go home, send logs, reload translations, clear
 * cached attachments and switch language. On appearing it reads the stored login, picks a language
 * from the device culture and then fills every label through UpdateUi. Choosing a language sets
 * the locale, saves the client config, tells menus to refresh and reloads the labels. Shared state
 * such as _sharedVariables, _translationService, _apiService and ClientConfig comes from the base
 * class.
 */
using ActivityManager.Core.InternalServices.DeviceService;
using ActivityManager.Core.InternalServices.Localization;
using ActivityManager.Core.InternalServices.Logs;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.CommandBinding;
using ActivityManager.Core.Models.Login;
using ActivityManager.Core.Models.MenuItems;
using ActivityManager.Core.Models.Translation;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using ActivityManager.Core.ViewModels.Base;
using ActivityManager.Core.Constants;
using System;
using MvvmCross;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using ActivityManager.Core.InternalServices.Translation.Model;

namespace ActivityManager.Core.ViewModels
{
	public class AccountViewModel : BaseViewModel
	{
		readonly IMvxNavigationService _navigationService;
		readonly ILogReaderService _logReader;
		readonly IMvxMessenger _messengerService;
		/// <summary>
		/// Not injected: the constructor resolves it per platform, and UpdateUi reads its Version.
		/// </summary>
		readonly IDeviceService _deviceService;

		/// <summary>
		/// Set in ViewAppearing and read by UpdateUi and SendLogs; SendLogs also updates its
		/// LogsSent and stores it back.
		/// </summary>
		private StoredLogin LoggedUser;

		/// <summary>
		/// May stay null when nothing is registered, so language code checks it or uses a
		/// null-conditional call.
		/// </summary>
		private readonly ILocalize Localizer;

		/// <summary>
		/// Empty until UpdateUi runs; PullTranslations uses both strings as its loading text and
		/// success toast.
		/// </summary>
		string TextDownloadedTranslated = string.Empty;
		string DownloadingFiles = string.Empty;

		public AccountViewModel(IMvxNavigationService navigationService, 
		                        ILogReaderService logReader, 
		                        IMvxMessenger messengerService)
		{
			_navigationService = navigationService;
			_logReader = logReader;
			_messengerService = messengerService;

			GoHomeCommand = new MvxAsyncCommand<object>(GoHome);
			SendLogsCommand = new MvxAsyncCommand(SendLogs);
			SecretMenuCommand = new MvxAsyncCommand(GoToLogs);
			PullTranslationsCommand = new MvxAsyncCommand(PullTranslations);
			DeleteAttachmentsCommand = new MvxAsyncCommand(DeleteAttachments);

			// Only the left button has a command; the centre button is shown disabled with no
			// command.
			BottomButtons = new System.Collections.ObjectModel.ObservableCollection<CommandButton>
			{
				new CommandButton{ Command = GoHomeCommand, Location = LocationEnum.Left, Icon = FontAwesomeIcon.Home },
				new CommandButton{ Location = LocationEnum.Center, Icon = FontAwesomeIcon.Plus, Disabled = true },
			};

			// On iOS and Android these services come from the Xamarin.Forms DependencyService;
			// elsewhere from the MvvmCross container, where TryResolve leaves the field null if
			// nothing is registered.
			if (Device.RuntimePlatform == "iOS" || Device.RuntimePlatform == "Android")
			{
				Localizer = DependencyService.Get<ILocalize>();
				_deviceService = DependencyService.Get<IDeviceService>();
			}
			else
			{
				Mvx.IoCProvider.TryResolve(out Localizer);
				Mvx.IoCProvider.TryResolve(out _deviceService);
			}
		}

		/// <summary>
		/// Returns before showing the loading dialog when there is no stored login, so the labels
		/// are not filled in that case.
		/// </summary>
		public override async void ViewAppearing()
		{
			if (await _sharedVariables.GetStoredLogin() == null) return;
			
			UserDialogs.Instance.ShowLoading(WorkingTranslated);

			Languages = new ObservableCollection<LanguageModel>(ClientConfig.Languages);

			if (Localizer != null)
			{
				var code = Localizer.GetCurrentCultureInfo();
				// A two-letter culture such as "fr" matches the first language whose Code contains
				// "fr", for example "fr-FR"; a longer name such as "en-GB" must match exactly.
				// With no match FirstOrDefault gives null, which the setter ignores, so the
				// previous selection stays.
				if (Languages != null && Languages.Count > 0 && !string.IsNullOrEmpty(code.Name))
				{
					if (code.Name.Length == 2)
					{
						// Setting a non-null language here also runs ChangeSelectedLanguage, which
						// saves the config and publishes a menu refresh.
						SelectedLanguage = Languages.Where(l => l.Code.Contains(code.Name.Substring(0, 2))).FirstOrDefault();
					}
					else
					{
						SelectedLanguage = Languages.Where(l => l.Code == code.Name).FirstOrDefault();
					}
				}
			}

			_sharedVariables.IsJobView = false;
			_sharedVariables.IsAuditView = false;

			// Read again to keep the login for later use, since the check above discarded its
			// result.
			LoggedUser = await _sharedVariables.GetStoredLogin();
			if (LoggedUser != null)
			{
				User = LoggedUser.Forename + " " + LoggedUser.Surname + " (" + LoggedUser.UserName + ")";
			}

			await UpdateUi();

			UserDialogs.Instance.HideLoading();
		}

		/// <summary>
		/// Each label is looked up by key with an English fallback that the translation service
		/// takes as its second argument. Run on appearing and after every language change, so
		/// labels follow the selected locale.
		/// </summary>
		async Task UpdateUi()
		{
			MyAccount = await _translationService.GetString("MyAccount", "My Account")
			                                     .ConfigureAwait(false);
			Name = await _translationService.GetString("Name", "Name")
			                                .ConfigureAwait(false);
			Language = await _translationService.GetString("Language", "Language")
			                                    .ConfigureAwait(false);
			VersionText = await _translationService.GetString("Version", "Version")
			                                       .ConfigureAwait(false);
			VersionValue = _deviceService.Version;
			Logs = await _translationService.GetString("Logs", "Logs")
			                                .ConfigureAwait(false);
			SendLogsText = await _translationService.GetString("SendLogs", "Send Logs")
			                                        .ConfigureAwait(false);
			TextUpdate = await _translationService.GetString("TextUpdate", "Text Update")
			                                      .ConfigureAwait(false);
			DownloadText = await _translationService.GetString("Download", "Download")
			                                        .ConfigureAwait(false);
			TextDownloadedTranslated = await _translationService.GetString("TextDownloadedSuccessfully", "Text downloaded successfully");
			DownloadingFiles = await _translationService.GetString("DownloadingFiles", "Downloading Files...")
			                                            .ConfigureAwait(false);
			ClearCacheText = await _translationService.GetString("ClearCache", "Clear Cache")
			                                          .ConfigureAwait(false);
			CacheClearedText = await _translationService.GetString("CacheCleared", "Cache cleared successfully")
			                                            .ConfigureAwait(false);
			// The last-sent label is only built when a login is loaded.
			if (LoggedUser != null)
			{
				LogsLastSent = await GetLogsLastSent(LoggedUser.LogsSent);
			}
		}

		public IMvxAsyncCommand SecretMenuCommand { get; private set; }

		public IMvxAsyncCommand<object> GoHomeCommand { get; private set; }
		private async Task GoHome(object parameter)
		{
			await _navigationService.Navigate<MasterDetailViewModel>().ConfigureAwait(false);
		}

		public IMvxAsyncCommand SendLogsCommand { get; private set; }
		public IMvxAsyncCommand PullTranslationsCommand { get; private set; }
		public IMvxAsyncCommand DeleteAttachmentsCommand { get; private set; }

		private async Task SendLogs()
		{
			// The client is fetched outside the try block, so a failure here is not caught by this
			// method.
			var apiClient = await _apiService.GetClient(false).ConfigureAwait(false);

			try
			{
				// On success the send time is stamped in UTC, saved through _sharedVariables and
				// the label rebuilt. Only TaskCanceledException is caught here; a false result
				// just leaves the label unchanged.
				var sendSuccessful = await _logReader.SendLogs(apiClient, LoggedUser).ConfigureAwait(false);
				if (sendSuccessful)
				{
					Serilog.Log.Information("Log file sent successfully");

					LoggedUser.LogsSent = DateTime.UtcNow;
					await _sharedVariables.SetLoggedUser(LoggedUser);
					LogsLastSent = await GetLogsLastSent(LoggedUser.LogsSent);
				}
			}
			catch (TaskCanceledException)
			{
				Serilog.Log.Warning("Log file failed to send");
			}
		}

		/// <summary>
		/// The loading dialog is disposed when the using block ends, before the toast appears; any
		/// exception is logged and no toast is shown.
		/// </summary>
		private async Task DeleteAttachments()
        {
			try
			{
				using (UserDialogs.Instance.Loading(WorkingTranslated))
				{
					await _apiService.DeleteOldAttachments();
					Serilog.Log.Information("Attachments removed successfully");
				}

				SuccessToast = new ToastConfig(CacheClearedText);
				SuccessToast.SetBackgroundColor(ColorConstants.ToastSuccess);
				SuccessToast.SetPosition(ToastPosition.Bottom);
				UserDialogs.Instance.Toast(SuccessToast);
			}
			catch (Exception)
			{
				Serilog.Log.Warning("Attachments failed to delete");
			}
		}

		/// <summary>
		/// The cache is reset before GetContent(true) so that content is fetched again rather than
		/// served from the old cache. Only TaskCanceledException is caught.
		/// </summary>
		private async Task PullTranslations()
		{
			try
			{
				using (UserDialogs.Instance.Loading(DownloadingFiles))
				{
					await _translationService.ResetCache();

					await _translationService.GetContent(true);
					Serilog.Log.Information("Translations updated successfully");
				}

				SuccessToast = new ToastConfig(TextDownloadedTranslated);
				SuccessToast.SetBackgroundColor(ColorConstants.ToastSuccess);
				SuccessToast.SetPosition(ToastPosition.Bottom);
				UserDialogs.Instance.Toast(SuccessToast);
			}
			catch (TaskCanceledException)
			{
				Serilog.Log.Warning("Translations failed to update");
			}
		}

		private async Task GoToLogs()
		{
			await _navigationService.Navigate<LogViewModel>();
		}

		private ObservableCollection<LanguageModel> languages;
		public ObservableCollection<LanguageModel> Languages
		{
			get { return languages; }
			set { languages = value; RaisePropertyChanged(() => Languages); }
		}

		private LanguageModel selectedLanguage;
		public LanguageModel SelectedLanguage
		{
			get { return selectedLanguage; }
			set
			{
				// A null value is ignored, so the previous language stays selected and no locale
				// change or config save happens.
				if (value == null)
				{
					return;
				}

				selectedLanguage = value;
				RaisePropertyChanged(() => SelectedLanguage);

				// Not awaited, so the setter returns before the config is saved and the labels are
				// reloaded.
				ChangeSelectedLanguage();
			}
		}

		private string myAccount;
		public string MyAccount
		{
			get { return myAccount; }
			set { myAccount = value; RaisePropertyChanged(() => MyAccount); }
		}

		private string name;
		public string Name
		{
			get { return name; }
			set { name = value; RaisePropertyChanged(() => Name); }
		}

		private string language;
		public string Language
		{
			get { return language; }
			set { language = value; RaisePropertyChanged(() => Language); }
		}

		private string versionText;
		public string VersionText
		{
			get { return versionText; }
			set { versionText = value; RaisePropertyChanged(() => VersionText); }
		}

		private string user;
		public string User
		{
			get { return user; }
			set { user = value; RaisePropertyChanged(() => User); }
		}

		private string logsLastSent;
		public string LogsLastSent
		{
			get { return logsLastSent; }
			set { logsLastSent = value; RaisePropertyChanged(() => LogsLastSent); }
		}

		private string logs;
		public string Logs
		{
			get { return logs; }
			set { logs = value; RaisePropertyChanged(() => Logs); }
		}

		private string sendLogsText;
		public string SendLogsText
		{
			get { return sendLogsText; }
			set { sendLogsText = value; RaisePropertyChanged(() => SendLogsText); }
		}

		private string textUpdate;
		public string TextUpdate
		{
			get { return textUpdate; }
			set { textUpdate = value; RaisePropertyChanged(() => TextUpdate); }
		}

		private string downloadText;
		public string DownloadText
		{
			get { return downloadText; }
			set { downloadText = value; RaisePropertyChanged(() => DownloadText); }
		}

		private string versionValue;
		public string VersionValue
		{
			get { return versionValue; }
			set { versionValue = value; RaisePropertyChanged(() => VersionValue); }
		}

		private string clearCacheText;
		public string ClearCacheText
		{
			get { return clearCacheText; }
			set { clearCacheText = value; RaisePropertyChanged(() => ClearCacheText); }
		}

		private string cacheClearedText;
		public string CacheClearedText
		{
			get { return cacheClearedText; }
			set { cacheClearedText = value; RaisePropertyChanged(() => CacheClearedText); }
		}

		/// <summary>
		/// Gives ": N/A" when the date falls on the DateTime.MinValue day, meaning logs were never
		/// sent. Otherwise it adds the day as two digits, the month abbreviated in the current
		/// culture and a two-digit year, then the time with the hour unpadded and the minutes
		/// padded, so 9 hours 5 minutes shows as "(9:05)".
		/// </summary>
		private async Task<string> GetLogsLastSent(DateTime date)
		{
			var label = await _translationService.GetString("LogsLastSent", "Logs last sent")
			                                     .ConfigureAwait(false);

			if (date.Date == DateTime.MinValue.Date)
			{
				label += ": N/A";
			}
			else
			{
				label += ": ";
				label += date.ToString("dd MMM yy");

				label += " (";
				label += date.Hour.ToString() + ":" + date.Minute.ToString("00");
				label += ")";
			}

			return label;
		}

		/// <summary>
		/// The locale is set only when a localizer exists, and the config save, menu refresh and
		/// label reload happen only when ClientConfig is present. The Global menu option in the
		/// message makes listeners rebuild their menu items in the new language.
		/// </summary>
		private async Task ChangeSelectedLanguage()
		{
			Localizer?.SetLocale(new System.Globalization.CultureInfo(SelectedLanguage.Code));
			if (ClientConfig != null)
			{
				ClientConfig.LanguageSelected = SelectedLanguage.Code;
				await _sharedVariables.SetClientConfig(ClientConfig);
				_messengerService.Publish(new RefreshMenuItems(this) { SelectedMenu = MenuOptions.Global });
				await UpdateUi();
			}
		}
    }
}
