using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ActivityManager.Core.Models.CheckList
{
    /// <summary>A warranty claim as the claims list shows it, with its progress.</summary>
    public class ClaimPresentationModel : BaseModel
    {
        public Guid Id { get; set; }
        public string ClaimNumber { get; set; }
        public string RepairOrderNumber { get; set; }
        public string ChassisNumber { get; set; }
        public List<SectionModel> Sections { get; set; }
        public string SectionsCompleted { get; set; }
        public Color CompletionColor { get; set; }
    }
}
