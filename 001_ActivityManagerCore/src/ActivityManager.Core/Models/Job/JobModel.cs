/*
 * Holds a whole job as it is stored and sent: its ids, appointment times, completion and sync
 * flags, device details, profile fields, sections, claims, agenda and the customer, dealer and
 * company it concerns. A second type holds just a job id with its completion state and date, as
 * listed for the user.
 */
using System;
using System.Collections.Generic;
using ActivityManager.Core.Models.Agenda;
using ActivityManager.Core.Models.Appointment;
using ActivityManager.Core.Models.CheckList;
using ActivityManager.Core.Models.Common;
using ActivityManager.Core.Models.Customer;
using ActivityManager.Core.Models.Dealer;
using ActivityManager.Core.Models.DynamicFields;
using ActivityManager.Core.Models.MeetingKeypoints;
using ActivityManager.Core.Models.PriceEnquiry;

namespace ActivityManager.Core.Models.Job
{
    /// <summary>A job (task) of the user: Type 1 audit, 2 activity, 3 warranty.</summary>
    public class JobModel
    {
        public int JobId { get; set; }
        /// <summary>
        /// Nullable, while AppointmentId is a plain Guid that reads Guid.Empty when unset.
        /// </summary>
        public Guid? OfflineAppointmentId { get; set; }
        public Guid AppointmentId { get; set; }
        public Guid ActivityId { get; set; }
        public string ActivityName { get; set; }
        public int Type { get; set; }
        public int UserId { get; set; }
        public DateTime AppointmentDate { get; set; }
        public TimeRangeModel AppointmentTime { get; set; }
        public DateTime DueDate { get; set; }
        public bool IsComplete { get; set; }
        /// <summary>
        /// IsComplete, IsOfflineComplete and IsSynced are separate flags, so a job can be finished
        /// on the device but not yet synced.
        /// </summary>
        public bool IsOfflineComplete { get; set; }
        public bool IsSynced { get; set; }
        public bool IsAttachmentDownloaded { get; set; }
        public bool IsVisibleAfterSubmit { get; set; }
        public bool AdditionalDataDownloaded { get; set; }
        public bool PartialSave { get; set; }
        public bool RePush { get; set; }
        /// <summary>
        /// Stays null until the job is pushed, while LastSent is a plain DateTime that reads
        /// DateTime.MinValue when unset.
        /// </summary>
        public DateTime? Pushed { get; set; }
        public DateTime LastSent { get; set; }
        /// <summary>
        /// Device name, idiom and version are plain strings with no set format.
        /// </summary>
        public string Device { get; set; }
        public string DeviceIdiom { get; set; }
        public string DeviceVersion { get; set; }
        /// <summary>
        /// ProfileData and Sections start as empty lists; Claims, Agenda and PriceEnquiries have no
        /// initializer and stay null until set.
        /// </summary>
        public List<DynamicFieldModel> ProfileData { get; set; } = new List<DynamicFieldModel>();
        public List<SectionModel> Sections { get; set; } = new List<SectionModel>();
        public List<ClaimModel> Claims { get; set; }
        public List<AgendaModel> Agenda { get; set; }
        public NextAppointmentModel NextAppointment { get; set; }
        public KeyPoints LastMeetingKeyPointsModel { get; set; }
        public List<PriceEnquiryModel> PriceEnquiries { get; set; }
        public CustomerModel Customer { get; set; }
        public DealerModel Dealer { get; set; }
        public Company.CompanyModel Company { get; set; }
        public OpportunityCalculator.OpportunityCalculatorModel OpportunityCalculator { get; set; }
        public Visit.VisitModel Visit { get; set; }
        /// <summary>
        /// Uses the same type as Visit for the following visit.
        /// </summary>
        public Visit.VisitModel NextVisit { get; set; }
    }

    /// <summary>A job id of the user on the server, with its state.</summary>
    public class UserJobModel
    {
        /// <summary>
        /// Only the id, completion flag and appointment date are carried, with no job body.
        /// </summary>
        public int JobId { get; set; }
        public bool IsComplete { get; set; }
        public DateTime AppointmentDate { get; set; }
    }
}
