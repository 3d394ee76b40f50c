/*
 * Sub-row of a volume-sold report with a description, a visibility flag, four quarterly values and
 * previous-year sales. Its properties raise no change notifications.
 */
namespace ActivityManager.Core.Models.PurchaseReport
{
    public class VolumeSoldItem : BaseModel
    {
        public string Description { get; set; }
        public bool IsVisible { get; set; }
        public double Q1 { get; set; }
        public double Q2 { get; set; }
        public double Q3 { get; set; }
        public double Q4 { get; set; }
        public double SalesPreviousYear { get; set; }

        public VolumeSoldItem()
        {
        }
    }
}
