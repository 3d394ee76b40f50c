using System;
using System.Collections.Generic;

namespace ActivityManager.Core.Models.CheckList
{
    /// <summary>A warranty claim of a job, with its checklist sections.</summary>
    public class ClaimModel
    {
        public Guid Id { get; set; }
        public string ClaimNumber { get; set; }
        public List<SectionModel> Sections { get; set; } = new List<SectionModel>();
    }
}
