using System;

namespace ActivityManager.Core.Models.Note
{
    public class NoteModel : BaseModel
    {
        public Guid NoteId { get; set; }
        public int UserId { get; set; }
        public string NoteText { get; set; }
        public bool IsCompleted { get; set; }
        public bool HasReminder { get; set; }
        public DateTime DueDate { get; set; }
        public bool IsDue { get; set; }
    }
}
