/*
 * Holds one action item: its id, title, due date, whether it is still open, and who is
 * responsible, given both as a plain name and as a ResponsiblePartyModel.
 */
using System;

namespace ActivityManager.Core.Models.Actions
{
    public class ActionModel : BaseModel
    {
        public Guid ActionId { get; set; }

        public string Title { get; set; }

        public string ResponsibleName { get; set; }

        public DateTime DueDate { get; set; }

        public bool StatusOpen { get; set; }
        
        public ResponsiblePartyModel ResponsibleParty { get; set; }
    }
}
