/*
 * Holds a brand's integer id, name and description.
 */
namespace ActivityManager.Core.Models.Brand
{
    public class BrandModel
    {
        public int BrandId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public BrandModel() { }
    }
}
