/*
 * Top-level volume-sold row with a description, an icon, four quarterly values, previous-year
 * sales and its VolumeSoldItem sub-rows. The constructor does not create Items, so it stays null
 * until assigned.
 */
using System.Collections.Generic;
namespace ActivityManager.Core.Models.PurchaseReport
{
    public class VolumeSoldModel : BaseModel
    {
        public string Description { get; set; }
        public FontAwesomeIcon Icon { get; set; }
        public double Q1 { get; set; }
        public double Q2 { get; set; }
        public double Q3 { get; set; }
        public double Q4 { get; set; }
        public double SalesPreviousYear { get; set; }
        public List<VolumeSoldItem> Items
        {
            get; set;
        }

        public VolumeSoldModel()
        {
        }
    }
}
