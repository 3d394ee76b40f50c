/*
 * Supplies the current system time in UTC through ICalendar, read fresh on each access.
 */
using System;

namespace FenmeDor.Authentication
{
    public class DefaultCalendar : ICalendar
    {
        public DateTime UtcNow 
        { 
            get { return DateTime.UtcNow; }
        }
    }
}
