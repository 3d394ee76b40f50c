using System;
using System.Collections.Generic;

namespace ActivityManager.Core.Models.CheckList
{
    /// <summary>A warranty claim of a job, with its checklist sections.</summary>
    public class ClaimModel : BaseModel
    {
        public Guid Id { get; set; }
        public string ClaimNumber { get; set; }
        public string RepairOrderNumber { get; set; }
        public string ChassisNumber { get; set; }
        public List<SectionModel> Sections { get; set; } = new List<SectionModel>();
    }
}
