/*
 * Base view model for audit-style job screens: it loads the selected job and translated messages,
 * validates every question against its section rules, and keeps the top action bar in step with
 * error, note and notification counts. Initialize sets the view flags, loads the translations and
 * then runs a first validation, because both the validation messages and the button layout depend
 * on them. RunValidation walks the claims or the job's own sections through ValidateSections and
 * then rebuilds ActionButtons so the warning badge shows the new error count. UpdateQuestion and
 * UpdateSection write an edited section back into the shared job and persist it. Submit
 * re-validates, queues the finished job and returns to the job list.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using System.Collections.ObjectModel;
using MvvmCross.ViewModels;
using System.Collections.Generic;
using MvvmCross.Navigation;
using System.Reflection;
using Serilog;
using ActivityManager.Core.Models.CommandBinding;
using ActivityManager.Core.Validation;
using Acr.UserDialogs;
using ActivityManager.Core.Models.CheckList;
using System.Linq.Expressions;
using ActivityManager.Core.API.HttpClient;
using System.Threading;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.Job;
using ActivityManager.Core.Constants;

namespace ActivityManager.Core.ViewModels.Base
{
    /// <summary>
    /// Derived screens inherit the commands, validation and toolbar; PassAll, FailAll and
    /// LastSynced are virtual and can be overridden.
    /// </summary>
    public class AuditBaseViewModel : BaseViewModel
    {
        #region misc
        /// <summary>
        /// Kept as fields so that OnBackgroundDownloaded can read their results after both
        /// downloads finish.
        /// </summary>
        private Task<int> NotesTask;
        private Task<int> NotificationsTask;
        #endregion
        #region translations
        /// <summary>
        /// These stay empty until Initialize loads them, so any validation message built before
        /// that point is formatted from an empty template.
        /// </summary>
        internal string IsRequiredTranslated = string.Empty;
        internal string NeedsToBeNumericalTranslated = string.Empty;
        internal string LastAutosaveTranslated = string.Empty;
        internal string YesTranslated = string.Empty;
        internal string NoTranslated = string.Empty;
        #endregion
        #region string
        private string actionBarTitle;
        /// <summary>
        /// Badge texts hold an empty string when the count is zero, so no number is shown on the
        /// button.
        /// </summary>
        private string StringNotes = string.Empty;
        private string StringNotifications = string.Empty;
        /// <summary>
        /// Holds the error count from the last RunValidation as text, or empty when there were no
        /// errors; SetupActionButtons shows it on the warning button.
        /// </summary>
        private string ErrorCounter = string.Empty;
        #endregion

        #region constructors
        public AuditBaseViewModel()
        {
            // Each command wraps a method of this class and always receives an object parameter;
            // the validate button passes true so that errors are shown in an alert.
            RunValidationCommand = new MvxAsyncCommand<object>(RunValidation);
            SubmitCommand = new MvxAsyncCommand<object>(Submit);
            PassAllCommand = new MvxAsyncCommand<object>(PassAll);
            FailAllCommand = new MvxAsyncCommand<object>(FailAll);
            LastSyncedCommand = new MvxAsyncCommand<object>(LastSynced);

            // Starting toolbar, matching the base list in SetupActionButtons; the badge values are
            // still empty here, and the audit-only buttons are added later when RunValidation or
            // the badge download rebuilds the list.
            ActionButtons = new ObservableCollection<CommandButton>()
            {
                new CommandButton
                {
                    Location = LocationEnum.Left,
                    Icon = FontAwesomeIcon.Hamburger
                },
                new CommandButton
                {
                    Location = LocationEnum.MidRight,
                    Command = LastSyncedCommand,
                    Value = string.Empty,
                    CommandParameter = string.Empty,
                    Icon = FontAwesomeIcon.RotateExclamation
                },
                new CommandButton
                {
                    Location = LocationEnum.MidRight,
                    Command = MenuViewModel.NavigateCommand,
                    Value = StringNotes,
                    CommandParameter = "NotesViewModel",
                    Icon = FontAwesomeIcon.Notes
                },
                new CommandButton
                {
                    Location = LocationEnum.Right,
                    Command = MenuViewModel.NavigateCommand,
                    Value = StringNotifications,
                    CommandParameter = "NotificationsViewModel",
                    Icon = FontAwesomeIcon.Notifications
                }
            };

            // Bottom bar buttons carry only a location and an icon, with no command assigned in
            // this class.
            BottomButtons = new ObservableCollection<CommandButton>()
            {
                new CommandButton
                    {
                        Location = LocationEnum.Left,
                        Icon = FontAwesomeIcon.AngleLeft
                    },
                    new CommandButton
                    {
                        Location = LocationEnum.MidLeft,
                        Icon = FontAwesomeIcon.Save
                    },
                    new CommandButton
                    {
                        Location = LocationEnum.Center,
                        Icon = FontAwesomeIcon.Plus
                    },
                    new CommandButton
                    {
                        Location = LocationEnum.MidRight,
                        Icon = FontAwesomeIcon.Submit
                    },
                    new CommandButton
                    {
                        Location = LocationEnum.Right,
                        Icon = FontAwesomeIcon.AngleRight
                    }
            };
        }
        #endregion

        #region overrides
        /// <summary>
        /// Exits early when there is no selected job, which leaves the translations and badge
        /// counts unloaded.
        /// </summary>
        public override async Task Initialize()
        {
            // The client config is fetched only once and kept on later initializations.
            if (ClientConfig is null)
            {
                ClientConfig = await _sharedVariables.GetClientConfig();
            }

            SelectedJob = _sharedVariables.GetSelectedJob();
            if (SelectedJob is null)
            {
                Log.Error("Failed getting the selected job");
                return;
            }

            // These flags must be set before RunValidation runs, because SetupActionButtons adds
            // the audit buttons only when IsAuditView is true.
            _sharedVariables.IsJobView = false;
            _sharedVariables.IsAuditView = true;

            // Each key comes with an English fallback. With ConfigureAwait(false), the rest of the
            // method may continue off the original synchronization context.
            IsRequiredTranslated = await _translationService.GetString("IsRequired", "is required").ConfigureAwait(false);
            NeedsToBeNumericalTranslated = await _translationService.GetString("NeedsToBeNumerical", "needs to be numerical").ConfigureAwait(false);
            LastAutosaveTranslated = await _translationService.GetString("LastAutosave", "Last Autosave: {0}").ConfigureAwait(false);
            WorkingTranslated = await _translationService.GetString("Working", "Working...").ConfigureAwait(false);
            YesTranslated = await _translationService.GetString("Yes", "Yes").ConfigureAwait(false);
            NoTranslated = await _translationService.GetString("No", "No").ConfigureAwait(false);

            // Only Audit and HP jobs get a first validation pass. Passing null means errors are
            // counted on the badge but no alert is shown.
            if (SelectedJob.Type == TaskType.Audit || SelectedJob.Type == TaskType.HP)
            {
                await RunValidation(null);
            }

            // Badge counts are requested only when an API service exists and the device is online;
            // otherwise the badges stay empty.
            var isConnected = await HttpService.IsConnected();
            if (_apiService != null && isConnected)
            {
                NotesTask = _apiService.GetBadgeNotes(false);
                NotificationsTask = _apiService.GetBadgeNotifications(false);
                // The task is started and not awaited, so Initialize returns without waiting for
                // the counts; the continuation runs once both downloads have completed.
                Task.Run(async () => await Task.WhenAll(NotesTask, NotificationsTask).ContinueWith(OnBackgroundDownloaded));
            }
        }

        /// <summary>
        /// Turns the downloaded counts into badge strings and rebuilds the toolbar. RunValidation
        /// also calls it with a completed task when there is no job, to refresh the buttons from
        /// whatever counts are already known.
        /// </summary>
        private async void OnBackgroundDownloaded(Task downloads)
        {
            // A task that was never started counts as 0. For example, 3 notes and 0 notifications
            // give "3" and an empty badge.
            var notes = NotesTask?.Result ?? 0;
            var notifications = NotificationsTask?.Result ?? 0;

            StringNotes = notes == 0 ? string.Empty : notes.ToString();
            StringNotifications = notifications == 0 ? string.Empty : notifications.ToString();
            // Reassigning the whole collection, rather than editing items in it, is what makes the
            // bound toolbar pick up the new values.
            ActionButtons = await SetupActionButtons();
        }
        #endregion

        #region Descriptor
        /// <summary>
        /// The setter raises a change notification so that a bound title updates.
        /// </summary>
        public string ActionBarTitle
        {
            get { return actionBarTitle; }
            set
            {
                actionBarTitle = value;
                RaisePropertyChanged(() => ActionBarTitle);
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// The setters are private so that the commands can only be assigned in the constructor.
        /// </summary>
        public IMvxAsyncCommand<object> RunValidationCommand { get; private set; }
        public IMvxAsyncCommand<object> SubmitCommand { get; private set; }
        public IMvxAsyncCommand<object> PassAllCommand { get; private set; }
        public IMvxAsyncCommand<object> FailAllCommand { get; private set; }
        public IMvxAsyncCommand<object> LastSyncedCommand { get; private set; }
        #endregion

        #region Update section
        /// <summary>
        /// Writes the edited section back into the shared job, either inside the currently selected
        /// claim or directly in the job's sections, then persists the job and asks for a server
        /// save. If no section with a matching Number is found, nothing is saved.
        /// </summary>
        public async Task UpdateSection(SectionPresentationModel selectedSection)
        {
            var selectedJob = _sharedVariables.GetSelectedJob();
            // A job that has claims keeps its sections per claim, so the claim path is taken
            // whenever the Claims list is non-empty.
            if (selectedJob.Claims != null && selectedJob.Claims.Count > 0)
            {
                var claim = _sharedVariables.GetSelectedClaim();
                var claimIndex = selectedJob.Claims.FindIndex(x => x.ClaimNumber == claim.ClaimNumber);
                // The job's copy of the claim is first replaced by a mapped copy of the shared
                // selected claim, and only then is the section located inside it.
                selectedJob.Claims[claimIndex] = _mapper.Map<ClaimModel>(claim);

                // Sections are matched by Number, not by object reference, because the
                // presentation model is a separate copy.
                var sectionIndex = selectedJob.Claims[claimIndex].Sections.FindIndex(x => x.Number == selectedSection.Number);
                if (sectionIndex != -1)
                {
                    // The questions are mapped into a fresh list before the section is mapped back
                    // into a SectionModel and stored at the same index.
                    var observableCollection = new ObservableCollection<QuestionPresentationModel>(selectedSection.Questions);
                    selectedSection.Questions = _mapper.Map<List<QuestionPresentationModel>>(observableCollection);
                    selectedJob.Claims[claimIndex].Sections[sectionIndex] = _mapper.Map<SectionModel>(selectedSection);
                    await _sharedVariables.UpdateJob(selectedJob);
                    ServerSave(nameof(AuditBaseViewModel) + ": UpdateSection");
                }
            }
            else
            {
                // Same steps as the claim path, applied to the job's own Sections list.
                var sectionIndex = selectedJob.Sections.FindIndex(x => x.Number == selectedSection.Number);
                if (sectionIndex != -1)
                {
                    var observableCollection = new ObservableCollection<QuestionPresentationModel>(selectedSection.Questions);
                    selectedSection.Questions = _mapper.Map<List<QuestionPresentationModel>>(observableCollection);
                    selectedJob.Sections[sectionIndex] = _mapper.Map<SectionModel>(selectedSection);
                    await _sharedVariables.UpdateJob(selectedJob);
                    ServerSave(nameof(AuditBaseViewModel) + ": UpdateSection");
                }
            }
        }
        #endregion

        #region Update Question
        /// <summary>
        /// Copies SelectedQuestion over the entry with the same Number in the section's question
        /// list, then saves the whole section through UpdateSection. If no number matches, nothing
        /// happens.
        /// </summary>
        public async Task UpdateQuestion(SectionPresentationModel SelectedSection)
        {
            var questionIndex = SelectedSection.Questions.FindIndex(x => x.Number == SelectedSection.SelectedQuestion.Number);
            if (questionIndex != -1)
            {
                SelectedSection.Questions[questionIndex] = SelectedSection.SelectedQuestion;
                await UpdateSection(SelectedSection);
            }
        }
        #endregion

        #region RunValidation
        /// <summary>
        /// Returns true only when no validation errors were found. Passing the boxed value true
        /// also shows all error messages in one alert; any other argument just updates the badge.
        /// </summary>
        public async Task<bool> RunValidation(object arg)
        {
            var errorList = new List<string>();
            var selectedJob = _sharedVariables.GetSelectedJob();
            // With no job, the toolbar is still refreshed so that stale audit buttons are cleared,
            // and validation reports failure.
            if (selectedJob is null)
            {
                OnBackgroundDownloaded(Task.CompletedTask);
                return false;
            }

            // Each claim is validated with its claim number, so its messages come out prefixed,
            // such as "C12: <message>".
            if (selectedJob.Claims != null && selectedJob.Claims.Count > 0)
            {
                foreach (var claim in selectedJob.Claims)
                {
                    var claimErrors = await ValidateSections(claim.Sections, claim.ClaimNumber);
                    errorList.AddRange(claimErrors);
                }
            }
            else
            {
                var jobErrors = await ValidateSections(selectedJob.Sections);
                errorList.AddRange(jobErrors);
            }

            // Job-level checks from ActivityBaseViewModel.Validate are added on top of the section
            // errors and count toward the same total.
            errorList.AddRange(ActivityBaseViewModel.Validate(selectedJob, IsRequiredTranslated, NeedsToBeNumericalTranslated, _mapper));

            // For example, 4 errors give the badge text "4", while 0 errors give an empty badge.
            ErrorCounter = errorList.Count > 0 ? errorList.Count.ToString() : string.Empty;
            ActionButtons = await SetupActionButtons();

            // The pattern match requires a real bool argument, so a null or string parameter never
            // triggers the alert.
            if (arg is bool showErrors && showErrors && errorList.Count > 0)
            {
                var warning = errorList.Aggregate((a, b) => a + Environment.NewLine + b);
                UserDialogs.Instance.Alert(warning);
            }

            // Submit depends on this result to block submission while any error remains.
            return errorList.Count == 0;
        }

        /// <summary>
        /// Checks each question against its section's rules and sets IsCompleted on every question
        /// as a side effect. When a claim number is given, it is placed in front of the top-level
        /// fail messages. Returns every error message in question order.
        /// </summary>
        private async Task<List<string>> ValidateSections(List<SectionModel> sections, string warrantyClaimNumber = null)
        {
            var errorList = new List<string>();
            foreach (var section in sections)
            {
                foreach (var question in section.Questions)
                {
                    // The rule is matched by comparing TargetElement with the question id as a
                    // string. A question that has no rule is simply marked complete.
                    var questionRule = section.Rules.Find(x => x.TargetElement == question.QuestionId.ToString());
                    if (questionRule is null)
                    {
                        question.IsCompleted = true;
                        continue;
                    }

                    // The answer is made required, with a single IsTrue rule whose message is the
                    // translated fail text with the question number filled in as {0}.
                    question.Answered.IsRequired = true;
                    var failText = await _translationService.GetString(questionRule.FailLocalisationKey, questionRule.FailedText).ConfigureAwait(false);
                    if (!string.IsNullOrEmpty(warrantyClaimNumber))
                    {
                        // The claim prefix is added before the number is formatted into the text,
                        // so the {0} placeholder still receives the question number.
                        failText = string.Format("{0}: {1}", warrantyClaimNumber, failText);
                    }

                    // When the parent number is excluded, only the second dot segment is kept:
                    // "3.4" becomes "4", and "3.4.5" also becomes "4". This rewrites
                    // question.Number on the model itself.
                    if (!questionRule.IncludeParentNumber && question.Number.Split('.').Count() > 1)
                    {
                        question.Number = question.Number.Split('.')[1];
                    }

                    var isTrueRule = new IsTrue<bool>
                    {
                        ValidationMessage = string.Format(failText, question.Number)
                    };

                    question.Answered.Validations = new List<IValidationRule<bool>>()
                    {
                        isTrueRule
                    };

                    // If the answer check fails, the question is marked incomplete and its child
                    // rules are skipped entirely, so only the missing-answer error is reported.
                    question.Answered.Validate();
                    errorList.AddRange(question.Answered.Errors);

                    // The "NoAnswer" default is always replaced when validation passes, because
                    // any invalid case has already continued past this point.
                    var answerValue = "NoAnswer";
                    if (question.Answered.IsValid)
                    {
                        answerValue = question.Passed.Value;
                    }
                    else
                    {
                        question.IsCompleted = false;
                        continue;
                    }

                    // TargetValue is a comma-separated list of answers. For example, "Fail,NA"
                    // with the answer "Fail" gives a condition of true, while "Pass" gives false.
                    var condition = questionRule.TargetValue.Split(',').Any(x => x == answerValue);
                    var questionErrors = new List<string>();
                    foreach (var childRule in questionRule.ChildRules)
                    {
                        // Each child rule names a property on the question by its string name;
                        // that property is read by reflection and handled through its IsRequired,
                        // Value, Validations, Validate and Errors members.
                        var validatable = question.GetType().GetProperty(childRule.TargetElement)
                            .GetValue(question, null);
                        var method = validatable.GetType().GetMethod("Validate");
                        // The child becomes required only when the rule asks for "Required", its
                        // ValueIfConditionMet equals the computed condition, and the answer is not
                        // "Let". In every other case IsRequired is turned off.
                        if (childRule.TargetValue == "Required" && childRule.ValueIfConditionMet == condition && answerValue != "Let")
                        {
                            validatable.GetType().GetProperty("IsRequired").SetValue(validatable, true);
                            var value = validatable.GetType().GetProperty("Value").GetValue(validatable, null);
                            // The rule type depends on the current runtime value: a string gets a
                            // non-empty check and an int gets a non-zero check. A null value
                            // matches neither branch, so the existing Validations list is left as
                            // it is.
                            if (value is string)
                            {
                                failText = await _translationService.GetString(childRule.FailLocalisationKey, childRule.FailedText).ConfigureAwait(false);

                                var isNotNullOrEmpty = new IsNotNullOrEmptyRule<string>
                                {
                                    ValidationMessage = string.Format(failText, question.Number)
                                };

                                validatable.GetType().GetProperty("Validations").SetValue(validatable, new List<IValidationRule<string>>()
                            {
                                isNotNullOrEmpty
                            });
                            }
                            else if (value is int)
                            {
                                failText = await _translationService.GetString(childRule.FailLocalisationKey, childRule.FailedText).ConfigureAwait(false);

                                var isNotZero = new NotZero<int>
                                {
                                    ValidationMessage = string.Format(failText, question.Number)
                                };
                                validatable.GetType().GetProperty("Validations").SetValue(validatable, new List<IValidationRule<int>>()
                            {
                                isNotZero
                            });
                            }
                        }
                        else
                        {
                            // Turning IsRequired off means Validate is still called below, but the
                            // child is no longer marked as required.
                            validatable.GetType().GetProperty("IsRequired").SetValue(validatable, false);
                        }

                        // Validate runs for every child, whether required or not, and its Errors
                        // list is cast to List<string> and collected.
                        method.Invoke(validatable, null);
                        var errors = (List<string>)validatable.GetType().GetProperty("Errors").GetValue(validatable, null);
                        questionErrors.AddRange(errors);
                    }

                    // A question counts as complete only when none of its children reported an
                    // error.
                    question.IsCompleted = questionErrors.Count == 0;
                    errorList.AddRange(questionErrors);
                }
            }
            return errorList;
        }
        #endregion

        #region Submit
        /// <summary>
        /// Finishes the job only after a validation that shows any errors to the user.
        /// </summary>
        private async Task Submit(object arg)
        {
            // Any error stops submission here, leaving the job unchanged and the user on the same
            // screen.
            var validated = await RunValidation(true);
            if (!validated)
            {
                return;
            }

            // ShouldSave is cleared before the job is changed. The job is then marked complete,
            // stamped with the UTC push time, stored, and added to the pending queue.
            ShouldSave = false;
            SelectedJob.IsComplete = true;
            SelectedJob.Pushed = DateTime.UtcNow;
            await _sharedVariables.UpdateJob(SelectedJob);
            // SelectedJob is cleared only after queuing, because both calls above still need the
            // job.
            await _sharedVariables.AddToPendingQueue(SelectedJob);
            SelectedJob = null;

            // A pending server save is cancelled, and the thread then blocks for two seconds
            // before the selected job is cleared.
            if (_sharedVariables.ServerSaveCancellationSource != null && !_sharedVariables.ServerSaveCancellationSource.IsCancellationRequested)
            {
                _sharedVariables.ServerSaveCancellationSource.Cancel();
                Thread.Sleep(2000);
            }
            // An empty id deselects the job before the screen switches to the jobs list.
            await _sharedVariables.SetSelectedJob(string.Empty);

            // The success toast is shown after navigation has been requested, so it appears over
            // the jobs list.
            await MenuViewModel.TasksCommand.ExecuteAsync(nameof(JobsViewModel));

            JobSubmitted = await _translationService.GetString("TaskSubmitted", "Task submitted").ConfigureAwait(false);
            var toast = new ToastConfig(JobSubmitted)
            {
                BackgroundColor = ColorConstants.ToastSuccess,
                Position = ToastPosition.Bottom
            };

            UserDialogs.Instance.Toast(toast);
        }
        #endregion

        #region PassAll
        /// <summary>
        /// The base version only shows a red toast saying the action is available in the checklist
        /// view; overriding types can replace it with real behaviour.
        /// </summary>
        public virtual Task PassAll(object arg)
        {
            return SetupPassFailAllToast();
        }
        #endregion

        #region FailAll
        public virtual Task FailAll(object arg)
        {
            return SetupPassFailAllToast();
        }

        /// <summary>
        /// Shared by PassAll and FailAll. The message is a fixed, untranslated string, and the
        /// method completes synchronously.
        /// </summary>
        private Task SetupPassFailAllToast()
        {
            var toast = new ToastConfig("Only applicable on Checklist View")
            {
                BackgroundColor = ColorConstants.AppRed,
                Position = ToastPosition.Bottom,
            };

            UserDialogs.Instance.Toast(toast);
            return Task.CompletedTask;
        }
        #endregion

        #region LastSynced
        /// <summary>
        /// Reads SelectedJob.LastSent, so it expects a selected job. The time is converted to local
        /// time and formatted as day, short month name and 24-hour time inside the translated "Last
        /// Autosave: {0}" template.
        /// </summary>
        public virtual Task LastSynced(object arg)
        {
            var toast = new ToastConfig(string.Format(LastAutosaveTranslated, SelectedJob.LastSent.ToLocalTime().ToString("dd MMM HH:mm:ss")))
            {
                BackgroundColor = ColorConstants.ToastSuccess,
                Position = ToastPosition.Bottom
            };

            UserDialogs.Instance.Toast(toast);
            return Task.CompletedTask;
        }
        #endregion

        #region SetupActionButtons
        /// <summary>
        /// Builds a new toolbar each time: the four base buttons, plus a validate button and
        /// role-based pass-all and fail-all buttons for Audit and HP jobs in the audit view.
        /// </summary>
        private async Task<ObservableCollection<CommandButton>> SetupActionButtons()
        {
            var returnObject = new ObservableCollection<CommandButton>()
            {
                new CommandButton
                {
                    Location = LocationEnum.Left,
                    Icon = FontAwesomeIcon.Hamburger
                },
                new CommandButton
                {
                    Location = LocationEnum.MidRight,
                    Command = LastSyncedCommand,
                    Value = string.Empty,
                    CommandParameter = string.Empty,
                    Icon = FontAwesomeIcon.RotateExclamation
                },
                new CommandButton
                {
                    Location = LocationEnum.MidRight,
                    Command = MenuViewModel.NavigateCommand,
                    Value = StringNotes,
                    CommandParameter = "NotesViewModel",
                    Icon = FontAwesomeIcon.Notes
                },
                new CommandButton
                {
                    Location = LocationEnum.Right,
                    Command = MenuViewModel.NavigateCommand,
                    Value = StringNotifications,
                    CommandParameter = "NotificationsViewModel",
                    Icon = FontAwesomeIcon.Notifications
                }
            };

            // The null-conditional checks let the base buttons be returned after Submit has
            // cleared SelectedJob.
            if (SelectedJob?.Type == TaskType.Audit || SelectedJob?.Type == TaskType.HP)
            {
                var isAuditView = _sharedVariables.IsAuditView;
                if (isAuditView)
                {
                    var validateButton = new CommandButton
                    {
                        Location = LocationEnum.MidRight,
                        Command = RunValidationCommand,
                        CommandParameter = true,
                        Icon = FontAwesomeIcon.Warning,
                        Value = ErrorCounter
                    };

                    // Every extra button is inserted at index 1, so each later insert goes before
                    // the earlier ones. With both roles the order is Hamburger, FailAll, PassAll,
                    // Validate, LastSynced, Notes, Notifications.
                    returnObject.Insert(1, validateButton);
                    var hasPassAll = await _apiService.HasRole("Option_PassAll").ConfigureAwait(false);
                    if (hasPassAll)
                    {
                        var passAllButton = new CommandButton
                        {
                            Location = LocationEnum.MidRight,
                            Command = PassAllCommand,
                            CommandParameter = true,
                            Icon = FontAwesomeIcon.TickDouble
                        };

                        returnObject.Insert(1, passAllButton);
                    }

                    var hasFailAll = await _apiService.HasRole("Option_FailAll").ConfigureAwait(false);
                    if (hasFailAll)
                    {
                        var failAllButton = new CommandButton
                        {
                            Location = LocationEnum.MidRight,
                            Command = FailAllCommand,
                            CommandParameter = true,
                            Icon = FontAwesomeIcon.TimesCircle
                        };

                        returnObject.Insert(1, failAllButton);
                    }
                }
            }

            // Callers assign the result to ActionButtons rather than merging it into the existing
            // list.
            return returnObject;
        }
        #endregion
    }
}
