/*
 * Describes one agenda item: its id, title, text, localisation key and actions, plus the heading
 * and heading key used when it is listed in job details.
 */
using System;
using System.Collections.Generic;
using ActivityManager.Core.Models.Actions;

namespace ActivityManager.Core.Models.Agenda
{
    public class AgendaModel
    {

        /// <summary>
        /// The flag defaults to false, so new AgendaModel() gives an item that is not user added.
        /// </summary>
        public AgendaModel(bool IsUserAdded = false)
        {
            this.IsUserAdded = IsUserAdded;
        }

        public Guid AgendaItemId { get; set; }

        public List<ActionModel> Actions { get; set; }

        public string Title
        {
            get; set;
        }
        
        /// <summary>
        /// Both heading properties start as "Agendas" unless they are set.
        /// </summary>
        public string JobDetailsTitle { get; set; } = "Agendas";
        
        public string JobDetailsTitleLocalisationKey { get; set; } = "Agendas";

        public string Text
        {
            get; set;
        }
        
        public string LocalisationKey
        {
            get; set;
        }
        
        public bool IsUserAdded { get; set; }
    }

}
