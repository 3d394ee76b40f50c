/*
 * Drives a notes screen: it loads the user's notes from the API service into a master list,
 * derives a sorted display list from it, and lets the user mark notes done, show or hide completed
 * notes, and add new ones. ViewAppearing sets colors and fetches the notes. After that, every
 * command rebuilds DisplayedNotes from AllNotes through ReloadDisplayedNotes, which also wires
 * each note to CompleteNoteCommand and starts a background refresh of the header badge counts. The
 * bottom bar switches between a browse layout (home, add, eye toggle) and an add-note layout
 * (back, disabled add, save). ReloadView restores the browse layout.
 */
using ActivityManager.Core.Constants;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.CommandBinding;
using ActivityManager.Core.Models.DynamicFields;
using ActivityManager.Core.Models.Login;
using ActivityManager.Core.Models.Note;
using Acr.UserDialogs;
using MvvmCross.Commands;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace ActivityManager.Core.ViewModels
{
    public class NotesViewModel : Base.BaseViewModel
    {
        /// <summary>
        /// Whether completed notes are appended to the displayed list. ViewAppearing resets it to
        /// false, so completed notes start hidden each time the view appears.
        /// </summary>
        bool ShowCompletedNotes = false;

        /// <summary>
        /// Master list of notes fetched in ViewAppearing, with locally inserted notes appended.
        /// DisplayedNotes is always rebuilt from it. Completion toggles change these same objects,
        /// so no refetch is needed after a change.
        /// </summary>
        TrulyObservableCollection<NoteModel> AllNotes;

        /// <summary>
        /// Badge text for the Notes header button: the count as a string, or empty when the count
        /// is zero.
        /// </summary>
        string NumberOfDueNotes = string.Empty;
        string NumberOfNotifications = string.Empty;
        /// <summary>
        /// Pending badge-count request, replaced on every ReloadDisplayedNotes call and read by
        /// OnBackgroundDownloaded once it finishes.
        /// </summary>
        Task<int> NotificationsTask;

        string showCompletedButtonText;

        TrulyObservableCollection<NoteModel> displayedNotes = new TrulyObservableCollection<NoteModel>();
        bool addNoteMode;
        string newNoteText;
        DateTime newNoteDate;
        TimeSpan newNoteTime;
        bool setReminderNote;
        bool noNotesToBeCompleted;
        bool noNotesCompleted;

        bool loadView;

        public NotesViewModel()
        {
            // Each command wraps an async handler. AddNote returns a completed Task because it
            // only changes view state.
            ShowCompletedNotesCommand = new MvxAsyncCommand<object>(ToggleCompletedNotes);

            CompleteNoteCommand = new MvxAsyncCommand<NoteModel>(MarkNoteAsCompleted);

            AddNoteCommand = new MvxAsyncCommand<object>(AddNote);

            GoHomeCommand = new MvxAsyncCommand<object>(GoHome);

            InsertNewNoteCommand = new MvxAsyncCommand<object>(InsertNewNote);

            ReloadViewCommand = new MvxAsyncCommand<object>(ReloadView);

            // Browse-mode bottom bar. ToggleCompletedNotes and ReloadView build the same layout
            // again, with the right icon reflecting ShowCompletedNotes.
            BottomButtons = new ObservableCollection<CommandButton>
                {
                    new CommandButton
                    {
                        Command = GoHomeCommand,
                        Location = LocationEnum.Left,
                        Icon = FontAwesomeIcon.Home
                    },
                    new CommandButton
                    {
                        Command = AddNoteCommand,
                        Location = LocationEnum.Center,
                        Icon = FontAwesomeIcon.Plus
                    },
                    new CommandButton
                    {
                        Command = ShowCompletedNotesCommand,
                        Location = LocationEnum.Right,
                        Icon = FontAwesomeIcon.Eye
                    }
                };
        }

        public override async void ViewAppearing()
        {
            base.ViewAppearing();

            UserDialogs.Instance.ShowLoading(WorkingTranslated);

            // Button and label colors come from the client configuration as hex strings, falling
            // back to fixed colors. When ClientConfig is null, both colors keep whatever values
            // they already had.
            if (ClientConfig != null)
            {
                if (!string.IsNullOrEmpty(ClientConfig.ButtonBackgroundColor))
                {
                    CompletedButtonColor = Xamarin.Forms.Color.FromHex(ClientConfig.ButtonBackgroundColor);
                }
                else
                {
                    CompletedButtonColor = ColorConstants.AppRed;
                }
                if (!string.IsNullOrEmpty(ClientConfig.LabelTextColor))
                {
                    NoDueColor = Xamarin.Forms.Color.FromHex(ClientConfig.LabelTextColor);
                }
                else
                {
                    NoDueColor = Xamarin.Forms.Color.White;
                }
            }

            LoadView = true;

            ShowCompletedNotes = false;

            ShowCompletedButtonColor = CompletedButtonColor;
            // The translation key is looked up with an English fallback, so the label is never
            // left empty when no translation is found.
            ShowCompletedButtonText = await _translationService.GetString("ShowCompleted", "Show Completed").ConfigureAwait(false);

            NoNotesToBeCompleted = false;
            AddNoteMode = false;

            // Clears the job and audit view flags held in the shared state.
            _sharedVariables.IsJobView = false;
            _sharedVariables.IsAuditView = false;

            var allNotes = await _apiService.GetNotes(false).ConfigureAwait(false);
            // When the API returns null, AllNotes and DisplayedNotes keep their previous contents
            // instead of being cleared.
            if (allNotes != null)
            {
                AllNotes = new TrulyObservableCollection<NoteModel>(allNotes);
                DisplayedNotes = await ReloadDisplayedNotes(AllNotes, ShowCompletedNotes);
            }

            UserDialogs.Instance.HideLoading();
        }

        #region ShowCompletedNotesCommand

        /// <summary>
        /// ShowCompletedNotesCommand
        /// </summary>
        /// <value>The show completed notes command.</value>
        public IMvxAsyncCommand<object> ShowCompletedNotesCommand { get; private set; }

        /// <summary>
        /// Flips the completed-notes flag, rebuilds the list, and then updates the button text,
        /// color and icon to match. The list is rebuilt before the label changes, so the new
        /// contents appear first. Showing completed notes turns the button gray with a slashed-eye
        /// icon; hiding them restores the configured color and the plain eye.
        /// </summary>
        async Task ToggleCompletedNotes(object args)
        {

            ShowCompletedNotes = !ShowCompletedNotes;
            DisplayedNotes = await ReloadDisplayedNotes(AllNotes, ShowCompletedNotes);

            if (ShowCompletedNotes)
            {

                ShowCompletedButtonText = await _translationService.GetString("HideCompleted", "Hide Completed").ConfigureAwait(false);
            }
            else
            {
                ShowCompletedButtonText = await _translationService.GetString("ShowCompleted", "Show Completed").ConfigureAwait(false);
            }

            ShowCompletedButtonColor = ShowCompletedNotes ? Xamarin.Forms.Color.Gray : CompletedButtonColor;

            BottomButtons = new ObservableCollection<CommandButton>
                {
                    new CommandButton
                    {
                        Command = GoHomeCommand,
                        Location = LocationEnum.Left,
                        Icon = FontAwesomeIcon.Home
                    },
                    new CommandButton
                    {
                        Command = AddNoteCommand,
                        Location = LocationEnum.Center,
                        Icon = FontAwesomeIcon.Plus
                    },
                    new CommandButton
                    {
                        Command = ShowCompletedNotesCommand,
                        Location = LocationEnum.Right,
                        Icon = ShowCompletedNotes ? FontAwesomeIcon.EyeSlash : FontAwesomeIcon.Eye
                    }
                };
        }

        #endregion ShowCompletedNotesCommand

        #region CompleteNoteCommand
        /// <summary>
        /// CompleteNoteCommand
        /// </summary>
        /// <value>The complete note command.</value>
        public IMvxAsyncCommand<NoteModel> CompleteNoteCommand { get; private set; }

        async Task MarkNoteAsCompleted(NoteModel item)
        {
            // item.CommandParameter is the note itself, because ReloadDisplayedNotes points each
            // note's CommandParameter at itself. The toggle therefore changes the same object held
            // in AllNotes.
            Guid id = item.CommandParameter.NoteId;

            // Toggles completion. Marking a note done turns its check green and drops the due
            // highlight. Undoing it restores white and recomputes the due color. Because
            // IsCompleted is already false at that point, only the date decides: for example, a
            // note due today or earlier (by UTC date) gets the soft-red color.
            if (!item.CommandParameter.IsCompleted)
            {
                item.CommandParameter.IsCompleted = true;
                item.CommandParameter.IsCompletedColor = Xamarin.Forms.Color.Green;

                item.CommandParameter.IsDueColor = NoDueColor;
            }
            else
            {
                item.CommandParameter.IsCompleted = false;
                item.CommandParameter.IsCompletedColor = Xamarin.Forms.Color.White;
                item.CommandParameter.IsDueColor = item.CommandParameter.DueDate.Date <= DateTime.UtcNow.Date && !item.CommandParameter.IsCompleted ? ColorConstants.AppSoftRed : NoDueColor;
            }

            // The new completion state is sent to the server before the list is rebuilt.
            await _apiService.MarkNote(id, item.CommandParameter.IsCompleted);

            // Empties the current collection item by item before a new one is assigned, so views
            // bound to the old instance see the removals too.
            while (DisplayedNotes.Count > 0)
            {
                DisplayedNotes.RemoveAt(0);
            }

            DisplayedNotes = await ReloadDisplayedNotes(AllNotes, ShowCompletedNotes);
        }
        #endregion CompleteNoteCommand

        /// <summary>
        /// Builds the list to display. Open notes with reminders come first, then open notes
        /// without reminders; completed notes with and without reminders follow only when
        /// showCompletedNotes is true. Each group is sorted by due date. It also sets
        /// NoNotesToBeCompleted, recomputes the due-notes badge and starts a notification-count
        /// request. A null list returns an empty collection before any of that happens.
        /// </summary>
        async Task<TrulyObservableCollection<NoteModel>> ReloadDisplayedNotes(TrulyObservableCollection<NoteModel> list, bool showCompletedNotes)
        {
            NoNotesToBeCompleted = false;

            if (list == null)
                return new TrulyObservableCollection<NoteModel> { };

            foreach (var item in list)
            {
                // Binds every note to the completion command and makes the note its own parameter;
                // MarkNoteAsCompleted relies on this. The colors are recomputed from the current
                // UTC date each time.
                item.Command = CompleteNoteCommand;
                item.CommandParameter = item;
                item.IsDueColor = (item.DueDate.Date <= DateTime.UtcNow.Date && !item.IsCompleted ? ColorConstants.AppSoftRed : NoDueColor);
                item.IsCompletedColor = item.IsCompleted ? Xamarin.Forms.Color.Green : Xamarin.Forms.Color.White;
            }

            //New Section
            var reminderNotes = new TrulyObservableCollection<NoteModel>(list.Where(a => !a.IsCompleted && a.HasReminder));
            reminderNotes = new TrulyObservableCollection<NoteModel>(reminderNotes.OrderBy(a => a.DueDate));

            var Notes = new TrulyObservableCollection<NoteModel>(list.Where(a => !a.IsCompleted && !a.HasReminder));
            Notes = new TrulyObservableCollection<NoteModel>(Notes.OrderBy(a => a.DueDate));

            TrulyObservableCollection<NoteModel> allNotes = new TrulyObservableCollection<NoteModel>(reminderNotes.Concat(Notes));

            //Completed Section
            TrulyObservableCollection<NoteModel> completedReminderNotes = new TrulyObservableCollection<NoteModel>(list.Where(a => a.IsCompleted && a.HasReminder).OrderBy(a => a.DueDate));

            var completedNotes = new TrulyObservableCollection<NoteModel>(list.Where(a => a.IsCompleted && !a.HasReminder));
            completedNotes = new TrulyObservableCollection<NoteModel>(completedNotes.OrderBy(a => a.DueDate));

            TrulyObservableCollection<NoteModel> completedNotesConcat = new TrulyObservableCollection<NoteModel>(completedReminderNotes.Concat(completedNotes));

            var toReturn = new TrulyObservableCollection<NoteModel>(allNotes.Concat(completedNotesConcat));

            // The empty-state flag is set only when completed notes are hidden and no open notes
            // remain. While completed notes are shown, the flag stays false.
            if (!showCompletedNotes)
            {
                toReturn = allNotes;

                if (toReturn.Count == 0)
                {
                    NoNotesToBeCompleted = true;
                }
            }           

            await base.Initialize();

            // Only open reminder notes count as due. For example, open reminders due yesterday,
            // today and next week give "2". Open notes without a reminder are never counted.
            ObservableCollection<NoteModel> dueNotes = new ObservableCollection<NoteModel>(reminderNotes.Where(a => a.DueDate.Date <= DateTime.UtcNow.Date));

            NumberOfDueNotes = dueNotes.Count > 0 ? dueNotes.Count.ToString() : string.Empty;
            NotificationsTask = _apiService.GetBadgeNotifications(false);

            // The badge count is not awaited. The continuation fills in the header buttons
            // whenever the request finishes, while the sorted list is returned right away.
            Task.Run(async () => await Task.WhenAll(NotificationsTask).ContinueWith(OnBackgroundDownloaded));

            return toReturn;
        }
        
        /// <summary>
        /// Runs after NotificationsTask has finished, so reading Result does not wait. A count of
        /// zero becomes an empty badge string, matching how the due-notes count is shown. It
        /// rebuilds the header buttons: a menu icon with no command, a Notes button carrying the
        /// due count, and a Notifications button carrying the notification count. Both buttons
        /// navigate by view-model name through MenuViewModel.
        /// </summary>
        void OnBackgroundDownloaded(Task PreviousTask)
        {
            int number = NotificationsTask.Result;

            NumberOfNotifications = number == 0 ? string.Empty : number.ToString();

            ActionButtons = new ObservableCollection<CommandButton>
            {
                new CommandButton
                {
                    Location = LocationEnum.Left,
                    Icon = FontAwesomeIcon.Hamburger
                },
                new CommandButton
                {
                    Location = LocationEnum.MidRight,
                    Command = MenuViewModel.NavigateCommand,
                    Value = NumberOfDueNotes,
                    CommandParameter = nameof(NotesViewModel),
                    Icon = FontAwesomeIcon.Notes
                },
                new CommandButton
                {
                    Location = LocationEnum.Right,
                    Command = MenuViewModel.NavigateCommand,
                    Value = NumberOfNotifications,
                    CommandParameter = nameof(NotificationsViewModel),
                    Icon = FontAwesomeIcon.Notifications
                }
            };
        }

        #region Boolean view properties
        /// <summary>
        /// Like the other view properties here, the setter raises a change notification on every
        /// assignment, even when the value is the same.
        /// </summary>
        public string ShowCompletedButtonText
        {
            get { return showCompletedButtonText; }
            set
            {
                showCompletedButtonText = value;
                RaisePropertyChanged(() => ShowCompletedButtonText);
            }
        }

        private Xamarin.Forms.Color showCompletedButtonColor;
        public Xamarin.Forms.Color ShowCompletedButtonColor
        {
            get { return showCompletedButtonColor; }
            set
            {
                showCompletedButtonColor = value;
                RaisePropertyChanged(() => ShowCompletedButtonColor);
            }
        }

        #endregion Boolean view properties

        #region GoHomeCommand
        /// <summary>
        /// Picks the home screen from the job selected in shared state. With no job selected it
        /// goes to JobsViewModel. A job of type 2 goes to AgendaViewModel and an audit-type job
        /// goes to SummaryViewModel. Any other type also falls back to JobsViewModel.
        /// </summary>
        private async Task GoHome(object parameter)
        {
            string viewModelName = nameof(JobsViewModel);

            var job = _sharedVariables.GetSelectedJob();

            if (job == null)
            {
                viewModelName = nameof(JobsViewModel);
            }
            else
            {
                if (job.Type == 2)
                {
                    viewModelName = nameof(AgendaViewModel);
                }
                else if (job.Type == TaskType.Audit)
                {
                    viewModelName = nameof(SummaryViewModel);
                }
            }

            await MenuViewModel.NavigateCommand.ExecuteAsync(viewModelName);
        }
        public IMvxAsyncCommand<object> GoHomeCommand { get; private set; }
        #endregion GoHomeCommand

        #region GoBackCommand
        public IMvxAsyncCommand<object> GoBackCommand { get; private set; }
        #endregion GoBackCommand

        #region AddNoteCommand

        /// <summary>
        /// AddNoteCommand
        /// </summary>
        /// <value>The add note command.</value>
        public IMvxAsyncCommand<object> AddNoteCommand { get; private set; }

        /// <summary>
        /// AddNoteMode
        /// </summary>
        /// <value><c>true</c> if add note mode; otherwise, <c>false</c>.</value>
        public bool AddNoteMode
        {
            get { return addNoteMode; }
            set
            {
                addNoteMode = value;
                RaisePropertyChanged(() => AddNoteMode);
            }
        }

        /// <summary>
        /// Switches to the add-note form. The bottom bar becomes back (ReloadViewCommand), a
        /// disabled add button and save (InsertNewNoteCommand). The form is reset to empty text and
        /// no reminder, due seven days from now (UTC) at 10:00. The list is cleared and the
        /// empty-state flag is lowered, so neither shows behind the form.
        /// </summary>
        Task AddNote(object arg)
        {
            BottomButtons = new ObservableCollection<CommandButton>
                {
                    new CommandButton
                    {
                        Command = ReloadViewCommand,
                        Location = LocationEnum.Left,
                        Icon = FontAwesomeIcon.ArrowLeft
                    },
                    new CommandButton
                    {
                        Location = LocationEnum.Center,
                        Icon = FontAwesomeIcon.Plus,
                        Disabled = true
                    },
                    new CommandButton
                    {
                        Command = InsertNewNoteCommand,
                        Location = LocationEnum.Right,
                        Icon = FontAwesomeIcon.Save
                    }
                };

            NewNoteText = string.Empty;
            SetReminderNote = false;
            NewNoteDate = DateTime.UtcNow.AddDays(7);
            NewNoteTime = new TimeSpan(10, 0, 0);
            AddNoteMode = true;
            LoadView = false;

            NoNotesToBeCompleted = false;

            DisplayedNotes = new TrulyObservableCollection<NoteModel>();

            return Task.CompletedTask;
        }

        #endregion AddNoteCommand

        #region InsertNewNoteCommand

        /// <summary>
        /// InsertNewNoteCommand
        /// </summary>
        /// <value>The insert new note command.</value>
        public IMvxAsyncCommand<object> InsertNewNoteCommand { get; private set; }

        /// <summary>
        /// A note is created only when NewNoteText is not the empty string. Whether or not one is
        /// created, the view is reloaded back to browse mode.
        /// </summary>
        async Task InsertNewNote(object parameter)
        {
            if (NewNoteText != string.Empty)
            {
                NoteModel note = new NoteModel();

                // The stored login supplies the user id the note is posted under.
                StoredLogin login = await _sharedVariables.GetStoredLogin();

                note.NoteText = NewNoteText;
                note.IsCompleted = false;
                note.HasReminder = SetReminderNote;
                // The due date combines the day from NewNoteDate with the hours, minutes, seconds
                // and milliseconds from NewNoteTime, marked as UTC. For example, the default 10:00
                // gives 10:00:00.000 on the chosen day.
                note.DueDate = new DateTime(NewNoteDate.Year, NewNoteDate.Month, NewNoteDate.Day, NewNoteTime.Hours, NewNoteTime.Minutes, NewNoteTime.Seconds, NewNoteTime.Milliseconds, DateTimeKind.Utc);
                // IsDue compares the exact moment, while the due color compares calendar dates. A
                // note set for later today is therefore not due yet but is already colored soft
                // red.
                note.IsDue = note.DueDate < DateTime.UtcNow;
                note.IsDueColor = (note.DueDate.Date <= DateTime.UtcNow.Date && !note.IsCompleted ? ColorConstants.AppSoftRed : Xamarin.Forms.Color.White);
                note.IsCompletedColor = note.IsCompleted ? Xamarin.Forms.Color.Green : Xamarin.Forms.Color.White;
                note.UserId = login.UserId;
                // The id is generated here, before posting, so the local copy and the posted note
                // share the same id.
                note.NoteId = Guid.NewGuid();

                // AllNotes can be null when the initial fetch returned nothing, so it is created
                // on demand. The note is added before posting, so the reload shows it without
                // refetching.
                AllNotes ??= new TrulyObservableCollection<NoteModel>();
                AllNotes.Add(note);

                NewNoteText = string.Empty;

                await _apiService.PostNote(note).ConfigureAwait(false);

                note = null;
            }

            await ReloadView(null);
        }
        #endregion InsertNewNoteCommand

        #region ReloadViewCommand

        /// <summary>
        /// ReloadViewCommand
        /// </summary>
        /// <value>The reload view command.</value>
        public IMvxAsyncCommand<object> ReloadViewCommand { get; private set; }

        /// <summary>
        /// Rebuilds the list from AllNotes with the current show-completed setting, leaves add
        /// mode, and restores the browse bottom bar. This serves both as the back button in the add
        /// form and as the last step after saving.
        /// </summary>
        async Task ReloadView(object parameter)
        {
            // A fresh empty collection is assigned first, so the view drops the old items while
            // the rebuild is awaited.
            DisplayedNotes = new TrulyObservableCollection<NoteModel>();
            DisplayedNotes = await ReloadDisplayedNotes(AllNotes, ShowCompletedNotes);

            AddNoteMode = false;
            LoadView = true;

            BottomButtons = new ObservableCollection<CommandButton>
                {
                    new CommandButton
                    {
                        Command = GoHomeCommand,
                        Location = LocationEnum.Left,
                        Icon = FontAwesomeIcon.Home
                    },
                    new CommandButton
                    {
                        Command = AddNoteCommand,
                        Location = LocationEnum.Center,
                        Icon = FontAwesomeIcon.Plus
                    },
                    new CommandButton
                    {
                        Command = ShowCompletedNotesCommand,
                        Location = LocationEnum.Right,
                        Icon = ShowCompletedNotes ? FontAwesomeIcon.EyeSlash : FontAwesomeIcon.Eye
                    }
                };
        }

        #endregion ReloadViewCommand

        #region NewNote Fields

        /// <summary>
        /// NewNoteText
        /// </summary>
        /// <value>The new note text.</value>
        public string NewNoteText
        {
            get { return newNoteText; }
            set
            {
                newNoteText = value;
                RaisePropertyChanged(() => NewNoteText);
            }
        }

        /// <summary>
        /// NewNoteDate
        /// </summary>
        /// <value>The new note date.</value>
        public DateTime NewNoteDate
        {
            get { return newNoteDate; }
            set
            {
                newNoteDate = value;
                RaisePropertyChanged(() => NewNoteDate);
            }
        }

        /// <summary>
        /// NewNoteTime
        /// </summary>
        /// <value>The new note time.</value>
        public TimeSpan NewNoteTime
        {
            get { return newNoteTime; }
            set
            {
                newNoteTime = value;
                RaisePropertyChanged(() => NewNoteTime);
            }
        }

        /// <summary>
        /// SetReminderNote
        /// </summary>
        /// <value><c>true</c> if set reminder note; otherwise, <c>false</c>.</value>
        public bool SetReminderNote
        {
            get { return setReminderNote; }
            set
            {
                setReminderNote = value;
                RaisePropertyChanged(() => SetReminderNote);
            }
        }

        /// <summary>
        /// DisplayedNotes
        /// </summary>
        /// <value>The displayed notes.</value>
        public TrulyObservableCollection<NoteModel> DisplayedNotes
        {
            // Replaced wholesale by the commands rather than edited item by item, except for the
            // in-place clearing in MarkNoteAsCompleted. The setter's change notification is what
            // makes the view pick up each new instance.
            get { return displayedNotes; }
            set
            {
                displayedNotes = value;
                RaisePropertyChanged(() => DisplayedNotes);
            }
        }

        #endregion NewNote Fields

        /// <summary>
        /// NoNotesToBeCompleted
        /// </summary>
        /// <value><c>true</c> if no notes to be completed; otherwise, <c>false</c>.</value>
        public bool NoNotesToBeCompleted
        {
            // Bound to the empty-state message. ReloadDisplayedNotes raises it when completed
            // notes are hidden and no open notes exist; ViewAppearing and AddNote lower it.
            get { return noNotesToBeCompleted; }
            set
            {
                noNotesToBeCompleted = value;
                RaisePropertyChanged(() => NoNotesToBeCompleted);
            }
        }

        /// <summary>
        /// NoNotesCompleted
        /// </summary>
        /// <value><c>true</c> if no notes completed; otherwise, <c>false</c>.</value>
        public bool NoNotesCompleted
        {
            get { return noNotesCompleted; }
            set
            {
                noNotesCompleted = value;
                RaisePropertyChanged(() => NoNotesCompleted);
            }
        }

        /// <summary>
        /// True in browse mode and false while the add-note form is shown. ViewAppearing and
        /// ReloadView set it to true; AddNote sets it to false.
        /// </summary>
        public bool LoadView
        {
            get { return loadView; }
            set
            {
                loadView = value;
                RaisePropertyChanged(() => LoadView);
            }
        }
    }
}
