/*
 * Carries a section's number, name, pass percentage and validation rules, with its questions as
 * QuestionResponseModel items, a plain shape with no presentation state.
 */
using System.Collections.Generic;
using ActivityManager.Core.Models.DynamicFields;
using ActivityManager.Core.Validation;
using AnyForms.Data.Models.V3;
using ValidationRule = ActivityManager.Core.Validation.ValidationRule;

namespace ActivityManager.Core.Models.CheckList
{
    public class SectionResponseModel 
    {
        public string Number { get; set; }

        public string Name { get; set; }

        public List<QuestionResponseModel> Questions { get; set; }

        public double PercentageForPass { get; set; }

        public List<ValidationRule> Rules { get; set; }
    }

}
