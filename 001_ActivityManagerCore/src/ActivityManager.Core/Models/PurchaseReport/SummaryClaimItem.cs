/*
 * Claim-level node of a summary tree in which a claim holds sections and each section holds
 * questions. Setting IsClaimComplete sums the question totals over all Sections and picks the
 * claim's colour and icon from them. IsExpanded and IsVisible each drive the accordion arrow. The
 * IconColor setter also picks an icon, so code that wants a specific icon sets Icon after
 * IconColor.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;
using System.Linq;

namespace ActivityManager.Core.Models.PurchaseReport
{
    public partial class SummaryClaimItem : BaseModel
    {
        private bool _isClaimComplete;
        private bool isExpanded;
        private FontAwesomeIcon _claimAccordionArrow;
        private bool isVisible;
        private FontAwesomeIcon _icon;

        /// <summary>
        /// Sections starts as an empty collection. The IsClaimComplete setter depends on this
        /// because it sums over Sections.
        /// </summary>
        public SummaryClaimItem()
        {
            Sections = new ObservableCollection<SummarySectionItem>();
            ClaimAccordionArrow = FontAwesomeIcon.Plus;
        }

        public string ClaimNumber { get; set; }
        public string ChassisNumber { get; set; }
        public string RepairOrderNumber { get; set; }
        public ObservableCollection<SummarySectionItem> Sections { get; set; }
        public bool IsClaimComplete
        {
            get
            {
                return _isClaimComplete;
            }
            set
            {
                _isClaimComplete = value;

                // Example: sections with 5 and 3 questions give 8 possible. 8 passed turns the
                // claim green, 6 answered turns it orange, and 8 answered with 7 passed turns it
                // red. With no sections every sum is 0, so the claim counts as passed.
                var totalPossible = Sections.Sum(x => x.TotalQuestions);
                var totalAnswered = Sections.Sum(x => x.TotalQuestionsAnswered);
                var totalPassed = Sections.Sum(x => x.TotalQuestionsPassed);

                // In the green and red branches the value passed in is overwritten with true or
                // false. Only the orange branch keeps the value the caller supplied.
                if (totalPassed == totalPossible)
                {
                    IconColor = Color.Green;
                    Icon = FontAwesomeIcon.CheckCircle;
                    _isClaimComplete = true;
                }
                else if (totalAnswered < totalPossible)
                {
                    // Icon is set after IconColor because the IconColor setter picks TimesCircle
                    // for any colour other than green. This later assignment gives orange its
                    // MinusCircle.
                    IconColor = Color.Orange;
                    Icon = FontAwesomeIcon.MinusCircle;
                }
                else
                {
                    IconColor = Color.Red;
                    Icon = FontAwesomeIcon.TimesCircle;
                    _isClaimComplete = false;
                }

                OnPropertyChanged("IsClaimComplete");
            }
        }

        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            set
            {
                isExpanded = value;
                OnPropertyChanged("IsExpanded");

                if (value)
                {
                    ClaimAccordionArrow = FontAwesomeIcon.MinusCircle;
                }
                else
                {
                    ClaimAccordionArrow = FontAwesomeIcon.Plus;
                }
            }
        }

        public FontAwesomeIcon ClaimAccordionArrow
        {
            get
            {
                return _claimAccordionArrow;
            }
            set
            {
                _claimAccordionArrow = value;
                OnPropertyChanged("ClaimAccordionArrow");
            }
        }

        /// <summary>
        /// Shares ClaimAccordionArrow with IsExpanded, so the arrow follows whichever of the two
        /// was set last.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                isVisible = value;
                OnPropertyChanged("IsVisible");

                if (isVisible)
                {
                    ClaimAccordionArrow = FontAwesomeIcon.MinusCircle;
                }
                else
                {
                    ClaimAccordionArrow = FontAwesomeIcon.Plus;
                }
            }
        }

        public Color IconColor
        {
            get
            {
                return _iconColor;
            }
            set
            {
                _iconColor = value;
                OnPropertyChanged("IconColor");

                // Any colour other than green, orange included, maps to TimesCircle here.
                if (value == Color.Green)
                {
                    Icon = FontAwesomeIcon.CheckCircle;
                }
                else
                {
                    Icon = FontAwesomeIcon.TimesCircle;
                }
            }
        }

        public FontAwesomeIcon Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                _icon = value;
                OnPropertyChanged("Icon");
            }
        }
    }
}
