/*
 * Sales figures for one product within a product group, for a dealership and customer, over one
 * month and over twelve months.
 */
namespace ActivityManager.Core.Models.OpportunityCalculator
{
    public class RollingSaleModel
    {
        public int DealershipId { get; set; }
        public int CustomerId { get; set; }
        public string ProductGroup { get; set; }
        public string Product { get; set; }
        public double OneMonth { get; set; }
        public double TwelveMonths { get; set; }
    }
}
