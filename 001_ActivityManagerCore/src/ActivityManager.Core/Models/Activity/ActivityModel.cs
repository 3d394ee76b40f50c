/*
 * Describes an activity: its id, name, description and localisation key, a default length, the
 * responsible party types and compulsory agendas tied to it, its ActivityType and job metadata.
 * The two aliases make AgendaModel and ResponsiblePartyModel resolve to this project's Agenda and
 * Actions types.
 */
using System.Collections.Generic;
using ActivityManager.Core.Models.Agenda;
using ActivityManager.Core.Models.Actions;
using AnyForms.Data.Models.V3;
using System;
using AgendaModel = ActivityManager.Core.Models.Agenda.AgendaModel;
using ResponsiblePartyModel = ActivityManager.Core.Models.Actions.ResponsiblePartyModel;

namespace ActivityManager.Core.Models.Activity
{
    public class ActivityModel {

        public Guid ActivityId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The default length is held as a DateTime, not a TimeSpan.
        /// </summary>
        public DateTime DefaultLength { get; set; }

        public string LocalisationKey { get; set; }

        public List<ResponsiblePartyModel> ResponsibleTypes { get; set; }

        public List<AgendaModel> CompulsoryAgendas { get; set; }

        public ActivityType ActivityType { get; set; }

        public JobModel JobModelMetadata { get; set; }
    }
}
