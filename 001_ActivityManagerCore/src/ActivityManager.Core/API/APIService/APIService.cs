/*
 * Connects local storage to the remote job server. It resolves the current client from a cached
 * client list and keeps a stored login, whose base URL and bearer token it uses to fetch jobs,
 * attachments, activities, dealers, customers, notes, notifications and report data. Most
 * reference data follows one pattern: read a named object from the file system service, and only
 * when it is missing, empty or a refresh is requested, call the matching GetServer method and
 * store whatever comes back. Jobs flow from GetAllJobs through GetUserJobs, which merges server
 * job ids into device jobs, and then into ActualServerJobs, which merges full job downloads into
 * the shared _jobs list; attachments are then rebound, downloaded in the background or pruned.
 * Outgoing work goes through PushPendingToServer, which guards itself with the shared
 * server-saving flag and pushes attachments before job data. Most network methods check
 * connectivity first, log failures and return empty results rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ActivityManager.Core.API.HttpClient;
using ActivityManager.Core.InternalServices.Archive;
using ActivityManager.Core.InternalServices.DeviceService;
using ActivityManager.Core.InternalServices.Extensions;
using ActivityManager.Core.InternalServices.Helpers;
using ActivityManager.Core.InternalServices.Shared;
using ActivityManager.Core.InternalServices.Storage;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.Activity;
using ActivityManager.Core.Models.Attachments;
using ActivityManager.Core.Models.Brand;
using ActivityManager.Core.Models.CheckList;
using ActivityManager.Core.Models.ClientService;
using ActivityManager.Core.Models.Customer;
using ActivityManager.Core.Models.Dealer;
using ActivityManager.Core.Models.DynamicFields;
using ActivityManager.Core.Models.Http;
using ActivityManager.Core.Models.VersionControl;
using ActivityManager.Core.Models.Job;
using ActivityManager.Core.Models.Login;
using ActivityManager.Core.Models.Note;
using ActivityManager.Core.Models.Notification;
using ActivityManager.Core.Models.OpportunityCalculator;
using ActivityManager.Core.Models.PollServer;
using ActivityManager.Core.Models.PurchaseReport;
using ActivityManager.Core.Models.Register;
using ActivityManager.Core.Resources;
using AnyForms.Data.Models.V3;
using AutoMapper;
using MvvmCross;
using MvvmCross.IoC;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings;
using Serilog;
using Xamarin.Forms;
using JobModel = ActivityManager.Core.Models.Job.JobModel;
using UserJobModel = ActivityManager.Core.Models.Job.UserJobModel;
using ClientConfiguration = ActivityManager.Core.Models.ClientService.ClientConfiguration;
using AttachmentModel = AnyForms.Data.Models.V3.AttachmentModel;
using BrandModel = ActivityManager.Core.Models.Brand.BrandModel;
using CustomerModel = ActivityManager.Core.Models.Customer.CustomerModel;
using DealerModel = ActivityManager.Core.Models.Dealer.DealerModel;
using CustomerDetailsModel = ActivityManager.Core.Models.Customer.CustomerDetailsModel;
using ActivityModel = ActivityManager.Core.Models.Activity.ActivityModel;
using OpportunityCalculatorModel = ActivityManager.Core.Models.OpportunityCalculator.OpportunityCalculatorModel;
using SalesDataModel = ActivityManager.Core.Models.PurchaseReport.SalesDataModel;

namespace ActivityManager.Core.API.APIService
{
    /// <summary>
    /// Implements IAPIService. Two mutable fields are shared between methods: _clients (GetClient,
    /// GetServer, DownloadClients) and _jobs (GetAllJobs and its continuation ActualServerJobs).
    /// Calls that read them rely on an earlier step in the same flow having loaded them.
    /// </summary>
    public class APIService : IAPIService
    {
        private readonly IFileSystemService _fileSystemService;
        private readonly IArchiveService _archiveService;
        private readonly ISharedVariables _sharedVariablesService;
        private readonly IDeviceService _deviceService;
        private readonly IMapper _mapper;
        /// <summary>
        /// In-memory copy of the client list. GetClient reloads it from Clients.json on every call,
        /// DownloadClients replaces it from the server, and GetServer reads it without reloading.
        /// </summary>
        private IEnumerable<ClientModel> _clients;
        /// <summary>
        /// Counts client-list downloads made by GetServer. GetServer stops retrying once the count
        /// reaches 5, and only ResetDownloadClientCount sets it back to 0; GetClient always calls
        /// that reset and DownloadClients calls it only when asked.
        /// </summary>
        private int _downloadClientAttempts;
        /// <summary>
        /// Working job list for the current GetAllJobs call. GetAllJobs fills it from stored jobs
        /// before the ActualServerJobs continuation runs, and that continuation merges server jobs
        /// into it, so it must be populated first.
        /// </summary>
        private List<JobModel> _jobs;
        /// <summary>
        /// Settings key read through CrossSettings in GenerateMockAttachmentsAsync. When the stored
        /// value is true, generated attachments get their data from the alternative image resource.
        /// </summary>
        private const string HDToggleKey = "HDToggle";

        private const bool HDToggleDefault = false;

        /// <summary>
        /// Handle to the background attachment download that GetAllJobs starts when the client
        /// configuration enables AttachmentBackgroundThread. Each such call replaces it, and it
        /// stays null until the first one, so callers that need the downloaded attachments should
        /// await it.
        /// </summary>
        public Task GetAttachmentsTask { get; set; }

        /// <summary>
        /// Re-entry counter for PushPendingToServer while another save holds the server-saving
        /// flag. Values 0 to 5 mean wait and retry; at 6 the call either takes over (if cancelled)
        /// or gives up. It is reset to 0 on every path that proceeds or gives up.
        /// </summary>
        private int _pushPendingToServerCount;

        /// <summary>
        /// All dependencies are injected except the device service, which is looked up per platform
        /// below.
        /// </summary>
        public APIService(
            IFileSystemService fileSystemService,
            ISharedVariables sharedVariablesService,
            IArchiveService archiveService,
            IMapper mapper
            )
        {
            _fileSystemService = fileSystemService;
            _archiveService = archiveService;
            _sharedVariablesService = sharedVariablesService;

            // On iOS and Android the device service comes from the Xamarin.Forms DependencyService
            // as a global instance. On other platforms it is resolved from the MvvmCross
            // container, and TryResolve leaves the field null when nothing is registered.
            // ActualServerJobs reads _deviceService.Version for every job.
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                _deviceService = DependencyService.Get<IDeviceService>(DependencyFetchTarget.GlobalInstance);
            }
            else
            {
                Mvx.IoCProvider.TryResolve(out _deviceService);
            }
            _mapper = mapper;
        }

        /// <summary>
        /// Returns the client whose ClientId matches the current client id from shared variables,
        /// or null. An empty stored list, or refresh=true, triggers GetServer with a fresh attempt
        /// counter, and a failed GetServer returns null. A missing file (null list) without refresh
        /// does not trigger a download and ends in null.
        /// </summary>
        public async Task<ClientModel> GetClient(bool refresh = false)
        {
            // Reread on every call, replacing whatever _clients held before.
            _clients = await _fileSystemService.RetrieveObject<List<ClientModel>>("Clients.json");

            // Example: when DownloadClients last ran offline it stored an empty list, so this call
            // finds Count 0 and goes to the server. With refresh=true the download path is taken
            // even when clients are already cached.
            if ((_clients != null && !_clients.Any()) || refresh)
            {
                ResetDownloadClientCount();
                // GetServer may call DownloadClients, which replaces _clients, so the check below
                // sees a freshly downloaded list.
                if (!(await GetServer()).Success)
                    return null;
            }

            if (_clients != null && _clients.Any())
            {
                var clientId = _sharedVariablesService.GetCurrentClientId();
                return _clients.FirstOrDefault(x => x.ClientId == clientId);
            }

            return null;
        }

        /// <summary>
        /// Builds a ClientResponse for the current client. When _clients already holds entries, it
        /// answers from memory without any network request. Otherwise, if online, it downloads the
        /// client list and calls itself again while _downloadClientAttempts is 0 to 4. Trace with a
        /// server that keeps returning nothing: five calls each download and recurse, and the sixth
        /// sees 5 and returns the connectivity error.
        /// </summary>
        public async Task<ClientResponse> GetServer()
        {
            // Connectivity is checked before the cache branch, so this check runs even when the
            // cached answer is returned.
            var IsConnected = await HttpService.IsConnected();

            if (_clients != null && _clients.Any())
            {
                var clientId = _sharedVariablesService.GetCurrentClientId();
                // SingleOrDefault throws when more than one cached client has this id. It returns
                // null when none does, which becomes the Invalid Client response.
                var client = _clients.SingleOrDefault(x => x.ClientId == clientId);

                if (client == null)
                    return new ClientResponse { Success = false, ErrorMessage = "Invalid Client" };

                // ClientConfigurationUrl is assembled as
                // {ApiUrl}/Content/ClientConfiguration/v2/{ClientId}.zip. ClientBaseUrl is the
                // plain ApiUrl, which later requests prefix to /api/v3 paths.
                return new ClientResponse
                {
                    Success = true,
                    ClientName = client.ClientName,
                    Languages = client.Languages,
                    ShowLanguages = client.ShowLanguages,
                    RoleName = client.RoleName,
                    ClientConfigurationUrl = $"{client.ApiUrl}/Content/ClientConfiguration/v2/{client.ClientId}.zip",
                    ClientId = client.ClientId,
                    ClientBaseUrl = client.ApiUrl
                };
            }

            if (!IsConnected)
                return new ClientResponse { Success = false, ErrorMessage = "Not connected to the internet" };

            // The counter is not reset on success here. GetClient resets it before calling, so a
            // direct caller that has used up the five attempts keeps getting the failure message
            // until ResetDownloadClientCount runs.
            if (_downloadClientAttempts < 5)
            {
                Log.Information("Attempting to download Clients again: {0}", _downloadClientAttempts);
                _downloadClientAttempts++;
                await DownloadClients(false);
                return await GetServer();
            }
            return new ClientResponse { Success = false, ErrorMessage = "Please ensure you have internet connectivity" };
        }

        /// <summary>
        /// Fetches the full client list (timeout argument 120) and persists it to Clients.json.
        /// Exceptions are logged and swallowed; if the request itself fails, _clients keeps its old
        /// value. Offline, it writes an empty list to the file without touching _clients, which
        /// makes the next GetClient see an empty list and retry through GetServer.
        /// </summary>
        public async Task DownloadClients(bool resetCount = false)
        {
            if (await HttpService.IsConnected())
                try
                {
                    if (resetCount)
                        ResetDownloadClientCount();
                    // Assigned before the store, so GetServer's recursive call reads the new list
                    // from memory even if the file write that follows throws.
                    _clients = await HttpService.ExecuteRequest<AllClientsRequest, IEnumerable<ClientModel>>(new AllClientsRequest(), 120);

                    await _fileSystemService.StoreObject("Clients.json", _clients);
                    Log.Information("Downloaded Clients.json");

                }
                catch (Exception e)
                {
                    Log.Error(e, e.Message);
                }
            else
            {
                var enumerable = new List<ClientModel>().AsEnumerable();
                await _fileSystemService.StoreObject("Clients.json", enumerable);
            }
        }

        /// <summary>
        /// Allows GetServer to try up to five client-list downloads again.
        /// </summary>
        public void ResetDownloadClientCount() => _downloadClientAttempts = 0;

        /// <summary>
        /// Downloads a zip from Url and writes each archive entry into the cache under ClientId,
        /// replacing any existing file of the same name. Nothing happens when Url is null, and
        /// JobId is not read by the body. A new HttpClient is created and disposed for each call.
        /// </summary>
        public async Task DownloadContentZip(string Url, string ClientId, int? JobId)
        {
            using (var client = GetCustomClient())
            {
                if (Url != null)
                {
                    var stream = await client.GetStreamAsync(Url);
                    var zippedFiles = await _archiveService.ExpandArchive(stream);

                    foreach (var zFile in zippedFiles)
                    {
                        // Entry keys are separated by '/'. For Images/Logos/a.png the directory
                        // chain becomes [ClientId, Images, Logos] and the file name a.png; a key
                        // with no '/' lands directly under ClientId.
                        var directory = zFile.Key.Split('/').ToList();

                        var cacheDirectories = new List<string> { ClientId };

                        if (directory.Count > 1)
                            cacheDirectories.AddRange(directory.Take(directory.Count - 1).ToList());

                        // The existing file is deleted first so the downloaded bytes replace an
                        // older cached copy.
                        await _fileSystemService.DeleteFile(directory.Last(), cacheDirectories.ToArray());
                        await _fileSystemService.WriteFileBytes(zFile.Value, directory.Last(), cacheDirectories.ToArray());
                    }

                    Log.Information("Downloaded content zip file.");
                }
            }
        }

        /// <summary>
        /// A plain HttpClient without the HttpService request helpers; only DownloadContentZip uses
        /// it, for the zip download without a bearer header.
        /// </summary>
        private System.Net.Http.HttpClient GetCustomClient() => new System.Net.Http.HttpClient();

        /// <summary>
        /// Returns the client configuration from the server, or a new default ClientConfiguration
        /// when offline, when the result is not successful, or when anything throws. A successful
        /// result is also saved through SetClientConfig; other methods read it back with
        /// GetClientConfig for timeouts, date windows and the attachment-thread switch.
        /// </summary>
        public async Task<ClientConfiguration> GetClientConfiguration()
        {
            var configuration = new ClientConfiguration();

            if (await HttpService.IsConnected())
                try
                {
                    var client = await GetClient();
                    // Maps the V3 wire model to the local ClientConfiguration. The request goes to
                    // {ApiUrl}/api/v3/client/getconfig and carries the client's RoleName as Brand,
                    // plus its Environment.
                    var result = await HttpService.ExecuteRequestMapped<ClientConfigurationRequest, AnyForms.Data.Models.V3.ClientConfiguration, ClientConfiguration>(new ClientConfigurationRequest
                    {
                        Url = $"{client.ApiUrl}/api/v3/client/getconfig",
                        Brand = client.RoleName,
                        Environment = client.Environment
                    });
                    if (result.Success)
                    {
                        configuration = result;
                        await _sharedVariablesService.SetClientConfig(result);
                        Log.Information("Downloaded Clients configuration");
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e, "Couldn't download ClientConfiguration: {0}", e.Message);
                }


            return configuration;
        }

        /// <summary>
        /// Returns the current user's jobs. Without syncButton, if stored jobs include any for this
        /// user that were never pushed or pushed within 14 days, it saves and returns those with no
        /// network call. Otherwise it gets job ids from GetUserJobs, downloads and merges full jobs
        /// in ActualServerJobs, stores the result and may start the background attachment download.
        /// Returns null if the merge returned null.
        /// </summary>
        public async Task<List<JobModel>> GetAllJobs(bool syncButton = false)
        {
            // _jobs must hold all stored jobs, not only this user's, before the continuation below
            // runs, because ActualServerJobs merges into this field and returns it.
            _jobs = await _sharedVariablesService.GetStoredJobs();

            // A stored login is required here. Its UserId is a string, so job UserIds are compared
            // through ToString.
            var login = await _sharedVariablesService.GetStoredLogin();
            var clientConfig = await _sharedVariablesService.GetClientConfig();

            if (_jobs == null)
                _jobs = new List<JobModel>();

            Log.Information("Stored Job Count: {0}", _jobs.Count);

            // Example: a job pushed 10 days ago is kept, one pushed 20 days ago is dropped, and a
            // job never pushed (Pushed is null) is kept.
            var userJobs = _jobs.Where(x => x.UserId.ToString() == login.UserId && (!x.Pushed.HasValue || x.Pushed.Value > DateTime.UtcNow.AddDays(-14))).ToList();

            Log.Information("Stored User Job Count: {0}", userJobs.Count);

            // Get all UserJobs if having no jobs or synching
            if (syncButton || userJobs.Count == 0)
            {
                // GetUserJobs produces job ids, and ContinueWith passes that task to
                // ActualServerJobs only if it ran to completion; otherwise the continuation is
                // cancelled and awaiting it throws. ContinueWith with an async delegate yields a
                // Task wrapping a Task of the list, hence await await.
                _jobs = await await (GetUserJobs(userJobs, login).ContinueWith(ActualServerJobs,
                    TaskContinuationOptions.OnlyOnRanToCompletion));
                if (_jobs == null)
                    return null;

                Log.Information("Filtered Jobs: {0}", _jobs.Count);

                // GetServerAttachments loads jobs through GetStoredJobs rather than _jobs, so this
                // save decides which jobs the background download sees.
                await _sharedVariablesService.SetJobs(_jobs); //Ensure task jobs are saved prior to GetAttachmentsTask

                // When AttachmentBackgroundThread is on, GetServerJobsById has asked the server to
                // leave attachments out. They are fetched afterwards on a thread-pool task that
                // this method does not await.
                if (clientConfig.AttachmentBackgroundThread)
                    GetAttachmentsTask = Task.Run(async () =>
                    {
                        await GetServerAttachments(syncButton);
                    });

                return _jobs;
            }
            else
            {
                // The filtered list is saved as the whole stored job set, so on this path jobs of
                // other users, and jobs pushed 14 or more days ago, are dropped from storage.
                await _sharedVariablesService.SetJobs(userJobs);
                Log.Information("Filtered Jobs: {0}", userJobs.Count);

                return userJobs;
            }


        }

        /// <summary>
        /// Merges the server's job summaries for the user into deviceUserJobs, then returns the ids
        /// of this user's jobs whose appointment falls in the display window. Server jobs still
        /// pending upload are excluded first so local unsent changes are not overwritten. Existing
        /// device jobs take JobId and AppointmentDate from the server, and IsComplete only moves
        /// from false to true. Server jobs not on the device are appended as minimal JobModels.
        /// </summary>
        public async Task<List<int>> GetUserJobs(List<JobModel> deviceUserJobs, StoredLogin login)
        {
            // This configuration sets the returned window. When TaskDisplayPreviousMonths and
            // TaskDisplayFutureMonths are both non-zero, appointments from now minus the first to
            // now plus the second count; for example, 3 and 2 give three months back to two months
            // ahead. If either is 0, the window is one month either side.
            var clientConfig = await _sharedVariablesService.GetClientConfig();

            // GetUserServerJobs returns an empty list when offline or on any failure; the merge
            // below then only filters the existing device jobs.
            var sUserJobs = await GetUserServerJobs();
            sUserJobs = sUserJobs.Where(x => x != null).ToList();
            var pendingJobs = await _sharedVariablesService.GetStoredPendingJobs();

            if (pendingJobs != null && pendingJobs.Any()) // if jobs are pending to be sent to server, update pending jobs prior to removing them from sUserJobs
            {
                // Builds a comma-separated id list for the log only: pending jobs 12 and 15 give
                // "12, 15" with a count of 2.
                var pendingJobIds = pendingJobs.FirstOrDefault().JobId.ToString();
                if (pendingJobs.Count > 1)
                    pendingJobIds = pendingJobs.Select(x => x.JobId.ToString()).Aggregate((a, b) => $"{a}, {b}");

                Log.Information("Pending JobId(s) to be sent: {0} ({1})", pendingJobIds, pendingJobs.Count);

                sUserJobs = sUserJobs.Where(x => !pendingJobs.Any(y => y.JobId == x.JobId)).ToList(); //If pending, skip overriding records.
            }

            Log.Information("Total Server User Jobs: {0}", sUserJobs.Count);

            // update jobs already stored on device with changes from current user jobs
            foreach (var serverJob in sUserJobs.ToList())
            {
                // deviceUserJobs holds the same JobModel objects as GetAllJobs' _jobs, so updates
                // here also change _jobs. Entries added below exist only in deviceUserJobs and
                // reach _jobs only through the downloads in ActualServerJobs.
                var storedJob = deviceUserJobs.Find(x => x.JobId == serverJob.JobId);

                if (storedJob != null)
                {
                    storedJob.JobId = serverJob.JobId;
                    storedJob.AppointmentDate = serverJob.AppointmentDate;
                    if (serverJob.IsComplete)
                        storedJob.IsComplete = serverJob.IsComplete;

                    // The appointment date is mirrored into a label profile field whose Id is one
                    // of these three; only the first matching field is updated.
                    var appointmentDateIds = new List<string> { "DateEvaluation", "Profile.DateEvaluation", "Visit.Date" };
                    if (storedJob.ProfileData != null && storedJob.ProfileData.Exists(x => appointmentDateIds.Exists(y => y == x.Id) && x.Type == "label"))
                    {
                        var appointmentDateField = storedJob.ProfileData.Find(x => appointmentDateIds.Exists(y => y == x.Id) && x.Type == "label");
                        try
                        {
                            // Formatted with the current culture as a two-digit day, full month
                            // name and four-digit year. Every exception is caught, but only those
                            // whose message contains "Element not found" are logged.
                            appointmentDateField.Value = serverJob.AppointmentDate.ToString("dd MMMM yyyy");
                        }
                        catch (Exception e)
                        {
                            if (e.Message.Contains("Element not found"))
                            {
                                Log.Information("Item Element couldn't be found: {0}", appointmentDateField.Binding);
                            }
                        }
                    }
                }
                else
                {
                    // int.Parse requires login.UserId to be numeric. A server job that is already
                    // complete starts as IsSynced, so the !IsSynced filters in PushPendingToServer
                    // and GetServerAttachments skip it.
                    deviceUserJobs.Add(new JobModel
                    {
                        JobId = serverJob.JobId,
                        IsComplete = serverJob.IsComplete,
                        AppointmentDate = serverJob.AppointmentDate,
                        UserId = int.Parse(login.UserId),
                        IsSynced = serverJob.IsComplete
                    });
                }
            }

            //Get Task Display jobs that are within certain dates
            if (clientConfig.TaskDisplayPreviousMonths != 0 && clientConfig.TaskDisplayFutureMonths != 0)
                return deviceUserJobs.Where(x => x.UserId.ToString() == login.UserId
                                                 && x.AppointmentDate >= DateTime.UtcNow.AddMonths(-clientConfig.TaskDisplayPreviousMonths)
                                                 && x.AppointmentDate <= DateTime.UtcNow.AddMonths(clientConfig.TaskDisplayFutureMonths)).Select(x => x.JobId).ToList();

            //revert back to not showing old Tasks that have already had their date passed
            return deviceUserJobs.Where(x => x.UserId.ToString() == login.UserId
                                             && x.AppointmentDate >= DateTime.UtcNow.AddMonths(-1)
                                             && x.AppointmentDate <= DateTime.UtcNow.AddMonths(1)).Select(x => x.JobId).ToList();

        }

        /// <summary>
        /// Continuation for GetAllJobs that downloads full jobs for the ids and merges them into
        /// _jobs. A server job matches by JobId, else by a non-empty OfflineAppointmentId. A
        /// matched job without an ActivityId is replaced outright; otherwise its schedule fields
        /// are refreshed. An unmatched server job is added only if it has an ActivityId and is not
        /// complete. Every job is then stamped with the current device and has its attachments
        /// rebound; the list is then pruned by push age.
        /// </summary>
        private async Task<List<JobModel>> ActualServerJobs(Task<List<int>> jobIdsTask, object arg)
        {
            if (jobIdsTask.IsFaulted)
            {
                Log.Error("Getting Jobs from Ids failed");
                return null;
            }

            var jobIds = await jobIdsTask;

            // Returns an empty list when offline or on failure. The merge loop is then skipped,
            // but device stamping, rebinding and pruning still run over the stored jobs.
            var serverJobs = await GetServerJobsById(jobIds);

            foreach (var serverJob in serverJobs.ToList().Where(x => x != null))
            {
                var existingJob = _jobs.Find(x => x.JobId == serverJob.JobId); //Find job by JobId

                // Find job by a matching Offline JobId
                if (existingJob == null && serverJob.OfflineAppointmentId != null && serverJob.OfflineAppointmentId != Guid.Empty)
                    existingJob = _jobs.Find(x => x.OfflineAppointmentId == serverJob.OfflineAppointmentId);

                if (existingJob != null)
                {
                    // A stored job with an empty ActivityId is swapped for the server copy instead
                    // of being updated field by field.
                    if (existingJob.ActivityId == Guid.Empty)
                    {
                        _jobs.Remove(existingJob);
                        _jobs.Add(serverJob);
                        continue;
                    }

                    existingJob.JobId = serverJob.JobId;
                    existingJob.AppointmentDate = serverJob.AppointmentDate;
                    existingJob.AppointmentTime = serverJob.AppointmentTime;
                    existingJob.DueDate = serverJob.DueDate;

                    // IsComplete and IsSynced are copied only when the server value is true, so a
                    // false from the server never resets a local completion or sync.
                    if (serverJob.IsComplete)
                    {
                        existingJob.IsComplete = serverJob.IsComplete;
                    }

                    if (serverJob.IsSynced)
                        existingJob.IsSynced = serverJob.IsSynced;

                    var appointmentDateIds = new List<string> { "DateEvaluation", "Profile.DateEvaluation", "Visit.Date" };
                    if (existingJob.ProfileData != null && existingJob.ProfileData.Exists(x => appointmentDateIds.Exists(y => y == x.Id) && x.Type == "label"))
                    {
                        var appointmentDateField = existingJob.ProfileData.Find(x => appointmentDateIds.Exists(y => y == x.Id) && x.Type == "label");
                        try
                        {
                            appointmentDateField.Value = serverJob.AppointmentDate.ToString("dd MMMM yyyy");
                        }
                        catch (Exception e)
                        {
                            if (e.Message.Contains("Element not found"))
                                Log.Information("Item Element couldn't be found: {0}", appointmentDateField.Binding);
                        }
                    }
                    // Matched jobs stop here, so the ActivityId and completion checks below apply
                    // only to jobs new to the device.
                    continue;
                }

                if (serverJob.ActivityId == Guid.Empty)
                {
                    var message = serverJob.IsComplete ? "completed" : "non-completed";
                    Log.Warning("JobId {0} is marked as {1}, but has no meta data", serverJob.JobId, message);
                    continue;
                }

                // A completed server job the device has never seen is not added, so finished work
                // is not listed when it is downloaded for the first time.
                if (!serverJob.IsComplete)
                    _jobs.Add(serverJob);
            }

            // Mark each job with current device info, just incase client migrates to a different device type after the original job was created
            foreach (var job in _jobs.ToList())
            {
                if (!string.IsNullOrEmpty(job.Device) && job.Device != Device.RuntimePlatform) // if job was created with without Device Info, or is the same device, ignore
                    Log.Information("JobId {0} was originally saved with {1} but is now running against {2}", job.JobId, job.Device, Device.RuntimePlatform);

                // Overwritten on every job in _jobs, not only on those downloaded in this call.
                job.Device = Device.RuntimePlatform;
                job.DeviceIdiom = Device.Idiom.ToString();
                job.DeviceVersion = _deviceService.Version;

                // ProfileData values that arrived as raw JObject are converted by field type,
                // compared in upper case. SIGNATURE becomes bytes from ObjectToByteArray; QUESTION
                // becomes a DynamicQuestionModel and DROPDOWN a DropdownConfigurationModel. Any
                // other type becomes a V3 DynamicFieldModel, all through AutoMapper.
                if (job.ProfileData.Exists(x => x.Value is JObject))
                {
                    var profileJObjectComplex = job.ProfileData.Where(x => x.Value is JObject).ToList();
                    if (profileJObjectComplex != null && profileJObjectComplex.Any())
                    {
                        foreach (var item in profileJObjectComplex)
                        {
                            switch (item.Type.ToUpper())
                            {
                                case "SIGNATURE":
                                    var signatureBArr = ObjectToByteArray(item.Value);
                                    item.Value = signatureBArr;
                                    break;
                                case "QUESTION":
                                    item.Value = _mapper.Map<JObject, DynamicQuestionModel>(item.Value);
                                    break;
                                case "DROPDOWN":
                                    item.Value = _mapper.Map<JObject, DropdownConfigurationModel>(item.Value);
                                    break;
                                default:
                                    item.Value = _mapper.Map<JObject, AnyForms.Data.Models.V3.DynamicFieldModel>(item.Value);
                                    break;
                            }
                        }
                    }
                }
            }

            // Background process to re-bind attachments to the JobId if JobId was zero before loading the job (attachments added prior to connectivity)
            await Task.WhenAll(_jobs.Select(x => RebindAuditAttachments(x.JobId)));

            // delete attachments for jobs that were marked as pushed more than 14 days ago
            var pushedJobs = _jobs.ToList().Where(x => x.Pushed.HasValue && x.Pushed.Value <= DateTime.UtcNow.AddDays(-14)).ToList();
            // Attachments of jobs pushed 14 or more days ago are deleted. The job stays in _jobs,
            // is left out of the returned list, and GetAllJobs then saves that list as the stored
            // jobs.
            foreach (var doomedJob in pushedJobs)
            {
                await _sharedVariablesService.DeleteAttachmentsFromJob(doomedJob);
            }

            return _jobs.Where(x => !x.Pushed.HasValue || x.Pushed.Value > DateTime.UtcNow.AddDays(-14)).ToList();  // Filter out any jobs that were pushed more than 14 days ago
        }

        /// <summary>
        /// Serialises the object's string form, not the object itself, with BinaryFormatter. For a
        /// JObject that string is its JSON text, so the bytes are the BinaryFormatter encoding of
        /// that text.
        /// </summary>
        public static byte[] ObjectToByteArray(object obj)
        {
            var bin_formatter = new BinaryFormatter();

            using (var memory_stream = new MemoryStream())
            {
                bin_formatter.Serialize(memory_stream, obj.ToString());
                return memory_stream.ToArray();
            }
        }

        /// <summary>
        /// Fetches the user's job summaries from /api/v3/jobs/foruserid with the bearer token and
        /// the configured HttpTimeout, and maps each V3 UserJobModel to the local model. An empty
        /// list is returned when offline, on any non-OK status, on an empty or null body, on
        /// timeout or on any other exception. Callers see the same result for an empty account and
        /// for a failure; only the log tells them apart.
        /// </summary>
        public async Task<List<UserJobModel>> GetUserServerJobs()
        {
            if (!await HttpService.IsConnected())
            {
                Log.Information("GetUserServerJobs wasn't called as app is offline");
                return new List<UserJobModel>();
            }

            try
            {
                Log.Verbose("GetUserServerJobs called");

                var login = await _sharedVariablesService.GetStoredLogin();
                var clientConfig = await _sharedVariablesService.GetClientConfig();

                var request = new UserClientRequest
                {
                    Url = $"{login.ClientBaseUrl}/api/v3/jobs/foruserid",
                    AuthenticationHeaderValue = new AuthenticationHeaderValue("Bearer", login.AccessToken),
                    ClientName = "XamarinClient",
                    Username = login.UserName,
                    UserId = login.UserId
                };

                var response = await HttpService.ExecuteRequest(request, clientConfig.HttpTimeout);
                // 500 and 401 are only logged; control falls through to the OK check and then to
                // the empty result.
                if (response.StatusCode == HttpStatusCode.InternalServerError)
                    Log.Error("GetUserServerJobs attempted {0}, but returned {1}", request.Url, response.StatusCode);

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                    Log.Error("GetUserServerJobs attempted {0}, but returned {1}", request.Url, response.StatusCode);

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var userJobs = await response.Content.ReadAsJsonAsync<List<AnyForms.Data.Models.V3.UserJobModel>>();

                    if (userJobs != null && userJobs.Any())
                    {
                        Log.Information("GetUserServerJobs returned {0} user jobs", userJobs.Count);
                        return userJobs.Select(x => _mapper.Map<AnyForms.Data.Models.V3.UserJobModel, UserJobModel>(x)).ToList();
                    }

                    Log.Information("GetUserServerJobs returned null!");
                }
            }
            catch (TimeoutException)
            {
                Log.Error("ApiService-GetUserServerJobs: Timed out");
            }
            catch (Exception e)
            {
                Log.Error(e, "ApiService-GetUserServerJobs: {0}", e.Message);
            }

            return await Task.FromResult(new List<UserJobModel>());
        }

        /// <summary>
        /// Downloads full jobs for jobIds from /api/v3/jobs/GetByIds as a zip. Each .json entry is
        /// decoded as a V3 JobModel, mapped and collected. Any other entry is treated as an
        /// attachment, written under ClientId and the entry's JobId, and recorded in
        /// {JobId}Attachments. A failing entry is logged and skipped. Offline, non-OK, empty
        /// content, timeouts and other exceptions yield an empty list.
        /// </summary>
        public async Task<List<JobModel>> GetServerJobsById(List<int> jobIds)
        {
            if (!await HttpService.IsConnected())
            {
                Log.Information("GetServerJobs wasn't called as app is offline");
                return new List<JobModel>();
            }

            try
            {
                Log.Verbose("GetServerJobsById called");

                var login = await _sharedVariablesService.GetStoredLogin();
                var clientConfig = await _sharedVariablesService.GetClientConfig();
                var ClientId = _sharedVariablesService.GetCurrentClientId();

                // IncludeAttachments is the inverse of AttachmentBackgroundThread. With the
                // background option on, the zip carries only job JSON, and GetServerAttachments
                // fetches the files later.
                var request = new JobIdsRequest
                {
                    Url = $"{login.ClientBaseUrl}/api/v3/jobs/GetByIds",
                    AuthenticationHeaderValue = new AuthenticationHeaderValue("Bearer", login.AccessToken),
                    ClientName = "XamarinClient",
                    Username = login.UserName,
                    JobIds = jobIds,
                    IncludeAttachments = !clientConfig.AttachmentBackgroundThread
                };

                var response = await HttpService.ExecuteRequest(request, clientConfig.HttpTimeout);

                if (response.StatusCode == HttpStatusCode.InternalServerError)
                    Log.Error("GetServerJobsById attempted {0}, but returned {1}", request.Url, response.StatusCode);

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                    Log.Error("GetServerJobsById attempted {0}, but returned {1}", request.Url, response.StatusCode);

                // A missing Content-Length makes the nullable comparison false, so the response is
                // handled like an empty one.
                if (response.StatusCode == HttpStatusCode.OK && response.Content.Headers.ContentLength > 0)
                {
                    var length = response.Content.Headers.ContentLength.Value;
                    // Integer division by 1024, used only for the size log. Example: 1,500 bytes
                    // logs "1.00 KB". 5,000,000 bytes gives 4,882 KB, which is above 1,024, so it
                    // logs 4,882 / 1,024 = "4.00 MB", with the fraction truncated.
                    var measurement = response.Content.Headers.ContentLength.Value / 1024;

                    if (length > 0 && length < 1024)
                        Log.Information("Zip file size is: {0} Bytes", length.ToString("F", CultureInfo.InvariantCulture));
                    else if (measurement <= 1024)
                        Log.Information("Zip file size is: {0} KB", measurement.ToString("F", CultureInfo.InvariantCulture));
                    else
                    {
                        var measure = measurement / 1024;
                        Log.Information("Zip file size is: {0} MB", measure.ToString("F", CultureInfo.InvariantCulture));
                    }

                    var stream = await response.Content.ReadAsStreamAsync();
                    // The unzipped entries carry Filename, Data and a JobId; the JobId is used
                    // below as the attachment folder and record key.
                    var zippedFiles = await _archiveService.UnzipArchive(stream);


                    var results = new List<JobModel>();
                    foreach (var zFile in zippedFiles)
                    {
                        try
                        {
                            // Zero-length entries are skipped without being written or recorded.
                            if (!zFile.Data.Any())
                                continue;

                            // Job JSON zipped file
                            if (zFile.Filename.Contains(".json"))
                            {
                                AnyForms.Data.Models.V3.JobModel deserialised = null;

                                // JSON is first decoded as UTF-16 (Encoding.Unicode). If
                                // deserialising that text throws, the bytes are decoded again as
                                // UTF-8 and deserialised; an exception on that second try goes to
                                // the per-entry catch.
                                var serialised = Encoding.Unicode.GetString(zFile.Data, 0, zFile.Data.Length);

                                try
                                {
                                    deserialised = JsonConvert.DeserializeObject<AnyForms.Data.Models.V3.JobModel>(serialised);
                                }
                                catch (Exception)
                                {
                                    serialised = Encoding.UTF8.GetString(zFile.Data, 0, zFile.Data.Length);
                                    deserialised = JsonConvert.DeserializeObject<AnyForms.Data.Models.V3.JobModel>(serialised);
                                    Log.Information("JobId: {0} was encoded in UTF8", deserialised.JobId);
                                }

                                // A null result, for example from a JSON body of null, is skipped
                                // without adding a job.
                                if (deserialised == null)
                                    continue;

                                var mapped = _mapper.Map<AnyForms.Data.Models.V3.JobModel, JobModel>(deserialised);

                                results.Add(mapped);
                                Log.Information("JobId: {0} unzipped successfully", mapped.JobId);
                                continue;
                            }

                            // Attachment filename stored in Jobs/AttachmentJobId which stores {"Filename", "JobId"}
                            var fileList = new List<AttachmentModel>();
                            var directory = zFile.Filename.Split('/').ToList();

                            // Our Global cache folder hierarchy (Should look like: ..../Cache/{ClientId}/{Filename})                    
                            var cacheDirectories = new List<string> { ClientId };

                            // If the zipped item references a folder path, add it to our cache path (Should look like: ..../Cache/{ClientId}/SubDirectory/{Filename})
                            if (directory.Count > 1)
                                cacheDirectories.AddRange(directory.Take(directory.Count - 1).ToList());

                            // Create the folder structure on device working from root folder down to cached folder, and store reference into a path variable
                            var filePath = await _fileSystemService.NavigateFullPath(directory.Last(), new[] { ClientId, zFile.JobId });

                            // The bytes are written under ClientId and the entry's JobId. The
                            // record keeps only the path, with empty data and a new Guid.
                            await _fileSystemService.WriteFileBytes(zFile.Data, filePath, new[] { ClientId, zFile.JobId });
                            var file = new AttachmentModel(filePath, new byte[] { }, Guid.NewGuid());
                            fileList.Add(file);
                            Log.Information("{0} downloaded successfully", directory.Last());

                            // Merge pushed attachments with any unsent attachments
                            var attachmentFilename = $"{zFile.JobId}Attachments";
                            // Local records flagged IsUserAdded whose FileName is not already
                            // listed are kept, so attachments captured on the device survive the
                            // rewrite of {JobId}Attachments. On a name clash the downloaded entry
                            // wins.
                            var localJobAttachments = await _fileSystemService.RetrieveObject<List<AttachmentModel>>(attachmentFilename);
                            if (localJobAttachments != null)
                            {
                                foreach (var attachment in localJobAttachments)
                                {
                                    if (attachment.IsUserAdded && !fileList.Exists(x => x.FileName == attachment.FileName))
                                    {
                                        fileList.Add(attachment);
                                        Log.Information("{0} merged successfully", attachment.FileName);
                                    }
                                }
                            }

                            await _fileSystemService.StoreObject($"{zFile.JobId}Attachments", fileList);
                        }
                        catch (Exception e)
                        {
                            Log.Error(e, "Failed to unzip: {0}", zFile.Filename);
                        }
                    }

                    return results.ToList();
                }
            }
            catch (TimeoutException)
            {
                Log.Error("ApiService-GetServerJobsById: Timed out");
            }
            catch (Exception e)
            {
                Log.Error(e, "ApiService-GetServerJobById: {0}", e.Message);
            }

            return await Task.FromResult(new List<JobModel>());
        }

        /// <summary>
        /// Fetches all of the user's jobs from /api/v3/jobs/get as a JSON list and maps each V3
        /// JobModel to the local model. Any failure, whether offline, non-OK status, timeout or
        /// exception, yields an empty list.
        /// </summary>
        public async Task<List<JobModel>> GetServerJobs()
        {
            if (!await HttpService.IsConnected())
            {
                Log.Information("GetServerJobs wasn't called as app is offline");
                return new List<JobModel>();
            }

            try
            {
                Log.Verbose("GetServerJobs called");

                var login = await _sharedVariablesService.GetStoredLogin();
                var clientConfig = await _sharedVariablesService.GetClientConfig();

                var request = new JobRequest
                {
                    Url = $"{login.ClientBaseUrl}/api/v3/jobs/get",
                    AuthenticationHeaderValue = new AuthenticationHeaderValue("Bearer", login.AccessToken),
                    ClientName = "XamarinClient",
                    Username = login.UserName
                };

                var response = await HttpService.ExecuteRequest(request, clientConfig.HttpTimeout);

                if (response.StatusCode == HttpStatusCode.InternalServerError)
                    Log.Error("GetServerJobs attempted {0}, but returned {1}", request.Url, response.StatusCode);

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                    Log.Error("GetServerJobs attempted {0}, but returned {1}", request.Url, response.StatusCode);

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var jobs = await response.Content.ReadAsJsonAsync<List<AnyForms.Data.Models.V3.JobModel>>();
                    // Unlike GetUserServerJobs, an empty list from the server is returned as is;
                    // only a null body logs "returned null!".
                    if (jobs != null)
                    {
                        Log.Information("GetServerJobs returned {0} jobs", jobs.Count);
                        return jobs.Select(x => _mapper.Map<AnyForms.Data.Models.V3.JobModel, JobModel>(x)).ToList();
                    }

                    Log.Information("GetServerJobs returned null!");
                }
            }
            catch (TimeoutException)
            {
                Log.Error("ApiService-GetServerJobs: Timed out");
            }
            catch (Exception e)
            {
                Log.Error(e, "ApiService-GetServerJobs: {0}", e.Message);
            }

            return await Task.FromResult(new List<JobModel>());
        }

        /// <summary>
        /// Uploads the logged-in user's completed, unsynced jobs from the pending queue, then saves
        /// the queue without the synced ones. While another save holds the server-saving flag, it
        /// blocks 500 ms and recurses, at most six times (about three seconds). On the seventh
        /// entry it either clears the flag and carries on if cancellation was requested, or logs,
        /// resets the counter and returns.
        /// </summary>
        public async Task PushPendingToServer(CancellationToken cancellationToken, IProgress<double> progress = null)
        {
            var serverSaving = _sharedVariablesService.IsServerSaving();
            if (serverSaving && _pushPendingToServerCount < 6)
            {
                // Thread.Sleep blocks the calling thread instead of yielding; the recursive call
                // then rereads the flag.
                Thread.Sleep(500);
                _pushPendingToServerCount++;
                await PushPendingToServer(cancellationToken, progress);
                return;
            }
            else if (serverSaving && cancellationToken.IsCancellationRequested)
            {
                Log.Information("Cancellation Token cancelled");

                _sharedVariablesService.SetIsServerSaving(false, "APIService: PushPendingToServer");
            }
            else if (_pushPendingToServerCount > 5)
            {
                Log.Information("Tried 5 times to PushPendingToServer, but failed");
                _pushPendingToServerCount = 0;
                return;
            }

            _pushPendingToServerCount = 0;

            var jobs = await _sharedVariablesService.GetStoredPendingJobs();
            var login = await _sharedVariablesService.GetStoredLogin();

            // Both early returns happen before the flag is set, so they leave it as it was.
            if (jobs == null)
            {
                Log.Warning("Pending jobs is null");
                return;
            }

            if (login == null)
            {
                Log.Warning("The stored login is null in PushPendingToServer!");                
                return;
            }

            _sharedVariablesService.SetIsServerSaving(true, "APIService: PushPendingToServer");

            // Partial saves, jobs already synced and other users' jobs stay in the queue
            // untouched. These are the same objects as in jobs, so IsSynced values set on them are
            // seen by the filter after the loop.
            List<JobModel> completedJobs = jobs.Where(x => x.IsComplete && x.UserId.ToString() == login.UserId && !x.IsSynced).ToList();

            try
            {
                foreach (var pendingJob in completedJobs)
                {
                    Log.Information("Attempting to push JobId: {0}", pendingJob.JobId);

                    // Cleared so PushToServer sends a full save and logs the job as sent rather
                    // than autosaved.
                    pendingJob.PartialSave = false;

                    // Push attachments separately, as we want to save even if the images fail
                    if (await PushAttachmentsToServer(pendingJob, cancellationToken, progress, true))
                    {
                        // Remaining uploads are read after the attachment pass. IsSynced becomes
                        // true only when this list is empty, so a job with attachments still
                        // listed stays queued for a later run even if its data push succeeds.
                        // Example: three attachments with one still listed gives Count 1, and
                        // IsSynced stays false.
                        var pendingAttachments = await _sharedVariablesService.GetAttachmentsToBeUploaded(pendingJob.JobId.ToString(), false);

                        // Push the meta for the job
                        if (await PushToServer(pendingJob))
                        {
                            var job = jobs.Find(x => x.JobId == pendingJob.JobId);
                            if (job != null)
                                job.IsSynced = pendingAttachments.Count == 0;
                        }
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // TaskCanceledException derives from OperationCanceledException, so it must be
                // caught first; an HttpClient timeout surfaces this way.
                Log.Warning("Pushing jobs to server timed out");
            }
            catch (OperationCanceledException)
            {
                Log.Information("PushPendingToServer cancelled");
            }
            catch (Exception e)
            {
                Log.Error("PushPendingToServer Error: {0}", e.Message);
            }

            // Runs after a caught exception too, so jobs synced before the failure are still
            // removed from the queue.
            jobs = jobs.Where(x => !x.IsSynced).ToList();
            await _sharedVariablesService.SetPendingJobs(jobs);

            // Reached after the try on every caught outcome, including cancellation, so the flag
            // set above is released unless saving the queue throws.
            _sharedVariablesService.SetIsServerSaving(false);

            await Task.CompletedTask;
        }

        /// <summary>
        /// Pushes the job data first and only then its attachments, the reverse of
        /// PushPendingToServer. Returns false only when the data push fails; the attachment result
        /// is ignored, so true does not mean every file was uploaded. Cancellation and
        /// InvalidOperationException are logged and rethrown; other exceptions propagate unlogged.
        /// </summary>
        public async Task<bool> SyncJobToServer(JobModel job, CancellationToken cancellationToken)
        {
            try
            {
                if (!await PushToServer(job))
                    return false;
                await PushAttachmentsToServer(job, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                Log.Information("SyncJobToServer was cancelled");

                throw;
            }
            catch (InvalidOperationException e)
            {
                Log.Error("SyncJobToServer was cancelled: {0}", e.Message);

                throw;
            }

            return true;
        }

        /// <summary>
        /// Posts the job to /api/v3/jobs/post/{id} (timeout argument 120); ActivityId and
        /// PartialSave travel with the job data. Returns true only for 200 OK. A 401 or any other
        /// status returns false so the push can be retried later, and offline also returns false.
        /// </summary>
        public async Task<bool> PushToServer(JobModel Job)
        {
            if (await HttpService.IsConnected())
            {
                var login = await _sharedVariablesService.GetStoredLogin();
                // Example: a job created offline has JobId 0, so it posts to .../post/{its
                // OfflineAppointmentId Guid}; JobId 4521 posts to .../post/4521.
                var id = Job.JobId == 0 ? Job.OfflineAppointmentId.ToString() : Job.JobId.ToString();

                var response = await HttpService.ExecuteRequest(new PushJobRequest
                {
                    Url = $"{login.ClientBaseUrl}/api/v3/jobs/post/{id}",
                    AuthenticationHeaderValue = new AuthenticationHeaderValue("Bearer", login.AccessToken),
                    JobId = id,
                    Data = Job,
                    ActivityId = Job.ActivityId,
                    PartialSave = Job.PartialSave
                }, 120);

                // Unauthorized code
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    Log.Warning("The response of the POST {0}/api/v3/jobs/post/{1} was unauthorized", login.ClientBaseUrl, id);
                    return await Task.FromResult(false);
                }

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    if (Job.PartialSave)
                        Log.Information("Autosaved: JobId {0}", id);
                    else
                        Log.Information("JobId {0} has been sent to the server", id);
                }
                else
                {
                    Log.Warning("JobId {0} returned a {1} status code from the server when trying to push", id, response.StatusCode);
                    return await Task.FromResult(false); // return and try again later
                }

                return await Task.FromResult(true);
            }

            Log.Warning("Unable to push any jobs to server, as we're not connected to the internet");
            return await Task.FromResult(false);
        }


        /// <summary>
        /// Uploads the job's pending attachments one at a time to /api/v3/jobs/imageupload/{id},
        /// with the same id rule as PushToServer. With reBind, on-disk images are first
        /// re-registered through RebindAuditAttachments so files without a record are included.
        /// Returns true once the loop finishes, even if some uploads failed, and false when offline
        /// or on an unexpected exception. Cancellation is rethrown.
        /// </summary>
        public async Task<bool> PushAttachmentsToServer(JobModel Job, CancellationToken cancellationToken, IProgress<double> progress = null, bool reBind = false)
        {
            if (await HttpService.IsConnected())
            {
                var login = await _sharedVariablesService.GetStoredLogin();
                if (login == null)
                    Log.Error("Login was null when attempting to push attachments to server");

                var id = Job.JobId == 0 ? Job.OfflineAppointmentId.ToString() : Job.JobId.ToString();

                if (reBind)
                {
                    try
                    {
                        // Check for newly added images
                        await RebindAuditAttachments(Job.JobId);
                    }
                    catch (Exception e)
                    {
                        Log.Error("Failed to rebind images for JobId {0}: {1}", Job.JobId, e.Message);
                    }
                }

                // Get all attachments for the job
                var uploads = await _sharedVariablesService.GetAttachmentsToBeUploaded(id, Job.RePush); // Only pull all attachments if the job has been rejected

                // Initialize percent complete to 1
                var TotalCompleted = 1;

                // TotalCompleted starts at 1 so the first success reports a non-zero share: with 4
                // uploads the reports are 25, 50, 75 and 100. Only uploads that are both accepted
                // by the server and recorded locally advance the count.
                try
                {
                    Log.Information("There are {0} remaining attachment(s) against JobId: {1}", uploads.Count, Job.JobId);

                    // Upload traditional attachments
                    foreach (var attachment in uploads)
                    {
                        // Check if operations been cancelled. Right after our saving message, but before we've sent 1st image to server
                        if (cancellationToken.IsCancellationRequested)
                        {
                            Log.Information("PushAttachmentsToServer {0} cancelled in JobId: {1}", attachment.FileName, attachment.JobId);
                            // Checked before each file, so cancellation takes effect between
                            // uploads, never during one.
                            cancellationToken.ThrowIfCancellationRequested();
                        }

                        Log.Information("Attempting to push {0} in JobId: {1}", attachment.FileName, attachment.JobId);

                        if (!string.IsNullOrEmpty(attachment.QuestionReference))
                            Log.Information("{0} is associated to Question Reference: {1} (Id {2})", attachment.FileName, attachment.QuestionReference, attachment.QuestionId);

                        // The file is read by FileName from the directory part of the stored Path;
                        // the bytes are attached only for this request.
                        var path = Path.GetDirectoryName(attachment.Path);

                        var data = await _fileSystemService.ReadFileBytes(attachment.FileName, new[] { path });

                        attachment.Data = data;

                        var response = await HttpService.ExecuteAttachmentRequest(new PostAttachmentRequest
                        {
                            Url = $"{login.ClientBaseUrl}/api/v3/jobs/imageupload/{id}",
                            AuthenticationHeaderValue = new AuthenticationHeaderValue("Bearer", login.AccessToken),
                            Attachment = attachment
                        });

                        if (response.IsSuccessStatusCode)
                        {
                            var attachmentResponse = await response.Content.ReadAsJsonAsync<AttachmentResponse>();
                            attachment.PushedFilename = attachmentResponse.Filename;
                            // The bytes are cleared before the record is saved, so stored
                            // attachment lists keep metadata and the server's file name, not image
                            // data.
                            attachment.Data = new byte[0];

                            // we want to merge the results from the stored attachments
                            if (await _sharedVariablesService.PushedAttachmentToServer(attachment))
                            {
                                Log.Information("{0} was sent to the server successfully ({1})", attachment.FileName, attachment.PushedFilename);

                                // Update percent complete
                                var percentComplete = Convert.ToInt32(((Convert.ToDouble(TotalCompleted) / uploads.Count) * 100));
                                Log.Information("{0}% complete. Transferred {1}/{2}", percentComplete, TotalCompleted, uploads.Count);
                                progress?.Report(percentComplete);

                                TotalCompleted++;
                            }
                            else
                                Log.Error("{0} failed to sent to the server", attachment.FileName);

                            response.Dispose();
                        }
                        else
                        {
                            Log.Warning("{0} failed to sent to the server", attachment.FileName);
                        }

                        // A 500 ms pause follows every attempt, successful or not.
                        await Task.Delay(500);
                    }

                    return await Task.FromResult(true);
                }
                catch (OperationCanceledException)
                {
                    Log.Information("PushAttachmentsToServer was cancelled");

                    throw;
                }
                catch (Exception e)
                {
                    Log.Error("Error attaching images to the queue: {0}", e.Message);
                    return await Task.FromResult(false);
                }
            }

            // We have no internet            
            return await Task.FromResult(false);
        }

        /// <summary>
        /// Single-attachment version of the loop above, without cancellation or progress. Returns
        /// false when offline, on a non-success status, or on any exception, including a failed
        /// file read. Returns true when the server accepted the file, even if recording it locally
        /// failed.
        /// </summary>
        public async Task<bool> PushAttachmentToServer(AttachmentModel attachment, string id)
        {
            if (await HttpService.IsConnected())
            {
                var login = await _sharedVariablesService.GetStoredLogin();

                try
                {
                    Log.Information("Attempting to push {0} in JobId: {1}", attachment.FileName, attachment.JobId);

                    if (!string.IsNullOrEmpty(attachment.QuestionReference))
                        Log.Information("{0} is associated to Question Reference: {1} (Id {2})", attachment.FileName, attachment.QuestionReference, attachment.QuestionId);


                    var path = Path.GetDirectoryName(attachment.Path);

                    var data = await _fileSystemService.ReadFileBytes(attachment.FileName, new[] { path });

                    attachment.Data = data;

                    var response = await HttpService.ExecuteAttachmentRequest(new PostAttachmentRequest
                    {
                        Url = $"{login.ClientBaseUrl}/api/v3/jobs/imageupload/{id}",
                        AuthenticationHeaderValue = new AuthenticationHeaderValue("Bearer", login.AccessToken),
                        Attachment = attachment
                    });

                    if (response.IsSuccessStatusCode)
                    {
                        var attachmentResponse = await response.Content.ReadAsJsonAsync<AttachmentResponse>();
                        attachment.PushedFilename = attachmentResponse.Filename;
                        attachment.Data = new byte[0];

                        if (await _sharedVariablesService.PushedAttachmentToServer(attachment))
                            Log.Information("{0} was sent to the server successfully ({1})", attachment.FileName, attachment.PushedFilename);
                        else
                            Log.Error("{0} failed to sent to the server", attachment.FileName);

                        response.Dispose();
                    }
                    else
                    {
                        Log.Warning("{0} failed to sent to the server", attachment.FileName);
                        return false;
                    }

                    await Task.Delay(500);

                    return await Task.FromResult(true);
                }
                catch (Exception e)
                {
                    Log.Error("Error attaching images to the queue: {0}", e.Message);
                    return await Task.FromResult(false);
                }
            }

            Log.Warning("Unable to push any images to the server, as we're not connected to the internet");
            return await Task.FromResult(false);
        }

        /// <summary>
        /// Builds test attachments for a stored job. Field reports (Type 1) walk sections and
        /// questions; warranty reports (Type 3) walk claims, then sections, then questions. Each
        /// question's list is first cleared by ResetQuestionAttachments, then
        /// attachmentsPerQuestion images named {Guid}.png are created. Other job types and unknown
        /// job ids do nothing.
        /// </summary>
        public async Task GenerateMockAttachmentsAsync(int jobId, int attachmentsPerQuestion)
        {
            var jobModel = await _sharedVariablesService.GetJobById(jobId.ToString());
            if (jobModel != null)
            {
                if (jobModel.Type == 1) // Field report
                {
                    var login = await _sharedVariablesService.GetStoredLogin();
                    // The HD toggle reads as false when it was never set.
                    var isHDImage = CrossSettings.Current.GetValueOrDefault(HDToggleKey, HDToggleDefault);
                    var sections = jobModel.Sections;

                    // ResetQuestionAttachments runs even when attachmentsPerQuestion is 0, so a
                    // call with 0 only clears the stored lists.
                    foreach (var section in sections)
                    {
                        foreach (var question in section.Questions)
                        {

                            // Delete any existing question attachments
                            await ResetQuestionAttachments(jobId, question.QuestionId);
                            // Add some new question attachments
                            for (int i = 1; i <= attachmentsPerQuestion; i++)
                            {
                                var attachmentId = System.Guid.NewGuid();
                                var fileName = $"{attachmentId}.png";
                                var imagePath = await _sharedVariablesService.GetAttachmentFilePath(fileName, false, login.CurrentClientId, jobId.ToString(), null, question?.QuestionId);

                                var attachment = new AttachmentModel(imagePath, Resource1.AM, attachmentId)
                                {
                                    QuestionId = question.QuestionId,
                                    IsWarrantyAsset = false,
                                    QuestionReference = question.Number
                                };
                                // With the HD toggle on, the default image data is replaced by the
                                // alternative resource before saving.
                                if (isHDImage)
                                {
                                    attachment.Data = Resource1.Bridge;
                                }
                                await SaveNewQuestionAttachment(attachment, login.CurrentClientId, jobId, question.QuestionId, question.Number);
                            }
                        }
                    }
                }
                else if (jobModel.Type == 3) //warranty report
                {                    
                    // Warranty attachments carry the claim id, which SaveNewQuestionAttachment
                    // uses for the cache key and to set IsWarrantyAsset.
                    var login = await _sharedVariablesService.GetStoredLogin();
                    var isHDImage = CrossSettings.Current.GetValueOrDefault(HDToggleKey, HDToggleDefault);
                    var warrantyClaims = jobModel.Claims;

                    foreach (var warrantyClaim in warrantyClaims)
                    {
                        var sections = warrantyClaim.Sections;
                        foreach (var section in sections)
                        {
                            foreach (var question in section.Questions)
                            {
                                // Delete any existing question attachments
                                await ResetQuestionAttachments(jobId, question.QuestionId);
                                // Add some new question attachments
                                for (int i = 1; i <= attachmentsPerQuestion; i++)
                                {
                                    var attachmentId = System.Guid.NewGuid();
                                    var fileName = $"{attachmentId}.png";

                                    var imagePath = await _sharedVariablesService.GetAttachmentFilePath(fileName, false, login.CurrentClientId, jobId.ToString(), warrantyClaim?.Id, question?.QuestionId);

                                    var attachment = new AttachmentModel(imagePath, Resource1.AM, attachmentId)
                                    {
                                        QuestionId = question.QuestionId,
                                        IsWarrantyAsset = true,
                                        WarrantyClaimId = warrantyClaim.Id
                                    };
                                    if (isHDImage)
                                    {
                                        attachment.Data = Resource1.Bridge;
                                    }
                                    await SaveNewQuestionAttachment(attachment, login.CurrentClientId, jobId, question.QuestionId, question.Number);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-registers the image files found on disk for every question of a stored field (Type 1)
        /// or warranty (Type 3) job. A stored record matching job, question, reference, claim,
        /// cache key and file name is reused; otherwise a new record with a new Guid is built. The
        /// stored list is replaced only when files exist, so records of vanished files drop out
        /// then. Unknown jobs and other types return empty.
        /// </summary>
        public async Task<List<AttachmentModel>> RebindAuditAttachments(int jobId)
        {
            var job = await _sharedVariablesService.GetJobById(jobId.ToString());
            var login = await _sharedVariablesService.GetStoredLogin();

            var attachments = new List<AttachmentModel>();

            // Grab all images within the report (field report images)
            if (job != null && job.Type == 1) // Field report            
            {
                foreach (var section in job.Sections)
                {
                    foreach (var question in section.Questions)
                    {
                        var questionAttachmentFilename = _sharedVariablesService.GetAttachmentCacheKey(false, login.CurrentClientId, jobId.ToString(), null, question.QuestionId);
                        var questionAttachments = new List<AttachmentModel>();
                        var storedAttachments = await _fileSystemService.RetrieveObject<List<AttachmentModel>>(questionAttachmentFilename) ?? new List<AttachmentModel>();

                        // Only files in this question's folder under ClientId and JobId are
                        // considered; the file names are then matched against the stored records.
                        var files = await _fileSystemService.GetFiles(login.CurrentClientId, jobId.ToString(), question.QuestionId.ToString());
                        var fileNames = files.Select(x => Path.GetFileName(x)); // Find actual images stored on the device

                        foreach (var fileName in fileNames) // Rebind each image to the current job
                        {
                            var filePath = await _sharedVariablesService.GetAttachmentFilePath(fileName, false, login.CurrentClientId, jobId.ToString(), null, question?.QuestionId);

                            var field = new AttachmentModel(filePath, new byte[0], Guid.NewGuid())
                            {
                                JobId = jobId,
                                QuestionId = question.QuestionId,
                                QuestionReference = question.Number,
                                CacheKey = questionAttachmentFilename
                            };

                            // An exact match on every field keeps the stored record, with its Guid
                            // and any pushed file name, instead of creating a duplicate record for
                            // the same file.
                            if (!storedAttachments.Exists(x => x.JobId == jobId && x.QuestionId == question.QuestionId && x.QuestionReference == question.Number && x.CacheKey == questionAttachmentFilename && x.FileName == fileName))
                            {
                                questionAttachments.Add(field);
                                Log.Information("{0} needed to be rebound to JobId {1}, Question reference {2} (Id {3})", fileName, jobId, question.Number, question.QuestionId);
                            }
                            else
                            {
                                var savedQuestions = storedAttachments.Find(x => x.JobId == jobId && x.QuestionId == question.QuestionId && x.QuestionReference == question.Number && x.CacheKey == questionAttachmentFilename && x.FileName == fileName);
                                questionAttachments.Add(savedQuestions);
                            }
                        }

                        if (questionAttachments.Any())
                        {
                            await _fileSystemService.StoreObject(questionAttachmentFilename, questionAttachments);
                            attachments.AddRange(questionAttachments);
                        }
                    }
                }
            }

            //Grab all images within the report (warranty report images)
            else if (job != null && job.Type == 3) // warranty report
            {
                foreach (var warrantyClaim in job.Claims)
                {
                    foreach (var section in warrantyClaim.Sections)
                    {
                        foreach (var question in section.Questions)
                        {
                            var questionAttachmentFilename = _sharedVariablesService.GetAttachmentCacheKey(false, login.CurrentClientId, jobId.ToString(), warrantyClaim?.Id, question?.QuestionId);
                            var questionAttachments = new List<AttachmentModel>();
                            var storedAttachments = await _fileSystemService.RetrieveObject<List<AttachmentModel>>(questionAttachmentFilename) ?? new List<AttachmentModel>();

                            // Warranty images sit one folder deeper, under the claim id between
                            // the job and question folders.
                            var files = await _fileSystemService.GetFiles(login.CurrentClientId, jobId.ToString(), warrantyClaim?.Id.ToString(), question.QuestionId.ToString());
                            var fileNames = files.Select(x => Path.GetFileName(x)); // Find actual images stored on the device

                            foreach (var fileName in fileNames) // Rebind each image to the current job
                            {
                                var filePath = await _sharedVariablesService.GetAttachmentFilePath(fileName, false, login.CurrentClientId, jobId.ToString(), warrantyClaim?.Id, question?.QuestionId);

                                var field = new AttachmentModel(filePath, new byte[0], Guid.NewGuid())
                                {
                                    JobId = jobId,
                                    QuestionId = question.QuestionId,
                                    QuestionReference = question.Number,
                                    CacheKey = questionAttachmentFilename,
                                    WarrantyClaimId = warrantyClaim.Id
                                };

                                if (!storedAttachments.Exists(x => x.JobId == jobId && x.QuestionId == question.QuestionId && x.QuestionReference == question.Number && x.WarrantyClaimId == warrantyClaim.Id && x.CacheKey == questionAttachmentFilename && x.FileName == fileName))
                                {
                                    questionAttachments.Add(field);
                                    Log.Information("{0} needed to be rebound to JobId {1}, ClaimId {2}, Question reference {3} (Id {4})", fileName, jobId, warrantyClaim.Id, question.Number, question.QuestionId);
                                }
                                else
                                {
                                    var savedQuestions = storedAttachments.Find(x => x.JobId == jobId && x.QuestionId == question.QuestionId && x.QuestionReference == question.Number && x.WarrantyClaimId == warrantyClaim.Id && x.CacheKey == questionAttachmentFilename && x.FileName == fileName);
                                    questionAttachments.Add(savedQuestions);
                                }
                            }

                            if (questionAttachments.Any())
                            {
                                await _fileSystemService.StoreObject(questionAttachmentFilename, questionAttachments);
                                attachments.AddRange(questionAttachments);
                            }
                        }
                    }
                }
            }

            return attachments;
        }

        /// <summary>
        /// Deletes cached files in job folders under the current client that no longer belong to
        /// any stored or pending job. Folder names are matched as integer JobIds or as offline
        /// Guids; any other folder name is left alone. The byte counts returned by DeleteFile are
        /// summed and logged in megabytes.
        /// </summary>
        public async Task DeleteOldAttachments()
        {
            var login = await _sharedVariablesService.GetStoredLogin();
            var directories = await _fileSystemService.GetDirectories(login.CurrentClientId);

            // GetAllJobs may contact the server when the user has no stored jobs, and it rewrites
            // the stored jobs as a side effect.
            var storedJobs = await GetAllJobs();
            var pendingJobs = await _sharedVariablesService.GetStoredPendingJobs();
            var allJobs = storedJobs.Concat(pendingJobs ?? new List<JobModel>());

            long totalBytesDeleted = 0;

            foreach (var directory in directories)
            {
                // Only the last backslash-separated segment is used as the job key; for example,
                // ...\{ClientId}\4521 gives 4521.
                var directorySplit = directory.Split('\\').LastOrDefault();
                if (directorySplit != null)
                {
                    // A folder named 4521 with no stored or pending job of JobId 4521 has every
                    // file returned by GetFiles deleted.
                    if (int.TryParse(directorySplit, out int jobId) && !allJobs.Any(x => x.JobId == jobId))
                    {
                        var fileNames = await _fileSystemService.GetFiles(true, login.CurrentClientId, jobId.ToString()); // Find actual attachments stored on the device
                        foreach (var fileName in fileNames)
                        {
                            var filenameToDelete = Path.GetFileName(fileName);
                            var directoryToDelete = Path.GetDirectoryName(fileName);
                            totalBytesDeleted += await _fileSystemService.DeleteFile(filenameToDelete, new[] { directoryToDelete });
                            Log.Information("Deleted {0} from old jobId: {1}", filenameToDelete, jobId);
                        }
                    }

                    // Jobs created offline keep their files in a folder named by
                    // OfflineAppointmentId; such a folder is cleared when no stored or pending job
                    // carries that Guid.
                    if (Guid.TryParse(directorySplit, out Guid offlineJobId) && !allJobs.Any(x => x.OfflineAppointmentId == offlineJobId))
                    {
                        var fileNames = await _fileSystemService.GetFiles(login.CurrentClientId, offlineJobId.ToString()); // Find actual attachments stored on the device
                        foreach (var fileName in fileNames)
                        {
                            var filenameToDelete = Path.GetFileName(fileName);
                            var directoryToDelete = Path.GetDirectoryName(fileName);
                            totalBytesDeleted += await _fileSystemService.DeleteFile(filenameToDelete, new[] { directoryToDelete });
                            Log.Information("Deleted {0} from old jobId: {1}", filenameToDelete, offlineJobId);
                        }
                    }
                }
            }

            if (totalBytesDeleted > 0)
            {
                // Example: 3,145,728 bytes / 1024 / 1024 = 3.0, logged as 3.0MB. The decimal cast
                // keeps the fraction, which is formatted to one place.
                var megabytes = (((decimal)totalBytesDeleted / 1024) / 1024);
                Log.Information("Deleted {0:n1}MB from directories", megabytes);
            }
        }

        /// <summary>
        /// Empties the stored list under {jobId}{questionId}QuestionAttachments; for example, job
        /// 12 and question 7 give 127QuestionAttachments. When no list exists, nothing is written.
        /// </summary>
        private async Task ResetQuestionAttachments(int jobId, int questionId)
        {
            var questionAttachmentFilename = jobId.ToString() + questionId.ToString() + "QuestionAttachments";
            var questionAttachments = await _fileSystemService.RetrieveObject<List<AttachmentModel>>(questionAttachmentFilename);

            if (questionAttachments != null)
            {
                //clear attachments
                await _fileSystemService.StoreObject(questionAttachmentFilename, new List<AttachmentModel>());
            }
        }

        /// <summary>
        /// Writes the attachment's bytes to disk and records a copy without data under the
        /// question's cache key, but only while that stored list is empty; a non-empty list leaves
        /// both disk and list unchanged. IsWarrantyAsset is derived from whether a claim id is
        /// present.
        /// </summary>
        private async Task SaveNewQuestionAttachment(AttachmentModel newAttachment, string clientId, int jobId, int questionId, string questionReference)
        {
            var questionAttachmentFilename = _sharedVariablesService.GetAttachmentCacheKey(false, clientId, jobId.ToString(), newAttachment.WarrantyClaimId, questionId);
            var newQuestion = new AttachmentModel(newAttachment.Path, new byte[0], newAttachment.AttachmentId)
            {
                JobId = jobId,
                QuestionId = questionId,
                QuestionReference = questionReference,
                CacheKey = questionAttachmentFilename,
                WarrantyClaimId = newAttachment.WarrantyClaimId,
                IsWarrantyAsset = newAttachment.WarrantyClaimId.HasValue,
            };

            var questionAttachments = await _fileSystemService.RetrieveObject<List<AttachmentModel>>(questionAttachmentFilename) ?? new List<AttachmentModel>();
            if (questionAttachments.Count == 0)
            {
                // We have to save the attachment into the proper directory before storing this question's record
                // so that devices can find the attachment when reconstituted later.
                string path = newAttachment.Path;
                // When Path contains the file name, its directory becomes the target folder, so
                // the file is written as {directory}/{FileName} rather than nested under its own
                // name.
                if(newAttachment.Path.Contains(newAttachment.FileName)) {
                   var attachmentFile = new FileInfo(path);
                   path = attachmentFile.DirectoryName;
                }
                await _fileSystemService.WriteFileBytes(newAttachment.Data, newAttachment.FileName, new[] {path});

                questionAttachments.Add(newQuestion);
                await _fileSystemService.StoreObject(questionAttachmentFilename, questionAttachments);
            }
        }

        /// <summary>
        /// Downloads attachment zips for the user's unsynced stored jobs that have a server JobId.
        /// By default it takes only jobs not yet marked IsAttachmentDownloaded. Each job is handled
        /// in its own try, so one failure does not stop the rest. Jobs answered with 200 are marked
        /// downloaded at the end, including those with no content; other statuses leave the job
        /// unmarked for the next run.
        /// </summary>
        public async Task GetServerAttachments(bool recycle = false)
        {
            if (!await HttpService.IsConnected())
            {
                Log.Information("GetServerAttachments wasn't called as app is offline");
                return;
            }

            Log.Verbose("GetServerAttachments called");

            var login = await _sharedVariablesService.GetStoredLogin();
            var jobs = await _sharedVariablesService.GetStoredJobs();
            if (login == null || jobs == null)
                return;

            var clientId = _sharedVariablesService.GetCurrentClientId();

            // we only want jobs that don't have attachments
            var attachmentsPendingJobs = jobs.Where(x => !x.IsAttachmentDownloaded && !x.IsSynced && x.JobId != 0 && x.UserId.ToString() == login.UserId).ToList();

            // GetAllJobs passes its syncButton value as recycle, which drops the downloaded filter
            // so files fetched earlier are downloaded again.
            if (recycle) // When cycling from online back to offline, redownload all attachments, as they will have been changed while online
                attachmentsPendingJobs = jobs.Where(x => !x.IsSynced && x.JobId != 0 && x.UserId.ToString() == login.UserId).ToList();

            var attachmentsDownloadedForJobs = new List<int>();

            // grab the jobids and request attachments
            foreach (var jobId in attachmentsPendingJobs.Select(x => x.JobId))
            {
                try
                {
                    // Jobs with JobId 0 were excluded above because this URL needs the server id.
                    var response = await HttpService.ExecuteRequest(new AttachmentRequest
                    {
                        Url = $"{login.ClientBaseUrl}/api/v3/jobs/attachments/{jobId}",
                        AuthenticationHeaderValue = new AuthenticationHeaderValue("Bearer", login.AccessToken)
                    }, 120);

                    // A 401 is only logged; the non-OK check below then skips the job.
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // Disabling automatic redirecting to login on HTTP unauthorised response.
                        Log.Warning("Response status code was unauthorized in GetServerAttachments");
                    }

                    if (response.StatusCode != HttpStatusCode.OK)
                        continue;

                    // A missing or zero Content-Length counts as no attachments, and the job is
                    // still marked downloaded. The size log uses the same integer KB and MB steps
                    // as GetServerJobsById.
                    if (response.Content.Headers.ContentLength > 0)
                    {
                        var length = response.Content.Headers.ContentLength.Value;
                        var measurement = response.Content.Headers.ContentLength.Value / 1024;

                        if (length > 0 && length < 1024)
                            Log.Information("Attachment zip file size for JobId {0} is: {1} Bytes", jobId, length.ToString("F", CultureInfo.InvariantCulture));
                        else if (measurement <= 1024)
                            Log.Information("Attachment zip file size for JobId {0} is: {1} KB", jobId, measurement.ToString("F", CultureInfo.InvariantCulture));
                        else
                        {
                            var measure = measurement / 1024;
                            Log.Information("Attachment zip file size for JobId {0} is: {1} MB", jobId, measure.ToString("F", CultureInfo.InvariantCulture));
                        }

                        var stream = await response.Content.ReadAsStreamAsync();
                        var zippedFiles = await _archiveService.ExpandArchive(stream);

                        // Attachment filename stored in Jobs/AttachmentJobID which stores {"Filename", "jobId"}
                        var fileList = new List<AttachmentModel>();

                        foreach (var zFile in zippedFiles)
                        {
                            // Keys are split the same way as in DownloadContentZip; only the last
                            // segment names the file, which is written under clientId and JobId.
                            var directory = zFile.Key.Split('/').ToList();

                            // Our Global cache folder hierarchy (Should look like: ..../Cache/{ClientId}/{Filename})
                            var cacheDirectories = new List<string> { clientId };


                            // If the zipped item references a folder path, add it to our cache path (Should look like: ..../Cache/{ClientId}/SubDirectory/{Filename})
                            if (directory.Count > 1)
                                cacheDirectories.AddRange(directory.Take(directory.Count - 1).ToList());


                            // Create the folder structure on device working from root folder down to cached folder, and store reference into a path variable
                            var
                                filePath = await _fileSystemService.NavigateFullPath(directory.Last(),
                                    new[] { clientId, jobId.ToString() });

                            await _fileSystemService.WriteFileBytes(zFile.Value, filePath,
                                new[] { clientId, jobId.ToString() });

                            // Add new filename and cache path values into Attachments list, along with Guid and job reference
                            var file = new AttachmentModel(filePath, new byte[] { }, Guid.NewGuid());
                            fileList.Add(file);
                            Log.Information("{0} downloaded successfully", directory.Last());
                        }

                        // Merge pushed attachments with any unsent attachments
                        var attachmentFilename = jobId + "Attachments";
                        // fileList holds every file from this job's zip; local IsUserAdded records
                        // not in it are appended before {jobId}Attachments is replaced.
                        var localJobAttachments =
                            await _fileSystemService.RetrieveObject<List<AttachmentModel>>(attachmentFilename);
                        if (localJobAttachments != null)
                        {
                            foreach (var attachment in localJobAttachments)
                            {
                                if (attachment.IsUserAdded && !fileList.Exists(x => x.FileName == attachment.FileName))
                                {
                                    fileList.Add(attachment);
                                    Log.Information("{0} merged successfully", attachment.FileName);
                                }
                            }
                        }

                        await _fileSystemService.StoreObject(attachmentFilename, fileList);
                    }
                    else
                        Log.Information("JobId {0} had no attachments", jobId);

                    // Update job to have it's attachment flag as downloaded
                    attachmentsDownloadedForJobs.Add(jobId);
                    Log.Verbose("JobId {0} has had it's attachments marked as downloaded", jobId);
                }
                catch (Exception e)
                {
                    Log.Error(e, "JobService-GetServerAttachments: {0}", e.Message);
                }
            }


            // mark attachments as downloaded in device database
            await MarkAttachmentAsDownloaded(attachmentsDownloadedForJobs);
        }

        /// <summary>
        /// Rereads the stored jobs rather than using the list loaded at the start of
        /// GetServerAttachments, so changes saved in between are kept. Ids that are no longer
        /// stored are ignored.
        /// </summary>
        private async Task MarkAttachmentAsDownloaded(List<int> attachmentsDownloadedForJobs)
        {
            var allJobs = await _sharedVariablesService.GetStoredJobs();
            if (allJobs == null)
            {
                Log.Warning("The stored jobs were null in MarkAttachmentAsDownloaded");
                return;
            }

            // Update job to have it's attachment flag as downloaded
            foreach (var jobId in attachmentsDownloadedForJobs)
            {
                var job = allJobs.Find(x => x.JobId == jobId);
                if (job != null)
                {
                    job.IsAttachmentDownloaded = true;
                    Log.Information("Attachments in {0} have been downloaded", jobId);
                }
            }

            await _sharedVariablesService.SetJobs(allJobs);
        }

        /// <summary>
        /// Cache-or-server read of the list stored under the Activities key. A missing or empty
        /// cache, or refresh, fetches from the server and stores the result even when it is empty.
        /// An offline call therefore leaves the cache empty, and the next call tries again.
        /// </summary>
        public async Task<List<ActivityModel>> GetActivities(bool refresh = false)
        {
            var activities = await _fileSystemService.RetrieveObject<List<ActivityModel>>("Activities");

            if ((activities == null || activities != null && activities.Count == 0) || refresh)
            {
                var sActivities = await GetServerActivities();

                await _fileSystemService.StoreObject("Activities", sActivities);

                return sActivities;
            }

            return activities;
        }

        /// <summary>
        /// Requests activities in the configured LanguageSelected culture, sending the client's
        /// AMClientName. Offline, a null client, or any exception gives an empty list.
        /// </summary>
        public async Task<List<ActivityModel>> GetServerActivities()
        {
            if (await HttpService.IsConnected())
                try
                {
                    var login = await _sharedVariablesService.GetStoredLogin();

                    var client = await GetClient();

                    if (client == null)
                    {
                        Log.Error("APIService: GetServerActivities Client is null");
                        return new List<ActivityModel>();
                    }

                    var clientConfig = await _sharedVariablesService.GetClientConfig();

                    var activities = await HttpService.ExecuteRequest<UserClientCultureRequest, List<ActivityModel>>(new UserClientCultureRequest
                    {
                        Url = $"{login.ClientBaseUrl}/api/v3/activity/get",
                        AuthenticationHeaderValue = new AuthenticationHeaderValue("Bearer", login.AccessToken),
                        ClientName = client.AMClientName,
                        Username = login.UserName,
                        CultureCode = clientConfig.LanguageSelected
                    }, 120);

                    Log.Information("GetServerActivities returned {0} activities", activities.Count);
                    return activities;
                }
                catch (Exception e)
                {
                    Log.Error(e, "APIService: GetServerActivities exception: {0}", e.Message);
                    return new List<ActivityModel>();
                }

            Log.Information("GetServerActivities wasn't called as app is offline");
            return new List<ActivityModel>();
        }

        /// <summary>
        /// Looks up one dealer by DealerId in the cached list; null when none matches.
        /// </summary>
        public async Task<DealerModel> GetDealer(int dealershipId)
        {
            var dealerships = await GetDealers(false);

            return dealerships.Where(x => x.DealerId == dealershipId).FirstOrDefault();
        }

        /// <summary>
        /// Dealers whose ActivityIds contain activityId, taken from the cached list.
        /// </summary>
        public async Task<List<DealerModel>> GetDealers(Guid activityId)
        {
            var dealerships = await GetDealers(false);

            return dealerships.Where(x => x.ActivityIds.Any(y => y == activityId)).ToList();
        }

        /// <summary>
        /// Same cache rule as GetActivities, under the Dealers key; the fetched list replaces the
        /// cache and is returned.
        /// </summary>
        public async Task<List<DealerModel>> GetDealers(bool refresh = false)
        {
            var dealerships = await _fileSystemService.RetrieveObject<List<DealerModel>>("Dealers");

            if ((dealerships == null || dealerships != null && dealerships.Count == 0) || refresh)
            {
                var sDealers = await GetServerDealers();

                await _fileSystemService.StoreObject("Dealers", sDealers);

                dealerships = sDealers;
            }

            return dealerships;
        }

        /// <summary>
        /// Retries only on TaskCanceledException, which is how HttpClient timeouts surface.
        /// Timeouts 1 to 4 each wait 5 seconds with a blocking Thread.Sleep and loop; the fifth
        /// returns an empty list. That is at most five requests and 20 seconds of waiting. Any
        /// other exception, a null client, or being offline returns an empty list at once.
        /// </summary>
        public async Task<List<DealerModel>> GetServerDealers()
        {
            if (await HttpService.IsConnected())
            {
                int retryCount = 0; // we want to retry grabbing the dealers if the server times out, given they are essential
                bool success = false;
                while (!success && retryCount < 5)
                {
                    try
                    {
                        var login = await _sharedVariablesService.GetStoredLogin();
                        var client = await GetClient();

                        if (client == null)
                        {
                            Log.Error("APIService: GetServerDealers Client is null");
                            return new List<DealerModel>();
                        }

                        var dealers = await HttpService.ExecuteRequest<UserClientRequest, List<DealerModel>>(new UserClientRequest
                        {
                            Url = $"{login.ClientBaseUrl}/api/v3/dealership/get",
                            AuthenticationHeaderValue = new AuthenticationHeaderValue("Bearer", login.AccessToken),
                            ClientName = client.AMClientName,
                            Username = login.UserName,
                            UserId = login.UserId
                        }, 120);


                        success = true;
                        Log.Information("GetServerDealers returned {0} dealers", dealers.Count);
                        return dealers;
                    }
                    catch (TaskCanceledException)
                    {
                        // Pre-increment, so retryCount here runs 1 to 5, and 5 ends the attempts.
                        if (++retryCount == 5)
                        {
                            Log.Information("Get Dealers timed out {0} times.", retryCount);
                            Log.Error("APIService: GetServerDealers TaskCanceledException");
                            return new List<DealerModel>();
                        }

                        Log.Information("Get Dealers timed out. Will try again in 5 seconds. Attempt {0}", retryCount);
                        Thread.Sleep(5000);
                        continue;
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, "APIService: GetServerDealers exception: {0}", e.Message);
                        return new List<DealerModel>();
                    }
                }
            }

            Log.Information("GetServerDealers wasn't called as app is offline");
            return new List<DealerModel>();
        }

        /// <summary>
        /// Customers for the dealership, without a placeholder entry.
        /// </summary>
        public async Task<List<CustomerModel>> GetCustomers(int DealershipId)
        {
            return await GetCustomers(DealershipId, string.Empty);
        }

        /// <summary>
        /// With addNewText set, the result is only a placeholder customer for the dealership
        /// (CustomerId 0, Unclassified, named addNewText), not the cached customers. Otherwise it
        /// is the cached customers whose DealershipIds contain DealershipId.
        /// </summary>
        public async Task<List<CustomerModel>> GetCustomers(int DealershipId, string addNewText)
        {
            var customers = new List<CustomerModel>();

            if (!string.IsNullOrEmpty(addNewText))
            {
                // Add a new customer onto the list as a placeholder for a new custoner that needs adding
                customers.Add(new CustomerModel
                {
                    CustomerId = 0,
                    DealershipId = DealershipId,
                    DealershipIds = new List<int> { DealershipId },
                    CompanyName = addNewText,
                    Details = new CustomerDetailsModel
                    {
                        Type = CustomerTypes.Unclassified
                    }
                });
            }
            else
                customers.AddRange(await GetCustomers());

            return customers.Where(x => x.DealershipIds.Any(y => y == DealershipId)).ToList();
        }

        /// <summary>
        /// Same cache rule as GetActivities, under the Customers key.
        /// </summary>
        public async Task<List<CustomerModel>> GetCustomers(bool refresh = false)
        {
            var customers = await _fileSystemService.RetrieveObject<List<CustomerModel>>("Customers");

            if ((customers == null || customers != null && customers.Count == 0) || refresh)
            {
                var sCustomers = await GetServerCustomers();

                await _fileSystemService.StoreObject("Customers", sCustomers);

                return sCustomers;
            }

            return customers;
        }

        /// <summary>
        /// Same retry rules as GetServerDealers, against /api/v3/customer/get.
        /// </summary>
        public async Task<List<CustomerModel>> GetServerCustomers()
        {
            if (await HttpService.IsConnected())
            {
                int retryCount = 0; // we want to retry grabbing the customers if the server times out, given they are essential
                bool success = false;

                while (!success && retryCount < 5)
                {
                    try
                    {
                        var login = await _sharedVariablesService.GetStoredLogin();
                        var client = await GetClient();

                        if (client == null)
                        {
                            Log.Error("APIService: GetServerCustomers Client is null");
                            return new List<CustomerModel>();
                        }

                        var customers = await HttpService.ExecuteRequest<UserClientRequest, List<CustomerModel>>(new UserClientRequest
                        {
                            Url = $"{login.ClientBaseUrl}/api/v3/customer/get",
                            AuthenticationHeaderValue = new AuthenticationHeaderValue("Bearer", login.AccessToken),
                            ClientName = client.AMClientName,
                            Username = login.UserName,
                            UserId = login.UserId
                        }, 120);

                        customers = customers.Where(x => !string.IsNullOrEmpty(x.CompanyName)).ToList(); // Avoid issues bug somewhere in the API :(                

                        success = true;

                        Log.Information("GetServerCustomers returned {0} customers", customers.Count);

                        return customers;
                    }
                    catch (TaskCanceledException)
                    {
                        if (++retryCount == 5)
                        {
                            Log.Information("Get Customers timed out {0} times.", retryCount);
                            Log.Error("APIService: GetServerCustomers TaskCanceledException");
                            return new List<CustomerModel>();
                        }

                        Log.Information("Get Customers timed out. Will try again in 5 seconds. Attempt {0}", retryCount);
                        Thread.Sleep(5000);
                        continue;
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, "APIService: GetServerCustomers exception: {0}", e.Message);
                        return new List<CustomerModel>();
                    }
                }
            }

            Log.Information("GetServerCustomers wasn't called as app is offline");
            return new List<CustomerModel>();
        }

        /// <summary>
        /// Authenticates against the current client's ApiUrl; GetClient may download the client
        /// list first. The request's ClientId field carries client.ClientName. Offline, or when no
        /// client is found, it returns an unsuccessful LoginResponse instead of throwing. The
        /// response is not stored by this method.
        /// </summary>
        public async Task<LoginResponse> Login(string Username, string Password)
        {
            if (await HttpService.IsConnected())
            {
                var client = await GetClient();

                if (client == null)
                    return new LoginResponse { Success = false, ErrorMessage = "Invalid Client" };

                return await HttpService.ExecuteRequest<LoginRequest, LoginResponse>(new LoginRequest
                {
                    Username = Username,
                    Password = Password,
                    ClientId = client.ClientName,
                    Url = $"{client.ApiUrl}/api/v3/auth/login"
                }, 120);
            }

            return new LoginResponse { Success = false, ErrorMessage = "Not Connected To Internet" };
        }

        /// <summary>
        /// Same as Login, without a password, against /api/v3/auth/ExternalLogin.
        /// </summary>
        public async Task<LoginResponse> ExternalLogin(string Username)
        {
            if (await HttpService.IsConnected())
            {
                var client = await GetClient();

                if (client == null)
                    return new LoginResponse { Success = false, ErrorMessage = "Invalid Client" };

                return await HttpService.ExecuteRequest<LoginRequest, LoginResponse>(new LoginRequest
                {
                    Username = Username,
                    ClientId = client.ClientName,
                    Url = $"{client.ApiUrl}/api/v3/auth/ExternalLogin"
                }, 120);
            }

            return new LoginResponse { Success = false, ErrorMessage = "Not Connected To Internet" };
        }

        /// <summary>
        /// Clears the user's identity from the stored login and saves it through StoreLogin. A full
        /// logout also forgets the selected client's id and URLs, sets FullLogout so StoreLogin
        /// keeps CurrentClientId empty, turns DebugOnlineToggle on, and refreshes the client list.
        /// Nothing happens when no login is stored.
        /// </summary>
        public async Task Logout(bool full = false)
        {
            var login = await _sharedVariablesService.GetStoredLogin();

            if (login != null)
            {
                login.FullLogout = false;

                if (full)
                {
                    login.CurrentClientId = string.Empty;
                    login.ClientBaseUrl = string.Empty;
                    login.ClientConfigurationUrl = string.Empty;
                    login.FullLogout = true;
                    ApplicationSettings.DebugOnlineToggle = true;

                    // Forces a client-list refresh through GetServer; the returned client is not
                    // used.
                    await GetClient(true);
                }

                login.UserName = string.Empty;
                login.AccessToken = string.Empty;
                login.Success = false;
                login.ErrorMessage = string.Empty;
                login.UserId = string.Empty;
                login.LoggedInDate = DateTime.MinValue;
                login.Forename = string.Empty;
                login.Surname = string.Empty;
                login.Roles = new List<string>();
                // StoreLogin receives this same object and sets LoggedInDate to the current UTC
                // time, replacing the MinValue assigned above.
                await StoreLogin(login);
            }
        }

        /// <summary>
        /// Returns true when the poll answers 200, and false for other statuses or when no client
        /// is selected. A 401 throws an Exception with the message "Unauthorized" instead of
        /// returning false.
        /// </summary>
        public async Task<bool> PollServer()
        {
            var login = await _sharedVariablesService.GetStoredLogin();

            if (string.IsNullOrEmpty(login.CurrentClientId))
                return await Task.FromResult(false);

            var response = await HttpService.ExecuteRequest(new PollServerRequest
            {
                Url = $"{login.ClientBaseUrl}/api/v3/server/poll",
                AuthenticationHeaderValue = new AuthenticationHeaderValue("Bearer", login.AccessToken)
            }, 120);

            if (response.StatusCode == HttpStatusCode.Unauthorized)
                throw new Exception("Unauthorized");

            return response.StatusCode == HttpStatusCode.OK;
        }

        /// <summary>
        /// Claim types are prefixed by the client name: key Region for client ClientA looks up
        /// ClientA_Region and returns its first value, or null when absent. Both a client and a
        /// stored login are required.
        /// </summary>
        public async Task<string> GetClaimValue(string key)
        {
            var client = await GetClient();
            var login = await _sharedVariablesService.GetStoredLogin();

            var claimType = $"{client.ClientName}_{key}";
            return login.Claims.Where(x => x.Type == claimType).Select(x => x.Value).FirstOrDefault();
        }

        /// <summary>
        /// Role names use the same {ClientName}_{key} form; returns false without a client, a login
        /// or roles.
        /// </summary>
        public async Task<bool> HasRole(string key)
        {
            var client = await GetClient();

            if (client == null)
                return false;

            var login = await _sharedVariablesService.GetStoredLogin();

            var claimType = $"{client.ClientName}_{key}";
            return login != null && login.Roles != null && login.Roles.Any(x => x == claimType);
        }

        /// <summary>
        /// Returns true as soon as any key's prefixed role is present; an empty keys list returns
        /// false.
        /// </summary>
        public async Task<bool> HasAnyRole(List<string> keys)
        {
            var client = await GetClient();

            if (client == null)
                return false;

            var login = await _sharedVariablesService.GetStoredLogin();

            foreach (var key in keys)
            {
                var claimType = $"{client.ClientName}_{key}";
                if (login != null && login.Roles != null && login.Roles.Any(x => x == claimType))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Persists login details to StoredLogin.json. A StoredLogin argument is updated in place.
        /// A plain LoginResponse is copied onto the existing stored login, or onto a new one, so
        /// fields such as AllowKnownClients survive. The current client's id and ClaimsProvider are
        /// attached, and FullLogout forces CurrentClientId empty.
        /// </summary>
        public async Task StoreLogin(LoginResponse login)
        {
            var client = await GetClient();

            StoredLogin storedLogin = null;


            if (login is StoredLogin storeLogin)
            {
                storedLogin = storeLogin;
            }
            else
            {
                storedLogin = await _sharedVariablesService.GetStoredLogin();
                if (storedLogin == null)
                {
                    storedLogin = new StoredLogin();
                }
            }


            storedLogin.ClientConfigurationUrl = login.ClientConfigurationUrl;
            storedLogin.ClientBaseUrl = login.ClientBaseUrl;
            storedLogin.AccessToken = login.AccessToken;
            storedLogin.ErrorMessage = login.ErrorMessage;
            storedLogin.Success = login.Success;
            storedLogin.UserName = login.UserName;
            storedLogin.UserId = login.UserId;
            storedLogin.Roles = login.Roles;
            storedLogin.Claims = login.Claims;
            storedLogin.Forename = login.Forename;
            storedLogin.Surname = login.Surname;
            storedLogin.LoggedInDate = DateTime.UtcNow;

            if (client != null)
            {
                storedLogin.CurrentClientId = client.ClientId;
                storedLogin.ClaimsProvider = client.ClaimsProvider;

                // AllowKnownClients must already be non-null for this check; a client id already
                // present, or an empty id, is not added.
                if (!storedLogin.AllowKnownClients.Any(x => x == client.ClientId) &&
                    !string.IsNullOrEmpty(client.ClientId))
                    storedLogin.AllowKnownClients.Add(client.ClientId);
            }

            if (storedLogin.FullLogout)
                storedLogin.CurrentClientId = string.Empty;


            await _fileSystemService.StoreObject("StoredLogin.json", storedLogin);
        }

        /// <summary>
        /// Fetches version-control data. A 200 response deserialises the body, a 401 throws
        /// Exception("Unauthorized"), and anything else returns null.
        /// </summary>
        public async Task<VersionControlResponse> VersionControl()
        {
            var login = await _sharedVariablesService.GetStoredLogin();

            var response = await HttpService.ExecuteRequest(new VersionControlRequest
            {
                Url = $"{login.ClientBaseUrl}/api/v3/versioncontrol/get",
                AuthenticationHeaderValue = new AuthenticationHeaderValue("Bearer", login.AccessToken)
            }, 120);

            if (response.StatusCode == HttpStatusCode.Unauthorized)
                throw new Exception("Unauthorized");

            if (response.StatusCode == HttpStatusCode.OK)
            {
                return JsonConvert.DeserializeObject<VersionControlResponse>(await response.Content.ReadAsStringAsync());
            }

            return await Task.FromResult<VersionControlResponse>(null);
        }

        /// <summary>
        /// Unlike activities, only a missing cache triggers a download; a cached empty list is
        /// returned as is.
        /// </summary>
        public async Task<List<NoteModel>> GetNotes(bool refresh = false)
        {
            var notes = await _fileSystemService.RetrieveObject<List<NoteModel>>("Notes");

            if (notes == null || refresh)
            {
                var sNotes = await GetServerNotes();

                await _fileSystemService.StoreObject("Notes", sNotes);

                return sNotes;
            }

            return notes;
        }

        /// <summary>
        /// Returns the user's notes from the server, or an empty list when offline, without a
        /// client, or on any exception.
        /// </summary>
        public async Task<List<NoteModel>> GetServerNotes()
        {
            if (await HttpService.IsConnected())
            {
                try
                {
                    var login = await _sharedVariablesService.GetStoredLogin();
                    var client = await GetClient();

                    if (client == null)
                    {
                        Log.Error("APIService: GetServerNotes Client is null");
                        return new List<NoteModel>();
                    }

                    return await HttpService.ExecuteRequest<UserClientRequest, List<NoteModel>>(new UserClientRequest
                    {
                        Url = $"{login.ClientBaseUrl}/api/v3/note/get",
                        AuthenticationHeaderValue = new AuthenticationHeaderValue("Bearer", login.AccessToken),
                        ClientName = client.AMClientName,
                        Username = login.UserName,
                        UserId = login.UserId
                    }, 120);
                }
                catch (Exception e)
                {
                    Log.Error(e, "APIService: GetServerNotes exception: {0}", e.Message);
                    return new List<NoteModel>();
                }
            }

            Log.Information("GetServerNotes wasn't called as app is offline");
            return new List<NoteModel>();
        }

        /// <summary>
        /// Counts notes whose DueDate is before the current UTC time and that are not completed;
        /// one overdue open note plus one overdue completed note gives 1.
        /// </summary>
        public async Task<int> GetBadgeNotes(bool refresh = false)
        {
            var notes = await GetNotes(refresh);
            if (notes == null)
                return 0;

            return notes.Where(x => x.DueDate < DateTime.UtcNow && !x.IsCompleted).Count();
        }

        /// <summary>
        /// Marks the note locally, saves the whole list, then starts PostServerNotes on the thread
        /// pool without awaiting it. The return value therefore reflects only the local change.
        /// Returns false when nothing is cached or no note has the id.
        /// </summary>
        public async Task<bool> MarkNote(Guid noteId, bool isComplete)
        {
            var notes = await _fileSystemService.RetrieveObject<List<NoteModel>>("Notes");

            if (notes != null && notes.Any(x => x.NoteId == noteId))
            {
                // Only the first note with that id is changed.
                notes.Where(x => x.NoteId == noteId).FirstOrDefault().IsCompleted = isComplete;
                await _fileSystemService.StoreObject("Notes", notes);

                // The whole notes list is posted, not just the changed note; the post's own result
                // is not observed here.
                Task.Run(async () =>
                {
                    return await PostServerNotes(notes);
                });

                return true;
            }

            return false;
        }

        /// <summary>
        /// Appends the note to the cached list and posts the entire list in the background. Returns
        /// false when no notes are cached, in which case nothing is saved.
        /// </summary>
        public async Task<bool> PostNote(NoteModel note)
        {
            var notes = await _fileSystemService.RetrieveObject<List<NoteModel>>("Notes");

            if (notes != null)
            {
                notes.Add(note);
                await _fileSystemService.StoreObject("Notes", notes);

                Task.Run(async () =>
                {
                    return await PostServerNotes(notes);
                });

                return true;
            }

            return false;
        }

        /// <summary>
        /// Posts the full list as JSON. Being offline counts as success and returns true; only a
        /// failed request or an exception returns false.
        /// </summary>
        public async Task<bool> PostServerNotes(List<NoteModel> notes)
        {
            if (await HttpService.IsConnected())
            {
                try
                {
                    var login = await _sharedVariablesService.GetStoredLogin();

                    var postJson = JsonConvert.SerializeObject(notes);

                    var response = await HttpService.ExecuteRequest(new PostRequest
                    {
                        Url = $"{login.ClientBaseUrl}/api/v3/note/post",
                        AuthenticationHeaderValue = new AuthenticationHeaderValue("Bearer", login.AccessToken),
                        Username = login.UserName,
                        UserId = login.UserId,
                        Json = postJson
                    }, 120);

                    return response.IsSuccessStatusCode;
                }
                catch (Exception e)
                {
                    Log.Error(e, "APIService: PostServerNotes exception: {0}", e.Message);
                    return false;
                }
            }

            Log.Information("PostServerNotes wasn't called as app is offline");
            return true;
        }

        /// <summary>
        /// Same rule as GetNotes: only a missing cache fetches from the server.
        /// </summary>
        public async Task<List<NotificationModel>> GetNotifications(bool refresh = false)
        {
            var notifications = await _fileSystemService.RetrieveObject<List<NotificationModel>>("Notifications");

            if (notifications == null || refresh)
            {
                var sNotifications = await GetServerNotifications();

                await _fileSystemService.StoreObject("Notifications", sNotifications);

                return sNotifications;
            }

            return notifications;
        }

        public async Task<List<NotificationModel>> GetServerNotifications()
        {
            if (await HttpService.IsConnected())
            {
                try
                {
                    var login = await _sharedVariablesService.GetStoredLogin();
                    var client = await GetClient();

                    if (client == null)
                    {
                        Log.Error("APIService: GetServerNotifications Client is null");
                        return new List<NotificationModel>();
                    }

                    return await HttpService.ExecuteRequest<UserClientRequest, List<NotificationModel>>(new UserClientRequest
                    {
                        Url = $"{login.ClientBaseUrl}/api/v3/notification/get",
                        AuthenticationHeaderValue = new AuthenticationHeaderValue("Bearer", login.AccessToken),
                        ClientName = client.AMClientName,
                        Username = login.UserName,
                        UserId = login.UserId
                    }, 120);
                }
                catch (Exception e)
                {
                    Log.Error(e, "APIService: GetServerNotifications exception: {0}", e.Message);
                    return new List<NotificationModel>();
                }
            }

            Log.Information("GetServerNotifications wasn't called as app is offline");
            return new List<NotificationModel>();
        }

        /// <summary>
        /// Counts every cached notification, read or not.
        /// </summary>
        public async Task<int> GetBadgeNotifications(bool refresh = false)
        {
            var notifications = await GetNotifications(refresh);
            if (notifications == null)
                return 0;

            return notifications.Count();
        }

        /// <summary>
        /// Sets Read on the first matching notification, saves the list, and dismisses the
        /// notification on the server in a background task that is not awaited.
        /// </summary>
        public async Task<bool> MarkNotification(Guid notificationId)
        {
            var notifications = await _fileSystemService.RetrieveObject<List<NotificationModel>>("Notifications");

            if (notifications != null && notifications.Any(x => x.NotificationId == notificationId))
            {
                var notification = notifications.Where(x => x.NotificationId == notificationId).FirstOrDefault();

                notification.Read = true;
                await _fileSystemService.StoreObject("Notifications", notifications);

                Task.Run(async () =>
                {
                    return await MarkServerNotification(notification);
                });

                return true;
            }

            return false;
        }

        /// <summary>
        /// Posts the single notification as JSON to the dismiss endpoint. As in PostServerNotes,
        /// being offline returns true.
        /// </summary>
        public async Task<bool> MarkServerNotification(NotificationModel notification)
        {
            if (await HttpService.IsConnected())
            {
                try
                {
                    var login = await _sharedVariablesService.GetStoredLogin();

                    var postJson = JsonConvert.SerializeObject(notification);

                    var response = await HttpService.ExecuteRequest(new PostRequest
                    {
                        Url = $"{login.ClientBaseUrl}/api/v3/notification/dismiss",
                        AuthenticationHeaderValue = new AuthenticationHeaderValue("Bearer", login.AccessToken),
                        Username = login.UserName,
                        UserId = login.UserId,
                        Json = postJson
                    }, 120);

                    return response.IsSuccessStatusCode;
                }
                catch (Exception e)
                {
                    Log.Error(e, "APIService: MarkServerNotification exception: {0}", e.Message);
                    return false;
                }
            }

            Log.Information("MarkServerNotification wasn't called as app is offline");
            return true;
        }

        /// <summary>
        /// Same cache rule as GetActivities, under the Brands key.
        /// </summary>
        public async Task<List<BrandModel>> GetBrands(bool refresh = false)
        {
            var brands = await _fileSystemService.RetrieveObject<List<BrandModel>>("Brands");

            if ((brands == null || brands != null && brands.Count == 0) || refresh)
            {
                var sBrands = await GetServerBrands();

                await _fileSystemService.StoreObject("Brands", sBrands);

                return sBrands;
            }

            return brands;
        }

        public async Task<List<BrandModel>> GetServerBrands()
        {
            if (await HttpService.IsConnected())
            {
                try
                {
                    var login = await _sharedVariablesService.GetStoredLogin();

                    var response = await HttpService.ExecuteRequest<GetRequest, List<BrandModel>>(new GetRequest
                    {
                        Url = $"{login.ClientBaseUrl}/api/v3/brand/get",
                        AuthenticationHeaderValue = new AuthenticationHeaderValue("Bearer", login.AccessToken)
                    }, 120);

                    Log.Information("GetServerBrands returned {0} brands", response.Count);
                    return response;
                }
                catch (Exception e)
                {
                    Log.Error(e, "APIService: GetServerBrands exception: {0}", e.Message);
                    return new List<BrandModel>();
                }
            }

            Log.Information("GetServerBrands wasn't called as app is offline");
            return new List<BrandModel>();
        }

        /// <summary>
        /// First opportunity-calculator entry for the market, or null when none matches.
        /// </summary>
        public async Task<OpportunityCalculatorModel> GetOpportunityCalculator(int marketId)
        {
            var items = await GetOpportunityCalculator();

            return items.Where(x => x.MarketId == marketId).FirstOrDefault();
        }

        /// <summary>
        /// Same cache rule as GetActivities, under the OpportunityCalculator key.
        /// </summary>
        public async Task<List<OpportunityCalculatorModel>> GetOpportunityCalculator(bool refresh = false)
        {
            var brands = await _fileSystemService.RetrieveObject<List<OpportunityCalculatorModel>>("OpportunityCalculator");

            if ((brands == null || brands != null && brands.Count == 0) || refresh)
            {
                var sItems = await GetServerOpportunityCalculator();

                await _fileSystemService.StoreObject("OpportunityCalculator", sItems);

                return sItems;
            }

            return brands;
        }

        public async Task<List<OpportunityCalculatorModel>> GetServerOpportunityCalculator()
        {
            if (await HttpService.IsConnected())
            {
                try
                {
                    var login = await _sharedVariablesService.GetStoredLogin();

                    var response = await HttpService.ExecuteRequest<GetRequest, List<OpportunityCalculatorModel>>(new GetRequest
                    {
                        Url = $"{login.ClientBaseUrl}/api/v3/opportunitycalculator/get",
                        AuthenticationHeaderValue = new AuthenticationHeaderValue("Bearer", login.AccessToken)
                    }, 120);

                    Log.Information("GetServerOpportunityCalculator returned {0} items", response.Count);
                    return response;
                }
                catch (Exception e)
                {
                    Log.Error(e, "APIService: GetServerOpportunityCalculator exception: {0}", e.Message);
                    return new List<OpportunityCalculatorModel>();
                }
            }

            Log.Information("GetServerBrands wasn't called as app is offline");
            return new List<OpportunityCalculatorModel>();
        }

        /// <summary>
        /// Uses the configured HttpTimeout instead of 120 and sends the dealership and customer ids
        /// as query parameters. Returns an empty list offline or on a request exception; the
        /// configuration is read before the try, so a failure there propagates.
        /// </summary>
        public async Task<List<RollingSaleModel>> GetServerRollingSales(int dealershipId, int customerId)
        {
            if (await HttpService.IsConnected())
            {
                var clientConfig = await _sharedVariablesService.GetClientConfig();
                try
                {
                    var login = await _sharedVariablesService.GetStoredLogin();

                    var response = await HttpService.ExecuteRequest<GetRequest, List<RollingSaleModel>>(new GetRequest
                    {
                        Url = $"{login.ClientBaseUrl}/api/v3/opportunitycalculator/rollingsales?dealershipid={dealershipId}&customerid={customerId}",
                        AuthenticationHeaderValue = new AuthenticationHeaderValue("Bearer", login.AccessToken)
                    }, clientConfig.HttpTimeout);

                    Log.Information("GetServerRollingSales returned {0} items", response.Count);
                    return response;
                }
                catch (Exception e)
                {
                    Log.Error(e, "APIService: GetServerRollingSales exception: {0}", e.Message);
                    return new List<RollingSaleModel>();
                }
            }

            Log.Information("GetServerBrands wasn't called as app is offline");
            return new List<RollingSaleModel>();
        }

        /// <summary>
        /// Posts the registration to the current client's /api/v3/auth/register and returns the raw
        /// response. Offline, it returns a locally built 500 response whose ReasonPhrase states the
        /// cause.
        /// </summary>
        public async Task<HttpResponseMessage> Register(RegisterModel model)
        {
            if (await HttpService.IsConnected())
            {
                var client = await GetClient();
                return await HttpService.ExecuteRequest(new AnyForms.Data.Models.V3.RegisterRequest
                {
                    Url = $"{client.ApiUrl}/api/v3/auth/register",
                    Forename = model.Forename,
                    Surname = model.Surname,
                    EmailAddress = model.EmailAddress,
                    HasAgreedToTerms = model.HasAgreedToTerms,
                    Password = model.Password
                }, 120);
            }

            return new HttpResponseMessage
            {
                StatusCode = HttpStatusCode.InternalServerError,
                ReasonPhrase = "Not connected to the internet"
            };
        }

        /// <summary>
        /// Same cache rule, under the RegisterHierarchies key. GetServerHierarchies always returns
        /// three entries, so the cache is filled on the first call.
        /// </summary>
        public async Task<List<RegisterHierarchyModel>> GetHierarchies(bool refresh = false)
        {
            var hierarchies = await _fileSystemService.RetrieveObject<List<RegisterHierarchyModel>>("RegisterHierarchies");

            if ((hierarchies == null || hierarchies != null && hierarchies.Count == 0) || refresh)
            {
                var sItems = await GetServerHierarchies();

                await _fileSystemService.StoreObject("RegisterHierarchies", sItems);

                return sItems;
            }

            return hierarchies;
        }

        /// <summary>
        /// Returns a fixed list built in code with no network call: Dealer, Area Manager and
        /// National Manager, each with a localisation key and a value.
        /// </summary>
        public Task<List<RegisterHierarchyModel>> GetServerHierarchies()
        {
            return Task.FromResult(new List<RegisterHierarchyModel>()
            {
                new RegisterHierarchyModel { Name = "Dealer", LocalisationKey = "Dealer", Value = "Dealer" },
                new RegisterHierarchyModel { Name = "Area Manager", LocalisationKey = "AreaManager", Value = "Regional" },
                new RegisterHierarchyModel { Name = "National Manager", LocalisationKey = "NationalManager", Value = "Market" }
            });
        }

        /// <summary>
        /// Cached per dealership and customer under
        /// PurchaseReportSalesData_{dealershipId}_{customerId}; for example, 3 and 17 use
        /// PurchaseReportSalesData_3_17. Only a missing cache or refresh fetches from the server.
        /// </summary>
        public async Task<List<SalesDataModel>> GetPurchaseReportSalesData(int dealershipId, int customerId, bool refresh = false)
        {
            var data = await _fileSystemService.RetrieveObject<List<SalesDataModel>>($"PurchaseReportSalesData_{dealershipId}_{customerId}");

            if (data == null || refresh)
            {
                var sItems = await GetServerPurchaseReportSalesData(dealershipId, customerId);

                await _fileSystemService.StoreObject($"PurchaseReportSalesData_{dealershipId}_{customerId}", sItems);

                return sItems;
            }

            return data;
        }

        /// <summary>
        /// Same rules as GetServerRollingSales, against /api/v3/purchasereport/sales.
        /// </summary>
        public async Task<List<SalesDataModel>> GetServerPurchaseReportSalesData(int dealershipId, int customerId)
        {
            if (await HttpService.IsConnected())
            {
                var clientConfig = await _sharedVariablesService.GetClientConfig();
                try
                {
                    var login = await _sharedVariablesService.GetStoredLogin();

                    var response = await HttpService.ExecuteRequest<GetRequest, List<SalesDataModel>>(new GetRequest
                    {
                        Url = $"{login.ClientBaseUrl}/api/v3/purchasereport/sales?dealershipid={dealershipId}&customerid={customerId}",
                        AuthenticationHeaderValue = new AuthenticationHeaderValue("Bearer", login.AccessToken)
                    }, clientConfig.HttpTimeout);

                    Log.Information("GetServerPurchaseReportSalesData returned {0} items", response.Count);
                    return response;
                }
                catch (Exception e)
                {
                    Log.Error(e, "APIService: GetServerPurchaseReportSalesData exception: {0}", e.Message);
                    return new List<SalesDataModel>();
                }
            }

            Log.Information("GetServerPurchaseReportSalesData wasn't called as app is offline");
            return new List<SalesDataModel>();
        }

    }
}
