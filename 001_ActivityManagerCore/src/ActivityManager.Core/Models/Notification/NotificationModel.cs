/*
 * A single user notification: its id, the owning user's id, the text and a read flag.
 */
using System;
namespace ActivityManager.Core.Models.Notification
{
    public class NotificationModel
    {
        public Guid NotificationId { get; set; }
        public int UserId { get; set; }
        public string NotificationText { get; set; }
        public bool Read { get; set; }
    }
}
