/*
 * Describes a customer with its dealership ids, contact details, comment and sales data, plus a
 * separate details type for the contact fields.
 */
using System.Collections.Generic;

namespace ActivityManager.Core.Models.Customer
{
    public class CustomerModel
    {
        public int CustomerId { get; set; }
        public int DealershipId { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can add ids without a null check; it sits beside the
        /// single DealershipId.
        /// </summary>
        public List<int> DealershipIds { get; set; } = new List<int>();
        public string CompanyName { get; set; }
        /// <summary>
        /// Mirrors CompanyName, so a control that shows DropdownText shows the company name.
        /// </summary>
        public string DropdownText => CompanyName;
        /// <summary>
        /// Not initialised, so Details is null unless it is set.
        /// </summary>
        public CustomerDetailsModel Details { get; set; }
        public string PurchaseReportComment { get; set; }
        public List<OpportunityCalculator.RollingSaleModel> RollingSales { get; set; }
        public List<PurchaseReport.SalesDataModel> SalesDatas { get; set; }
    }

    public class CustomerDetailsModel
    {
        public CustomerTypes Type { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine4 { get; set; }
        public string Postcode { get; set; }
        public string DMSAccountCode { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
        public string Telephone { get; set; }
    }
}
