/*
 * Question-level node of the summary tree with two separate icon pairs: one shows whether the
 * question was answered and one shows whether it passed. Each flag's setter picks a colour and an
 * icon and then calls OnPropertyChanged. The passed icon depends on IsAnswered at the moment
 * IsPassed is set, so IsAnswered should be assigned first.
 */
using Xamarin.Forms;

namespace ActivityManager.Core.Models.PurchaseReport
{
    public partial class SummaryQuestionItem : BaseModel
    {
        private bool _isAnswered;
        private FontAwesomeIcon _answeredIcon;
        private FontAwesomeIcon _passedIcon;

        public string Number { get; set; }
        public string ShortName { get; set; }
        public bool IsAnswered
        {
            get
            {
                return _isAnswered;
            }
            set
            {
                // The flag is stored before the icons change, so anything reacting to the icon
                // notifications already sees the new value.
                _isAnswered = value;

                if (value)
                {
                    AnsweredIconColor = Color.Green;
                    AnsweredIcon = FontAwesomeIcon.CheckCircle;
                }
                else
                {
                    AnsweredIconColor = Color.Orange;
                    AnsweredIcon = FontAwesomeIcon.MinusCircle;
                }

                OnPropertyChanged("IsAnswered");
            }
        }
        /// <summary>
        /// The score is all or nothing: a passed question gives "100%" and any other question gives
        /// "0%".
        /// </summary>
        public string CompliancePercentage
        {
            get
            {

                var percentage = 0;

                if (IsPassed)
                {
                    percentage = 100;
                }

                return string.Format("{0:N0}%", percentage);
            }
        }
        /// <summary>
        /// Backing store for IsPassed, written as a private auto-property.
        /// </summary>
        private bool _isPassed { get; set; }
        public bool IsPassed
        {
            get
            {
                return _isPassed;
            }
            set
            {
                _isPassed = value;


                // Example: answered but not passed gives a red TimesCircle, and unanswered and not
                // passed gives an orange MinusCircle. If IsPassed is set while IsAnswered is still
                // false, setting IsAnswered later does not revisit this choice, so the orange icon
                // stays.
                if (_isPassed)
                {
                    PassedIconColor = Color.Green;
                    PassedIcon = FontAwesomeIcon.CheckCircle;
                }
                else if (!IsAnswered)
                {
                    PassedIconColor = Color.Orange;
                    PassedIcon = FontAwesomeIcon.MinusCircle;
                }
                else
                {
                    PassedIconColor = Color.Red;
                    PassedIcon = FontAwesomeIcon.TimesCircle;
                }
                OnPropertyChanged("IsPassed");
            }
        }

        public Color AnsweredIconColor
        {
            get
            {
                return _answeredIconColor;
            }
            set
            {
                _answeredIconColor = value;
                OnPropertyChanged("AnsweredIconColor");
            }
        }

        public FontAwesomeIcon AnsweredIcon
        {
            get
            {
                return _answeredIcon;
            }
            set
            {
                _answeredIcon = value;
                OnPropertyChanged("AnsweredIcon");
            }
        }

        public Color PassedIconColor
        {
            get
            {
                return _passedIconColor;
            }
            set
            {
                _passedIconColor = value;
                OnPropertyChanged("PassedIconColor");
            }
        }

        public FontAwesomeIcon PassedIcon
        {
            get
            {
                return _passedIcon;
            }
            set
            {
                _passedIcon = value;
                OnPropertyChanged("PassedIcon");
            }
        }
    }
}
