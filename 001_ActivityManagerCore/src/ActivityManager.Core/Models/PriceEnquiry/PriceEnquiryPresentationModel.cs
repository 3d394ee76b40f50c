/*
 * Display model for a price enquiry that pairs each field with a translated caption passed to the
 * constructor. Each ...Label getter builds "caption: value" on every read, so captions and values
 * can be set in any order. BrandLabel goes through SetBrand to pick the brand text, and
 * QuantityString hides a zero quantity.
 */
using System;

namespace ActivityManager.Core.Models.PriceEnquiry
{
    public class PriceEnquiryPresentationModel : BaseModel
    {
        /// <summary>
        /// The parameter names match the property names, so this. is needed to assign the
        /// properties instead of assigning each parameter to itself.
        /// </summary>
        public PriceEnquiryPresentationModel(string BrandTranslated, string ProductDescriptionTranslated, string PartNumberTranslated, string CompetitorOfferTranslated, string QuantityTranslated, string MessageTranslated)
        {
            this.BrandTranslated = BrandTranslated;
            this.ProductDescriptionTranslated = ProductDescriptionTranslated;
            this.PartNumberTranslated = PartNumberTranslated;
            this.CompetitorOfferTranslated = CompetitorOfferTranslated;
            this.QuantityTranslated = QuantityTranslated;
            this.MessageTranslated = MessageTranslated;
        }

        public Guid PriceEnquiryId { get; set; }
        public int JobId { get; set; }
        public Brand.BrandModel Brand { get; set; }
        public string ProductDescription { get; set; }
        public string PartNumber { get; set; }
        public string CompetitorOffer { get; set; }
        public int Quantity { get; set; }

        /// <summary>
        /// A zero quantity returns an empty string so that nothing shows. For example, Quantity 3
        /// gives "3" and Quantity 0 gives "".
        /// </summary>
        public string QuantityString
        {
            get
            {
                if (Quantity != 0)
                {
                    return Quantity.ToString();
                }

                return string.Empty;
            }
        }

        public string Message { get; set; }

        public string BrandLabel
        {
            get
            {
                return SetBrand(); }
        }

        public string ProductDescriptionLabel
        {
            get { return ProductDescriptionTranslated + ": " + ProductDescription; }
        }

        public string PartNumberLabel
        {
            get { return PartNumberTranslated + ": " + PartNumber; }
        }

        public string CompetitorOfferLabel
        {
            get { return CompetitorOfferTranslated + ": " + CompetitorOffer; }
        }

        public string QuantityLabel
        {
            // Unlike QuantityString, this always prints the number, so Quantity 0 with the caption
            // "Qty" gives "Qty: 0". A null value in the other labels simply concatenates as empty,
            // for example "Part: ".
            get { return QuantityTranslated + ": " + Quantity.ToString(); }
        }

        public string MessageLabel
        {
            get { return MessageTranslated + ": " + Message; }
        }

        public string BrandTranslated { get; set; }
        public string ProductDescriptionTranslated { get; set; }
        public string PartNumberTranslated { get; set; }
        public string CompetitorOfferTranslated { get; set; }
        public string QuantityTranslated { get; set; }
        public string MessageTranslated { get; set; }

        /// <summary>
        /// Uses the brand's Description and falls back to Name when Description is null or empty. A
        /// null Brand yields just the caption followed by ": ".
        /// </summary>
        private string SetBrand()
        {
            if (Brand != null)
            {
                if (!string.IsNullOrEmpty(Brand.Description))
                {
                    return BrandTranslated + ": " + Brand.Description;
                }
                else
                {
                    return BrandTranslated + ": " + Brand.Name;
                }
            }
            else
            {
                return BrandTranslated + ": ";
            }
        }
    }
}
