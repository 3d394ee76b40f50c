/*
 * Holds one action's data together with its translated captions and bound command, and builds each
 * display string from both every time it is read. StatusOpen is the only property that raises
 * change notices, and it covers itself and the two status values derived from it. The label
 * properties join a caption and a value, so the captions must be set before a label is read. The
 * constructor fills four captions; OpenTranslated and ClosedTranslated are set through their
 * properties, and StatusText returns null until they are.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace ActivityManager.Core.Models.Actions
{
    /// <summary>An action as the actions list and its details page show it, with the labels in the user's language.</summary>
    public class ActionPresentationModel : BaseModel
    {
        private bool statusOpen;

        public ActionPresentationModel(string titleTranslated, string responsiblePartyTranslated, string responsibleNameTranslated, string dueDateTranslated, bool agendaMode)
        {
            TitleTranslated = titleTranslated;
            ResponsiblePartyTranslated = responsiblePartyTranslated;
            ResponsibleNameTranslated = responsibleNameTranslated;
            DueDateTranslated = dueDateTranslated;
            AgendaMode = agendaMode;
        }

        public Guid ActionId { get; set; }
        public string Title { get; set; }
        public string ResponsibleName { get; set; }
        public ResponsiblePartyModel ResponsibleParty { get; set; }
        public DateTime DueDate { get; set; }

        public bool StatusOpen
        {
            get => statusOpen;
            set
            {
                // StatusText and StatusColor have no setters, so these two extra notices are what
                // make a bound view redraw them when the flag flips; without them the old status
                // text and colour would stay on screen.
                statusOpen = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(StatusText));
                OnPropertyChanged(nameof(StatusColor));
            }
        }

        public string StatusText => StatusOpen ? OpenTranslated : ClosedTranslated;
        public Color StatusColor => StatusOpen ? Color.Green : Color.Red;

        public string TitleLabel => $"{TitleTranslated}: {Title}";
        /// <summary>
        /// ResponsibleParty may be null: with the caption "Owner" and no party set, this gives
        /// "Owner: " with nothing after the colon.
        /// </summary>
        public string ResponsiblePartyLabel => $"{ResponsiblePartyTranslated}: {ResponsibleParty?.Name}";
        public string ResponsibleNameLabel => $"{ResponsibleNameTranslated}: {ResponsibleName}";
        /// <summary>
        /// The d specifier formats DueDate with the current culture's short date pattern.
        /// </summary>
        public string DueDateLabel => $"{DueDateTranslated}: {DueDate:d}";

        public string TitleTranslated { get; set; }
        public string ResponsiblePartyTranslated { get; set; }
        public string ResponsibleNameTranslated { get; set; }
        public string DueDateTranslated { get; set; }
        public string OpenTranslated { get; set; }
        public string ClosedTranslated { get; set; }
        public bool AgendaMode { get; set; }
        public bool HasLine { get; set; } = true;

        public ICommand Command { get; set; }
        public ActionPresentationModel CommandParameter { get; set; }
    }
}
