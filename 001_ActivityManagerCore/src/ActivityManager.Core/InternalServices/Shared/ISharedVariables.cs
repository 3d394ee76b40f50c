/*
 * Keeps shared app state behind one interface: client configuration, the logged-in user, the
 * current client, the selected job, section and claim, stored and pending job lists, and
 * attachment upload tracking. Most setters and job operations return Task, while
 * GetCurrentClientId, GetSelectedJob and the section and claim accessors are synchronous, so a
 * caller should await a setter before relying on the matching getter. Server saving is tracked
 * through a settable Task, its CancellationTokenSource and a separate saving flag.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ActivityManager.Core.Models.CheckList;
using ActivityManager.Core.Models.ClientService;
using ActivityManager.Core.Models.Job;
using ActivityManager.Core.Models.Login;
using AnyForms.Data.Models.V3;
using ClientConfiguration = ActivityManager.Core.Models.ClientService.ClientConfiguration;
using JobModel = ActivityManager.Core.Models.Job.JobModel;
using ClaimModel = ActivityManager.Core.Models.CheckList.ClaimModel;

namespace ActivityManager.Core.InternalServices.Shared
{
    public interface ISharedVariables
    {
        Task SetClientConfig(ClientConfiguration clientConfig);
        Task<ClientConfiguration> GetClientConfig();
        Task SetLoggedUser(StoredLogin loggedUser);
        Task<StoredLogin> GetStoredLogin();
        Task SetCurrentClientId(string ClientId);
        string GetCurrentClientId();
        /// <summary>
        /// Takes only a job id, while GetSelectedJob returns a full JobModel, so the model is
        /// resolved from that id.
        /// </summary>
        Task SetSelectedJob(string jobId);
        JobModel GetSelectedJob();
        /// <summary>
        /// The delete flag defaults to false, so a plain UpdateJob(job) call updates the job;
        /// DeleteJob below is a separate call.
        /// </summary>
        Task UpdateJob(JobModel job, bool delete = false);
        Task DeleteJob(JobModel job);
        Task DeleteAttachmentsFromJob(JobModel job);

        /// <summary>
        /// Synchronous, and both claimId and questionId may be null, so a key can be built when
        /// either one is absent; GetAttachmentFilePath takes the same five values plus a file name.
        /// </summary>
        string GetAttachmentCacheKey(bool standAlone, string clientId, string jobId, Guid? claimId, int? questionId);
        Task<string> GetAttachmentFilePath(string filename, bool standAlone, string clientId, string jobId, Guid? claimId,
            int? questionId);

        /// <summary>
        /// Both the task and its cancellation source are settable, so the caller that starts a save
        /// provides the token source used to cancel it.
        /// </summary>
        Task ServerSaveTask { get; set; }
        CancellationTokenSource ServerSaveCancellationSource { get; set; }
        bool IsJobView { get; set; }
        bool IsAuditView { get; set; }
        bool IsServerSaving();
        void SetIsServerSaving(bool value);
        /// <summary>
        /// Overload that also takes a calledFrom string alongside the flag value.
        /// </summary>
        void SetIsServerSaving(bool value, string calledFrom);
        Task<JobModel> GetJobById(string jobId);
        Task Reset();

        void SetSelectedSection(SectionPresentationModel section);
        SectionPresentationModel GetSelectedSection();
        void SetSelectedClaim(ClaimModel claim);
        ClientConfiguration ClientConfig { get; }
        ClaimModel GetSelectedClaim();

        Task<List<JobModel>> GetStoredJobs();
        Task SetJobs(List<JobModel> jobs);
        Task AddToLocalJobs(JobModel job);
        
        /// <summary>
        /// hasPushedToServer defaults to false when the caller omits it.
        /// </summary>
        Task<List<AttachmentModel>> GetAttachmentsToBeUploaded(string jobId, bool hasPushedToServer = false);
        Task<bool> PushedAttachmentToServer(AttachmentModel model);

        /// <summary>
        /// The pending list mirrors the stored job list with its own get, set and add calls, so
        /// adding a job to one list does not add it to the other.
        /// </summary>
        Task<List<JobModel>> GetStoredPendingJobs();
        Task SetPendingJobs(List<JobModel> jobs);
        Task AddToPendingQueue(JobModel job);
    }
}
