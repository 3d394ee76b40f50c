/*
 * Holds a note with its reminder, due date and completion, plus colours and a command for display.
 * The JsonIgnore marks keep display-only members out of Newtonsoft serialisation, so only the data
 * fields are written.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace ActivityManager.Core.Models.Note
{
    public class NoteModel : BaseModel
    {
        private bool isCompleted;
        private Color isDueColor;
        private Color isCompletedColor;

        public Guid NoteId { get; set; }
        public string UserId { get; set; }
        public string NoteText { get; set; }
        public bool HasReminder { get; set; }
        public DateTime DueDate { get; set; }
        /// <summary>
        /// Plain flag with no notice; IsDueColor is set on its own and does not follow it.
        /// </summary>
        public bool IsDue { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string DueDateString => DueDate.ToString("dd MMM yy HH:mm");

        /// <summary>
        /// Raises a notice and, unlike the colours, is serialised.
        /// </summary>
        public bool IsCompleted
        {
            get => isCompleted;
            set { isCompleted = value; OnPropertyChanged(); }
        }

        [Newtonsoft.Json.JsonIgnore]
        public Color IsDueColor
        {
            get => isDueColor;
            set { isDueColor = value; OnPropertyChanged(); }
        }

        [Newtonsoft.Json.JsonIgnore]
        public Color IsCompletedColor
        {
            get => isCompletedColor;
            set { isCompletedColor = value; OnPropertyChanged(); }
        }

        [Newtonsoft.Json.JsonIgnore]
        public ICommand Command { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public NoteModel CommandParameter { get; set; }
    }
}
