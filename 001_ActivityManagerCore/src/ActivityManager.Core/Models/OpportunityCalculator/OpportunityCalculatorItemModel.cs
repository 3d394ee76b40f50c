/*
 * One product-group line of an opportunity calculation. It holds a description, an icon, yearly
 * parts purchases, a monthly vehicle percentage, the average parts value per job and a visibility
 * flag.
 */
namespace ActivityManager.Core.Models.OpportunityCalculator
{
    public class OpportunityCalculatorItemModel : BaseModel
    {
        public string Description { get; set; }
        public FontAwesomeIcon Icon { get; set; } = FontAwesomeIcon.Unknown;
        public double ActualPartsPurchasesPerYearValue { get; set; }
        public double AverageVehiclesPerMonthPercent { get; set; }
        public double AveragePartsValuePerJob { get; set; }
        public bool IsVisible { get; set; }
        public string ProductGroup { get; set; }
        public OpportunityCalculatorItemModel()
        {
        }
    }
}
