/*
 * Inputs and results of an opportunity calculation for one market, dealership and customer, with
 * one line per product group in Items. The constructor leaves Items null, so a caller must assign
 * a list before adding to it.
 */
using System.Collections.Generic;
namespace ActivityManager.Core.Models.OpportunityCalculator
{
    public class OpportunityCalculatorModel : BaseModel
    {
        public int MarketId { get; set; }
        public int DealershipId { get; set; }
        public int CustomerId { get; set; }
        public double AveragePartsValue { get; set; }
        public double ActualMonthValue { get; set; }
        public double ActualYearValue { get; set; }
        public List<OpportunityCalculatorItemModel> Items { get; set; }
        public double VehicleAnnualPartsConsumption { get; set; }
        public double AverageAnnualWorkshopVisits { get; set; }


        public OpportunityCalculatorModel()
        {
        }
    }
}
