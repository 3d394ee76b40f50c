/*
 * One sales record for a product within a product group for a period: the months-ago offset, sales
 * value, units, last invoice date and a sort position.
 */
using System;
namespace ActivityManager.Core.Models.PurchaseReport
{
    public class SalesDataModel : BaseModel
    {
        public DateTime PeriodDate { get; set; }
        public int MonthsAgo { get; set; }
        public string ProductGroup { get; set; }
        public string Product { get; set; }
        public double SalesValue { get; set; }
        public double Units { get; set; }
        public DateTime LastInvoiceDate { get; set; }
        public int SortOrder { get; set; }

        public SalesDataModel()
        {
        }
    }
}
