/*
 * Drives a checklist screen that shows the questions of one section and lets the user mark each
 * one Pass, Fail or Let, saving after each change. Prepare receives the section and picks the
 * claim, and ViewAppearing then loads the job, builds the success toast and calls UpdateUi to fill
 * QuestionList. Tablet and desktop layouts show a whole section and step section by section
 * through GetSection, while phones step question by question and only cross into a neighbouring
 * section at either end. Moving past the last section hands over to the next claim, the summary or
 * the menu's next screen, and moving before the first returns to the checklist. SaveProgress is
 * shared by every answer, navigation and lifecycle path, and its argument decides whether a toast
 * is shown and validation runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ActivityManager.Core.Constants;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.CheckList;
using ActivityManager.Core.Models.CommandBinding;
using ActivityManager.Core.ViewModels.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Forms;
using ToastConfig = Acr.UserDialogs.ToastConfig;

namespace ActivityManager.Core.ViewModels
{
    /// <summary>
    /// Holds the current section, the claim and the display mode between calls, so Prepare must run
    /// before ViewAppearing or navigation can use them.
    /// </summary>
    public class QuestionViewModel : AuditBaseViewModel
    {
        #region Constructor

        /// <summary>
        /// Binds every command to its private handler. SubmitCommand is not created here and is
        /// used as it comes from the base class.
        /// </summary>
        public QuestionViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
            FailCommand = new MvxAsyncCommand<QuestionPresentationModel>(FailQuestion);
            PassCommand = new MvxAsyncCommand<QuestionPresentationModel>(PassQuestion);
            LetCommand = new MvxAsyncCommand<QuestionPresentationModel>(LetQuestion);
            SaveCommand = new MvxAsyncCommand<object>(SaveProgress);
            SectionNavigationCommand = new MvxAsyncCommand<object>(NextSection);
            QuestionNavigationCommand = new MvxAsyncCommand<object>(NextQuestion);
            SwipeCommand = new MvxAsyncCommand<SwipeDirection>(SwipedQuestion);
        }

        #endregion

        #region Private Fields

        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// The section being shown. Navigation replaces it with a fresh mapped copy, and
        /// GoToAttachments passes it on to the attachments screen.
        /// </summary>
        private SectionPresentationModel SelectedSection;

        /// <summary>
        /// The claim the section belongs to. When it is null, navigation past the first or last
        /// section goes through the menu instead of the claim list.
        /// </summary>
        private ClaimModel _claimModel;

        /// <summary>
        /// Translated text for the saved toast, loaded in ViewAppearing and shown only when
        /// SaveProgress is called with true.
        /// </summary>
        private string SavedTranslated = string.Empty;

        /// <summary>
        /// The toast most recently shown, kept so ViewDisappeared can dismiss it.
        /// </summary>
        private IDisposable _toast;

        private bool _actionBarTimerInit;

        private bool _actionBarTimerCompleted;
        private bool tabletMode;

        private bool desktop;
        private QuestionPresentationModel selectedQuestion;
        private bool scrollBack;
        private bool scrollBackToItem;
        private ObservableCollection<QuestionPresentationModel> questionList = new ObservableCollection<QuestionPresentationModel>();

        #endregion

        #region Commands

        /// <summary>
        /// Only a SectionPresentationModel argument sets up the section, the display mode and the
        /// claim. The claim saved in shared variables wins over the section's own SelectedClaim.
        /// </summary>
        public override void Prepare(BaseModel parameter)
        {
            if (parameter is SectionPresentationModel section)
            {
                SelectedSection = null;
                SelectedSection = section;
                SelectedQuestion = section.SelectedQuestion;
                TabletMode = Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop;
                Desktop = Device.Idiom == TargetIdiom.Desktop;
                var claimModel = _sharedVariables.GetSelectedClaim();
                if (claimModel == null)
                {
                    _claimModel = section.SelectedClaim;
                }
                else
                {
                    _claimModel = claimModel;
                }
            }

            // Both arrows use the same command, section navigation on tablet or desktop and
            // question navigation on phones. The parameter gives the direction: false goes back
            // and true goes forward.
            var previous = new CommandButton()
            {
                Location = LocationEnum.Left,
                Icon = FontAwesomeIcon.AngleLeft,
                Command = TabletMode ? SectionNavigationCommand : QuestionNavigationCommand,
                CommandParameter = false
            };
            var next = new CommandButton()
            {
                Location = LocationEnum.Right,
                Icon = FontAwesomeIcon.AngleRight,
                Command = TabletMode ? SectionNavigationCommand : QuestionNavigationCommand,
                CommandParameter = true
            };
            BottomButtons = new ObservableCollection<CommandButton>
            {
                previous,
                new CommandButton()
                {
                    Location = LocationEnum.MidLeft,
                    Icon = FontAwesomeIcon.Save,
                    Command = SaveCommand,
                    CommandParameter = true
                },
                new CommandButton()
                {
                    Location = LocationEnum.Center,
                    Icon = FontAwesomeIcon.Plus,
                    Disabled = true
                },
                new CommandButton()
                {
                    Location = LocationEnum.MidRight,
                    Icon = FontAwesomeIcon.Submit,
                    Command = SubmitCommand,
                },
                next
            };
        }

        /// <summary>
        /// Runs as async void, so the loading dialog must be hidden on every path out, including
        /// the early return.
        /// </summary>
        public override async void ViewAppearing()
        {
            base.ViewAppearing();
            UserDialogs.Instance.ShowLoading(WorkingTranslated);
            if (Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
            {
                _sharedVariables.SetSelectedSection(null);
            }

            SelectedJob = _sharedVariables.GetSelectedJob();
            // Without a job or section there is nothing to show, so it logs the error and closes
            // the loading dialog.
            if (SelectedJob is null || SelectedSection is null)
            {
                Log.Error("Failed getting the selected job");
                UserDialogs.Instance.HideLoading();
                return;
            }

            // After this await with ConfigureAwait(false) the method may continue off the UI
            // thread, so the list rebuild below is sent to the main thread.
            SavedTranslated = await _translationService.GetString("ProgressSaved", "Successfully saved")
                .ConfigureAwait(false);

            // The toast starts with an empty message. Each caller sets Message before showing it.
            SuccessToast = new Acr.UserDialogs.ToastConfig(string.Empty);
            SuccessToast.SetBackgroundColor(ColorConstants.ToastSuccess);
            SuccessToast.Position = ToastPosition.Top;
            Device.BeginInvokeOnMainThread(async () =>
            {
                await UpdateUi();
            });
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Rebuilds the list from SelectedSection.Questions. Every question first gets its commands
        /// and translated dropdown title, then the list is swapped for a new collection and the
        /// selection is restored from the section.
        /// </summary>
        private async Task UpdateUi()
        {
            if (SelectedSection is null)
            {
                await Task.WhenAll();
                return;
            }

            if (SelectedSection.Questions != null)
            {
                SelectedQuestion = null;
                foreach (QuestionPresentationModel question in SelectedSection.Questions)
                {
                    await CreateQuestionPresentation(question);
                }

                // Empties the old collection item by item before a new collection replaces it, so
                // views bound to the old instance see it cleared.
                while (QuestionList.Count > 0)
                {
                    QuestionList.RemoveAt(0);
                }

                QuestionList = new ObservableCollection<QuestionPresentationModel>(SelectedSection.Questions);
                // The last row gets HasLine false, so no separator shows after the final question.
                QuestionList[QuestionList.Count - 1].HasLine = false;
                SelectedQuestion = SelectedSection.SelectedQuestion;

                if (TabletMode == false)
                {
                    // Flipping the flag gives a property change on every rebuild, which the phone
                    // view can use as a scroll trigger.
                    ScrollBack = !ScrollBack;
                }
                else
                {
                    ScrollBackToItem = true;
                    //To Allow Multiple Clicks
                    SelectedQuestion = null;
                };
            }
        }

        /// <summary>
        /// Unless ShouldSave was turned off, leaving the screen saves in the background. Passing
        /// false when the menu's current screen is JobsViewModel skips both the toast and
        /// validation, and null runs validation without a toast.
        /// </summary>
        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            if (ShouldSave)
            {
                if (MenuViewModel.CurrentViewModel == "JobsViewModel")
                {
                    Task.Run(async () => await SaveProgress(false));
                }
                else
                {
                    Task.Run(async () => await SaveProgress(null));
                }
            }

            // Resets the flag so the next disappearance saves again.
            ShouldSave = true;
            _toast?.Dispose();
        }

        /// <summary>
        /// Wires one question row to this view model. Its Pass, Fail and Let commands use the same
        /// handlers as the page commands, and its camera button opens the attachments for this
        /// question.
        /// </summary>
        private async Task CreateQuestionPresentation(QuestionPresentationModel question)
        {
            question.PassCommand = new MvxAsyncCommand<QuestionPresentationModel>(PassQuestion);
            question.FailCommand = new MvxAsyncCommand<QuestionPresentationModel>(FailQuestion);
            question.LetCommand = new MvxAsyncCommand<QuestionPresentationModel>(LetQuestion);
            // The badge shows the attachment count only when it is above zero. A count of 2 shows
            // "2", and 0 shows nothing.
            question.AttachmentsIcon = new CommandButton()
            {
                Command = new MvxAsyncCommand<object>(GoToAttachments),
                CommandParameter = question,
                Icon = FontAwesomeIcon.Camera,
                Value = question.AttachmentsCount.Value > 0 ? question.AttachmentsCount.Value.ToString() : string.Empty
            };

            // Looks up the localised title, using the current title as the fallback text.
            question.DropdownTitle = await _translationService.GetString(question.DropdownLocalisationKey,question.DropdownTitle).ConfigureAwait(false);

            if (question.DropdownVisible)
            {
                // Selects the option whose Key matches the stored value. FindIndex gives -1 when
                // nothing matches or when the value or its key is null.
                question.DropdownSelectedIndex = question.DropdownOptions.FindIndex(x => x.Key == question.DropdownValue?.Value?.Key);
            }
        }
        #endregion

        #region Fields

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
        /// Setting this to true starts a background save with false, so no toast appears and
        /// validation is skipped. It raises no property change.
        /// </summary>
        public bool ActionBarTimerCompleted
        {
            get => _actionBarTimerCompleted;
            set
            {
                _actionBarTimerCompleted = value;
                if (value)
                {
                    Task.Run(async () => await SaveCommand.ExecuteAsync(false)).ConfigureAwait(false);
                }
            }
        }

        public bool TabletMode
        {
            get => tabletMode;
            set
            {
                tabletMode = value;
                RaisePropertyChanged(() => TabletMode);
            }
        }

        public bool Desktop
        {
            get => desktop;
            set
            {
                desktop = value;
                RaisePropertyChanged(() => Desktop);
            }
        }

        public IMvxAsyncCommand<QuestionPresentationModel> FailCommand { get; private set; }
        public IMvxAsyncCommand<QuestionPresentationModel> PassCommand { get; private set; }
        public IMvxAsyncCommand<QuestionPresentationModel> LetCommand { get; private set; }
        public IMvxAsyncCommand<object> SaveCommand { get; private set; }
        public IMvxAsyncCommand<object> SectionNavigationCommand { get; private set; }
        public IMvxAsyncCommand<object> QuestionNavigationCommand { get; private set; }
        public IMvxAsyncCommand<SwipeDirection> SwipeCommand { get; private set; }

        public ObservableCollection<QuestionPresentationModel> QuestionList
        {
            get => questionList;
            set
            {
                questionList = value;
                RaisePropertyChanged(() => QuestionList);
            }
        }

        public QuestionPresentationModel SelectedQuestion
        {
            get => selectedQuestion;
            set
            {
                selectedQuestion = value;
                RaisePropertyChanged(() => SelectedQuestion);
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

        public bool ScrollBackToItem
        {
            get => scrollBackToItem;
            set
            {
                scrollBackToItem = value;
                RaisePropertyChanged(() => ScrollBackToItem);
            }
        }
        #endregion

        #region Private Methods

        #region Question changes

        /// <summary>
        /// On tablet the row passed in is looked up again in QuestionList by Number. On phones the
        /// currently selected question is used and the argument only has to be non-null.
        /// </summary>
        private async Task FailQuestion(QuestionPresentationModel selectedQuestion)
        {
            if (selectedQuestion is null)
                return;
            

            UserDialogs.Instance.ShowLoading(WorkingTranslated);
            QuestionPresentationModel question = TabletMode ? QuestionList.FirstOrDefault(q => q.Number == selectedQuestion.Number) : SelectedQuestion;
            // Tapping Fail on a question that is already failed only reselects it on tablet, and
            // nothing is saved.
            if (question.FailedVisibility && question.Answered.Value)
            {
                if (TabletMode)
                {
                    SelectedQuestion = question;
                }

                UserDialogs.Instance.HideLoading();
                return;
            }

            // Records the answer as the string "Fail", shows only the failed state and highlights
            // only the Fail button, then saves with null so validation runs without a toast.
            question.Answered.Value = true;
            question.Passed.Value = "Fail";
            question.FailedVisibility = true;
            question.PassedVisibility = false;
            question.LetVisibility = false;
            question.PassButtonColor = Color.LightGray;
            question.FailButtonColor = Color.FromHex("#FFC9302C");
            question.LetButtonColor = Color.LightGray;

            if (TabletMode)
            {
                SelectedQuestion = question;
            }
                await SaveProgress(null);

            UserDialogs.Instance.HideLoading();
        }


        /// <summary>
        /// Works the same way as FailQuestion but records "Pass". Tapping Pass again on a passed
        /// question returns without saving.
        /// </summary>
        private async Task PassQuestion(QuestionPresentationModel selectedQuestion)
        {
            if(selectedQuestion is null)
                return;
            UserDialogs.Instance.ShowLoading(WorkingTranslated);
            QuestionPresentationModel question = TabletMode ? QuestionList.FirstOrDefault(q => q.Number == selectedQuestion.Number) : SelectedQuestion;
            if (question.PassedVisibility && question.Answered.Value)
            {
                if (TabletMode)
                {
                    SelectedQuestion = question;
                }

                UserDialogs.Instance.HideLoading();
                return;
            }

            question.Answered.Value = true;
            question.Passed.Value = "Pass";
            question.FailedVisibility = false;
            question.PassedVisibility = true;
            question.LetVisibility = false;
            question.PassButtonColor = Color.FromHex("#FF449D44");
            question.FailButtonColor = Color.LightGray;
            question.LetButtonColor = Color.LightGray;
            if (TabletMode)
            {
                SelectedQuestion = question;
            }

            await SaveProgress(null);

            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Works the same way as FailQuestion but records "Let" and uses the orange Let highlight.
        /// </summary>
        private async Task LetQuestion(QuestionPresentationModel selectedQuestion)
        {
            if(selectedQuestion is null)
                return;
            UserDialogs.Instance.ShowLoading(WorkingTranslated);
            QuestionPresentationModel question = TabletMode ? QuestionList.FirstOrDefault(q => q.Number == selectedQuestion.Number) : SelectedQuestion;
            if (question.LetVisibility && question.Answered.Value)
            {
                if (TabletMode)
                {
                    SelectedQuestion = question;
                }

                UserDialogs.Instance.HideLoading();
                return;
            }

            question.Answered.Value = true;
            question.Passed.Value = "Let";
            question.FailedVisibility = false;
            question.PassedVisibility = false;
            question.LetVisibility = true;
            question.PassButtonColor = Color.LightGray;
            question.FailButtonColor = Color.LightGray;
            question.LetButtonColor = Color.FromHex("#e86100");
            if (TabletMode)
            {
                SelectedQuestion = question;
            }

            await SaveProgress(null);
            UserDialogs.Instance.HideLoading();
        }

        #region diff tablet changes
        /// <summary>
        /// Fills a question with a complete Pass answer without any UI or saving. It uses
        /// placeholder text built from the number, so question 3 gets "3 Comment" and "3
        /// Information", and it clears the failure reason and action plan.
        /// </summary>
        public static Task<QuestionPresentationModel> PassMultipleQuestion(QuestionPresentationModel selectedQuestion, int attachmentCount = 0)
        {
            selectedQuestion.Answered.Value = true;
            selectedQuestion.Passed.Value = "Pass";
            selectedQuestion.FailedVisibility = false;
            selectedQuestion.PassedVisibility = true;
            selectedQuestion.PassButtonColor = Color.FromHex("#FF449D44");
            selectedQuestion.FailButtonColor = Color.LightGray;
            selectedQuestion.LetButtonColor = Color.LightGray;
            selectedQuestion.AttachmentsCount.Value = attachmentCount;


            selectedQuestion.Comments.Value = $"{selectedQuestion.Number} Comment";
            selectedQuestion.Information.Value = $"{selectedQuestion.Number} Information";
            selectedQuestion.ReasonForFailure.Value = string.Empty;
            selectedQuestion.ActionPlan.Value = string.Empty;

            // A passed question's dropdown is set to -1, which leaves no option selected.
            if (selectedQuestion.DropdownVisible)
            {
                selectedQuestion.DropdownSelectedIndex = -1;
            }

            // Runs synchronously and hands back the same instance it changed, already wrapped in a
            // completed task.
            return Task.FromResult(selectedQuestion);
        }
        
        /// <summary>
        /// The Fail counterpart of PassMultipleQuestion. Question 3 gets "3 Failed" and "3 Action
        /// Plan", and its comments and information are cleared.
        /// </summary>
        public static Task<QuestionPresentationModel> FailMultipleQuestion(QuestionPresentationModel selectedQuestion, int attachmentCount = 0)
        {
            selectedQuestion.Answered.Value = true;
            selectedQuestion.Passed.Value = "Fail";
            selectedQuestion.FailedVisibility = true;
            selectedQuestion.PassedVisibility = false;
            selectedQuestion.PassButtonColor = Color.LightGray;
            selectedQuestion.FailButtonColor = Color.FromHex("#FFC9302C");
            selectedQuestion.LetButtonColor = Color.LightGray;
            selectedQuestion.AttachmentsCount.Value = attachmentCount;


            selectedQuestion.ReasonForFailure.Value = $"{selectedQuestion.Number} Failed";
            selectedQuestion.ActionPlan.Value = $"{selectedQuestion.Number} Action Plan";

            selectedQuestion.Comments.Value = string.Empty;
            selectedQuestion.Information.Value = string.Empty;

            if (selectedQuestion.DropdownVisible)
            {
                // A failed question's dropdown selects its last option. With 4 options the index
                // becomes 3.
                selectedQuestion.DropdownSelectedIndex = selectedQuestion.DropdownOptions.Count - 1;
            }

            return Task.FromResult(selectedQuestion);

        }
        #endregion
        #endregion

        #region Navigation

        /// <summary>
        /// Used on tablet and desktop. It saves first and then tries the neighbouring section with
        /// questions in the direction given by args, where true means forward. If no such section
        /// exists, it leaves the screen.
        /// </summary>
        private async Task NextSection(object args)
        {
            UserDialogs.Instance.ShowLoading(WorkingTranslated);
            try
            {
                await SaveProgress(null);

                // Clears SelectedSection before assigning the new one, so bindings see a change
                // even when the mapped section compares equal.
                SectionPresentationModel section = GetSection(args);
                SelectedSection = null;
                if (section != null)
                {
                    SelectedSection = section;
                    await UpdateUi();
                    UserDialogs.Instance.HideLoading();
                    if (SelectedSection != null)
                    {
                        SuccessToast.Message = SelectedSection.Number + ". " + SelectedSection.Name;
                        _toast = UserDialogs.Instance.Toast(SuccessToast);
                    }

                    return;
                }

                if (_claimModel != null)
                {
                    // Going forward moves to the next claim in the job and opens its checklist
                    // with a toast giving the claim number. On the last claim it opens the summary
                    // only when the menu's next screen is SummaryViewModel.
                    if ((bool)args)
                    {
                        List<ClaimModel> claims = SelectedJob.Claims;
                        int claimIndex = claims.IndexOf(_claimModel);
                        if (claimIndex < claims.Count - 1)
                        {
                            ClaimModel nextClaim = claims[claimIndex + 1];
                            _sharedVariables.SetSelectedClaim(nextClaim);
                            string claimNumberTranslated = await _translationService.GetString("ClaimNumber", "Claim Number").ConfigureAwait(false);
                            SuccessToast.Message = $"{claimNumberTranslated}: {nextClaim.ClaimNumber}";
                            await _navigationService.Navigate<ChecklistViewModel, BaseModel>(nextClaim).ConfigureAwait(false);
                            _toast = UserDialogs.Instance.Toast(SuccessToast);
                        }
                        else if (MenuViewModel.NextViewModel == "SummaryViewModel")
                        {
                            await _navigationService.Navigate<SummaryViewModel, BaseModel>(_claimModel).ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        // Going back from the first section returns to the checklist of the
                        // current claim.
                        await _navigationService.Navigate<ChecklistViewModel, BaseModel>(_claimModel).ConfigureAwait(false);
                    }

                    UserDialogs.Instance.HideLoading();
                    return;
                }

                // With no claim, the menu decides where to go: its next screen when going forward,
                // the checklist when going back.
                if ((bool)args)
                {
                    await MenuViewModel.NavigateCommand.ExecuteAsync(MenuViewModel.NextViewModel);
                }
                else
                {
                    await MenuViewModel.NavigateCommand.ExecuteAsync("ChecklistViewModel");
                }

                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                Log.Fatal(ex, "NextSection");
            }
        }

        /// <summary>
        /// Used on phones. It moves one question forward when args is true or back when it is
        /// false, and crosses into the neighbouring section when it is already at either end.
        /// </summary>
        private async Task NextQuestion(object args)
        {
            int index;
            if (SelectedSection is null || SelectedSection.Questions is null)
                return;
            // Finds the current question by Number. When no question matches, it returns before
            // the loading dialog is shown.
            index = SelectedSection.Questions.FindIndex(x => x.Number == SelectedQuestion.Number);

            if (index < 0)
                return;
            UserDialogs.Instance.ShowLoading(WorkingTranslated);
            await SaveProgress(null);

            // The && operators bind before ||. With 5 questions, index 4 going forward (5 <= 5) or
            // index 0 going back hits a section boundary, and any other index just steps within
            // the section.
            if ((bool)args && SelectedSection.Questions.Count <= index + 1 || !(bool)args && index == 0)
            {
                SectionPresentationModel section = GetSection(args);
                if (section != null)
                {
                    SelectedSection = null;
                    SelectedSection = section;
                    // Entering a section forward starts at its first question, and entering it
                    // backward starts at its last.
                    SelectedSection.SelectedQuestion = (bool)args ? SelectedSection.Questions[0] : SelectedSection.Questions[SelectedSection.Questions.Count - 1];

                    await UpdateUi();
                    UserDialogs.Instance.HideLoading();
                    SuccessToast.Message = SelectedSection.Number + ". " + SelectedSection.Name;
                    _toast = UserDialogs.Instance.Toast(SuccessToast);
                }
                else
                {
                    // With no neighbouring section, it leaves through the menu: its next screen
                    // going forward, the checklist going back.
                    string viewModelToNavigateTo = (bool)args ? MenuViewModel.NextViewModel : "ChecklistViewModel";
                    UserDialogs.Instance.HideLoading();
                    await MenuViewModel.NavigateCommand.ExecuteAsync(viewModelToNavigateTo);
                }

                return;
            }

            // Index 2 becomes 3 going forward and 1 going back. UpdateUi then shows the section's
            // new SelectedQuestion.
            int newQuestionIndex = (bool)args ? index + 1 : index - 1;
            SelectedSection.SelectedQuestion = SelectedSection.Questions[newQuestionIndex];
            await UpdateUi();
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Writes the answers back to the job, the whole section on tablet and the current question
        /// on phones. With true it shows the saved toast and then validates, with false it does
        /// neither, and with null or any other value it validates without a toast.
        /// </summary>
        private async Task SaveProgress(object arg)
        {
            try
            {
                if (TabletMode)
                    await UpdateSection(SelectedSection);
                else
                    await UpdateQuestion(SelectedSection);

                if (arg is bool && (bool)arg)
                {
                    SuccessToast.Position = ToastPosition.Bottom;
                    SuccessToast.Message = SavedTranslated;
                    SuccessToast.Position = ToastPosition.Top;
                    _toast = UserDialogs.Instance.Toast(SuccessToast);
                }

                // Validation is skipped only when the argument is exactly false.
                if (!(arg is bool && (bool)arg == false))
                {
                    await RunValidation(null);
                }
            }
            catch(Exception ex)
            {
                Log.Fatal(ex, "SaveProgress");
            }
        }


        #endregion

        /// <summary>
        /// Returns a fresh mapped copy of the next (args true) or previous section, skipping
        /// sections that have no questions. It returns null when there is no such section or no job
        /// data, or when an exception is logged.
        /// </summary>
        private SectionPresentationModel GetSection(object args)
        {
            try
            {
                // && binds before ||, so it gives up with no job, with no claims and no job
                // sections, or with claims present but both lists empty.
                if (SelectedJob is null || SelectedJob.Claims is null && SelectedJob.Sections.Count <= 0 || SelectedJob.Claims != null && SelectedJob.Sections.Count <= 0 && SelectedJob.Claims.Count <= 0)
                {
                    return null;
                }
                // When the job has no sections of its own but has claims, the sections come from
                // the claim chosen in shared variables.
                if (SelectedJob.Claims != null && SelectedJob.Sections.Count <= 0 && SelectedJob.Claims.Count > 0)
                {
                    var currentSelectedClaim = _sharedVariables.GetSelectedClaim();
                    int claimIndex = SelectedJob.Claims.FindIndex(x => x.Id == currentSelectedClaim.Id);
                    int sectionIndex = SelectedJob.Claims[claimIndex].Sections.FindIndex(x => x.Number == SelectedSection.Number);
                    if (sectionIndex < 0)
                    {
                        return null;
                    }

                    if ((bool)args)
                    {
                        // Skips empty sections going forward. For sections [A, B(empty), C]
                        // starting at A (index 0), B moves the index to 1, so C at index 2 is
                        // returned.
                        while (SelectedJob.Claims[claimIndex].Sections.Count > sectionIndex + 1 && (SelectedJob.Claims[claimIndex].Sections[sectionIndex + 1].Questions is null || SelectedJob.Claims[claimIndex].Sections[sectionIndex + 1].Questions.Count == 0))
                        {
                            sectionIndex++;
                        }

                        if (SelectedJob.Claims[claimIndex].Sections.Count <= sectionIndex + 1)
                        {
                            return null;
                        }

                        return _mapper.Map<SectionPresentationModel>(SelectedJob.Claims[claimIndex].Sections[sectionIndex + 1]);
                    }

                    // Skips empty sections going backward. From C at index 2, the empty B moves
                    // the index to 1, so A at index 0 is returned.
                    while (sectionIndex - 1 >= 0 && (SelectedJob.Claims[claimIndex].Sections[sectionIndex - 1].Questions is null || SelectedJob.Claims[claimIndex].Sections[sectionIndex - 1].Questions.Count == 0))//Must have questions to display
                    {
                        sectionIndex--;
                    }

                    // Returns null when the current section is first, or when every earlier
                    // section is empty.
                    if (sectionIndex <= 0)
                    {
                        return null;
                    }

                    return _mapper.Map<SectionPresentationModel>(SelectedJob.Claims[claimIndex].Sections[sectionIndex - 1]);
                }

                // When the job has sections of its own, the same forward and backward search runs
                // over them.
                int sectionIndex2 = SelectedJob.Sections.FindIndex(x => x.Number == SelectedSection.Number);
                if (sectionIndex2 < 0)
                {
                    return null;
                }

                if ((bool)args)
                {
                    while (SelectedJob.Sections.Count > sectionIndex2 + 1 && (SelectedJob.Sections[sectionIndex2 + 1].Questions is null || SelectedJob.Sections[sectionIndex2 + 1].Questions.Count == 0))
                    {
                        sectionIndex2++;
                    }

                    if (SelectedJob.Sections.Count <= sectionIndex2 + 1)
                    {
                        return null;
                    }

                    return _mapper.Map<SectionPresentationModel>(SelectedJob.Sections[sectionIndex2 + 1]);
                }

                while (sectionIndex2 - 1 >= 0 && (SelectedJob.Sections[sectionIndex2 - 1].Questions is null || SelectedJob.Sections[sectionIndex2 - 1].Questions.Count == 0))
                {
                    sectionIndex2--;
                }

                if (sectionIndex2 <= 0)
                {
                    return null;
                }

                return _mapper.Map<SectionPresentationModel>(SelectedJob.Sections[sectionIndex2 - 1]);
            }
            catch (Exception ex)
            {
                Log.Fatal(ex, "GetSection");
            }

            return null;
        }

        /// <summary>
        /// Swipes do nothing on desktop. A right swipe goes back (false) and a left swipe goes
        /// forward (true), using the same command the arrow buttons use in the current mode.
        /// </summary>
        private async Task SwipedQuestion(SwipeDirection arg)
        {
            if (Desktop)
                return;
            switch (arg)
            {
                case SwipeDirection.Right:
                    if (TabletMode)
                    {
                        await SectionNavigationCommand?.ExecuteAsync(false);
                    }
                    else
                    {
                        await QuestionNavigationCommand?.ExecuteAsync(false);
                    }

                    break;
                case SwipeDirection.Left:
                    if (TabletMode)
                    {
                        await SectionNavigationCommand?.ExecuteAsync(true);
                    }
                    else
                    {
                        await QuestionNavigationCommand?.ExecuteAsync(true);
                    }

                    break;
            }
        }

        /// <summary>
        /// Marks the tapped question as the section's selection, setting null first so the change
        /// registers even for the same question, then opens attachments with the whole section.
        /// </summary>
        private async Task GoToAttachments(object arg)
        {
            if (!(arg is QuestionPresentationModel question))
            {
                return;
            }

            SelectedSection.SelectedQuestion = null;
            SelectedSection.SelectedQuestion = question;

            await _navigationService.Navigate<AttachmentsViewModel, BaseModel>(SelectedSection)
                .ConfigureAwait(false);
        }
        #endregion
    }
}
