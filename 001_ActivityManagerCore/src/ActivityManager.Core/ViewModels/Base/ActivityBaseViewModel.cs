/*
 * Gives job pages a submit command. Submit checks the selected job's profile fields, then marks
 * the job complete, stores it and queues it. It then clears the selection, opens the task list and
 * shows a success toast. Initialize loads the translated save and working texts, which keep their
 * English defaults until it completes.
 */
using System.Threading.Tasks;
using ActivityManager.Core.Constants;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace ActivityManager.Core.ViewModels.Base
{
    /// <summary>The base of an activity job's pages: saving the job and submitting it.</summary>
    public class ActivityBaseViewModel : BaseViewModel
    {
        protected readonly IMvxNavigationService _navigationService;

        internal string PageSavedTranslated = "Page saved";
        internal string ErrorSavingPageTranslated = "Error saving page";

        public ActivityBaseViewModel()
        {
            // Stays null if no navigation service is registered in the container.
            Mvx.TryResolve(out _navigationService);
            SubmitCommand = new MvxAsyncCommand<object>(Submit);
        }

        public IMvxAsyncCommand<object> SubmitCommand { get; private set; }

        public override async Task Initialize()
        {
            await base.Initialize();
            PageSavedTranslated = await _translationService.GetString("PageSaved", PageSavedTranslated).ConfigureAwait(false);
            ErrorSavingPageTranslated = await _translationService.GetString("ErrorSavingPage", ErrorSavingPageTranslated).ConfigureAwait(false);
            WorkingTranslated = await _translationService.GetString("Working", WorkingTranslated).ConfigureAwait(false);
        }

        /// <summary>Marks the activity job complete, queues it for the server and goes back to the tasks.</summary>
        private async Task Submit(object arg)
        {
            var job = SelectedJob;
            if (job == null)
                return;

            var isRequired = await _translationService.GetString("IsRequired", "is required").ConfigureAwait(false);
            var needsToBeNumerical = await _translationService.GetString("NeedsToBeNumerical", "needs to be numerical").ConfigureAwait(false);
            var errors = Validate(job, isRequired, needsToBeNumerical, _mapper);
            // Any failing field blocks submission, and all the messages are shown together, one
            // per line.
            if (errors.Count > 0)
            {
                UserDialogs.Instance.Alert(string.Join(System.Environment.NewLine, errors));
                return;
            }

            // Turns off the leave-page save, since the job is being submitted.
            ShouldSave = false;
            job.IsComplete = true;
            job.Pushed = System.DateTime.UtcNow;
            // The job is updated before it is queued; the selection is then cleared both in memory
            // and in the shared variables.
            await _sharedVariables.UpdateJob(job);
            await _sharedVariables.AddToPendingQueue(job);
            SelectedJob = null;
            await _sharedVariables.SetSelectedJob(string.Empty);

            await MenuViewModel.TasksCommand.ExecuteAsync(nameof(JobsViewModel));

            JobSubmitted = await _translationService.GetString("TaskSubmitted", "Task submitted").ConfigureAwait(false);
            UserDialogs.Instance.Toast(new ToastConfig(JobSubmitted) { BackgroundColor = ColorConstants.ToastSuccess, Position = ToastPosition.Bottom });
        }
    }
}
