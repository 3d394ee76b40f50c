/*
 * Backs the on-screen view of a checklist section. It holds the section's questions as
 * presentation models, the selected question, a completion text and colour, the pass percentage
 * and rules, and pass and fail section options with commands that each receive the section itself.
 * Unlike QuestionPresentationModel, its properties are plain auto-properties that raise no change
 * notifications.
 */
using System.Collections.Generic;
using ActivityManager.Core.Validation;
using AnyForms.Data.Models.V3;
using MvvmCross.Commands;
using ValidationRule = ActivityManager.Core.Validation.ValidationRule;

namespace ActivityManager.Core.Models.CheckList
{
    public class SectionPresentationModel : BaseModel
    {
        public string Number { get; set; }
        public string Name { get; set; }


        public List<QuestionPresentationModel> Questions { get; set; }

        public QuestionPresentationModel SelectedQuestion { get; set; }

        /// <summary>
        /// Held as display text rather than as a count.
        /// </summary>
        public string QuestionsCompleted { get; set; }

        public Xamarin.Forms.Color CompletionColor { get; set; }

        public double PercentageForPass { get; set; }

        public List<ValidationRule> Rules { get; set; }


        public string LocalizationKey { get; set; }

        /// <summary>
        /// The two Show flags are set separately from the HasPassSectionOption and
        /// HasFailSectionOption flags.
        /// </summary>
        public bool ShowPassSection { get; set; }

        public bool ShowFailSection { get; set; }

        public bool HasPassSectionOption { get; set; }

        public bool HasFailSectionOption { get; set; }

        public IMvxAsyncCommand<SectionPresentationModel> PassSectionCommand { get; set; }

        public IMvxAsyncCommand<SectionPresentationModel> FailSectionCommand { get; set; }

        public ClaimModel SelectedClaim { get; set; }

        public SectionPresentationModel()
        {
        }
    }
}
