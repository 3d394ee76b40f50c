/*
 * Drives the screen where the next appointment for the selected job is booked: a date, a start and
 * end time, and a list of agenda lines. On each appearance it loads translated texts and toasts,
 * resets to defaults, and then copies in the job's stored next appointment if there is one. The
 * setters for date and times undo out-of-range input and alert the user, and `ValuesSet` switches
 * the time-order check off while stored values are loaded. `SaveJob` builds a new
 * `NextAppointmentModel` on `SelectedJob` and persists it; it runs from the save button, on
 * submit, when the view disappears, and when the action bar timer completes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ActivityManager.Core.Constants;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.Appointment;
using ActivityManager.Core.Models.Calendar;
using ActivityManager.Core.Models.CommandBinding;
using ActivityManager.Core.ViewModels.Base;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Serilog;

namespace ActivityManager.Core.ViewModels
{
	public class NextAppointmentViewModel : ActivityBaseViewModel
	{
		/// <summary>
		/// When false, the two time setters skip their order check, so both stored times can be
		/// assigned without one correcting the other.
		/// </summary>
		private bool ValuesSet;
		private DateTime selectedDate;
		private ICollection<SpecialDate> specialDates;
		private bool showAgendaEntry;
		private string agendaText;
        private ObservableCollection<string> agendaList;
        private bool agendaTextVisible;
        private string selectedItem;
        private TimeSpan appointmentTimeFrom;
        private bool bookingNextAppointment;
        private TimeSpan appointmentTimeTo;
        private string DeleteAgendaTranslated = string.Empty;
        private string SelectActionTranslated = string.Empty;
        private string CancelTranslated = string.Empty;
        private string StartTimeGreaterThanEndTime = string.Empty;
        private string AppointmentDateInThePast = string.Empty;
        private bool _actionBarTimerInit;
        private bool _actionBarTimerCompleted;

        public NextAppointmentViewModel()
		{
            // Read once here; the back and forward buttons stay disabled for the life of this
            // instance if there is no neighbouring view model name.
            var nextNull = string.IsNullOrEmpty(MenuViewModel.NextViewModel);
            var previousNull = string.IsNullOrEmpty(MenuViewModel.PreviousViewModel);			
			AddAgendaToListCommand = new MvxAsyncCommand<object>(AddToList);
			ShowAgendaCommand = new MvxAsyncCommand<object>(ShowAgendaTextBox);
			SaveCommand = new MvxAsyncCommand<object>(SaveJob);
			ToggleAppointmentCommand = new MvxAsyncCommand<bool>(ToggleAppointment);
			SubmitLocalCommand = new MvxAsyncCommand<object>(SubmitLocal);
			BottomButtons = new ObservableCollection<CommandButton>(new List<CommandButton>{
				new CommandButton {
					Location = LocationEnum.Left,
					Icon = FontAwesomeIcon.AngleLeft,
					Command = MenuViewModel.NavigateCommand,
					CommandParameter = MenuViewModel.PreviousViewModel,
					Disabled = previousNull
				},
				new CommandButton
				{
					Location = LocationEnum.MidLeft,
					Icon = FontAwesomeIcon.Save,
					Command = SaveCommand
				},
				new CommandButton
				{
					Location = LocationEnum.Center,
					Icon = FontAwesomeIcon.Plus,
					Command = ShowAgendaCommand
				},
				new CommandButton
				{
					Location = LocationEnum.MidRight,
					Icon = FontAwesomeIcon.Submit,
					Command = SubmitLocalCommand
				},
				new CommandButton
				{
					Location = LocationEnum.Right,
					Command = MenuViewModel.NavigateCommand,
					CommandParameter = MenuViewModel.NextViewModel,
					Icon = FontAwesomeIcon.AngleRight,
					Disabled = nextNull
				}
			});
		}
		          
        /// <summary>
        /// Translations are loaded before any setter can raise an alert, so the alerts and toasts
        /// show translated text. The loading dialog opened here is closed on both exit paths.
        /// </summary>
        public override async void ViewAppearing()
		{
			base.ViewAppearing();
			UserDialogs.Instance.ShowLoading(WorkingTranslated);
			ShowAgendaEntry = false;
            DeleteAgendaTranslated = await _translationService.GetString("DeleteAgendaItem", "Delete agenda item").ConfigureAwait(false);
            SelectActionTranslated = await _translationService.GetString("SelectAction", "Select Action").ConfigureAwait(false);
            CancelTranslated = await _translationService.GetString("Cancel", "Cancel").ConfigureAwait(false);

            var savedTranslated = await _translationService.GetString("NextAppointmentSaved", "Next appointment saved").ConfigureAwait(false);
            var saveFailedTranslated = await _translationService.GetString("ErrorSavingNextAppointment", "Error saving next appointment").ConfigureAwait(false);
            StartTimeGreaterThanEndTime = await _translationService.GetString("StartTimeGreaterThanEndTime", "Start time cannot be less or equal to the end time").ConfigureAwait(false);
            AppointmentDateInThePast = await _translationService.GetString("AppointmentDateInThePast", "Appointment date cannot be in the past").ConfigureAwait(false);
            SuccessToast = new ToastConfig(savedTranslated);
            SuccessToast.SetBackgroundColor(ColorConstants.ToastSuccess);
            SuccessToast.Position = ToastPosition.Bottom;
            SuccessToast.SetDuration(1000);

            FailToast = new ToastConfig(saveFailedTranslated);
            FailToast.SetBackgroundColor(ColorConstants.ToastFail);
            FailToast.Position = ToastPosition.Bottom;
            FailToast.SetDuration(1000);
			// Gives a job with no booking the defaults of today, 09:00 to 10:00 and an empty
			// agenda, and leaves `ValuesSet` true.
			ResetValues();
			if (SelectedJob == null)
			{
				Log.Error("The selected job was null in the NextAppointmentViewModel");
				UserDialogs.Instance.HideLoading();
				return;
			}
			// A stored date in the year of `DateTime.MinValue` is treated as no appointment, so a
			// default date shows the reset values.
			if (SelectedJob.NextAppointment != null && SelectedJob.NextAppointment.Date.Year != DateTime.MinValue.Date.Year)
			{
				if (SelectedJob.NextAppointment.Agenda != null)
				{
					AgendaList = new ObservableCollection<string>(SelectedJob.NextAppointment.Agenda);
				}
				// Without this, loading 14:00–15:00 over the 09:00–10:00 defaults would fail the
				// check when From is set to 14:00 while To is still 10:00, and From would be reset
				// to 09:00.
				ValuesSet = false;
				// This still goes through the past-date check, so a stored date before today
				// becomes today and the user is alerted.
				SelectedDate = SelectedJob.NextAppointment.Date;
				AppointmentTimeFrom = SelectedJob.NextAppointment.StartTime;
				AppointmentTimeTo = SelectedJob.NextAppointment.EndTime;
				ValuesSet = true;
				AgendaTextVisible = AgendaList != null && AgendaList.Count > 0;
				BookingNextAppointment = true;
            }
            SpecialDates = new List<SpecialDate>();

            // Set only after the values are in place; completion comes back through
            // `ActionBarTimerCompleted`, which saves without a toast.
            ActionBarTimerInit = true;
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Saves quietly on leaving unless `ShouldSave` was cleared, and then sets it again so the
        /// next disappearance saves.
        /// </summary>
        public override async void ViewDisappeared()
        {
            base.ViewDisappeared();
            if (ShouldSave)
            {
                await SaveJob(false);
            }
            ShouldSave = true;
        }

        #region Properties
       
        public IMvxAsyncCommand<object> AddAgendaToListCommand { get; private set; }
		public IMvxAsyncCommand<object> ShowAgendaCommand { get; private set; }
		public IMvxAsyncCommand<object> SaveCommand { get; private set; }
		public IMvxAsyncCommand<object> SubmitLocalCommand { get; private set; }
		public IMvxAsyncCommand<bool> ToggleAppointmentCommand { get; private set; }
		public DateTime SelectedDate
		{
			get { return selectedDate; }
			set
			{
				// Past is judged against the UTC date, and `MinValue` is let through. On rejection
				// the setter calls itself with the current UTC time, which passes, so the
				// recursion is one level deep and change is raised twice.
				if (value.Date < DateTime.UtcNow.Date && value != DateTime.MinValue)
				{
					SelectedDate = DateTime.UtcNow;
					UserDialogs.Instance.Alert(AppointmentDateInThePast);
				}
				else
				{
					selectedDate = value;
				}
				RaisePropertyChanged(() => SelectedDate);
			}
		}
		public ICollection<SpecialDate> SpecialDates
		{
			get { return specialDates; }
			set
			{
				specialDates = value;
				RaisePropertyChanged(() => SpecialDates);
			}
		}
		public bool ShowAgendaEntry
		{
			get { return showAgendaEntry; }
			set
			{
				showAgendaEntry = value;
				RaisePropertyChanged(() => ShowAgendaEntry);
			}
		}
		public string AgendaText
		{
			get { return agendaText; }
			set
			{
				agendaText = value;
				RaisePropertyChanged(() => AgendaText);
			}
		}
		public ObservableCollection<string> AgendaList
		{
			get { return agendaList; }
			set
			{
				agendaList = value;
				RaisePropertyChanged(() => AgendaList);
			}
		}
		public bool AgendaTextVisible
		{
			get { return agendaTextVisible; }
			set
			{
				agendaTextVisible = value;
				RaisePropertyChanged(() => AgendaTextVisible);
			}
		}
		public string SelectedItem
		{
			get { return selectedItem; }
			set
			{
				selectedItem = value;
				RaisePropertyChanged(() => SelectedItem);
				// `OpenItemMenu` is not awaited. It ends by setting this property to null, which
				// re-enters the setter but skips the menu.
				if (!string.IsNullOrEmpty(value))
				{
					OpenItemMenu();
				}
			}
		}
		public TimeSpan AppointmentTimeFrom
		{
			get { return appointmentTimeFrom; }
			set
			{
				// Example: with To at 10:00, entering 11:00 sets From to 09:00 and alerts. An
				// equal value passes here but is rejected later by `Validate`.
				if (value > AppointmentTimeTo && ValuesSet)
				{
					AppointmentTimeFrom = AppointmentTimeTo.Subtract(TimeSpan.FromHours(1));
					UserDialogs.Instance.Alert(StartTimeGreaterThanEndTime);
				}
				else
				{
					appointmentTimeFrom = value;
				}
				RaisePropertyChanged(() => AppointmentTimeFrom);
			}
		}
		public bool BookingNextAppointment 
		{
			get { return bookingNextAppointment; }
			set
			{
				bookingNextAppointment = value;
				RaisePropertyChanged(() => BookingNextAppointment);
			}
		}
		public TimeSpan AppointmentTimeTo 
		{
			get { return appointmentTimeTo; }
			set
			{
				// Example: with From at 09:00, entering 08:30 sets To to 10:00 and alerts.
				if (value < AppointmentTimeFrom && ValuesSet)
				{
					AppointmentTimeTo = AppointmentTimeFrom.Add(TimeSpan.FromHours(1));
					UserDialogs.Instance.Alert(StartTimeGreaterThanEndTime);
				}
				else
				{
					appointmentTimeTo = value;
				}
				RaisePropertyChanged(() => AppointmentTimeTo);
			}
		} 
        public bool ActionBarTimerInit
        {
            get { return _actionBarTimerInit; }
            set
            {
                _actionBarTimerInit = value;
                RaisePropertyChanged(() => ActionBarTimerInit);
            }
        }
        /// <summary>
        /// True queues a save on the thread pool with `false`, so no success toast is shown; the
        /// task is not awaited, and no change notification is raised.
        /// </summary>
        public bool ActionBarTimerCompleted
        {
            get { return _actionBarTimerCompleted; }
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
		#endregion
		#region Private Methods

		/// <summary>
		/// Ends with `ValuesSet` true, so edits the user makes afterwards are checked against each
		/// other.
		/// </summary>
		private void ResetValues()
		{
			AgendaList = new ObservableCollection<string>();
			BookingNextAppointment = false;
			AppointmentTimeFrom = new TimeSpan(9, 0, 0);
			AppointmentTimeTo = new TimeSpan(10, 0, 0);
			AgendaTextVisible = false;
			SelectedDate = DateTime.UtcNow;
			ValuesSet = true;
		}
		private async Task OpenItemMenu()
		{
			var options = new string[] { DeleteAgendaTranslated };
			// The sheet offers a single delete option; cancelling returns the cancel text, which
			// fails the ordinal comparison, so nothing is removed.
			var action = await UserDialogs.Instance.ActionSheetAsync(SelectActionTranslated, CancelTranslated, null, null, options);
			if (action.Equals(DeleteAgendaTranslated, StringComparison.Ordinal) && !string.IsNullOrEmpty(SelectedItem))
			{
				// `Remove` deletes only the first equal string, so one of two identical agenda
				// lines is left in place.
				AgendaList.Remove(SelectedItem);
				AgendaTextVisible = AgendaList != null && AgendaList.Count > 0;
			}
			SelectedItem = null;
		}
		/// <summary>
		/// Opens the entry box with the text cleared; nothing is added until `AddToList` runs.
		/// </summary>
		private Task ShowAgendaTextBox(object arg)
		{
			ShowAgendaEntry = true;
			AgendaText = string.Empty;
			return Task.CompletedTask;
		}
		private Task AddToList(object arg)
		{
			// Null or empty text is ignored and the entry box stays open.
			if (!string.IsNullOrEmpty(AgendaText))
			{
				AgendaList.Add(AgendaText);
				AgendaText = string.Empty;
				ShowAgendaEntry = false;
				AgendaTextVisible = AgendaList != null && AgendaList.Count > 0;
			}
			return Task.CompletedTask;
		}
		private async Task SaveJob(object arg)
		{
			// If no booking is active or validation fails, nothing is persisted and no toast is
			// shown.
			if (BookingNextAppointment && Validate())
			{
				if (SelectedJob != null)
				{
					// The agenda is copied into a new list, so later edits to `AgendaList` do not
					// change the saved model until the next save.
					SelectedJob.NextAppointment = new NextAppointmentModel
					{
						Date = selectedDate,
						StartTime = AppointmentTimeFrom,
						EndTime = AppointmentTimeTo,
						Agenda = new List<string>(AgendaList)
					};
					await _sharedVariables.UpdateJob(SelectedJob, false);

					ServerSave("NextAppointmentViewModel: SaveJob");
					// Only a boolean `false` suppresses the success toast. Any other argument
					// shows it, including the null from the save button.
					if (!(arg is bool) || (bool)arg)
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
		/// <summary>
		/// Both checks always run, so both alerts can appear. The date check here uses the local
		/// date, while the `SelectedDate` setter uses the UTC date.
		/// </summary>
		private bool Validate()
		{
			var valid = true;
			if (appointmentTimeFrom >= AppointmentTimeTo)
			{
				UserDialogs.Instance.Alert(StartTimeGreaterThanEndTime);
				valid = false;
			}
			if (SelectedDate.Date < DateTime.Today)
			{
				UserDialogs.Instance.Alert(AppointmentDateInThePast);
				valid = false;
			}
			return valid;
		}
		/// <summary>
		/// Validation runs first so that an invalid booking stops the submit. When no booking is
		/// active, `SaveJob` does nothing but the submit still proceeds.
		/// </summary>
		private async Task SubmitLocal(object arg)
		{
			if (!Validate())
			{
				return;
			}
			await SaveJob(false);
            await SubmitCommand.ExecuteAsync(null);
		}
		/// <summary>
		/// Turning booking on only sets the flag. Turning it off restores the defaults, clears the
		/// job's appointment and updates the job, but does not call `ServerSave`.
		/// </summary>
		private async Task ToggleAppointment(bool arg)
		{
			if (arg)
			{
				BookingNextAppointment = true;
			}
			else
			{
				ResetValues();
				SelectedJob.NextAppointment = null;
				await _sharedVariables.UpdateJob(SelectedJob, false);
			}
		}
		#endregion
	}
}
