/*
 * Plain data for a price enquiry tied to a job: brand, product description, part number,
 * competitor offer, quantity and message. The constructor sets nothing, so Brand starts null.
 */
using System;
namespace ActivityManager.Core.Models.PriceEnquiry
{
    public class PriceEnquiryModel : BaseModel
    {
        public Guid PriceEnquiryId { get; set; }
        public int JobId { get; set; }
        public Brand.BrandModel Brand { get; set; }
        public string ProductDescription { get; set; }
        public string PartNumber { get; set; }
        public string CompetitorOffer { get; set; }
        public int Quantity { get; set; }
        public string Message { get; set; }

        public PriceEnquiryModel()
        {
        }
    }
}
