using System;
using System.Collections.Generic;
using OxyPlot;

namespace ActivityManager.Core.Models.PurchaseReport
{
    /// <summary>A customer's purchases worked out from the sales data: year to date, month, last invoice, volumes and the chart.</summary>
    public class PurchaseReportModel : BaseModel
    {
        public int CustomerId { get; set; }
        public int DealershipId { get; set; }
        public int MarketId { get; set; }
        public double PurchasesPriorYTD { get; set; }
        public double PurchasesYTD { get; set; }
        public double PurchasesYTDDelta { get; set; }
        public double PurchasesPriorMonth { get; set; }
        public double PurchasesCurrentMonth { get; set; }
        public double PurchasesMonthDelta { get; set; }
        public DateTime LastInvoiceDate { get; set; }
        public int ElapsedDaysLastInvoice { get; set; }
        public List<VolumeSoldModel> VolumeSolds { get; set; } = new List<VolumeSoldModel>();
        public PlotModel BarChartGraph { get; set; }
    }
}
