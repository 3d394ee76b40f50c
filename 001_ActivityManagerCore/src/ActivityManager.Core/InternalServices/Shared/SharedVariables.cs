/*
 * Holds the app's session state (client configuration, logged-in user, client id, selected job,
 * section and claim, the job list and a queue of jobs pending send) in memory and mirrors most of
 * it to storage through the file system service under fixed keys. Getters answer from memory when
 * a value is set and otherwise load it from storage once; setters update memory first and then
 * persist. Job lookups accept either a numeric job id or a Guid offline appointment id and record
 * which kind matched in a shared flag, which later attachment gathering reads. Attachments are
 * collected from a per-job list plus per-question lists and filtered by whether they were pushed
 * to the server. Reset clears the cached values and deletes everything in storage.
 */
using ActivityManager.Core.Helpers;
using ActivityManager.Core.InternalServices.Storage;
using ActivityManager.Core.Models.CheckList;
using ActivityManager.Core.Models.ClientService;
using ActivityManager.Core.Models.Job;
using ActivityManager.Core.Models.Login;
using AnyForms.Data.Models.V3;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ClientConfiguration = ActivityManager.Core.Models.ClientService.ClientConfiguration;
using JobModel = ActivityManager.Core.Models.Job.JobModel;
using ClaimModel = ActivityManager.Core.Models.CheckList.ClaimModel;
using QuestionModel = ActivityManager.Core.Models.CheckList.QuestionModel;

namespace ActivityManager.Core.InternalServices.Shared
{
    public class SharedVariables : ISharedVariables
    {

        private readonly IFileSystemService _fileSystemService;

        /// <summary>
        /// Null until SetClientConfig runs or GetClientConfig finds a stored value.
        /// </summary>
        private ClientConfiguration _clientConfig;
        private StoredLogin LoggedUser;
        private JobModel SelectedJob;
        private List<JobModel> AllJobs;
        /// <summary>
        /// Null means "not loaded yet"; GetStoredPendingJobs replaces it with the stored list or an
        /// empty one.
        /// </summary>
        private List<JobModel> PendingJobs = null;
        private SectionPresentationModel SelectedSection;
        private ClaimModel SelectedClaim;
        /// <summary>
        /// Working list reused by GetAttachmentsFromStorage and PushedAttachmentToServer; each call
        /// overwrites it from storage instead of building on an earlier result.
        /// </summary>
        private List<AttachmentModel> Attachments = null;

        private string _clientId;
        /// <summary>
        /// Set by GetJobById: true when the last successful parse was a Guid, false when it was a
        /// non-zero integer. Attachment lookups read it to pick keys and filters.
        /// </summary>
        private bool _offlineJob = false;
        private bool _isServerSaving = false;
        /// <summary>
        /// Remaining clone attempts for GetAttachmentsToBeUploaded; shared across calls and put
        /// back to 5 after a success or after running out.
        /// </summary>
        private int _retryClone = 5;

        public SharedVariables(IFileSystemService fileSystemService)
        {
            _fileSystemService = fileSystemService;
        }

        #region App Config

        /// <summary>
        /// The field is assigned before the store call, so the new value is visible in memory even
        /// if persisting fails.
        /// </summary>
        public async Task SetClientConfig(ClientConfiguration clientConfig)
        {
            _clientConfig = clientConfig;
            await _fileSystemService.StoreObject("ClientConfig", clientConfig);
        }

        /// <summary>
        /// A null from storage is kept as null, so every later call tries storage again until a
        /// config exists.
        /// </summary>
        public async Task<ClientConfiguration> GetClientConfig()
        {
            if (_clientConfig != null)
                return _clientConfig;

            _clientConfig = await _fileSystemService.RetrieveObject<ClientConfiguration>("ClientConfig");

            return _clientConfig;

        }

        /// <summary>
        /// Does not fall back to storage; returns null until SetClientConfig or GetClientConfig has
        /// filled the field.
        /// </summary>
        public ClientConfiguration ClientConfig
        {
            get { return _clientConfig; }
        }

        #endregion
        #region Login User

        public async Task SetLoggedUser(StoredLogin loggedUser)
        {
            LoggedUser = loggedUser;

            // Stored under a key with a ".json" suffix, unlike the other keys in this class;
            // GetStoredLogin must use the same key.
            await _fileSystemService.StoreObject("StoredLogin.json", loggedUser);
        }

        public async Task<StoredLogin> GetStoredLogin()
        {
            if (LoggedUser != null)
                return LoggedUser;


            LoggedUser = await _fileSystemService.RetrieveObject<StoredLogin>("StoredLogin.json");

            return LoggedUser;
        }
        #endregion

        #region Client Id
        public string GetCurrentClientId()
        {
            return _clientId;
        }

        /// <summary>
        /// The id is kept in memory and then passed to the file system service's Initialisation, so
        /// that call runs with the new id already set here.
        /// </summary>
        public async Task SetCurrentClientId(string ClientId)
        {
            _clientId = ClientId;
            Log.Information("ClientId set as: {0}", _clientId);
            await _fileSystemService.Initialisation(ClientId);
        }
        #endregion

        #region IsServerSaving
        public bool IsServerSaving()
        {
            return _isServerSaving;
        }

        /// <summary>
        /// Only flips the flag and logs the time; ServerSaveTask and the cancellation source are
        /// left untouched.
        /// </summary>
        public void SetIsServerSaving(bool value)
        {
            _isServerSaving = value;
            Log.Information("IsSaverSaving set to {0} at {1}", value, DateTime.UtcNow.ToString("T"));
        }

        public void SetIsServerSaving(bool value, string calledFrom)
        {
            _isServerSaving = value;
            Log.Information("IsSaverSaving set to {0} at {1} by {2}", value, DateTime.UtcNow.ToString("T"), calledFrom);
        }

        public Task ServerSaveTask { get; set; }
        /// <summary>
        /// Created once with the instance; Reset does not replace it.
        /// </summary>
        public CancellationTokenSource ServerSaveCancellationSource { get; set; } = new CancellationTokenSource();
        #endregion

        #region Job/Claim/Section Functions


        /// <summary>
        /// Goes through GetJobById, so it also updates the offline flag; an unknown id leaves
        /// SelectedJob null.
        /// </summary>
        public async Task SetSelectedJob(string jobId)
        {
            SelectedJob = await GetJobById(jobId);
        }

        public JobModel GetSelectedJob()
        {
            return SelectedJob;
        }

        public void SetSelectedSection(SectionPresentationModel section)
        {
            SelectedSection = section;
        }

        public SectionPresentationModel GetSelectedSection()
        {
            return SelectedSection;
        }

        public void SetSelectedClaim(ClaimModel claim)
        {
            SelectedClaim = claim;
        }

        public ClaimModel GetSelectedClaim()
        {
            return SelectedClaim;
        }

        #endregion

        #region Job Management


        /// <summary>
        /// Unlike the pending list, a missing stored list stays null here, so callers must handle
        /// null.
        /// </summary>
        public async Task<List<JobModel>> GetStoredJobs()
        {
            if (AllJobs != null)
                return AllJobs;

            AllJobs = await _fileSystemService.RetrieveObject<List<JobModel>>("Jobs");

            return AllJobs;
        }

        public async Task SetJobs(List<JobModel> jobs)
        {
            AllJobs = jobs;

            // Stores a copy of the list made by ToList; jobs must not be null or ToList throws.
            await _fileSystemService.StoreObject("Jobs", AllJobs.ToList());
        }

        /// <summary>
        /// Example: "42" parses as an integer, so the job with JobId 42 is returned and the flag is
        /// cleared. "0" fails the non-zero check and then the Guid parse, so it returns null. A
        /// Guid string matches OfflineAppointmentId and sets the flag. Any other text returns null
        /// and leaves the flag as it was.
        /// </summary>
        public async Task<JobModel> GetJobById(string jobId)
        {
            List<JobModel> allJobs = await GetStoredJobs();

            if (allJobs == null)
                return null;
            int Id;
            if (Int32.TryParse(jobId, out Id) && Id != 0)
            {
                _offlineJob = false;
                return allJobs.Find(x => x.JobId == Id);
            }

            Guid guidOutput;
            if (Guid.TryParse(jobId, out guidOutput))
            {
                _offlineJob = true;
                return allJobs.Find(x => x.OfflineAppointmentId == guidOutput);
            }

            return null;
        }

        public async Task DeleteJob(JobModel job)
        {
            await UpdateJob(job, true);
        }

        /// <summary>
        /// Only replaces or removes a job that is already in the list; a job with no match is
        /// neither added nor persisted.
        /// </summary>
        public async Task UpdateJob(JobModel job, bool delete = false)
        {
            if (AllJobs == null)
                AllJobs = await GetStoredJobs() ?? new List<JobModel>();


            // The JobId != 0 check is on the incoming job, so a job without a server id never
            // matches here and falls through to the Guid match.
            JobModel jobToRemove = AllJobs.Find(x => x.JobId == job.JobId && job.JobId != 0);

            if (jobToRemove == null)
            {
                if (job.OfflineAppointmentId != null && job.OfflineAppointmentId != Guid.Empty)
                    jobToRemove = AllJobs.Find(x => x.OfflineAppointmentId == job.OfflineAppointmentId);

                if (jobToRemove == null)
                    return;
            }

            // Remove then Add moves the updated job to the end of the list.
            AllJobs.Remove(jobToRemove);

            if (!delete)
            {
                AllJobs.Add(job);
            }
            else
            {
                // The delete path also removes the job's attachment files before the shortened
                // list is stored.
                await DeleteAttachmentsFromJob(job);
            }

            await _fileSystemService.StoreObject("Jobs", AllJobs.ToList());
        }

        /// <summary>
        /// Gathers attachments through GetAttachmentsFromStorage with hasPushedToServer true, so
        /// only attachments already marked as pushed are deleted. Keys depend on the offline flag
        /// left by the last GetJobById call.
        /// </summary>
        public async Task DeleteAttachmentsFromJob(JobModel job)
        {
            long totalBytesDeleted = 0;

            //Get all the attachments
            List<AttachmentModel> attachments = await GetAttachmentsFromStorage(job, true);

            if (attachments != null && attachments.Count > 0)
            {
                foreach (AttachmentModel attachment in attachments)
                {
                    // A failing file is logged and skipped, so one bad file does not stop the
                    // rest; each success is followed by a 500 ms pause.
                    try
                    {
                        string dir = Path.GetDirectoryName(attachment.Path);
                        totalBytesDeleted += await _fileSystemService.DeleteFile(attachment.FileName, dir);
                        Log.Information("Deleted {0} in jobId: {1}", attachment.FileName, job.JobId);
                        await Task.Delay(500);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Error deleting {0} in jobId: {1}", attachment.FileName, job.JobId);
                    }
                }

                if (totalBytesDeleted > 0)
                {
                    // Example: 3,145,728 bytes / 1024 / 1024 = 3.0, logged as "3.0MB".
                    decimal jobSizeMb = Convert.ToDecimal(totalBytesDeleted) / 1024 / 1024;
                    Log.Information("Deleted {0:n1}MB from JobId: {1}", jobSizeMb, job.JobId);
                }
            }
        }

        public async Task AddToPendingQueue(JobModel job)
        {
            // Loading fills PendingJobs with a non-null list, which the Find below depends on.
            if (PendingJobs == null)
                await GetStoredPendingJobs();

            JobModel jobToRemove = PendingJobs.Find(x => x.JobId == job.JobId && job.JobId != 0);

            if (jobToRemove == null)
            {
                if (job.OfflineAppointmentId != null && job.OfflineAppointmentId != Guid.Empty)
                    jobToRemove = PendingJobs.Find(x => x.OfflineAppointmentId == job.OfflineAppointmentId);

                // With no match, the job itself is the removal target. Remove only takes it out if
                // that same instance is already queued, so the Add below never leaves it in the
                // list twice.
                if (jobToRemove == null)
                    jobToRemove = job;
            }

            PendingJobs.Remove(jobToRemove);
            PendingJobs.Add(job);

            await _fileSystemService.StoreObject("PendingSending", PendingJobs);
        }

        public async Task<List<JobModel>> GetStoredPendingJobs()
        {
            if (PendingJobs != null)
                return PendingJobs;

            PendingJobs = await _fileSystemService.RetrieveObject<List<JobModel>>("PendingSending");

            if (PendingJobs == null)
                PendingJobs = new List<JobModel>();

            return PendingJobs;
        }

        public async Task SetPendingJobs(List<JobModel> jobs)
        {
            PendingJobs = jobs;

            await _fileSystemService.StoreObject("PendingSending", PendingJobs);
        }

        /// <summary>
        /// Appends without checking for an existing entry with the same id, then persists the whole
        /// list through SetJobs.
        /// </summary>
        public async Task AddToLocalJobs(JobModel job)
        {
            List<JobModel> localJobs = await GetStoredJobs();

            if (localJobs == null)
                localJobs = new List<JobModel>();

            localJobs.Add(job);

            await SetJobs(localJobs);
        }

        /// <summary>
        /// Runs GetJobById first, which sets the offline flag that GetAttachmentsFromStorage relies
        /// on for this job.
        /// </summary>
        public async Task<List<AttachmentModel>> GetAttachmentsToBeUploaded(string jobId, bool hasPushedToServer = false)
        {
            JobModel job = await GetJobById(jobId);

            if (job == null)
                return new List<AttachmentModel>();

            if (_retryClone == 0)
            {
                Log.Error("GetAttachmentsToBeUploaded: Retried 5 times and failed");
                _retryClone = 5;
                return new List<AttachmentModel>();
            }
            // An InvalidOperationException during cloning or loading triggers a retry. Each retry
            // blocks the thread for 200 ms and recurses. Starting at 5, five failures bring the
            // counter to 0, and the next call logs an error, resets the counter and returns an
            // empty list.
            try
            {
                JobModel jobClone = job.Clone();
                List<AttachmentModel> attachments = await GetAttachmentsFromStorage(jobClone, hasPushedToServer);

                if (attachments != null)
                    _retryClone = 5;

                return attachments;
            }
            catch (InvalidOperationException)
            {
                Log.Information("GetAttachmentsToBeUploaded: Job was busy, will retry {0} more times", _retryClone);
                Thread.Sleep(200);
                _retryClone--;
                return await GetAttachmentsToBeUploaded(jobId, hasPushedToServer);
            }
        }

        /// <summary>
        /// Starts from the job's standalone list, adds per-question lists for claim sections and
        /// then for job sections, and filters the result to user-added attachments with the
        /// requested push state.
        /// </summary>
        private async Task<List<AttachmentModel>> GetAttachmentsFromStorage(JobModel job, bool hasPushedToServer = false)
        {
            string CacheKey = GetAttachmentCacheKey(true, GetCurrentClientId(), job.JobId.ToString(), null, null);

            if (job.JobId == 0 && _offlineJob)
            {
                // An offline job with no server id uses its appointment Guid as the key;
                // OfflineAppointmentId must have a value here or .Value throws.
                CacheKey = $"{job.OfflineAppointmentId.Value}Attachments";
            }

            Attachments = await _fileSystemService.RetrieveObject<List<AttachmentModel>>(CacheKey);

            if (Attachments == null)
                Attachments = new List<AttachmentModel>();


            #region Claims
            if (job.Claims != null && job.Claims.Count > 0)
            {
                // Only non-null claims with a claim number and at least one section are scanned.
                foreach (ClaimModel claim in job.Claims.Where(x => x != null && !String.IsNullOrEmpty(x.ClaimNumber) && x.Sections.Count > 0))
                {
                    List<List<QuestionModel>> questionList = claim.Sections.Select(x => x.Questions).ToList();

                    foreach (List<QuestionModel> questions in questionList)
                    {
                        // Question ids are collected per section here, while the job-sections path
                        // below collects them across all sections before loading.
                        List<int> totalQuestionIds = new List<int>();

                        if (questions != null && questions.Count > 0)
                        {
                            List<int> questionIds = questions.Select(x => x.QuestionId).ToList();
                            if (questionIds != null)
                                totalQuestionIds.AddRange(questionIds);
                        }

                        foreach (int questionId in totalQuestionIds)
                        {
                            // Example: job 42, claim g, question 7 gives the key "42" + g +
                            // "7QuestionAttachments". For an offline job the job part is "0".
                            CacheKey = GetAttachmentCacheKey(false, GetCurrentClientId(), job.JobId.ToString(), claim.Id, questionId);

                            List<AttachmentModel> questionAttachments = await _fileSystemService.RetrieveObject<List<AttachmentModel>>(CacheKey);

                            if (questionAttachments != null)
                            {
                                // A question list is skipped only when the working list already
                                // holds an entry for this job, question and key. The test requires
                                // JobId > 0, so lists for jobs with JobId 0 are always appended.
                                if (Attachments == null || (Attachments.Exists(x => x.JobId > 0 && x.QuestionId > 0 && x.JobId == job.JobId && x.QuestionId == questionId && x.CacheKey == CacheKey)))
                                    continue;

                                Attachments.AddRange(questionAttachments);
                            }
                        }
                    }
                }
            }
            #endregion

            #region Sections

            if (job.Sections != null && job.Sections.Count > 0)
            {
                List<int> totalQuestionIds = new List<int>();
                foreach (List<QuestionModel> questions in job.Sections.Select(x => x.Questions))
                {
                    if (questions != null && questions.Count > 0)
                    {
                        List<int> questionIds = questions.Select(x => x.QuestionId).ToList();
                        if (questionIds != null)
                            totalQuestionIds.AddRange(questionIds);
                    }
                }

                foreach (int questionId in totalQuestionIds)
                {
                    CacheKey = GetAttachmentCacheKey(false, GetCurrentClientId(), job.JobId.ToString(), null, questionId);

                    List<AttachmentModel> questionAttachments = await _fileSystemService.RetrieveObject<List<AttachmentModel>>(CacheKey);

                    if (questionAttachments != null)
                    {
                        if (Attachments == null || (Attachments.Exists(x => x.JobId > 0 && x.QuestionId > 0 && x.JobId == job.JobId && x.QuestionId == questionId && x.CacheKey == CacheKey)))
                            continue;

                        Attachments.AddRange(questionAttachments);
                    }
                }
            }

            #endregion

            // Offline jobs keep attachments with any JobId, since their attachments can carry
            // JobId 0; other jobs keep only entries with a positive JobId.
            if (_offlineJob)
            {
                return Attachments.Where(x => x.IsUserAdded && x.HasPushedToServer == hasPushedToServer).ToList();
            }

            return Attachments.Where(x => x.IsUserAdded && x.HasPushedToServer == hasPushedToServer && x.JobId > 0).ToList();
        }

        /// <summary>
        /// clientId does not appear in the key. Examples: standAlone with jobId "42" gives
        /// "42Attachments"; question 7 with no claim gives "427QuestionAttachments". When
        /// standAlone is false, questionId must have a value.
        /// </summary>
        public string GetAttachmentCacheKey(bool standAlone, string clientId, string jobId, Guid? claimId, int? questionId)
        {
            if (standAlone)
                return $"{jobId}Attachments";

            if (claimId != null)
                return $"{jobId}{claimId.Value}{questionId.Value}QuestionAttachments";

            return $"{jobId}{questionId.Value}QuestionAttachments";
        }

        /// <summary>
        /// The arguments map to path segments in the same three shapes as GetAttachmentCacheKey:
        /// job only, job plus claim plus question, or job plus question.
        /// </summary>
        public async Task<string> GetAttachmentFilePath(string filename, bool standAlone, string clientId, string jobId, Guid? claimId, int? questionId)
        {
            if (standAlone)
                return await _fileSystemService.NavigateFullPath(filename, clientId, jobId);

            if (claimId != null)
                return await _fileSystemService.NavigateFullPath(filename, clientId, jobId, claimId.Value.ToString(), questionId.Value.ToString());

            return await _fileSystemService.NavigateFullPath(filename, clientId, jobId.ToString(), questionId.Value.ToString());
        }

        /// <summary>
        /// The job check goes through GetJobById, so an attachment with JobId 0 turns into the id
        /// "0", finds no job and returns false.
        /// </summary>
        public async Task<bool> PushedAttachmentToServer(AttachmentModel model)
        {
            JobModel job = await GetJobById(model.JobId.ToString());

            if (job == null)
                return false;

            Attachments = await _fileSystemService.RetrieveObject<List<AttachmentModel>>(model.CacheKey);

            // Returns true whenever the stored list has items, even if none of them matches the
            // AttachmentId.
            if (Attachments != null && Attachments.Any())
            {
                List<IGrouping<Guid, AttachmentModel>> groupByAttID = Attachments.GroupBy(x => x.AttachmentId).ToList();

                foreach (IGrouping<Guid, AttachmentModel> grouping in groupByAttID)
                {
                    if (grouping.Count() > 1)
                        Log.Verbose("Attachment {0} had existed multiple times ({1})", grouping.ElementAt(0).FileName, grouping.Count());
                    IEnumerable<AttachmentModel> test = grouping.Where(x => x != null && x.AttachmentId == model.AttachmentId);
                    foreach (AttachmentModel attachment in test)
                    {
                        attachment.HasPushedToServer = true;
                        // Each matching entry is marked and then the whole list is written under
                        // that entry's own CacheKey, so the file is rewritten once per match.
                        await _fileSystemService.StoreObject(attachment.CacheKey, Attachments);
                        Log.Information("Attachment {0} has been marked as pushed to server", attachment.FileName);
                    }
                }

                // Cleared so later calls do not see this list; GetAttachmentsFromStorage reloads
                // it anyway.
                Attachments = null;
                return true;
            }

            return false;
        }

        #endregion

        public bool IsJobView { get; set; }
        public bool IsAuditView { get; set; }

        /// <summary>
        /// Clears the cached session values and deletes all stored data, so later getters find
        /// nothing in storage. Attachments, the offline flag, the server-saving flag, the view
        /// flags and the cancellation source are not reset.
        /// </summary>
        public async Task Reset()
        {
            _clientConfig = null;
            LoggedUser = null;
            SelectedJob = null;
            AllJobs = null;
            SelectedSection = null;
            PendingJobs = null;
            SelectedClaim = null;
            _clientId = null;
            await _fileSystemService.DeleteAll();
        }


    }
}
