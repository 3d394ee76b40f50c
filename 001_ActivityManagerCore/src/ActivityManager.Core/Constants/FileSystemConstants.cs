/*
 * Holds the fixed strings that other code uses to name storage locations: folder and path
 * segments, JSON file names for locally stored data, font family names, and two format templates
 * for purchase report names. Every member is a const string, so its value is copied into each
 * caller at compile time and a changed value only reaches assemblies rebuilt against it. The
 * folder-style names have no extension, while the file names from JobsFile onward mostly end in
 * ".json".
 */
namespace ActivityManager.Core.Constants
{
    public static class FileSystemConstants
    {
        public const string SystemFolder = "System";
        public const string ZipFile = "Zip";
        public const string ClientConfiguration = "ClientConfig";
        public const string Attachments = "Attachments";
        public const string QuestionAttachments = "QuestionAttachments";
        public const string PriceEnquiries = "PriceEnquiries";
        public const string Uploads = "Uploads";
        public const string Files = "Files";
        public const string BrandDealerships = "BrandDealerships";
        public const string Brands = "Brands";
        public const string Actions = "Actions";
        public const string ResponsibleParties = "ResponsibleParties";
        public const string Activities = "Activities";
        public const string Jobs = "Jobs";
        public const string Notes = "Notes";
        public const string Notifications = "Notifications";
        public const string OpportunityCalculator = "OpportunityCalculator";
        /// <summary>
        /// Composite format string with two placeholders: string.Format(PurchaseReport, "A", "B")
        /// gives "PurchaseReport_A_B", and passing fewer than two arguments throws FormatException.
        /// </summary>
        public const string PurchaseReport = "PurchaseReport_{0}_{1}";
        /// <summary>
        /// Same two-placeholder template as PurchaseReport, so it needs two format arguments and
        /// yields names such as "PurchaseReportSalesData_A_B".
        /// </summary>
        public const string PurchaseReportSalesData = "PurchaseReportSalesData_{0}_{1}";
        public const string RegisterHierarchies = "RegisterHierarchies";
        public const string PendingSending = "PendingSending";

        // Fonts
        public const string BRATAVIKFont = "BRATAVIK Emeric";
        public const string JalberexFont = "Jalberex Life";
        public const string TriumphFont = "TriumphBrokman";
        public const string BentleyFont = "Bentley";
        public const string WELVEDEXFont = "Roboto";
        public const string ZalvirioFont = "ZalviriosansHeadRegular";
        public const string SYMERIOFont = "Swis721 BT";
        public const string SmartFont = "FOR smart Sans";
        public const string IXVIVANFont = "Open Sans";
        public const string BackgroundUploadFile = "BackgroundFiles";

        /// <summary>
        /// From here the values carry a ".json" extension, which suits the FileName argument of the
        /// file service's JSON read and write methods rather than a folder segment; Dealers and
        /// Customers below have no extension.
        /// </summary>
        public const string JobsFile = "Jobs.json";
        public const string ClientsFile = "Clients.json";
        public const string StoredLoginFile = "StoredLogin.json";
        public const string JobDataFile = "JobData.json";
        public const string AppointmentDataFile = "AppointmentData.json";
        public const string ReportDataFile = "ReportData.json";
        public const string PendingSendingAppointmentFile = "PendingSendingAppointment.json";
        public const string Dealers = "Dealers";
        public const string Customers = "Customers";
        public const string ActivityFile = "Activities.json";
        public const string AgendaFile = "Agendas.json";
        public const string PartBasketFile = "PartBaskets.json";
        public const string TranslationsFile = "Translations.json";
    }
}
