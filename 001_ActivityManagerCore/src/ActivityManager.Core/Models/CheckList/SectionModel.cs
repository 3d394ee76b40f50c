/*
 * Groups QuestionModel items into a numbered, named section with a pass percentage, validation
 * rules, a localisation key and flags for pass-section and fail-section options. The alias makes
 * ValidationRule resolve to the type in ActivityManager.Core.Validation.
 */
using System.Collections.Generic;
using ActivityManager.Core.Validation;
using AnyForms.Data.Models.V3;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ValidationRule = ActivityManager.Core.Validation.ValidationRule;

namespace ActivityManager.Core.Models.CheckList
{
    public class SectionModel 
    {
        public string Number { get; set; }
        public string Name { get; set; }

        public List<QuestionModel> Questions { get; set; }

        public double PercentageForPass { get; set; }

        public List<ValidationRule> Rules { get; set; }

        public string LocalizationKey { get; set; }

        public bool HasPassSectionOption { get; set; }

        public bool HasFailSectionOption { get; set; }
        public SectionModel()
        {
        }
    }

}
