/*
 * Declares the asynchronous contract the app uses for its server data: client setup, login and
 * logout, job and attachment sync, and reads of activities, dealers, customers, notes,
 * notifications, brands, calculators, sales and hierarchies. Every method except
 * ResetDownloadClientCount returns a Task, so callers await each call.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.Activity;
using ActivityManager.Core.Models.Brand;
using ActivityManager.Core.Models.ClientService;
using ActivityManager.Core.Models.Customer;
using ActivityManager.Core.Models.Dealer;
using ActivityManager.Core.Models.Job;
using ActivityManager.Core.Models.Login;
using ActivityManager.Core.Models.Note;
using ActivityManager.Core.Models.Notification;
using ActivityManager.Core.Models.OpportunityCalculator;
using ActivityManager.Core.Models.PurchaseReport;
using ActivityManager.Core.Models.Register;
using ActivityManager.Core.Models.VersionControl;
using AnyForms.Data.Models.V3;
using ClientConfiguration = ActivityManager.Core.Models.ClientService.ClientConfiguration;
using JobModel = ActivityManager.Core.Models.Job.JobModel;
using BrandModel = ActivityManager.Core.Models.Brand.BrandModel;
using CustomerModel = ActivityManager.Core.Models.Customer.CustomerModel;
using DealerModel = ActivityManager.Core.Models.Dealer.DealerModel;
using ActivityModel = ActivityManager.Core.Models.Activity.ActivityModel;
using OpportunityCalculatorModel = ActivityManager.Core.Models.OpportunityCalculator.OpportunityCalculatorModel;
using SalesDataModel = ActivityManager.Core.Models.PurchaseReport.SalesDataModel;

namespace ActivityManager.Core.API.APIService
{
    public interface IAPIService
    {
        /// <summary>
        /// Many reads take an optional refresh flag that defaults to false, so a call with no
        /// argument passes false; what the flag changes is left to the implementation.
        /// </summary>
        Task<ClientModel> GetClient(bool refresh = false);
        Task<ClientResponse> GetServer();
        Task DownloadClients(bool resetCount = false);
        /// <summary>
        /// JobId is a nullable int, so callers may pass null.
        /// </summary>
        Task DownloadContentZip(string Url, string ClientId, int? JobId);
        Task<ClientConfiguration> GetClientConfiguration();
        void ResetDownloadClientCount();
        Task<bool> HasRole(string key);
        Task<bool> HasAnyRole(List<string> keys);
        /// <summary>
        /// This is a property rather than a method, so callers read the Task it holds and may await
        /// it.
        /// </summary>
        Task GetAttachmentsTask { get; }
        Task<List<JobModel>> GetAllJobs(bool syncButton = false);
        /// <summary>
        /// Cancellation is required, but progress defaults to null, so callers need not supply a
        /// progress reporter.
        /// </summary>
        Task PushPendingToServer(CancellationToken cancellationToken, IProgress<double> progress = null);
        Task<bool> SyncJobToServer(JobModel job, CancellationToken cancellationToken);
        /// <summary>
        /// Unlike SyncJobToServer, this takes no CancellationToken; both report their outcome as a
        /// bool.
        /// </summary>
        Task<bool> PushToServer(JobModel Job);
        Task<bool> PushAttachmentToServer(AttachmentModel attachment, string id);
        Task<List<ActivityModel>> GetActivities(bool refresh = false);
        Task GenerateMockAttachmentsAsync(int jobId, int attachmentsPerQuestion);
        Task DeleteOldAttachments();
        Task<DealerModel> GetDealer(int dealershipId);
        Task<List<DealerModel>> GetDealers(Guid ActivityId);
        /// <summary>
        /// Overloads resolve by argument type: GetDealers(someGuid) picks the Guid overload, while
        /// GetDealers() or GetDealers(true) picks this one.
        /// </summary>
        Task<List<DealerModel>> GetDealers(bool refresh = false);
        Task<List<CustomerModel>> GetCustomers(int DealershipId);
        Task<List<CustomerModel>> GetCustomers(int DealershipId, string addNewText);
        /// <summary>
        /// A call with no arguments, GetCustomers(), resolves here, while GetCustomers(5) resolves
        /// to the int overload because an int cannot convert to bool.
        /// </summary>
        Task<List<CustomerModel>> GetCustomers(bool refresh = false);
        Task<LoginResponse> Login(string Username, string Password);
        Task<LoginResponse> ExternalLogin(string Username);
        Task Logout(bool full = false);
        Task StoreLogin(LoginResponse login);
        Task<VersionControlResponse> VersionControl();
        Task<List<NoteModel>> GetNotes(bool refresh = false);
        Task<int> GetBadgeNotes(bool refresh = false);
        Task<bool> MarkNote(Guid noteId, bool isComplete);

        Task<bool> PostNote(NoteModel note);
        Task<List<NotificationModel>> GetNotifications(bool refresh = false);
        Task<int> GetBadgeNotifications(bool refresh = false);
        Task<bool> MarkNotification(Guid notificationId);

        Task<List<BrandModel>> GetBrands(bool refresh = false);
        Task<OpportunityCalculatorModel> GetOpportunityCalculator(int marketId);

        /// <summary>
        /// GetOpportunityCalculator(3) returns one model for that market id, while
        /// GetOpportunityCalculator() resolves here and returns a list.
        /// </summary>
        Task<List<OpportunityCalculatorModel>> GetOpportunityCalculator(bool refresh = false);
        Task<List<RollingSaleModel>> GetServerRollingSales(int dealershipId, int customerId);
        /// <summary>
        /// Returns the raw HttpResponseMessage, so the caller must read the status and body itself.
        /// </summary>
        Task<HttpResponseMessage> Register(RegisterModel model);
        Task<List<RegisterHierarchyModel>> GetHierarchies(bool refresh = false);
        Task<List<SalesDataModel>> GetPurchaseReportSalesData(int dealershipId, int customerId, bool refresh = false);
    }
}
