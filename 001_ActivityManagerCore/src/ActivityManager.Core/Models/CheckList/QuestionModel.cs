/*
 * Holds one checklist question: its id, number and name, and answer, failure reason, comments,
 * action plan, pass text, information and attachment count, each wrapped in a ValidatableObject so
 * it can be checked on its own. It also holds dynamic field data, an optional dropdown, and flags
 * for completion, for the let button and comment, and for the information box. The aliases pick
 * this project's Dropdown and DynamicFields types.
 */
using AnyForms.Data.Models.V3;

using ActivityManager.Core.Validation;
using ActivityManager.Core.Models.DynamicFields;
using ActivityManager.Core.Models.Dropdown;
using DropdownModel = ActivityManager.Core.Models.Dropdown.DropdownModel;
using DynamicFieldModel = ActivityManager.Core.Models.DynamicFields.DynamicFieldModel;
namespace ActivityManager.Core.Models.CheckList
{
    public class QuestionModel : BaseModel
    {
        public int QuestionId { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }
        public ValidatableObject<bool> Answered { get; set; }
        public ValidatableObject<string> ReasonForFailure { get; set; }
        public ValidatableObject<string> Comments { get; set; }
        public ValidatableObject<string> ActionPlan { get; set; }
        public ValidatableObject<string> Passed { get; set; }
        public ValidatableObject<int> AttachmentsCount { get; set; }
        public TrulyObservableCollection<DynamicFieldModel> Data { get; set; }

        public ValidatableObject<string> Information { get; set; }

        public bool IsCompleted { get; set; }
        public bool ShowLetButton { get; set; }

        public DropdownModel Dropdown { get; set; }
        public bool ShowLetComment { get; set; }

        public bool ShowInformationTextBox { get; set; }

        /// <summary>
        /// This is separate from ShowInformationTextBox, so showing the box and requiring it are
        /// set independently.
        /// </summary>
        public bool InformationTextBoxRequired { get; set; }
        public QuestionModel()
        {

		}
	}
}
