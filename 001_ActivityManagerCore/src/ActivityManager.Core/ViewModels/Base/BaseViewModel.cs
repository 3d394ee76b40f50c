/*
 * Base of the app's view models: it resolves the API, shared-variables, translation and mapping
 * services from the container. It holds the client configuration, the selected job, and the action
 * and footer buttons for binding. SelectedJob is read lazily from the shared variables and cached.
 * ServerSave pushes that job as a partial save on the thread pool and records the task and its
 * cancellation source in the shared variables. Validate checks a job's profile fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using ActivityManager.Core.API.APIService;
using ActivityManager.Core.InternalServices;
using ActivityManager.Core.InternalServices.Shared;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.ClientService;
using ActivityManager.Core.Models.CommandBinding;
using ActivityManager.Core.Models.Job;
using Acr.UserDialogs;
using AutoMapper;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Serilog;
using Xamarin.Forms;

namespace ActivityManager.Core.ViewModels.Base
{
    /// <summary>The base of the app's pages: the services, the client's configuration and the action bar and footer buttons.</summary>
    public class BaseViewModel : MvxViewModel<BaseModel, BaseModel>
    {
        protected readonly IAPIService _apiService;
        protected readonly ISharedVariables _sharedVariables;
        protected readonly ITranslationService _translationService;
        protected readonly IMapper _mapper;

        private ClientConfiguration clientConfig;
        private JobModel selectedJob;
        private ObservableCollection<CommandButton> actionButtons;
        private ObservableCollection<CommandButton> bottomButtons;

        public BaseViewModel()
        {
            // TryResolve leaves a service null when it is not registered, which is why the members
            // below guard _apiService and _sharedVariables against null.
            Mvx.TryResolve(out _apiService);
            Mvx.TryResolve(out _sharedVariables);
            Mvx.TryResolve(out _translationService);
            Mvx.TryResolve(out _mapper);
            // Copied once at construction, so later changes in the shared variables are not seen
            // unless ClientConfig is set.
            clientConfig = _sharedVariables?.ClientConfig;
        }

        public string WorkingTranslated { get; set; } = "Working...";

        internal string JobSubmitted = string.Empty;

        /// <summary>Whether leaving the page should save the job.</summary>
        public bool ShouldSave { get; set; } = true;

        public ToastConfig SuccessToast { get; set; } = new ToastConfig(string.Empty);
        public ToastConfig FailToast { get; set; } = new ToastConfig(string.Empty);
        public ToastConfig InfoToast { get; set; } = new ToastConfig(string.Empty);

        public IMvxAsyncCommand<object> SyncCommand { get; protected set; }

        public Color CompletedButtonColor { get; set; } = Color.Gray;
        public Color NoDueColor { get; set; } = Color.Black;
        public Color EnabledLabelColor { get; set; } = Color.Black;

        /// <summary>The job the user has open.</summary>
        public JobModel SelectedJob
        {
            // Fetched from the shared variables only while the field is null; setting null makes
            // the next read fetch again.
            get => selectedJob ?? (selectedJob = _sharedVariables?.GetSelectedJob());
            set => selectedJob = value;
        }

        /// <summary>Sends the open job to the server as a partial save, in the background.</summary>
        protected Task ServerSave(string calledFrom)
        {
            var job = SelectedJob;
            if (job == null || _apiService == null)
                return Task.CompletedTask;

            // Each call replaces the stored source and task, so only the latest save can be
            // cancelled or awaited through the shared variables.
            var cancellation = new CancellationTokenSource();
            _sharedVariables.ServerSaveCancellationSource = cancellation;
            // The token stops the run only if it is cancelled before the work starts, because the
            // push itself receives no token.
            _sharedVariables.ServerSaveTask = Task.Run(async () =>
            {
                _sharedVariables.SetIsServerSaving(true, calledFrom);
                try
                {
                    // The partial flag is set only for the push and is reset in finally, so it is
                    // cleared even when the push throws.
                    job.PartialSave = true;
                    // LastSent moves only on a successful push; push errors are logged and
                    // swallowed, so they do not fault the returned task.
                    if (await _apiService.PushToServer(job))
                        job.LastSent = DateTime.UtcNow;
                }
                catch (Exception e)
                {
                    Log.Error("ServerSave from {0} failed: {1}", calledFrom, e.Message);
                }
                finally
                {
                    job.PartialSave = false;
                    _sharedVariables.SetIsServerSaving(false, calledFrom);
                }
            }, cancellation.Token);
            return _sharedVariables.ServerSaveTask;
        }

        /// <summary>The job's profile fields that are required and empty, or numeric and not a number.</summary>
        public static List<string> Validate(JobModel job, string isRequiredText, string needsToBeNumericalText, IMapper mapper)
        {
            var errors = new List<string>();
            if (job?.ProfileData == null)
                return errors;

            foreach (var field in job.ProfileData)
            {
                // Values are turned into text with the invariant culture, e.g. 1.5 becomes "1.5",
                // so the parse below reads the same text under any device culture.
                string value = field.Value == null ? string.Empty : Convert.ToString((object)field.Value, CultureInfo.InvariantCulture);
                // A required blank field reports only the required message, and the numeric check
                // runs only on non-blank values; the type match ignores case, and NumberStyles.Any
                // also accepts text such as "1,000" or "1e3".
                if (field.Required && string.IsNullOrWhiteSpace(value))
                    errors.Add($"{field.Title} {isRequiredText}");
                else if (string.Equals(field.Type, "numeric", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrWhiteSpace(value)
                    && !double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out _))
                    errors.Add($"{field.Title} {needsToBeNumericalText}");
            }
            return errors;
        }

        public ClientConfiguration ClientConfig
        {
            get => clientConfig;
            set
            {
                clientConfig = value;
                RaisePropertyChanged(() => ClientConfig);
            }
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

        public ObservableCollection<CommandButton> BottomButtons
        {
            get => bottomButtons;
            set
            {
                bottomButtons = value;
                RaisePropertyChanged(() => BottomButtons);
            }
        }

        /// <summary>
        /// Ignores the parameter; derived pages override it to take their navigation argument.
        /// </summary>
        public override void Prepare(BaseModel parameter)
        {
        }
    }
}
