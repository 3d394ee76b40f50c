/*
 * Lists, adds, opens, deletes and uploads file attachments for the selected job, either on a
 * standalone appendices page or for one checklist question. Prepare picks the mode: a
 * SectionPresentationModel parameter switches to question mode and captures the section, its
 * question and any claim; any other parameter leaves standalone mode on. ViewAppearing loads
 * translated labels, builds one attachment cache key from mode, client, job, claim and question,
 * then reads the cached List<AttachmentModel> from file storage and maps it to presentation models
 * for the bound list. New files come from the gallery, the file picker or the camera; images are
 * resized, bytes are written to disk, the entry is appended to the cached list under that key, and
 * the entry is pushed to the server. Deletes and pushes re-read and rewrite the same cached list,
 * so the stored list, not the on-screen collection, is what every step trusts.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Serilog;
using AnyForms.Data.Models.V3;
using ActivityManager.Core.Models.CheckList;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.Attachments;
using ActivityManager.Core.Models.CommandBinding;
using AutoMapper;
using Acr.UserDialogs;
using Xamarin.Essentials;
using System.Linq;
using ActivityManager.Core.InternalServices.Storage;
using ActivityManager.Core.InternalServices.DeviceService;
using ActivityManager.Core.Constants;
using MvvmCross.Base;
using MvvmCross.IoC;
using ActivityManager.Core.InternalServices.Helpers;
using ActivityManager.Core.Models.Job;
using Plugin.Media;
using Plugin.Media.Abstractions;
using ActivityManager.Core.API.HttpClient;
using ActivityManager.Core.ViewModels.Base;
using MvvmCross.ViewModels;
using ClaimModel = ActivityManager.Core.Models.CheckList.ClaimModel;
using BaseModel = ActivityManager.Core.Models.BaseModel;

namespace ActivityManager.Core.ViewModels
{
    /// <summary>
    /// Uses members it does not declare, such as SelectedJob, MenuViewModel, _sharedVariables,
    /// _translationService, _mapper, _apiService, SuccessToast and InfoToast; these reach this
    /// class through AuditBaseViewModel, so their lifetime and initial values are set there.
    /// </summary>
    public class AttachmentsViewModel : AuditBaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Not readonly because OpenFile, UseUniversalFilePicker and ResizeImage each reassign it
        /// through a TryResolve on the MvvmCross IoC provider, and it is null whenever that lookup
        /// finds no registration.
        /// </summary>
        private IDeviceService _deviceService;
        private readonly IFileSystemService _fileService;
        /// <summary>
        /// These label fields are filled in ViewAppearing. ShowItemMenu and AddAttachment offer
        /// them as action-sheet options and then match the returned text against the same fields
        /// with ordinal comparison, so each option shown and the string it is matched against are
        /// the same value.
        /// </summary>
        string OpenFileTranslated = string.Empty;
        string DeleteFileTranslated = string.Empty;
        string PushToServerTranslated = string.Empty;
        string PushedToServerTranslated = string.Empty;
        string AlreadyPushedToServerTranslated = string.Empty;
        string DeletedTranslated = string.Empty;
        string CancelTranslated = string.Empty;
        string SelectActionTranslated = string.Empty;
        string OpenFileFromGalleryTranslated = string.Empty;
        string OpenFileFromiCloudTranslated = string.Empty;
        string UseCameraTranslated = string.Empty;
        string OkTranslated = string.Empty;
        string CameraNotAvailableTranslated = string.Empty;
        string JobSubmitted = string.Empty;
        string TextNoPermissionCameraTranslated = string.Empty;
        string TextNoPermissionStorageTranslated = string.Empty;
        string TextNoPermissionPhotosTranslated = string.Empty;
        string TextUpdateSettingsTranslated = string.Empty;
        string CurrentlyOfflineTranslated = string.Empty;
        private ObservableCollection<AttachmentPresentationModel> displayedAttachmentsList = new ObservableCollection<AttachmentPresentationModel>();
        /// <summary>
        /// Text form of the job identifier used in file paths, the write call and the server push.
        /// It holds either the job's JobId or its OfflineAppointmentId when JobId is 0, which is
        /// why SaveNewAttachment has to parse it back to an int.
        /// </summary>
        private string CurrentJobId;
        private QuestionPresentationModel SelectedQuestion;
        private SectionPresentationModel SelectedSection;
        /// <summary>
        /// Starts true and is only switched off by Prepare when it receives a section, so any
        /// navigation without a section parameter shows the standalone appendices layout.
        /// </summary>
        private bool StandAloneMode = true;
        /// <summary>
        /// Stays null unless the incoming section carries a claim. Its Id becomes part of the cache
        /// key and file path, and a non-null value marks new question attachments as warranty
        /// assets.
        /// </summary>
        private ClaimModel _claimModel;
        /// <summary>
        /// Handle to the most recent toast; each new toast replaces it, and ViewDisappeared
        /// disposes whatever is held last.
        /// </summary>
        private IDisposable _toast;
        /// <summary>
        /// Computed once per appearance in ViewAppearing; every later read or write of the
        /// attachment list in this class uses this key, so two screens with the same mode, client,
        /// job, claim and question share one stored list.
        /// </summary>
        private string _attachmentCacheKey;


        /// <summary>
        /// Commands are created here so bindings exist before ViewAppearing builds the bottom
        /// buttons that reference them.
        /// </summary>
        public AttachmentsViewModel(IMvxNavigationService navigationService, IFileSystemService fileService)
        {
            _navigationService = navigationService;
            _fileService = fileService;

            BackCommand = new MvxAsyncCommand<object>(GoBack);
            AddAttachmentCommand = new MvxAsyncCommand<object>(AddAttachment);
            CustomSubmitCommand = new MvxAsyncCommand<object>(Submit);
        }

        /// <summary>
        /// Only a SectionPresentationModel switches to question mode. The question comes from the
        /// section's SelectedQuestion, and the claim is only overwritten when the section has one.
        /// </summary>
        public override void Prepare(BaseModel parameter)
        {
            if (parameter is SectionPresentationModel section)
            {
                this.SelectedSection = section;
                this.SelectedQuestion = section.SelectedQuestion;
                if (section.SelectedClaim != null)
                {
                    this._claimModel = section.SelectedClaim;
                }
                // The shared selected section is cleared after capture; ShowItemMenu puts this
                // section back before opening a file in question mode.
                _sharedVariables.SetSelectedSection(null);
                StandAloneMode = false;
            }
        }

        /// <summary>
        /// Runs on every appearance, so labels, key, buttons and list are all rebuilt each time the
        /// page is shown. The loading indicator is shown after the first label is fetched and is
        /// hidden at the end or on either early return when no job is selected.
        /// </summary>
        public override async void ViewAppearing()
        {
            base.ViewAppearing();
            // ConfigureAwait(false) lets the rest of this method resume on a thread pool thread,
            // so the property setters below may raise their change notifications off the UI
            // thread.
            WorkingTranslated = await _translationService.GetString("Working", "Working...").ConfigureAwait(false);

            UserDialogs.Instance.ShowLoading(WorkingTranslated);
            OpenFileTranslated = await _translationService.GetString("OpenFile", "Open file").ConfigureAwait(false);
            DeleteFileTranslated = await _translationService.GetString("DeleteFile", "Delete file").ConfigureAwait(false);
            DeletedTranslated = await _translationService.GetString("Deleted", "Deleted").ConfigureAwait(false);
            PushToServerTranslated = await _translationService.GetString("PushToServer", "Push to Server").ConfigureAwait(false);
            PushedToServerTranslated = await _translationService.GetString("PushedToServer", "Pushed to Server").ConfigureAwait(false);
            AlreadyPushedToServerTranslated = await _translationService.GetString("AlreadyPushedToServer", "Already Pushed to Server").ConfigureAwait(false);
            CancelTranslated = await _translationService.GetString("Cancel", "Cancel").ConfigureAwait(false);
            SelectActionTranslated = await _translationService.GetString("SelectAction", "Select Action").ConfigureAwait(false);
            OpenFileFromGalleryTranslated = await _translationService.GetString("OpenFileFromGallery", "Open file from Gallery").ConfigureAwait(false);
            OpenFileFromiCloudTranslated = await _translationService.GetString("OpenFileFromiCloud", "Open file from iCloud").ConfigureAwait(false);
            UseCameraTranslated = await _translationService.GetString("UseCamera", "Use Camera").ConfigureAwait(false);
            OkTranslated = await _translationService.GetString("OK", "OK").ConfigureAwait(false);
            CameraNotAvailableTranslated = await _translationService.GetString("CameraNotAvailable", "The camera is not available").ConfigureAwait(false);
            TextNoPermissionCameraTranslated = await _translationService.GetString("NoPermissionCamera", "You did not granted permission to access the camera").ConfigureAwait(false);
            TextNoPermissionStorageTranslated = await _translationService.GetString("NoPermissionStorage", "You did not granted permission to access the storage").ConfigureAwait(false);
            TextNoPermissionPhotosTranslated = await _translationService.GetString("NoPermissionPhotos", "You did not granted permission to access the photos").ConfigureAwait(false);
            TextUpdateSettingsTranslated = await _translationService.GetString("UpdateSettingPermissions", "Please update your iOS settings for Activity Manager to allow photos / camera").ConfigureAwait(false);
            CurrentlyOfflineTranslated = await _translationService.GetString("UnableToUploadAppendixAsWereCurrentlyNotOnline", "Unable to upload appendix, as we're currently not online").ConfigureAwait(false);
            JobSubmitted = await _translationService.GetString("TaskSubmitted", "Task submitted").ConfigureAwait(false);

            // SuccessToast and InfoToast are created once here and reused later; callers only
            // change Message before showing them, so the colour and bottom position set here carry
            // over to every toast.
            SuccessToast = new ToastConfig(JobSubmitted);
            SuccessToast.SetBackgroundColor(ColorConstants.ToastSuccess);
            SuccessToast.Position = ToastPosition.Bottom;

            InfoToast = new ToastConfig("");
            InfoToast.SetBackgroundColor(ColorConstants.ToastFail);
            InfoToast.Position = ToastPosition.Bottom;

            var login = await _sharedVariables.GetStoredLogin().ConfigureAwait(false);
            this.CurrentClientId = login.CurrentClientId;
            // The claim and question ids use null-conditional access, so in standalone mode with
            // no question they are passed as null and the key depends on client and job only.
            _attachmentCacheKey = _sharedVariables.GetAttachmentCacheKey(StandAloneMode, CurrentClientId, SelectedJob.JobId.ToString(), this._claimModel?.Id, this.SelectedQuestion?.QuestionId);
            if (StandAloneMode)
            {
                ViewTitle = await _translationService.GetString("Appendices", "Appendices").ConfigureAwait(false);
                NoAttachmentsLabel = await _translationService.GetString("NoAppendices", "No Appendices").ConfigureAwait(false);
                // Each arrow is disabled when the menu has no neighbouring view in that direction;
                // an empty or null name counts as none.
                var hasNext = !string.IsNullOrEmpty(MenuViewModel.NextViewModel);
                var hasPrevious = !string.IsNullOrEmpty(MenuViewModel.PreviousViewModel);
                // Standalone layout: arrows move through the menu's neighbouring views, the save
                // slot is always disabled, the centre adds an attachment and mid-right submits the
                // job.
                BottomButtons = new ObservableCollection<CommandButton>
                {
                    new CommandButton
                    {
                        Location = LocationEnum.Left,
                        Icon = FontAwesomeIcon.AngleLeft,
                        Command = MenuViewModel.NavigateCommand,
                        CommandParameter = MenuViewModel.PreviousViewModel,
                        Disabled = !hasPrevious
                    },
                    new CommandButton
                    {
                        Location = LocationEnum.MidLeft,
                        Icon = FontAwesomeIcon.Save,
                        Disabled = true
                    },
                    new CommandButton
                    {
                        Command = AddAttachmentCommand,
                        Location = LocationEnum.Center,
                        Icon = FontAwesomeIcon.Plus
                    },
                    new CommandButton
                    {
                        Location = LocationEnum.MidRight,
                        Icon = FontAwesomeIcon.Submit,
                        Command = CustomSubmitCommand
                    },
                    new CommandButton
                    {
                        Location = LocationEnum.Right,
                        Command = MenuViewModel.NavigateCommand,
                        CommandParameter = MenuViewModel.NextViewModel,
                        Icon = FontAwesomeIcon.AngleRight,
                        Disabled = !hasNext
                    }
                };
                // Without a selected job the method logs, hides the loading indicator and stops,
                // leaving the list and the empty-state flags as they were.
                var currentJob = _sharedVariables.GetSelectedJob();
                if (currentJob == null)
                {
                    Log.Error("Failed getting the selected job");
                    UserDialogs.Instance.HideLoading();
                    return;
                }
                // Example: a job created offline with JobId 0 and OfflineAppointmentId 57 gives
                // "57"; a synced job with JobId 1203 gives "1203". For JobId 0 this reads
                // OfflineAppointmentId.Value, so that id must be set.
                CurrentJobId = currentJob.JobId == 0 ? SelectedJob.OfflineAppointmentId.Value.ToString() : SelectedJob.JobId.ToString();
                // Standalone mode shows only what is stored under the key; files on disk that are
                // not in the stored list are not picked up here.
                this.DisplayedAttachmentsList = await PopulateAttachmentsList(_attachmentCacheKey);
            }

            else
            {
                ViewTitle = await _translationService.GetString("Appendices", "Appendices").ConfigureAwait(false);
                NoAttachmentsLabel = await _translationService.GetString("NoAppendices", "No Appendices").ConfigureAwait(false);
                // Question mode starts from the stored list, or an empty one if nothing has been
                // stored yet, and then merges in files found on disk.
                var existingAttachments = await _fileService.RetrieveObject<List<AttachmentModel>>(_attachmentCacheKey).ConfigureAwait(false);
                if (existingAttachments == null)
                {
                    existingAttachments = new List<AttachmentModel>();
                }
                // Asking for the file path with an empty file name yields the question's
                // attachment folder, and all files in that folder are listed. The standalone flag
                // is passed as false and the job id is taken from JobId, not CurrentJobId.
                var existingFiles = await _fileService.GetFiles(await _sharedVariables.GetAttachmentFilePath("", false, CurrentClientId, SelectedJob.JobId.ToString(), this._claimModel?.Id, SelectedQuestion.QuestionId)).ConfigureAwait(false);
                // Each disk file not yet in the list becomes an AttachmentModel with a new Guid
                // and no bytes. Example: disk holds a.jpg and b.pdf and the list holds a.jpg under
                // this key; only b.pdf is added.
                foreach (var existingFileName in existingFiles.Select(x => Path.GetFileName(x)))
                {
                    var newFilePath = await _sharedVariables.GetAttachmentFilePath(existingFileName, false, CurrentClientId, SelectedJob.JobId.ToString(), this._claimModel?.Id, SelectedQuestion.QuestionId);
                    var newQuestion = new AttachmentModel(newFilePath, new byte[0], Guid.NewGuid(), true)
                    {
                        JobId = SelectedJob.JobId,
                        QuestionId = SelectedQuestion.QuestionId,
                        QuestionReference = SelectedQuestion.Number,
                        CacheKey = _attachmentCacheKey,
                    };
                    // Duplicates are judged by cache key and file name together, so the same file
                    // name stored under a different key is still added.
                    if (!existingAttachments.Exists(x => x.CacheKey == newQuestion.CacheKey && x.FileName == existingFileName))
                    {
                        existingAttachments.Add(newQuestion);
                    }
                }
                // The merged list is saved before display so later deletes and pushes, which
                // re-read this key, see the files found on disk.
                await _fileService.StoreObject(_attachmentCacheKey, existingAttachments).ConfigureAwait(false);
                if (existingAttachments != null && existingAttachments.ToList().Count > 0)
                {
                    var attachmentsToDisplay = new List<AttachmentModel>();
                    // Every entry is restamped with the current job, question and key, so entries
                    // stored under an older context take on the current one in memory; the
                    // restamped values are not saved again here.
                    foreach (var attachment in existingAttachments)
                    {
                        attachment.JobId = SelectedJob.JobId;
                        attachment.QuestionId = SelectedQuestion.QuestionId;
                        attachment.QuestionReference = SelectedQuestion.Number;
                        attachment.CacheKey = _attachmentCacheKey;
                        var path = Path.GetDirectoryName(attachment.Path);
                        // Bytes are loaded from the folder part of each stored path, so the stored
                        // Path must still point at the file's directory.
                        attachment.Data = await _fileService.ReadFileBytes(attachment.FileName, path).ConfigureAwait(false);
                        attachmentsToDisplay.Add(attachment);
                    }
                    // AutoMapper turns the stored models into presentation models; when the list
                    // is empty this branch is skipped and the previous collection stays bound.
                    this.DisplayedAttachmentsList = new ObservableCollection<AttachmentPresentationModel>(_mapper.Map<List<AttachmentPresentationModel>>(attachmentsToDisplay));
                }
                // The question's badge count follows the merged list, including files that were
                // only found on disk.
                SelectedQuestion.AttachmentsCount.Value = existingAttachments.Count;
                // Question layout: the left arrow returns to the question through BackCommand, the
                // right arrow is always disabled, and the middle three buttons match standalone
                // mode.
                this.BottomButtons = new ObservableCollection<CommandButton>
                {
                    new CommandButton
                    {
                        Location = LocationEnum.Left,
                        Icon = FontAwesomeIcon.AngleLeft,
                        Command = BackCommand,
                        CommandParameter = null
                    },
                    new CommandButton
                    {
                        Location = LocationEnum.MidLeft,
                        Icon = FontAwesomeIcon.Save,
                        Disabled = true
                    },
                    new CommandButton
                    {
                        Command = AddAttachmentCommand,
                        Location = LocationEnum.Center,
                        Icon = FontAwesomeIcon.Plus
                    },
                    new CommandButton
                    {
                        Location = LocationEnum.MidRight,
                        Icon = FontAwesomeIcon.Submit,
                        Command = CustomSubmitCommand
                    },
                    new CommandButton
                    {
                        Location = LocationEnum.Right,
                        Icon = FontAwesomeIcon.AngleRight,
                        Disabled = true
                    }
                };
                var currentJob = this._sharedVariables.GetSelectedJob();
                if (currentJob == null)
                {
                    Log.Error("Failed getting the selected job");
                    UserDialogs.Instance.HideLoading();
                    return;
                }
                // Same job id rule as in standalone mode; it is set after the list is built, so
                // the disk lookup above used JobId directly.
                CurrentJobId = currentJob.JobId == 0 ? SelectedJob.OfflineAppointmentId.Value.ToString() : SelectedJob.JobId.ToString();
            }
            // The two flags are always opposites; a null or empty collection shows the empty-state
            // label instead of the list.
            NoAttachments = DisplayedAttachmentsList == null || DisplayedAttachmentsList.Count <= 0;
            ShowAttachmentsList = !NoAttachments;
            UserDialogs.Instance.HideLoading();
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            // Only the last toast handle is held, so only that toast is disposed when the page
            // goes away.
            _toast?.Dispose();
        }

        /// <summary>
        /// Reads the stored list for the given key, loads each entry's bytes from disk and maps the
        /// result. A key with nothing stored yields an empty collection rather than null, so
        /// callers can bind the result directly.
        /// </summary>
        private async Task<ObservableCollection<AttachmentPresentationModel>> PopulateAttachmentsList(string attachmentFilename)
        {
            ObservableCollection<AttachmentPresentationModel> itemList = new ObservableCollection<AttachmentPresentationModel>();
            var attachments = await _fileService.RetrieveObject<List<AttachmentModel>>(attachmentFilename);
            if (attachments != null)
            {
                foreach (AttachmentModel attachment in attachments)
                {
                    var path = Path.GetDirectoryName(attachment.Path);
                    attachment.Data = await _fileService.ReadFileBytes(attachment.FileName, path);
                }
                itemList = new ObservableCollection<AttachmentPresentationModel>(_mapper.Map<List<AttachmentPresentationModel>>(attachments));
            }
            return itemList;
        }

        /// <summary>
        /// Reads the selected item's bytes from the folder part of its path and hands them with the
        /// full path to the platform device service. Failures are logged and swallowed, and the
        /// selection is cleared either way; clearing runs through the setter, which does nothing
        /// more for null.
        /// </summary>
        private async Task OpenFile()
        {
            if (SelectedItem != null)
            {
                try
                {
                    // On UWP the service comes from the MvvmCross IoC container and nothing
                    // happens if it is not registered; other platforms get it from the
                    // Xamarin.Forms DependencyService.
                    if (Device.RuntimePlatform == "UWP")
                    {
                        MvxSingleton<IMvxIoCProvider>.Instance.TryResolve(out _deviceService);
                        if (_deviceService != null)
                        {
                            var path = Path.GetDirectoryName(SelectedItem.Path);
                            byte[] data = await _fileService.ReadFileBytes(SelectedItem.FileName, path);
                            await _deviceService.OpenFile(SelectedItem.Path, data);
                        }
                    }
                    else
                    {
                        var path = Path.GetDirectoryName(SelectedItem.Path);
                        byte[] data = await _fileService.ReadFileBytes(SelectedItem.FileName, path);
                        await DependencyService.Get<IDeviceService>().OpenFile(SelectedItem.Path, data);
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e, e.Message);
                }
                SelectedItem = null;
            }
        }

        /// <summary>
        /// Offers open, delete and push for a user-added item. Cancel or any text matching none of
        /// the three options falls through every branch with no effect. Each branch runs under a
        /// loading indicator that closes when its using block ends.
        /// </summary>
        private async Task ShowItemMenu(Guid attachmentId)
        {
            var answerOptions = new string[] { OpenFileTranslated, DeleteFileTranslated, PushToServerTranslated };
            var action = await UserDialogs.Instance.ActionSheetAsync(SelectActionTranslated, CancelTranslated, null, null, answerOptions).ConfigureAwait(false);

            if (action.Equals(OpenFileTranslated, StringComparison.Ordinal))
            {
                using (UserDialogs.Instance.Loading(WorkingTranslated))
                {
                    if (!StandAloneMode)
                    {
                        // Re-publishes the section that Prepare cleared, so the shared state
                        // points at it again while the file is opened.
                        _sharedVariables.SetSelectedSection(this.SelectedSection);
                    }
                        
                    await OpenFile();
                    this.SelectedItem = null;
                }
            }
            else if (action.Equals(DeleteFileTranslated, StringComparison.Ordinal))
            {
                using (UserDialogs.Instance.Loading(WorkingTranslated))
                {
                    // The deleted list is created on demand so entries that were already pushed
                    // can be recorded for removal on the server side.
                    if (SelectedQuestion != null && SelectedQuestion.DeletedAttachments == null)
                    {
                        SelectedQuestion.DeletedAttachments = new List<AttachmentModel>();
                    }

                    // Standalone delete: already-pushed entries with this id are flagged
                    // IsDeletedOnDevice and recorded on the question if there is one; every entry
                    // with the id is then removed and the list stored again. A null stored list
                    // skips these steps and null is stored.
                    if (StandAloneMode)
                    {
                        var existingAttachments = await _fileService.RetrieveObject<List<AttachmentModel>>(_attachmentCacheKey).ConfigureAwait(false);
                        var previousAttachments = existingAttachments?.Where(x => x.AttachmentId == attachmentId && x.HasPushedToServer == true);
                        if (previousAttachments != null)
                        {
                            foreach (var attachment in previousAttachments)
                            {
                                attachment.IsDeletedOnDevice = true;
                                SelectedQuestion?.DeletedAttachments.Add(attachment);
                            }
                        }
                        existingAttachments?.RemoveAll(c => c.AttachmentId == attachmentId);
                        await _fileService.StoreObject(_attachmentCacheKey, existingAttachments).ConfigureAwait(false);
                        SuccessToast.Message = $"{SelectedItem.FileName}: {DeletedTranslated}";
                        _toast = UserDialogs.Instance.Toast(SuccessToast);
                        // The bound collection is changed on the main thread because its change
                        // events update the on-screen list.
                        await Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(() => DisplayedAttachmentsList.Remove(SelectedItem));

                        NoAttachments = DisplayedAttachmentsList == null || DisplayedAttachmentsList.Count <= 0;
                        ShowAttachmentsList = !NoAttachments;
                    }
                    else
                    {
                        // Question mode repeats the standalone steps, then also updates the
                        // question's attachment count and persists the section through
                        // UpdateQuestion, so the count seen on the question page matches the
                        // stored list.
                        var existingAttachments = await _fileService.RetrieveObject<List<AttachmentModel>>(_attachmentCacheKey).ConfigureAwait(false);
                        var previousAttachments = existingAttachments?.Where(x => x.AttachmentId == attachmentId && x.HasPushedToServer == true);
                        if (previousAttachments != null)
                        {
                            foreach (var attachment in previousAttachments)
                            {
                                attachment.IsDeletedOnDevice = true;
                                SelectedQuestion.DeletedAttachments.Add(attachment);
                            }
                        }
                        existingAttachments?.RemoveAll(c => c.AttachmentId == attachmentId);
                        await _fileService.StoreObject(_attachmentCacheKey, existingAttachments).ConfigureAwait(false);
                        SuccessToast.Message = $"{SelectedItem.FileName}: {DeletedTranslated}";
                        _toast = UserDialogs.Instance.Toast(SuccessToast);
                        await Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(() => DisplayedAttachmentsList.Remove(SelectedItem));

                        NoAttachments = DisplayedAttachmentsList == null || DisplayedAttachmentsList.Count <= 0;
                        ShowAttachmentsList = !NoAttachments;
                        SelectedQuestion.AttachmentsCount.Value = existingAttachments.Count;
                        await UpdateQuestion(SelectedSection).ConfigureAwait(false);
                    }

                    // REDISPLAY VALIDATION MESSAGES
                    if (SelectedJob.Type == TaskType.Audit)
                    {
                        await RunValidation(null).ConfigureAwait(false);
                    }
                }
            }
            else if (action.Equals(PushToServerTranslated, StringComparison.Ordinal))
            {
                using (UserDialogs.Instance.Loading(WorkingTranslated))
                {
                    // Push needs a cache key and an entry with the chosen id in the stored list;
                    // otherwise the branch does nothing visible.
                    if (!string.IsNullOrEmpty(_attachmentCacheKey))
                    {
                        var existingAttachments = await _fileService.RetrieveObject<List<AttachmentModel>>(_attachmentCacheKey);
                        var attachmentItem = existingAttachments.Find(x => x.AttachmentId == attachmentId);
                        if (attachmentItem != null)
                        {
                            // When offline the item is not pushed; an info toast explains why and
                            // the list is reloaded from storage.
                            var networkWorking = await HttpService.IsConnected();
                            if (!networkWorking)
                            {
                                InfoToast.Message = CurrentlyOfflineTranslated;
                                _toast = UserDialogs.Instance.Toast(InfoToast);
                                this.DisplayedAttachmentsList = await PopulateAttachmentsList(attachmentItem.CacheKey);
                                return;
                            }
                            // Only entries not yet pushed are sent; a success toast appears only
                            // when PushAttachmentToServer reports true, and an already-pushed
                            // entry gets an info toast instead.
                            if (!attachmentItem.HasPushedToServer)
                            {
                                if (await PushAttachmentToServer(attachmentItem))
                                {
                                    SuccessToast.Message = $"{SelectedItem.FileName}: {PushedToServerTranslated}";
                                    _toast = UserDialogs.Instance.Toast(SuccessToast);
                                }
                            }
                            else
                            {
                                InfoToast.Message = $"{SelectedItem.FileName}: {AlreadyPushedToServerTranslated}";
                                _toast = UserDialogs.Instance.Toast(InfoToast);
                                this.DisplayedAttachmentsList = await PopulateAttachmentsList(attachmentItem.CacheKey);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a file extension including its dot to an icon, ignoring case. Example: ".JPG"
        /// lowercases to ".jpg" and returns Image; ".txt" or an empty extension returns Unknown.
        /// The Image result is what later triggers resizing in ResizeImage.
        /// </summary>
        private ActivityManager.Core.Models.FontAwesomeIcon GetIconFromExtension(string extension)
        {
            switch (extension.ToLower())
            {
                case ".doc":
                case ".docx":
                    return ActivityManager.Core.Models.FontAwesomeIcon.Word;
                case ".pdf":
                    return ActivityManager.Core.Models.FontAwesomeIcon.PDF;
                case ".xls":
                case ".xlsx":
                    return ActivityManager.Core.Models.FontAwesomeIcon.Excel;
                case ".png":
                case ".jpg":
                case ".jpeg":
                case ".heic":
                case ".heif":
                    return ActivityManager.Core.Models.FontAwesomeIcon.Image;
                case ".mp4":
                case ".flv":
                    return ActivityManager.Core.Models.FontAwesomeIcon.Video;
                default:
                    return ActivityManager.Core.Models.FontAwesomeIcon.Unknown;
            }
        }

        /// <summary>
        /// Saves one new file: writes its bytes to the computed path, appends a model to the stored
        /// list, refreshes the display and then pushes to the server. The list is refreshed before
        /// the push, so the file appears even if the push fails.
        /// </summary>
        private async Task SaveNewAttachment(AttachmentPresentationModel newAttachment)
        {
            // The path uses the current mode, client, CurrentJobId, claim and question, so
            // standalone and question attachments land in different locations.
            var filePath = await _sharedVariables.GetAttachmentFilePath(newAttachment.FileName, StandAloneMode, CurrentClientId, CurrentJobId, this._claimModel?.Id, this.SelectedQuestion?.QuestionId);
            if (StandAloneMode)
            {
                var existingAttachments = await _fileService.RetrieveObject<List<AttachmentModel>>(_attachmentCacheKey);
                var attachments = existingAttachments ?? new List<AttachmentModel>();
                // Bytes go to disk first and the stored model keeps an empty byte array;
                // PopulateAttachmentsList reloads the bytes from the path when displaying.
                await _fileService.WriteFileBytes(newAttachment.Data, filePath, new[] { CurrentClientId, CurrentJobId });
                AttachmentModel newItem = new AttachmentModel(filePath, new byte[0], newAttachment.AttachmentId, true)
                {
                    CacheKey = this._attachmentCacheKey
                };
                // CurrentJobId holds digits in both cases shown, since it comes from JobId or
                // OfflineAppointmentId; if parsing ever fails the entry keeps its default JobId
                // and the problem is logged.
                if (int.TryParse(CurrentJobId, out int jobId))
                {
                    newItem.JobId = jobId;
                }
                else
                {
                    Log.Error("Unable to assign an integer JobId to {0}. CurrentJobId is: {1}", filePath, CurrentJobId);
                }
                attachments.Add(newItem);
                await _fileService.StoreObject(_attachmentCacheKey, attachments);
                this.DisplayedAttachmentsList = await PopulateAttachmentsList(_attachmentCacheKey);
                await PushAttachmentToServer(newItem);
            }
            else
            {
                await _fileService.WriteFileBytes(newAttachment.Data, filePath, new[] { CurrentClientId, CurrentJobId });
                // The claim decides the warranty fields: with a claim, IsWarrantyAsset is true and
                // WarrantyClaimId holds its Id; without one, false and null.
                AttachmentModel newItem = new AttachmentModel(filePath, new byte[0], newAttachment.AttachmentId, true)
                {
                    JobId = SelectedJob.JobId,
                    QuestionId = SelectedQuestion.QuestionId,
                    QuestionReference = SelectedQuestion.Number,
                    CacheKey = _attachmentCacheKey,
                    IsWarrantyAsset = this._claimModel != null,
                    WarrantyClaimId = this._claimModel?.Id
                };
                var existingAttachments = await _fileService.RetrieveObject<List<AttachmentModel>>(_attachmentCacheKey);
                var attachments = existingAttachments ?? new List<AttachmentModel>();
                attachments.Add(newItem);
                await _fileService.StoreObject(_attachmentCacheKey, attachments);
                // The count is set before UpdateQuestion so the persisted section carries the new
                // total.
                SelectedQuestion.AttachmentsCount.Value = attachments.Count;
                await UpdateQuestion(SelectedSection);
                if (attachments != null && attachments.ToList().Count > 0)
                {
                    this.DisplayedAttachmentsList = await PopulateAttachmentsList(_attachmentCacheKey);
                }
                await PushAttachmentToServer(newItem);
            }
            // Recomputed after both branches because the list may have been replaced by the reload
            // above.
            NoAttachments = DisplayedAttachmentsList == null || DisplayedAttachmentsList.Count <= 0;
            ShowAttachmentsList = !NoAttachments;
            // Audit jobs are validated again so messages about required attachments reflect the
            // new file.
            if (SelectedJob.Type == TaskType.Audit)
            {
                await RunValidation(null);
            }
        }

        /// <summary>
        /// ContinueWith with an async lambda produces a task of a task, so the double await unwraps
        /// to the bool. A faulted push is logged, the list is reloaded and false is returned;
        /// otherwise a false result is logged, the list is reloaded either way and the server's
        /// result is returned.
        /// </summary>
        private async Task<bool> PushAttachmentToServer(AttachmentModel attachment)
        {
            return await await _apiService.PushAttachmentToServer(attachment, this.CurrentJobId)
            .ContinueWith(async (task) =>
            {
                if (task.IsFaulted)
                {
                    Log.Error("Unable to push {0} attachment due to timeout", attachment.FileName);
                    this.DisplayedAttachmentsList = await PopulateAttachmentsList(attachment.CacheKey);
                    return false;
                }
                else if (!await task)
                {
                    Log.Error("Unable to push {0} attachment", attachment.FileName);
                }
                this.DisplayedAttachmentsList = await PopulateAttachmentsList(attachment.CacheKey);
                return task.Result;
            }, TaskContinuationOptions.None);
        }

        /// <summary>
        /// Replacing this collection raises one change notification; callers reassign it after each
        /// reload instead of editing items in place.
        /// </summary>
        public ObservableCollection<AttachmentPresentationModel> DisplayedAttachmentsList
        {
            get { return displayedAttachmentsList; }
            set { displayedAttachmentsList = value; RaisePropertyChanged(() => DisplayedAttachmentsList); }
        }

        private bool noAttachments;

        public bool NoAttachments
        {
            get { return noAttachments; }
            set { noAttachments = value; RaisePropertyChanged(() => NoAttachments); }
        }

        private bool showAttachmentsList;

        public bool ShowAttachmentsList
        {
            get { return showAttachmentsList; }
            set { showAttachmentsList = value; RaisePropertyChanged(() => ShowAttachmentsList); }
        }

        private string noAttachmentsLabel;

        public string NoAttachmentsLabel
        {
            get { return noAttachmentsLabel; }
            set { noAttachmentsLabel = value; RaisePropertyChanged(() => NoAttachmentsLabel); }
        }

        private string viewTitle;

        public string ViewTitle
        {
            get { return viewTitle; }
            set { viewTitle = value; RaisePropertyChanged(() => ViewTitle); }
        }

        private string currentClientId;

        public string CurrentClientId
        {
            get { return currentClientId; }
            set { currentClientId = value; RaisePropertyChanged(() => CurrentClientId); }
        }

        private ImageSource previewImage;

        public ImageSource PreviewImage
        {
            get { return previewImage; }
            set { previewImage = value; RaisePropertyChanged(() => PreviewImage); }
        }

        private AttachmentPresentationModel selectedItem;

        /// <summary>
        /// Setting a non-null item starts work without awaiting it: user-added items open the
        /// action menu, all others open directly. The setter returns before that work finishes, and
        /// OpenFile and ShowItemMenu later set it back to null, which only raises the change
        /// notification.
        /// </summary>
        public AttachmentPresentationModel SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                RaisePropertyChanged(() => SelectedItem);
                if (value != null)
                {
                    if (SelectedItem.IsUserAdded)
                    {
                        ShowItemMenu(SelectedItem.AttachmentId);
                    }
                    else
                    {
                        OpenFile();
                    }
                }
            }
        }

        public IMvxAsyncCommand<object> CustomSubmitCommand { get; private set; }

        /// <summary>
        /// Jobs whose Type equals 2 are validated here with translated messages; any other type
        /// runs the inherited SubmitCommand.
        /// </summary>
        private async Task Submit(object arg)
        {
            if (SelectedJob.Type == 2)
            {
                var isRequiredTranslated = await _translationService.GetString("IsRequired", "is required").ConfigureAwait(false);
                var needsToBeNumericalTranslated = await _translationService.GetString("NeedsToBeNumerical", "needs to be numerical").ConfigureAwait(false);
                var errorMessages = Validate(SelectedJob, isRequiredTranslated, needsToBeNumericalTranslated, _mapper);
                // On success the job is marked complete with a UTC push time, saved, queued for
                // upload and then cleared from the shared selection before navigating to the jobs
                // list. Queuing comes before clearing because SelectedJob is set to null right
                // after.
                if (errorMessages.Count == 0)
                {
                    SelectedJob.IsComplete = true;
                    SelectedJob.Pushed = DateTime.UtcNow;
                    await _sharedVariables.UpdateJob(SelectedJob, false).ConfigureAwait(false);
                    await _sharedVariables.AddToPendingQueue(SelectedJob).ConfigureAwait(false);
                    SelectedJob = null;
                    await _sharedVariables.SetSelectedJob(string.Empty).ConfigureAwait(false);
                    await MenuViewModel.TasksCommand.ExecuteAsync("JobsViewModel").ConfigureAwait(false);
                    SuccessToast.Message = JobSubmitted;
                    UserDialogs.Instance.Toast(SuccessToast);
                }
                else
                {
                    // Errors are joined one per line into a single alert. Example: "Name is
                    // required" and "Hours needs to be numerical" show as two lines.
                    var allErrorMessages = errorMessages.Aggregate((string a, string b) => a + Environment.NewLine + b);
                    UserDialogs.Instance.Alert(allErrorMessages);
                }
            }
            else
            {
                await SubmitCommand.ExecuteAsync();
            }
        }

        public IMvxAsyncCommand<object> AddAttachmentCommand { get; private set; }

        /// <summary>
        /// Shows platform-specific add options and checks the permission each needs before picking.
        /// Any exception from picking or saving is logged and swallowed here, so the command never
        /// faults.
        /// </summary>
        private async Task AddAttachment(object parameter)
        {
            try
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    var answerOptions = new string[] { OpenFileFromGalleryTranslated, OpenFileFromiCloudTranslated, UseCameraTranslated };
                    var selection = await UserDialogs.Instance.ActionSheetAsync(SelectActionTranslated, CancelTranslated, null, null, answerOptions);
                    // On iOS storage permission is checked before the selection is examined, so it
                    // is requested even when the user picked the camera or cancelled.
                    var checkAndRequestStoragePermission = await this.CheckAndRequestPermissionAsync(new Xamarin.Essentials.Permissions.StorageRead(), TextNoPermissionStorageTranslated) == PermissionStatus.Granted;
                    if (checkAndRequestStoragePermission)
                    {
                        if (selection.Equals(OpenFileFromGalleryTranslated, StringComparison.Ordinal))
                        {
                            await UseFilePickerForiOSGallery();
                        }

                        if (selection.Equals(OpenFileFromiCloudTranslated, StringComparison.Ordinal))
                        {
                            await UseUniversalFilePicker();
                        }
                    }
                    if (selection.Equals(UseCameraTranslated, StringComparison.Ordinal))
                    {
                        var checkAndRequestCameraPermission = await this.CheckAndRequestPermissionAsync(new Xamarin.Essentials.Permissions.Camera(), TextNoPermissionCameraTranslated) == PermissionStatus.Granted;
                        if (checkAndRequestCameraPermission)
                        {
                            await UseCamera();
                        }

                    }
                }
                else
                {
                    var answerOptions = new string[] { OpenFileFromGalleryTranslated, UseCameraTranslated };
                    var selection = await UserDialogs.Instance.ActionSheetAsync(SelectActionTranslated, CancelTranslated, null, null, answerOptions);
                    if (selection.Equals(OpenFileFromGalleryTranslated, StringComparison.Ordinal))
                    {
                        var requestPermission = PermissionStatus.Denied;
                        // Android 13 and later use an IReadMediaImagesPermission resolved from the
                        // IoC container; if none is registered the status stays Denied and the
                        // picker is not opened.
                        if (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version.Major >= 13)
                        {
                            MvxSingleton<IMvxIoCProvider>.Instance.TryResolve<IReadMediaImagesPermission>(out var readMediaPermission);
                            if (readMediaPermission != null)
                            {
                                requestPermission = await readMediaPermission.CheckStatusAsync();

                                if (requestPermission != PermissionStatus.Granted)
                                {
                                    requestPermission = await readMediaPermission.RequestAsync();
                                }
                            }
                        }
                        else
                        {
                            requestPermission = await this.CheckAndRequestPermissionAsync(new Xamarin.Essentials.Permissions.StorageRead(), TextNoPermissionStorageTranslated);
                        }

                        if (requestPermission == PermissionStatus.Granted)
                        {
                            await UseUniversalFilePicker();
                        }

                    }
                    if (selection.Equals(UseCameraTranslated, StringComparison.Ordinal))
                    {
                        var checkAndRequestCameraPermission = await this.CheckAndRequestPermissionAsync(new Xamarin.Essentials.Permissions.Camera(), TextNoPermissionCameraTranslated) == PermissionStatus.Granted;
                        if (checkAndRequestCameraPermission)
                        {
                            await UseCamera();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
        }

        public IMvxAsyncCommand<object> BackCommand { get; private set; }

        /// <summary>
        /// Writes the current on-screen count to the question before navigating back, so the
        /// question page shows the same number as this list.
        /// </summary>
        private async Task GoBack(object arg)
        {
            SelectedQuestion.AttachmentsCount.Value = DisplayedAttachmentsList.Count;
            await _navigationService.Navigate<QuestionViewModel, BaseModel>(SelectedSection).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds a picker filter from the client's configured file types for this job's activity
        /// type and rejects picks whose name does not end in one of them. With no configured types
        /// the picker is unfiltered and any file is saved. Errors are logged and rethrown to
        /// AddAttachment.
        /// </summary>
        private async Task UseUniversalFilePicker()
        {
            try
            {
                FileResult filedata = null;
                MvxSingleton<IMvxIoCProvider>.Instance.TryResolve<IDeviceService>(out _deviceService);
                var allTypes = _sharedVariables.ClientConfig.AttachmentFileTypes?
                                                .Where(x => x.ActivityType == SelectedJob.Type)
                                                .SelectMany(x => x.FileTypes)
                                                .ToList();
                FilePickerFileType uploadedFileTypes = null;
                if (allTypes != null && allTypes.Any())
                {
                    // Image and office types are matched with exact case while pdf is lowercased
                    // first. Example: configured "PDF" and "JPG" add the pdf filters but not the
                    // image filters.
                    var imageTypes = new List<string>() { "jpg", "jpeg", "bmp", "gif", "png" };
                    var officeTypes = new List<string>() { "xls", "xlsx", "doc", "docx", "ppt" };
                    List<string> iosTypes = new List<string>();
                    List<string> androidTypes = new List<string>();

                    if (allTypes.Exists(x => imageTypes.Contains(x)))
                    {
                        iosTypes.AddRange(new List<string> { "UTType.Image", "UTType.PNG", "UTType.GIF", "UTType.BMP" });
                        androidTypes.Add("image/*");
                    }

                    if (allTypes.Exists(x => x.ToLowerInvariant() == "pdf"))
                    {
                        iosTypes.Add("UTType.pdf");
                        iosTypes.Add("com.adobe.pdf");
                        androidTypes.Add(MimeTypeMappings.GetMimeType("pdf"));
                    }

                    if (allTypes.Exists(x => officeTypes.Contains(x)))
                    {
                        var officeSelectedTypes = allTypes.Where(x => officeTypes.Contains(x));
                        // Each configured office type adds its MIME type for Android and a
                        // matching type identifier for iOS; types outside the switch add only the
                        // Android entry.
                        foreach (var type in officeSelectedTypes)
                        {
                            var mimeType = MimeTypeMappings.GetMimeType(type);
                            androidTypes.Add(mimeType);
                            switch (type)
                            {
                                case "xls":
                                    iosTypes.Add("com.microsoft.excel.xls");
                                    break;
                                case "xlsx":
                                    iosTypes.Add("org.openxmlformats.spreadsheetml.sheet");
                                    break;
                                case "doc":
                                    iosTypes.Add("com.microsoft.word.doc");
                                    break;
                                case "docx":
                                    iosTypes.Add("org.openxmlformats.wordprocessingml.document");
                                    break;
                                case "ppt":
                                    iosTypes.Add("com.microsoft.powerpoint.\u200Bppt");
                                    iosTypes.Add("org.openxmlformats.presentationml.presentation");
                                    break;

                            }
                        }
                    }

                    // UWP receives the configured extension strings unchanged, while iOS and
                    // Android receive the lists built above, which can be empty if nothing
                    // matched.
                    uploadedFileTypes = new FilePickerFileType(
                       new Dictionary<DevicePlatform, IEnumerable<string>>()
                       {
                                { DevicePlatform.iOS, iosTypes},
                                { DevicePlatform.Android, androidTypes},
                                { DevicePlatform.UWP, allTypes }
                       });
                    filedata = await FilePicker.PickAsync(new PickOptions { PickerTitle = "Please select a file", FileTypes = uploadedFileTypes });
                }
                else
                {
                    filedata = await FilePicker.PickAsync(null);
                }
                if (filedata != null)
                {
                    if (uploadedFileTypes != null)
                    {
                        // The picked name must end with a configured type, ignoring case. Example:
                        // "report.PDF" passes with "pdf" configured; otherwise a failure toast is
                        // shown and nothing is saved.
                        if (allTypes != null && allTypes.Exists(x => filedata.FileName.EndsWith(x, StringComparison.OrdinalIgnoreCase)))
                        {
                            await SaveFilePicker(filedata);
                        }
                        else
                        {
                            ToastConfig toastConfig = new ToastConfig("Please select a valid file type");
                            toastConfig.Position = ToastPosition.Bottom;
                            toastConfig.BackgroundColor = Constants.ColorConstants.ToastFail;
                            UserDialogs.Instance.Toast(toastConfig);
                        }
                        return;
                    }
                    else
                    {
                        await SaveFilePicker(filedata);
                    }

                }
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Reads the picked file fully into memory, resizes it if it is an image and saves it as a
        /// new user attachment with a fresh id, all under one loading indicator.
        /// </summary>
        private async Task SaveFilePicker(FileResult filedata)
        {
            using (UserDialogs.Instance.Loading(WorkingTranslated))
            {
                var name = filedata.FileName;
                var icon = GetIconFromExtension(Path.GetExtension(filedata.FileName));
                var path = filedata.FullPath;
                byte[] data = null;
                using (Stream s = await filedata.OpenReadAsync())
                {
                    using (MemoryStream memstream = new MemoryStream())
                    {
                        s.CopyTo(memstream);
                        data = memstream.ToArray();
                        data = await ResizeImage(icon, data);
                    }
                }
                AttachmentPresentationModel newDocument = new AttachmentPresentationModel(name, path, data, Guid.NewGuid(), true, icon);
                await SaveNewAttachment(newDocument);
            }
        }

        /// <summary>
        /// Picks a photo through Plugin.Media on iOS. The rotated stream is read so the saved bytes
        /// have the orientation applied, and only the file name is kept as the path.
        /// </summary>
        private async Task UseFilePickerForiOSGallery()
        {
            try
            {
                MediaFile mediaFile = await CrossMedia.Current.PickPhotoAsync();
                if (mediaFile != null)
                {
                    using (UserDialogs.Instance.Loading(WorkingTranslated))
                    {
                        var name = Path.GetFileName(mediaFile.Path);
                        var icon = GetIconFromExtension(Path.GetExtension(mediaFile.Path));
                        var path = name;
                        byte[] data = null;
                        using (Stream s = mediaFile.GetStreamWithImageRotatedForExternalStorage())
                        {
                            using (MemoryStream memstream = new MemoryStream())
                            {
                                s.CopyTo(memstream);
                                data = memstream.ToArray();
                                data = await ResizeImage(icon, data);
                            }
                        }
                        AttachmentPresentationModel newDocument = new AttachmentPresentationModel(name, path, data, Guid.NewGuid(), true, icon);
                        await SaveNewAttachment(newDocument);
                    }
                }

            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Resizes only non-empty data whose icon is Image; if no device service is registered the
        /// bytes come back unchanged, so non-image files are never altered.
        /// </summary>
        private async Task<byte[]> ResizeImage(FontAwesomeIcon icon, byte[] data)
        {
            if (icon == ActivityManager.Core.Models.FontAwesomeIcon.Image && data != null && data.Length > 0)
            {
                MvxSingleton<IMvxIoCProvider>.Instance.TryResolve(out _deviceService);
                if (_deviceService != null)
                {
                    data = await _deviceService.ResizeImage(data);
                }
            }
            return data;
        }

        /// <summary>
        /// Same save steps as the gallery picker, but the file comes from a new camera capture; a
        /// null capture, from cancel or no camera, saves nothing.
        /// </summary>
        private async Task UseCamera()
        {
            MediaFile mediaFile = await PickFromCamera();
            if (mediaFile != null)
            {
                using (UserDialogs.Instance.Loading(WorkingTranslated))
                {
                    var name = Path.GetFileName(mediaFile.Path);
                    var icon = GetIconFromExtension(Path.GetExtension(mediaFile.Path));
                    var path = name;
                    byte[] data = null;
                    using (Stream s = mediaFile.GetStreamWithImageRotatedForExternalStorage())
                    {
                        using (MemoryStream memstream = new MemoryStream())
                        {
                            s.CopyTo(memstream);
                            data = memstream.ToArray();
                            data = await ResizeImage(icon, data);
                        }
                    }
                    AttachmentPresentationModel newDocument = new AttachmentPresentationModel(name, path, data, Guid.NewGuid(), true, icon);
                    await SaveNewAttachment(newDocument);
                }
            }
        }

        /// <summary>
        /// Plugin.Media must be initialized before its availability flags are read. With no camera
        /// or no photo support the user is alerted and null is returned.
        /// </summary>
        private async Task<MediaFile> PickFromCamera()
        {
            await CrossMedia.Current.Initialize();
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                UserDialogs.Instance.Alert(CameraNotAvailableTranslated, null, OkTranslated);
                return null;
            }

            // The rear camera is used and the photo is also saved to the device album;
            // PhotoSize.Custom with CustomPhotoSize 50 scales the image to half size, with quality
            // 92 applied to the compression.
            return await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear,
                SaveToAlbum = true,
                Directory = "ActivityManager",
                CompressionQuality = 92,
                CustomPhotoSize = 50,
                PhotoSize = Plugin.Media.Abstractions.PhotoSize.Custom,
                ModalPresentationStyle = Plugin.Media.Abstractions.MediaPickerModalPresentationStyle.OverFullScreen

            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns at once if already granted; otherwise requests on the main thread, where
        /// Xamarin.Essentials permission prompts must run. Other outcomes such as Restricted are
        /// returned without an alert.
        /// </summary>
        private async Task<PermissionStatus> CheckAndRequestPermissionAsync<T>(T permission, string alertText)
                        where T : Xamarin.Essentials.Permissions.BasePermission
        {
            var status = await permission.CheckStatusAsync();
            if (status == PermissionStatus.Granted)
            {
                return status;
            }
            status = await Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(async () =>
            {
                return await permission.RequestAsync();
            });
            if (status == PermissionStatus.Denied)
            {
                // A denial on Android shows the given alert except on major version 13, where
                // Granted is returned instead; a denial on iOS shows the settings hint, and the
                // original Denied status is returned in both of those alert cases.
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    // See: https://github.com/xamarin/Xamarin.Essentials/issues/1685
                    if (DeviceInfo.Version.Major != 13)
                    {
                        UserDialogs.Instance.Alert(alertText, null, OkTranslated);
                    }
                    else
                    {
                        return PermissionStatus.Granted;
                    }
                }

                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    UserDialogs.Instance.Alert(TextUpdateSettingsTranslated, null, OkTranslated);
                }
                return status;
            }
            return status;
        }
    }
}
