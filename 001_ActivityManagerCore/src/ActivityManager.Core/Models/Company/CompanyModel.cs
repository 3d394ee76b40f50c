namespace ActivityManager.Core.Models.Company
{
    /// <summary>The company a job is with, as the job details page shows it.</summary>
    public class CompanyModel
    {
        public string CompanyName { get; set; }
        public string ContactName { get; set; }
        public string Address1 { get; set; }
        public string PostCode { get; set; }
        public string Phone { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
    }
}
