/*
 * Carries one agenda item with its action rows, the translated count caption, its icon and the
 * bound command. Only HasLine raises a change notice, so it is the one value that updates a bound
 * view after the item is shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using ActivityManager.Core.Models.Actions;

namespace ActivityManager.Core.Models.Agenda
{
    /// <summary>An agenda item as the agenda list shows it: its actions and the button that adds one.</summary>
    public class AgendaItemPresentationModel : BaseModel
    {
        /// <summary>
        /// Starts true, so a line shows unless a caller clears it.
        /// </summary>
        private bool hasLine = true;

        public AgendaItemPresentationModel(string numberOfActionsTranslated, FontAwesomeIcon icon, bool isUserAdded)
        {
            NumberOfActionsTranslated = numberOfActionsTranslated;
            Icon = icon;
            IsUserAdded = isUserAdded;
        }

        public Guid AgendaItemId { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string LocalisationKey { get; set; }
        public bool IsUserAdded { get; set; }
        /// <summary>
        /// Not initialised here, so it stays null until a list is assigned.
        /// </summary>
        public List<ActionPresentationModel> Actions { get; set; }

        public string NumberOfActionsTranslated { get; set; }
        public FontAwesomeIcon Icon { get; set; }

        public bool HasLine
        {
            get => hasLine;
            set { hasLine = value; OnPropertyChanged(); }
        }

        public ICommand Command { get; set; }
        public AgendaItemPresentationModel CommandParameter { get; set; }
    }
}
