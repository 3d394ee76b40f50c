/*
 * Describes a dealer with its codes, market, address and the activity and brand ids tied to it.
 */
using System;
using System.Collections.Generic;

namespace ActivityManager.Core.Models.Dealer
{
    public class DealerModel
    {
        public int DealerId { get; set; }
        public string DealerName { get; set; }
        public string DealerCode { get; set; }
        public int MarketId { get; set; }
        /// <summary>
        /// Both id lists start empty rather than null, so callers can add to them or count them at
        /// once.
        /// </summary>
        public List<Guid> ActivityIds { get; set; } = new List<Guid>();
        public List<int> BrandIds { get; set; } = new List<int>();
        public string AddressLine1 { get; set; }
        public string Postcode { get; set; }
    }
}
