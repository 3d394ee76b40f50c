/*
 * Holds an upcoming appointment as a calendar date, with start and end times of day as TimeSpans
 * and the agenda as plain strings.
 */
using System;
using System.Collections.Generic;

namespace ActivityManager.Core.Models.Appointment
{
    public class NextAppointmentModel
    {
        /// <summary>
        /// Start time
        /// </summary>
        public TimeSpan StartTime
        {
            get;set;
        }

        /// <summary>
        /// End time
        /// </summary>
        public TimeSpan EndTime
        {
            get;set;
        }

        /// <summary>
        /// The day is carried here, and StartTime and EndTime are offsets within it.
        /// </summary>
        public DateTime Date
        {
            get;set;
        }
        
        public List<string> Agenda
        {
            get;set;
        } 

    }
}
