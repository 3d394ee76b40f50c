/*
 * Section-level node of the summary tree that holds its questions plus running totals for
 * questions asked, answered and passed. PercentComplete and QuestionsComplete format those totals
 * on each read. Setting IsSectionComplete compares the totals to pick a colour, an icon and the
 * completion flag. IsExpanded and SectionIsVisible both drive the same accordion arrow. The
 * IconColor setter also assigns an icon, so Icon must be set after IconColor for it to stick.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace ActivityManager.Core.Models.PurchaseReport
{
    public partial class SummarySectionItem : BaseModel
    {
        private bool _isSectionComplete;
        private bool isExpanded;
        private FontAwesomeIcon _sectionAccordionArrow;
        private bool _isSectionAccordionArrowVisible;
        private bool _sectionIsVisible;
        private FontAwesomeIcon _icon;

        /// <summary>
        /// IsSectionComplete is set while every total is still 0, so its setter takes the passed
        /// branch. A new section therefore starts as complete, with a green check, until the totals
        /// are filled in and the flag is set again.
        /// </summary>
        public SummarySectionItem()
        {
            Questions = new ObservableCollection<SummaryQuestionItem>();
            SectionAccordionArrow = FontAwesomeIcon.Plus;
            IsSectionComplete = false;
            IsSectionAccordionArrowVisible = true;
        }

        public string Number { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The totals are doubles and IsSectionComplete compares them exactly. They are plain
        /// properties, so changing them does not refresh the derived strings or the icon by itself.
        /// </summary>
        public double TotalQuestionsAnswered { get; set; }
        public double TotalQuestions { get; set; }
        public double TotalQuestionsPassed { get; set; }
        public string PercentComplete
        {
            get
            {
              // Example: 3 passed of 4 gives 75, shown as "75%", and 2 of 3 gives 66.67, which N0
              // rounds to "67%". Zero questions returns "0%" instead of dividing by zero.
              return  string.Format("{0:N0}%", TotalQuestions == 0 ? 0 : (TotalQuestionsPassed / TotalQuestions) * 100);
            }
        }
        public string QuestionsComplete
        {
            get
            {
                // Shows answered over total, for example "3/4". The doubles are printed with
                // default formatting.
                return string.Format("{0}/{1}", TotalQuestionsAnswered, TotalQuestions);
            }
        }
        public double PercentageForPass { get; set; }
        public bool IsSectionComplete
        {
            get
            {
                return _isSectionComplete;
            }
            set
            {
                _isSectionComplete = value;

                // Passed equal to total is checked first, so 4 passed of 4 is green without
                // looking at answers. Fewer answered than total is orange. Otherwise every
                // question was answered but some failed, which is red.
                if (TotalQuestionsPassed == TotalQuestions)
                {
                    IconColor = Color.Green;
                    Icon = FontAwesomeIcon.CheckCircle;
                    _isSectionComplete = true;
                }
                else if (TotalQuestionsAnswered < TotalQuestions)
                {
                    // Icon is set after IconColor because the IconColor setter would otherwise
                    // leave TimesCircle for orange.
                    IconColor = Color.Orange;
                    Icon = FontAwesomeIcon.MinusCircle;
                }
                else
                {
                    IconColor = Color.Red;
                    Icon = FontAwesomeIcon.TimesCircle;
                    _isSectionComplete = false;
                }

                OnPropertyChanged("IsSectionComplete");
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
                    SectionAccordionArrow = FontAwesomeIcon.MinusCircle;
                }
                else
                {
                    SectionAccordionArrow = FontAwesomeIcon.Plus;
                }
            }
        }

        public FontAwesomeIcon SectionAccordionArrow
        {
            get
            {
                return _sectionAccordionArrow;
            }
            set
            {
                _sectionAccordionArrow = value;
                OnPropertyChanged("SectionAccordionArrow");
            }
        }

        public bool IsSectionAccordionArrowVisible
        {
            get
            {
                return _isSectionAccordionArrowVisible;
            }
            set
            {
                _isSectionAccordionArrowVisible = value;
                OnPropertyChanged("IsSectionAccordionArrowVisible");
            }
        }

        public ObservableCollection<SummaryQuestionItem> Questions { get; set; }

        /// <summary>
        /// Shares SectionAccordionArrow with IsExpanded, and whichever of the two setters ran last
        /// decides the arrow.
        /// </summary>
        public bool SectionIsVisible
        {
            get
            {
                return _sectionIsVisible;
            }
            set
            {
                _sectionIsVisible = value;
                OnPropertyChanged("SectionIsVisible");

                if (_sectionIsVisible)
                {
                    SectionAccordionArrow = FontAwesomeIcon.MinusCircle;
                }
                else
                {
                    SectionAccordionArrow = FontAwesomeIcon.Plus;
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
