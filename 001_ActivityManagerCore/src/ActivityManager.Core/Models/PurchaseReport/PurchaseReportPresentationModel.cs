/*
 * Row model for a purchase-report accordion: quarterly figures, previous-year sales and an
 * optional list of sub-rows. Each setter calls OnPropertyChanged with its own name. IsVisible and
 * IsExpanded each also switch AccordionArrow between Plus and MinusCircle, so whichever was set
 * last decides the arrow. VolumeSoldListViewHeight is derived from the sub-row count and is
 * re-announced whenever the list is replaced.
 */
using System.Collections.Generic;
using System.Drawing;

namespace ActivityManager.Core.Models.PurchaseReport
{
    public class PurchaseReportPresentationModel : BaseModel
    {
        private FontAwesomeIcon _accordionArrow;
        private double percentage;
        private double q1;
        private double q2;
        private double q3;
        private double q4;
        private double salesPreviousYear;
        private bool isVisible;
        private bool isExpanded;
        private List<VolumeSoldItem> volumeSoldList;

        /// <summary>
        /// Rows start collapsed with a Plus arrow, and defaultVisibility true opens them instead.
        /// Percentage is not set here and stays 0.
        /// </summary>
        public PurchaseReportPresentationModel(string description, double q1, double q2, double q3, double q4, double salesPreviousYear, List<VolumeSoldItem> items, Color iconColor, bool defaultVisibility, FontAwesomeIcon icon = FontAwesomeIcon.None)
        {
            Description = description;
            Q1 = q1;
            Q2 = q2;
            Q3 = q3;
            Q4 = q4;
            SalesPreviousYear = salesPreviousYear;
            IconColor = iconColor;
            Icon = icon;
            VolumeSoldList = items;
            AccordionArrow = FontAwesomeIcon.Plus;

            // Setting IsVisible already switches the arrow to MinusCircle, and IsExpanded does the
            // same again. The row therefore ends both visible and expanded, with a MinusCircle
            // arrow.
            if (defaultVisibility)
            {
                IsVisible = true;
                AccordionArrow = FontAwesomeIcon.MinusCircle;
                IsExpanded = true;
            }
        }

        /// <summary>
        /// This is System.Drawing.Color, from this file's using directive, not the Xamarin.Forms
        /// Color used by the summary items.
        /// </summary>
        public Color IconColor { get; set; }
        public FontAwesomeIcon Icon { get; set; }

        public FontAwesomeIcon AccordionArrow
        {
            get { return _accordionArrow; }
            set
            {
                _accordionArrow = value;
                OnPropertyChanged("AccordionArrow");
            }
        }

        public double Percentage
        {
            get { return percentage; }
            set
            {
                percentage = value;
                OnPropertyChanged("Percentage");
            }
        }

        public string Description { get; set; }

        public double Q1
        {
            get { return q1; }
            set
            {
                q1 = value;
                OnPropertyChanged("Q1");
            }
        }

        public double Q2
        {
            get { return q2; }
            set
            {
                q2 = value;
                OnPropertyChanged("Q2");
            }
        }

        public double Q3
        {
            get { return q3; }
            set
            {
                q3 = value;
                OnPropertyChanged("Q3");
            }
        }

        public double Q4
        {
            get { return q4; }
            set
            {
                q4 = value;
                OnPropertyChanged("Q4");
            }
        }

        public double SalesPreviousYear
        {
            get { return salesPreviousYear; }
            set
            {
                salesPreviousYear = value;
                OnPropertyChanged("SalesPreviousYear");
            }
        }

        /// <summary>
        /// The flag is stored first and the arrow is set from it afterwards. IsExpanded writes the
        /// same arrow, so setting one after the other leaves the arrow matching the later value.
        /// </summary>
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                OnPropertyChanged("IsVisible");

                if (isVisible)
                {
                    AccordionArrow = FontAwesomeIcon.MinusCircle;
                }
                else
                {
                    AccordionArrow = FontAwesomeIcon.Plus;
                }
            }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                OnPropertyChanged("IsExpanded");

                if (value)
                {
                    AccordionArrow = FontAwesomeIcon.MinusCircle;
                }
                else
                {
                    AccordionArrow = FontAwesomeIcon.Plus;
                }
            }
        }

        /// <summary>
        /// Replacing the list also announces VolumeSoldListViewHeight, because that value depends
        /// on the list. Adding items to the existing list does not pass through this setter.
        /// </summary>
        public List<VolumeSoldItem> VolumeSoldList
        {
            get { return volumeSoldList; }
            set {
                volumeSoldList = value;
                OnPropertyChanged("VolumeSoldList");
                OnPropertyChanged("VolumeSoldListViewHeight");
            }
        }

        /// <summary>
        /// Allows 40 units per sub-row, so 3 items give 120 and a null list gives 0. The result is
        /// an int that is returned as a double.
        /// </summary>
        public double VolumeSoldListViewHeight
        {
            get {
                var height = 0;

                if(volumeSoldList != null)
                {
                    height = 40 * volumeSoldList.Count;
                }

                return height;
            }
        }
    }
}
