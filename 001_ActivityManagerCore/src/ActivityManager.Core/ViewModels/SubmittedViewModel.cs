/*
 * Shows the completed (submitted) jobs and lets the user re-submit or delete them. When the view
 * appears it loads translated texts, then goes through ProcessTasks. Online, ProcessTasks pushes
 * pending jobs to the server behind a progress dialog and then reloads the list; offline, it
 * reloads the list straight away. Reloading maps complete jobs into list rows and gives each row
 * chart data and per-row commands, and each of those commands ends by running ProcessTasks again.
 * The fields Alert, Progress and _fullSync carry state between these steps, so Alert must be set
 * before any online check runs.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ActivityManager.Core.Constants;
using ActivityManager.Core.InternalServices.Shared;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.CommandBinding;
using ActivityManager.Core.Models.Job;
using ActivityManager.Core.ViewModels.Base;
using AnyForms.Data.Models.V3;
using AutoMapper;
using Microcharts;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Newtonsoft.Json;
using Serilog;
using System.Collections.Generic;
using Acr.UserDialogs;
using JobModel = ActivityManager.Core.Models.Job.JobModel;

namespace ActivityManager.Core.ViewModels
{
    public class SubmittedViewModel : BaseViewModel
    {

        /// <summary>
        /// Wires the sync command into the bottom bar; the centre plus button has no command and is
        /// created disabled, so only the right-hand button does anything.
        /// </summary>
        public SubmittedViewModel() 
        {
            SyncCommand = new MvxAsyncCommand<object>(Sync);
            BottomButtons = new ObservableCollection<CommandButton>
            {
                new CommandButton
                {
                    Location = LocationEnum.Center,
                    Icon = FontAwesomeIcon.Plus,
                    Disabled = true,
                },
                new CommandButton
                {
                    Command = SyncCommand,
                    Location = LocationEnum.Right,
                    Icon = FontAwesomeIcon.Sync
                }
            };
            
        }

        /// <summary>
        /// These translated texts stay empty until ViewAppearing fills them, so toasts or dialogs
        /// raised before then show blank labels.
        /// </summary>
        private string SendingPendingText = string.Empty;
        private string LoadingText = string.Empty;
        private string YesTranslated = string.Empty;
        private string NoTranslated = string.Empty;
        private string DeviceTranslated = string.Empty;
        private string ServerTranslated = string.Empty;
        private string TaskReSubmitted = string.Empty;
        private string AreYouSureTranslated = string.Empty;
        private string AreYouSureDeleteTranslated = string.Empty;
        private string TaskRemovedTranslated = string.Empty;


        public override async void ViewAppearing()
        {
            
            base.ViewAppearing();
            // The loading overlay opened here is closed in ProcessTasks on both the online and the
            // offline branch.
            UserDialogs.Instance.ShowLoading(WorkingTranslated);
            LoadingText = await _translationService.GetString("LoadingTasks", "Loading Tasks").ConfigureAwait(false);

            SendingPendingText = await _translationService.GetString("SendingCompletedTasksToServer", "Sending completed tasks to server").ConfigureAwait(false);
            // The offline message is not shown here; it is only stored in Alert, which CheckOnline
            // displays whenever it finds no connection.
            string currentlyOffline = await _translationService.GetString("UnableToSendOrReceiveAnyNewTasksAsWereCurrentlyNotOnline", "Unable to send or receive any new tasks, as we're currently not online").ConfigureAwait(false);
           YesTranslated = await _translationService.GetString("Yes", "Yes");
           NoTranslated = await _translationService.GetString("No", "No");
            DeviceTranslated = await _translationService.GetString("Device", "Device").ConfigureAwait(false);
            ServerTranslated = await _translationService.GetString("Server", "Server").ConfigureAwait(false);
            TaskReSubmitted = await _translationService.GetString("TaskReSubmitted", "Task re-submitted").ConfigureAwait(false);
            AreYouSureTranslated = await _translationService.GetString("AreYouSure", "Are you sure?").ConfigureAwait(false);
            AreYouSureDeleteTranslated = await _translationService.GetString("AreYouSureDelete", "Are you sure you want to delete?").ConfigureAwait(false);
            TaskRemovedTranslated = await _translationService.GetString("TaskRemovedFromDevice", "Task removed from device").ConfigureAwait(false);
            // Marks the shared state as being in the job view rather than the audit view.
            _sharedVariables.IsJobView = true;
            _sharedVariables.IsAuditView = false;
            IsSyncing = false;
            // Must be assigned before ProcessTasks, because CheckOnline passes this config to the
            // alert dialog.
            Alert = new AlertConfig
            {
                Message = currentlyOffline,
            };
            
            await ProcessTasks();
        }

        /// <summary>
        /// Each CheckOnline call that finds no connection raises the offline alert, so the offline
        /// path can show it here and again inside UpdateUi.
        /// </summary>
        private async Task ProcessTasks()
        {
            if (await CheckOnline())
            {
                UserDialogs.Instance.HideLoading();
                await PushPullJobs();
            }
            else
            {
                UserDialogs.Instance.HideLoading();
                await UpdateUi();
            }
        }

        /// <summary>
        /// syncButton is true only when the reload follows a push started by the Sync command,
        /// through _fullSync; it is passed on to GetAllJobs.
        /// </summary>
        private async Task UpdateUi(bool syncButton = false)
        {
            var online = await CheckOnline();
            if (online)
            {
                UserDialogs.Instance.ShowLoading(LoadingText);
            }

            var response = await _apiService.GetAllJobs(syncButton);

            // A null response is treated as a failed fetch: a failure toast is shown and the
            // shared job store is overwritten with an empty list.
            if (response == null)
            {
                var toastError= new ToastConfig(await _translationService.GetString("PleaseTryAgain", "Please try again"));
                toastError.SetBackgroundColor(ColorConstants.ToastFail);
                toastError.Position = ToastPosition.Bottom;
                UserDialogs.Instance.Toast(toastError);
                response = new List<JobModel>();
                await _sharedVariables.SetJobs(response);
            }

            // Only jobs flagged IsComplete become rows; for example, 5 fetched jobs with 2
            // complete give 2 rows.
            var data = _mapper.Map<List<JobListModel>>(response.Where(x => x.IsComplete)); 
            if (data != null && data.Count > 0)
            {
                // Rows are ordered by Date ascending, so the earliest job comes first.
                data = data.OrderBy(x => x.Date).ToList();
                
                DisplayedJobs = new ObservableCollection<JobListModel>(data);

                // Rows are filled one at a time, and each awaits two attachment lookups and one
                // role check before the next starts.
                foreach(var job in DisplayedJobs)
                {
                    await CreateJobListModel(job);
                }
            }
            else
            {
                DisplayedJobs = new ObservableCollection<JobListModel>();
            }
            // Drives the empty-state display; true only when no complete job was found or the
            // fetch failed.
            NoSubmittedTasks = DisplayedJobs.Count == 0;
            IsSyncing = false;
            LoadView = true;
            if (online)
            {
                UserDialogs.Instance.HideLoading();
            }
            // Clears the shared selected job with an empty id after each reload.
            await _sharedVariables.SetSelectedJob(string.Empty);
        }

        /// <summary>
        /// Builds a two-bar chart per row: the Server bar counts the attachments returned with the
        /// flag true, and the Device bar those returned with false. For example, 1 and 3
        /// attachments give Server 1 and Device 3.
        /// </summary>
        private async Task CreateJobListModel(JobListModel job) {
            var jobAttachments = await _sharedVariables.GetAttachmentsToBeUploaded(job.JobId.ToString(), false);
            var auditAttachments = await _sharedVariables.GetAttachmentsToBeUploaded(job.JobId.ToString(), true);
            var deviceCount = jobAttachments.Count;
            var serverCount = auditAttachments.Count;
            job.ChartData = new List<ChartEntry>
            {
                new ChartEntry(serverCount)
                {
                    Label = ServerTranslated,
                    ValueLabelColor = SkiaSharp.SKColor.Parse("#3498db"),
                    ValueLabel = serverCount.ToString(),                  
                    Color = SkiaSharp.SKColor.Parse("#3498db"),
                },
                new ChartEntry(deviceCount)
                {
                    Label = DeviceTranslated,
                    ValueLabel = deviceCount.ToString(),
                    ValueLabelColor = SkiaSharp.SKColor.Parse("#b455b6"),
                    Color = SkiaSharp.SKColor.Parse("#b455b6")
                }
                
            };

            // Both submit commands go through ReSubmitJobTask and differ only in the rePush flag
            // they pass.
            job.SubmitCommand = new MvxAsyncCommand<object>(ReSubmitJob);
            job.SubmitAttachmentsCommand = new MvxAsyncCommand<object>(ReSubmitAttachmentsJob);
            job.DeleteCommand = new MvxAsyncCommand<JobListModel>(DeleteJob);
            // The same role is checked again for every row, so the button's visibility is the same
            // on all rows.
            job.SubmitAttachmentsBtnVisible = await _apiService.HasRole("Submitted_ReSubmitAttachments").ConfigureAwait(false);
        }
        
        

        #region PROPS & VARS

        /// <summary>
        /// Alert is set in ViewAppearing and read by CheckOnline. _fullSync carries the sync flag
        /// from PushPullJobs to OnPushedCompleted. Progress is shared by PushPullJobs,
        /// OnPushedCompleted and the progress handler.
        /// </summary>
        private AlertConfig Alert;
        private bool _fullSync;
        private IProgressDialog Progress;
        private JobListModel selectedItem;
        private bool noSubmittedTasks;
        private bool loadView;
        private bool _isSyncing;
        private string actionBarTitle;
        private ObservableCollection<JobListModel> displayedJobs = new ObservableCollection<JobListModel>();

        public JobListModel SelectedItem
        {
            get => selectedItem;
            set
            {
                selectedItem = value;
                RaisePropertyChanged(() => SelectedItem);
            }
        }

        public ObservableCollection<JobListModel> DisplayedJobs
        {
            get => displayedJobs;
            set
            {
                displayedJobs = value;
                RaisePropertyChanged(() => this.DisplayedJobs);
            }
        }
        public bool NoSubmittedTasks
        {
            get => noSubmittedTasks;
            set
            {
                noSubmittedTasks = value;
                RaisePropertyChanged(() => this.NoSubmittedTasks);
            }
        }

        public bool LoadView
        {
            get => loadView;
            set
            {
                loadView = value;
                RaisePropertyChanged(() => this.LoadView);
            }
        }

        public bool IsSyncing
        {
            get => _isSyncing;
            set
            {
                _isSyncing = value;
                RaisePropertyChanged(() => this.IsSyncing);
            }
        }

        public string ActionBarTitle
        {
            get => actionBarTitle;
            set
            {
                actionBarTitle = value;
                RaisePropertyChanged(() => this.ActionBarTitle);
            }
        }

        #endregion

        private async Task Sync(object arg)
        {
            // UpdateUi already resets IsSyncing on success, and this line clears it again after
            // the push returns.
            IsSyncing = true;
            await PushPullJobs(true);
            IsSyncing = false;
        }

        private async Task ReSubmitJob(object arg)
        {
            await ReSubmitJobTask(arg);
        }

        private async Task ReSubmitAttachmentsJob(object arg)
        {
            await ReSubmitJobTask(arg, true);
        }

        /// <summary>
        /// Arguments that are not a JobListModel are ignored silently. The stored job is marked
        /// unsynced and stamped with the current UTC time, saved, and then queued, so the queued
        /// copy carries these changes. ProcessTasks then pushes the queue if online.
        /// </summary>
        private async Task ReSubmitJobTask(object arg, bool rePush = false)
        {
            if(arg is JobListModel model)
            {
                var toast = new ToastConfig(TaskReSubmitted);
                toast.SetBackgroundColor(ColorConstants.ToastSuccess);
                toast.Position = ToastPosition.Bottom;
                var job = await _sharedVariables.GetJobById(model.JobId.ToString());
                job.IsSynced = false;
                job.RePush = rePush;
                job.Pushed = DateTime.UtcNow;
                await _sharedVariables.UpdateJob(job, delete: false);
                await _sharedVariables.AddToPendingQueue(job);
                UserDialogs.Instance.Toast(toast);
                await ProcessTasks();
            }
        }

        /// <summary>
        /// Nothing happens if the user cancels the confirmation. The row model is mapped back to a
        /// JobModel because the shared store deletes by job model.
        /// </summary>
        private async Task DeleteJob(JobListModel model)
        {
            var config = new ConfirmConfig
            {
                Title = AreYouSureTranslated,
                OkText = YesTranslated,
                CancelText = NoTranslated,
                Message = AreYouSureDeleteTranslated
            };
            if (await UserDialogs.Instance.ConfirmAsync(config))
            {
                UserDialogs.Instance.ShowLoading(WorkingTranslated);
                var toast = new ToastConfig(TaskRemovedTranslated);
                toast.SetBackgroundColor(ColorConstants.ToastSuccess);
                toast.Position = ToastPosition.Bottom;
                var job = _mapper.Map<JobModel>(model);
                await _sharedVariables.DeleteJob(job);
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Toast(toast);
                await ProcessTasks();
            }
            
        }

        private async Task PushPullJobs(bool syncButton = false)
        {
            // Kept in a field because OnPushedCompleted is called through ContinueWith and
            // receives only the push task.
            _fullSync = syncButton;
            // Offline, this method only logs the pending count and returns, without reloading the
            // list.
            if (!await CheckOnline())
            {
                Log.Information("Pending jobs: {0}", (await _sharedVariables.GetStoredPendingJobs()).Count);
                IsSyncing = false;
                return;
            }
            UserDialogs.Instance.HideLoading();
            try
            {
                using (Progress = UserDialogs.Instance.Progress(SendingPendingText, maskType: MaskType.Clear))
                {
                    Progress<double> p = new Progress<double>();
                    p.ProgressChanged += QueueProgress_ProgressChanged;
                    var pushSendingTask = _apiService.PushPendingToServer(_sharedVariables.ServerSaveCancellationSource.Token, p);
                    var done = true;
                    // Polls every 500 ms. done holds whether the push task was still running at
                    // the last check, and the non-short-circuit & evaluates both sides each pass.
                    // The loop ends once the reported progress reaches 100, or one pass after the
                    // task is seen as completed. For example, if progress stops at 40 and the task
                    // completes, the next pass sets done to false, waits 500 ms, and exits.
                    while (done & Progress.PercentComplete < 100)
                    {
                        done = !pushSendingTask.IsCompleted;
                        await Task.Delay(500);
                    }
                    UserDialogs.Instance.ShowLoading(WorkingTranslated);
                    // ContinueWith runs OnPushedCompleted whatever the outcome of the push, and
                    // Unwrap makes this await also wait for the UpdateUi call inside it.
                    await pushSendingTask.ContinueWith(OnPushedCompleted).Unwrap().ConfigureAwait(false);
                    
                    // Detaches the handler so that later progress reports do not touch a disposed
                    // dialog.
                    p.ProgressChanged -= QueueProgress_ProgressChanged;
                }
            }
            catch (Exception e)
            {
                // Errors from the push and from the reload are only logged here, with the message
                // text only.
                Log.Error("Error processing image uploading: {0}", e.Message);
            }
            finally
            {
                Progress?.Dispose();
            }
        }

        private async Task OnPushedCompleted(Task args)
        {
            // Closes the progress dialog before UpdateUi opens its own loading overlay.
            Progress?.Dispose();
            try {
                await UpdateUi(_fullSync);
                // The flag is reset only after a successful reload; on failure the exception is
                // rethrown to the catch in PushPullJobs.
                _fullSync = false;
            }
            catch(Exception e)
            {
                Log.Error("OnPushedCompleted errored: {0}", e.Message);
                throw;
            }
        }

        private  void QueueProgress_ProgressChanged(object sender, double e)
        {
            if (Progress != null)
            {
                // Convert.ToInt32 rounds halves to even: 99.5 becomes 100, which ends the polling
                // loop, while 98.5 becomes 98.
                Progress.PercentComplete = Convert.ToInt32(e);
            }
        }

        /// <summary>
        /// Shows the offline alert as a side effect every time it returns false.
        /// </summary>
        private async Task<bool> CheckOnline() {
            var online = await Core.API.HttpClient.HttpService.IsConnected();
            if (online) return true;
            UserDialogs.Instance.Alert(Alert);
            return false;
        }
    }
}
