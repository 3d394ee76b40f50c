/*
 * Carries one appointment: its id, start and end dates, the user, dealership, customer and job it
 * belongs to, the activity it runs with that activity's name, an integer type code, and a deleted
 * flag.
 */
using System;
using ActivityManager.Core.Models.Activity;

namespace ActivityManager.Core.Models.Appointment
{
    public class AppointmentModel
    {
        
        public Guid AppointmentId
        {
            get; set;
        }
        
        public DateTime StartDate
        {
            get; set;
        }
        
        public DateTime EndDate
        {
            get; set;
        }
        
        /// <summary>
        /// CampaignWave and CustomerId are nullable, so null stands for no value rather than zero.
        /// </summary>
        public int? CampaignWave
        {
            get; set;
        }
        
        /// <summary>
        /// This stays null until a completion time is set, so a null value means the appointment is
        /// not marked complete.
        /// </summary>
        public DateTime? AppointmentComplete
        {
            get; set;
        }
        
        public string UserId
        {
            get; set;
        }
        
        public int DealershipId
        {
            get; set;
        }
        
        public int? CustomerId
        {
            get; set;
        }
        
        public int JobId
        {
            get; set;
        }
        
        public bool IsDeleted
        {
            get; set;
        }
        
        public Guid ActivityId
        {
            get; set;
        }
        
        public int Type
        {
            get; set;
        }
        
        public string ActivityName
        {
            get; set;
        }

    }
}
