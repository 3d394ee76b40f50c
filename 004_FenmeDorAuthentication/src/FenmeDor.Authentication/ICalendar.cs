using System;

namespace FenmeDor.Authentication
{
    /// <summary>
    /// Interface to expose the current date/time.
    /// Using this interface we can fake out the time, allowing us
    /// to unit test time sensitive behaviour without actually
    /// changing the machine clock.
    /// </summary>
    public interface ICalendar
    {
        /// <summary>
        /// The current date/time in UTC
        /// </summary>
        DateTime UtcNow { get; }
    }
}
