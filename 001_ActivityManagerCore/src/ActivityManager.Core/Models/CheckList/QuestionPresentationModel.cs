/*
 * Backs the on-screen view of one checklist question. Setters for the answer, visibility flags,
 * colours and attachments icon raise property change notifications so bound controls refresh. The
 * pass, fail and let visibility flags feed four computed properties that decide whether the pass
 * text box, information box, fail text box and dropdown show, so each of those three setters also
 * announces all four. Setting a dropdown index turns the matching option into DropdownValue. The
 * pass, fail and let commands are supplied by the caller and each receives the question itself.
 */
using System.Collections.Generic;
using ActivityManager.Core.Models.CommandBinding;
using AnyForms.Data.Models.V3;
using MvvmCross.Commands;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using ActivityManager.Core.Validation;
using ActivityManager.Core.Models.DynamicFields;
using ActivityManager.Core.Models.Dropdown;
using ActivityManager.Core.Constants;
using Xamarin.Forms;
using DropdownConfigurationModel = ActivityManager.Core.Models.Dropdown.DropdownConfigurationModel;
using DynamicFieldModel = ActivityManager.Core.Models.DynamicFields.DynamicFieldModel;
using VisibleOn = ActivityManager.Core.Models.Dropdown.VisibleOn;

namespace ActivityManager.Core.Models.CheckList
{
    public class QuestionPresentationModel : BaseModel
    {
        public int QuestionId { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }
        public Color CompletionColor { get; set; }

        public TrulyObservableCollection<DynamicFieldModel> Data { get; set; }

        /// <summary>
        /// DropdownSelectedIndex indexes straight into this list, so it must be filled before any
        /// index above -1 is set.
        /// </summary>
        public List<DropdownConfigurationModel> DropdownOptions { get; set; }

        #region Properties


        private ValidatableObject<bool> answered;
        /// <summary>
        /// All four computed properties read Answered.Value, so Answered must be assigned before
        /// they are read. Replacing it raises only its own notification.
        /// </summary>
        public ValidatableObject<bool> Answered
        {
            get => answered;
            set
            {
                answered = value;
                OnPropertyChanged(nameof(Answered));
            }
        }

        private ValidatableObject<string> passed;
        public ValidatableObject<string> Passed
        {
            get => passed;
            set
            {
                passed = value;
                OnPropertyChanged(nameof(Passed));
            }
        }

        private bool passedVisibility;
        /// <summary>
        /// Besides its own change, this announces the four computed properties that depend on it,
        /// so bound text boxes and the dropdown re-evaluate.
        /// </summary>
        public bool PassedVisibility
        {
            get => passedVisibility;
            set
            {
                passedVisibility = value;
                OnPropertyChanged(nameof(PassedVisibility));
                OnPropertyChanged(nameof(PassedTextbox));
                OnPropertyChanged(nameof(PassedInformationTextbox));
                OnPropertyChanged(nameof(FailedTextbox));
                OnPropertyChanged(nameof(DropdownVisibility));
            }
        }

        private bool failedVisibility;
        /// <summary>
        /// Raises the same set of notifications as PassedVisibility.
        /// </summary>
        public bool FailedVisibility
        {
            get => failedVisibility;
            set
            {
                failedVisibility = value;
                OnPropertyChanged(nameof(FailedVisibility));
                OnPropertyChanged(nameof(PassedTextbox));
                OnPropertyChanged(nameof(PassedInformationTextbox));
                OnPropertyChanged(nameof(FailedTextbox));
                OnPropertyChanged(nameof(DropdownVisibility));
            }
        }

        private bool letVisibility;
        /// <summary>
        /// Raises the same set of notifications as PassedVisibility; PassedTextbox and
        /// DropdownVisibility are the computed properties that actually read this flag.
        /// </summary>
        public bool LetVisibility
        {
            get => letVisibility;
            set
            {
                letVisibility = value;
                OnPropertyChanged(nameof(LetVisibility));
                OnPropertyChanged(nameof(PassedTextbox));
                OnPropertyChanged(nameof(PassedInformationTextbox));
                OnPropertyChanged(nameof(FailedTextbox));
                OnPropertyChanged(nameof(DropdownVisibility));
            }
        }

        private bool hasLine;
        /// <summary>
        /// The constructor sets this to true through the setter.
        /// </summary>
        public bool HasLine
        {
            get => hasLine;
            set
            {
                hasLine = value;
                OnPropertyChanged(nameof(HasLine));
            }
        }

        private bool showLetButton;
        public bool ShowLetButton
        {
            get => showLetButton;
            set
            {
                showLetButton = value;
                OnPropertyChanged(nameof(ShowLetButton));
            }
        }
        private bool showLetComment;
        /// <summary>
        /// PassedTextbox reads this flag, but the setter announces only ShowLetComment itself.
        /// </summary>
        public bool ShowLetComment
        {
            get => showLetComment;
            set
            {
                showLetComment = value;
                OnPropertyChanged(nameof(ShowLetComment));
            }
        }

        private bool showInformationTextBox;
        /// <summary>
        /// PassedInformationTextbox reads this flag, but the setter announces only
        /// ShowInformationTextBox itself.
        /// </summary>
        public bool ShowInformationTextBox
        {
            get => showInformationTextBox;
            set
            {
                showInformationTextBox = value;
                OnPropertyChanged(nameof(ShowInformationTextBox));
            }
        }

        private string localizationKey;
        public string LocalizationKey
        {
            get => localizationKey;
            set
            {
                localizationKey = value;
                OnPropertyChanged(nameof(LocalizationKey));
            }
        }

        /// <summary>
        /// Starts as an empty list, so callers can add to it without a null check.
        /// </summary>
        public List<AttachmentModel> DeletedAttachments { get; set; } = new List<AttachmentModel>();

        public ValidatableObject<int> AttachmentsCount { get; set; }

        public ValidatableObject<string> ReasonForFailure { get; set; }
        public ValidatableObject<string> Comments { get; set; }
        public ValidatableObject<string> ActionPlan { get; set; }

        public ValidatableObject<string> Information { get; set; }


        public string DropdownTitle { get; set; }
        public string DropdownLocalisationKey { get; set; }

        private ValidatableObject<DropdownConfigurationModel> dropdownValue;
        /// <summary>
        /// Besides direct assignment, this is rebuilt each time DropdownSelectedIndex is set.
        /// </summary>
        public ValidatableObject<DropdownConfigurationModel> DropdownValue
        {
            get => dropdownValue;
            set
            {
                dropdownValue = value;
                OnPropertyChanged(nameof(DropdownValue));
            }
        }
        /// <summary>
        /// This is a master switch: DropdownVisibility is false whenever this is false, whatever
        /// DropdownVisibleOn says.
        /// </summary>
        public bool DropdownVisible { get; set; }
        /// <summary>
        /// Chooses which of the pass, fail and let flags can reveal the dropdown.
        /// </summary>
        public VisibleOn DropdownVisibleOn { get; set; }

        /// <summary>
        /// -1 means no option is chosen; DropdownValue then wraps null.
        /// </summary>
        private int dropdownSelectedIndex = -1;

        public int DropdownSelectedIndex
        {
            get => dropdownSelectedIndex;
            set
            {
                dropdownSelectedIndex = value;
                OnPropertyChanged(nameof(DropdownSelectedIndex));

                // A value above -1 is used directly as an index. For example, 2 wraps
                // DropdownOptions[2], both as the constructor argument and as Value. An index past
                // the end of the list makes List<T> throw ArgumentOutOfRangeException.
                if (value > -1)
                {
                    DropdownValue = new ValidatableObject<DropdownConfigurationModel>(DropdownOptions[value])
                    {
                        Value = DropdownOptions[value]
                    };
                }
                else
                {
                    // Any value of -1 or less clears the selection to a wrapper around null.
                    DropdownValue = new ValidatableObject<DropdownConfigurationModel>(null);
                }
            }
        }

        /// <summary>
        /// True only for an answered question that passed, or one marked let while let comments are
        /// on. For example, with Answered.Value true, PassedVisibility false, LetVisibility true
        /// and ShowLetComment true the result is true; with ShowLetComment false it is false.
        /// </summary>
        public bool PassedTextbox
        {
            get
            {
                return Answered.Value && (PassedVisibility || (LetVisibility && ShowLetComment));
            }
        }
        /// <summary>
        /// True only when the question is answered and marked failed.
        /// </summary>
        public bool FailedTextbox
        {
            get
            {
                return Answered.Value && FailedVisibility;
            }
        }
        /// <summary>
        /// Needs an answer, a pass and ShowInformationTextBox, so a let or fail never shows it.
        /// </summary>
        public bool PassedInformationTextbox
        {
            get
            {
                return Answered.Value && PassedVisibility && ShowInformationTextBox;
            }
        }
        /// <summary>
        /// Maps DropdownVisibleOn to the matching visibility flags, then also requires
        /// DropdownVisible and an answer. For example, PassLet with only LetVisibility true gives
        /// temp true, so the result is DropdownVisible &amp;&amp; Answered.Value. A VisibleOn value
        /// with no case leaves temp false.
        /// </summary>
        public bool DropdownVisibility
        {
            get
            {
                bool temp = false;
                switch (DropdownVisibleOn)
                {
                    case VisibleOn.Pass:
                        temp = PassedVisibility;
                        break;
                    case VisibleOn.Fail:
                        temp = FailedVisibility;
                        break;
                    case VisibleOn.PassFail:
                        temp = PassedVisibility || FailedVisibility;
                        break;
                    case VisibleOn.Let:
                        temp = LetVisibility;
                        break;
                    case VisibleOn.PassLet:
                        temp = PassedVisibility || LetVisibility;
                        break;
                    case VisibleOn.FailLet:
                        temp = FailedVisibility || LetVisibility;
                        break;
                    case VisibleOn.All:
                        temp = PassedVisibility || FailedVisibility || LetVisibility;
                        break;
                    case VisibleOn.None:
                        temp = false;
                        break;
                }
                return DropdownVisible && Answered.Value && temp;
            }
        }

        private Color passButtonColor;
        /// <summary>
        /// The colour setters notify, but the constructor writes the backing fields directly.
        /// </summary>
        public Color PassButtonColor
        {
            get => passButtonColor;
            set
            {
                passButtonColor = value;
                OnPropertyChanged(nameof(PassButtonColor));
            }
        }

        private Color failButtonColor;
        public Color FailButtonColor
        {
            get => failButtonColor;
            set
            {
                failButtonColor = value;
                OnPropertyChanged(nameof(FailButtonColor));
            }
        }

        private Color letButtonColor;
        public Color LetButtonColor
        {
            get => letButtonColor;
            set
            {
                letButtonColor = value;
                OnPropertyChanged(nameof(LetButtonColor));
            }
        }

        private CommandButton attachmentsIcon;
        public CommandButton AttachmentsIcon
        {
            get => attachmentsIcon;
            set
            {
                attachmentsIcon = value;
                OnPropertyChanged(nameof(AttachmentsIcon));
            }
        }

        
        #endregion


        #region Commands

        /// <summary>
        /// None of these is set inside the class, so each stays null until a caller assigns it.
        /// </summary>
        public IMvxAsyncCommand<QuestionPresentationModel> PassCommand { get; set; }
        public IMvxAsyncCommand<QuestionPresentationModel> FailCommand { get; set; }
        public IMvxAsyncCommand<QuestionPresentationModel> LetCommand { get; set; }

        #endregion


        /// <summary>
        /// HasLine goes through its setter and raises a notification. The three colours are written
        /// to fields, so no colour notification fires here. Reference properties such as Answered
        /// stay null.
        /// </summary>
        public QuestionPresentationModel()
        {

            HasLine = true;

            passButtonColor = Color.White;
            failButtonColor = Color.White;
            letButtonColor = Color.White;
		}
    }

    

}
