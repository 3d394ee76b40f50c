/*
 * Pairs an appointment type's integer id with its display name.
 */
namespace ActivityManager.Core.Models.Appointment
{
    public class AppointmentTypeModel
    {
        public int AppointmentTypeId { get; set; }
        public string AppointmentTypeName { get; set; }
    }
}
