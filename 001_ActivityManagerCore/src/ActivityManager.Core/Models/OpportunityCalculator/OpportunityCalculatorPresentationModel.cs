/*
 * Describes one product line of the opportunity calculator: the inputs passed to the constructor
 * and the derived figures set afterwards. No calculation happens here; IsVisible and the five
 * result properties raise change notices so a bound view shows values as they are assigned, while
 * the inputs do not. Color here is System.Drawing.Color, not a Xamarin.Forms colour.
 */
using System.Drawing;

namespace ActivityManager.Core.Models.OpportunityCalculator
{
    /// <summary>A product line of the opportunity calculator with the figures worked out from the vehicles a month.</summary>
    public class OpportunityCalculatorPresentationModel : BaseModel
    {
        private bool isVisible;
        private double averageVehiclesPerMonthValue;
        private double averageVehiclesPerMonthPercentLabel;
        private double averagePartsValuePerMonth;
        private double averagePartsValuePerYear;
        private double percentage;

        /// <summary>
        /// Leaves every input and result at its default: numbers 0, strings null, IsVisible false.
        /// </summary>
        public OpportunityCalculatorPresentationModel() { }

        /// <summary>
        /// Sets only the inputs; IsVisible starts false and every result is 0 until a caller
        /// assigns it.
        /// </summary>
        public OpportunityCalculatorPresentationModel(string description, double averageVehiclesPerMonthPercent, double averagePartsValuePerJob,
            double averagePartsValue, double actualPartsPurchasesPerYear, Color color, string productGroup, FontAwesomeIcon icon)
        {
            Description = description;
            AverageVehiclesPerMonthPercent = averageVehiclesPerMonthPercent;
            AveragePartsValuePerJob = averagePartsValuePerJob;
            AveragePartsValue = averagePartsValue;
            ActualPartsPurchasesPerYear = actualPartsPurchasesPerYear;
            Color = color;
            ProductGroup = productGroup;
            Icon = icon;
        }

        public string Description { get; set; }
        public double AverageVehiclesPerMonthPercent { get; set; }
        public double AveragePartsValuePerJob { get; set; }
        public double AveragePartsValue { get; set; }
        public double ActualPartsPurchasesPerYear { get; set; }
        public Color Color { get; set; }
        public string ProductGroup { get; set; }
        public FontAwesomeIcon Icon { get; set; }

        public bool IsVisible
        {
            get => isVisible;
            set { isVisible = value; OnPropertyChanged(); }
        }

        public double AverageVehiclesPerMonthValue
        {
            get => averageVehiclesPerMonthValue;
            set { averageVehiclesPerMonthValue = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// A number, not text, so any formatting is left to the view.
        /// </summary>
        public double AverageVehiclesPerMonthPercentLabel
        {
            get => averageVehiclesPerMonthPercentLabel;
            set { averageVehiclesPerMonthPercentLabel = value; OnPropertyChanged(); }
        }

        public double AveragePartsValuePerMonth
        {
            get => averagePartsValuePerMonth;
            set { averagePartsValuePerMonth = value; OnPropertyChanged(); }
        }

        public double AveragePartsValuePerYear
        {
            get => averagePartsValuePerYear;
            set { averagePartsValuePerYear = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Like the other results, it is assigned from outside, and each assignment notifies the
        /// view.
        /// </summary>
        public double Percentage
        {
            get => percentage;
            set { percentage = value; OnPropertyChanged(); }
        }
    }
}
