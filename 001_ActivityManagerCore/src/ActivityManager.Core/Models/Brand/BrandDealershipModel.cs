/*
 * Links one dealership id to a list of brand ids.
 */
using System.Collections.Generic;

namespace ActivityManager.Core.Models.Brand
{
    public class BrandDealershipModel
    {
        public int DealershipId { get; set; }
        public List<int> BrandIds { get; set; }

        public BrandDealershipModel() { }
    }
}
