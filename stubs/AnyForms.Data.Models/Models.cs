// Stand-in for AnyForms.Data.Models.V3, the maker's shared data-contract library: the models the
// app and the server stand-in exchange, with the members they use.
using System;
using System.Collections.Generic;

namespace AnyForms.Data.Models.V3
{
    /// <summary>A file attached to a job or to one of its questions.</summary>
    public class AttachmentModel
    {
        public AttachmentModel() { }

        public AttachmentModel(string path, byte[] data, Guid attachmentId)
        {
            Path = path;
            FileName = System.IO.Path.GetFileName(path);
            Data = data;
            AttachmentId = attachmentId;
        }

        public AttachmentModel(string path, byte[] data, Guid attachmentId, bool isUserAdded) : this(path, data, attachmentId)
        {
            IsUserAdded = isUserAdded;
        }

        public Guid AttachmentId { get; set; }
        public string Path { get; set; }
        public string FileName { get; set; }
        public byte[] Data { get; set; }
        public int JobId { get; set; }
        public int QuestionId { get; set; }
        public string QuestionReference { get; set; }
        public Guid? WarrantyClaimId { get; set; }
        public bool IsWarrantyAsset { get; set; }
        public string CacheKey { get; set; }
        public bool IsUserAdded { get; set; }
        public bool HasPushedToServer { get; set; }
        public string PushedFilename { get; set; }
        public bool IsDeletedOnDevice { get; set; }
    }

    public class ClientConfiguration
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public string ClientId { get; set; }
        public bool IsWebView { get; set; }
        public string ExternalLoginUrl { get; set; }
        public string ExternalLogoutUrl { get; set; }
        public string LanguageSelected { get; set; }
        public List<LanguageModel> Languages { get; set; }
        public bool AutoLogoutEnabled { get; set; }
        public TimeSpan LoginTimeSpan { get; set; }
        public bool AttachmentBackgroundThread { get; set; }
        public List<AttachmentFileTypeModel> AttachmentFileTypes { get; set; }
        public int HttpTimeout { get; set; } = 120;
        public int TaskDisplayPreviousMonths { get; set; }
        public int TaskDisplayFutureMonths { get; set; }
        public byte[] CustomerLogo { get; set; }
        public byte[] LoginBackgroundImage { get; set; }
        public string PrimaryColor { get; set; }
        public string SecondaryColor { get; set; }
        public string ButtonBackgroundColor { get; set; }
        public string ButtonTextColor { get; set; }
        public double ButtonFontSize { get; set; }
        public string LabelTextColor { get; set; }
        public string TextBoxTextColor { get; set; }
        public string FontFamily { get; set; }
        public string CompleteColor { get; set; }
        public string IncompleteColor { get; set; }
        public string NotStartedColor { get; set; }
        public List<DynamicFieldModel> ProfileData { get; set; }
    }

    public class LanguageModel
    {
        public string Name { get; set; }
        public string Code { get; set; }
    }

    public class DynamicFieldModel
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string Title { get; set; }
        public string LocalisationKey { get; set; }
        public string Binding { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool Required { get; set; }
        public dynamic Value { get; set; }
    }

    public class DynamicQuestionModel
    {
        public string QuestionText { get; set; }
        public string QuestionLocalizationKey { get; set; }
        public bool Answered { get; set; }
        public string Passed { get; set; }
        public string Comment { get; set; }
        public string CommentLabelLocalizationKey { get; set; }
        public bool ShowCommentBox { get; set; }
        public bool ShowLetButton { get; set; }
        public bool ShowLetComment { get; set; }
        public string PassButtonColor { get; set; }
        public string PassButtonLocalizationkey { get; set; }
        public string FailButtonColor { get; set; }
        public string FailButtonLocalizationKey { get; set; }
        public string LetButtonColor { get; set; }
        public string LetButtonLocalizationKey { get; set; }
    }

    public class DropdownConfigurationModel
    {
        public string Key { get; set; }
        public string Text { get; set; }
        public string LocalisationKey { get; set; }
    }

    public class UserJobModel
    {
        public int JobId { get; set; }
        public bool IsComplete { get; set; }
        public DateTime AppointmentDate { get; set; }
    }

    public class JobModel
    {
        public int JobId { get; set; }
        public Guid? OfflineAppointmentId { get; set; }
        public Guid AppointmentId { get; set; }
        public Guid ActivityId { get; set; }
        public string ActivityName { get; set; }
        public int Type { get; set; }
        public int UserId { get; set; }
        public DateTime AppointmentDate { get; set; }
        public DateTime DueDate { get; set; }
        public bool IsComplete { get; set; }
        public bool IsSynced { get; set; }
        public bool PartialSave { get; set; }
        public DateTime? Pushed { get; set; }
        public DateTime LastSent { get; set; }
        public TimeRangeModel AppointmentTime { get; set; }
        public List<DynamicFieldModel> ProfileData { get; set; } = new List<DynamicFieldModel>();
        public List<SectionModel> Sections { get; set; }
        public List<ClaimModel> Claims { get; set; }
        public List<AgendaModel> Agenda { get; set; }
        public NextAppointmentModel NextAppointment { get; set; }
        public KeyPoints LastMeetingKeyPointsModel { get; set; }
        public List<PriceEnquiryModel> PriceEnquiries { get; set; }
        public CustomerModel Customer { get; set; }
        public DealerModel Dealer { get; set; }
    }

    public class TimeRangeModel
    {
        public int StartHour { get; set; }
        public int StartMinute { get; set; }
        public int EndHour { get; set; }
        public int EndMinute { get; set; }
    }

    public class ClaimModel
    {
        public Guid Id { get; set; }
        public string ClaimNumber { get; set; }
        public List<SectionModel> Sections { get; set; }
    }

    public class SectionModel
    {
        public string Number { get; set; }
        public string Name { get; set; }
        public List<QuestionModel> Questions { get; set; }
        public double PercentageForPass { get; set; }
        public List<ValidationRule> Rules { get; set; }
        public string LocalizationKey { get; set; }
        public bool HasPassSectionOption { get; set; }
        public bool HasFailSectionOption { get; set; }
    }

    /// <summary>A checklist question as the server keeps it: plain answers, without validation.</summary>
    public class QuestionModel
    {
        public int QuestionId { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }
        public bool Answered { get; set; }
        public string Passed { get; set; }
        public string Comments { get; set; }
        public string ReasonForFailure { get; set; }
        public string ActionPlan { get; set; }
        public int AttachmentsCount { get; set; }
        public string Information { get; set; }
        public List<DynamicFieldModel> Data { get; set; }
        public bool IsCompleted { get; set; }
        public bool ShowLetButton { get; set; }
        public bool ShowLetComment { get; set; }
        public bool ShowInformationTextBox { get; set; }
        public bool InformationTextBoxRequired { get; set; }
        public DropdownModel Dropdown { get; set; }
    }

    public class ValidationRule
    {
        public string TargetElement { get; set; }
        public string TargetValue { get; set; }
        public bool ValueIfConditionMet { get; set; }
        public bool IncludeParentNumber { get; set; }
        public string FailedText { get; set; }
        public string FailLocalisationKey { get; set; }
        public List<ValidationRule> ChildRules { get; set; }
    }

    public enum VisibleOn { None = 0, Pass = 1, Fail = 2, Let = 3, PassFail = 4, PassLet = 5, FailLet = 6, All = 7 }

    public class DropdownModel
    {
        public string Title { get; set; }
        public string LocalisationKey { get; set; }
        public bool Visible { get; set; }
        public VisibleOn VisibleOn { get; set; }
        public List<DropdownConfigurationModel> Options { get; set; }
        public DropdownConfigurationModel Value { get; set; }
        public int SelectedIndex { get; set; } = -1;
    }

    public class AgendaModel
    {
        public Guid AgendaItemId { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string LocalisationKey { get; set; }
        public bool IsUserAdded { get; set; }
        public List<ActionModel> Actions { get; set; }
    }

    public class ActionModel
    {
        public Guid ActionId { get; set; }
        public string Title { get; set; }
        public string ResponsibleName { get; set; }
        public DateTime DueDate { get; set; }
        public bool StatusOpen { get; set; }
        public ResponsiblePartyModel ResponsibleParty { get; set; }
    }

    public class ResponsiblePartyModel
    {
        public string Name { get; set; }
        public int FormType { get; set; }
    }

    public class NextAppointmentModel
    {
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        public DateTime Date { get; set; }
        public List<string> Agenda { get; set; }
    }

    public class KeyPoints
    {
        public List<string> Points { get; set; }
        public List<ActionModel> Actions { get; set; }
    }

    public class BrandModel
    {
        public int BrandId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class PriceEnquiryModel
    {
        public Guid PriceEnquiryId { get; set; }
        public int JobId { get; set; }
        public BrandModel Brand { get; set; }
        public string ProductDescription { get; set; }
        public string PartNumber { get; set; }
        public string CompetitorOffer { get; set; }
        public int Quantity { get; set; }
        public string Message { get; set; }
    }

    public class DealerModel
    {
        public int DealerId { get; set; }
        public string DealerName { get; set; }
        public string DealerCode { get; set; }
        public int MarketId { get; set; }
        public List<Guid> ActivityIds { get; set; }
        public string AddressLine1 { get; set; }
        public string Postcode { get; set; }
    }

    public class CustomerModel
    {
        public int CustomerId { get; set; }
        public int DealershipId { get; set; }
        public List<int> DealershipIds { get; set; }
        public string CompanyName { get; set; }
        public CustomerDetailsModel Details { get; set; }
        public string PurchaseReportComment { get; set; }
    }

    public class CustomerDetailsModel
    {
        public int Type { get; set; }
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

namespace AnyForms.Data.Models.V3
{
    public class AttachmentFileTypeModel
    {
        public int ActivityType { get; set; }
        public List<string> FileTypes { get; set; }
    }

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

    public class VisitModel
    {
    }
}

namespace AnyForms.Data.Models.V3
{
    public class BaseModel
    {
    }

    public class ActivityModel
    {
        public Guid ActivityId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime DefaultLength { get; set; }
        public string LocalisationKey { get; set; }
        public List<ResponsiblePartyModel> ResponsibleTypes { get; set; }
        public List<AgendaModel> CompulsoryAgendas { get; set; }
        public int ActivityType { get; set; }
        public JobModel JobModelMetadata { get; set; }
    }

    public class BrandDealershipModel
    {
        public int DealershipId { get; set; }
        public List<int> BrandIds { get; set; }
    }

    public class SalesDataModel
    {
        public DateTime PeriodDate { get; set; }
        public int MonthsAgo { get; set; }
        public string ProductGroup { get; set; }
        public string Product { get; set; }
        public double SalesValue { get; set; }
        public double Units { get; set; }
        public DateTime LastInvoiceDate { get; set; }
        public int SortOrder { get; set; }
    }

    public class OpportunityCalculatorItemModel
    {
        public string Description { get; set; }
        public string Icon { get; set; }
        public double ActualPartsPurchasesPerYearValue { get; set; }
        public double AverageVehiclesPerMonthPercent { get; set; }
        public double AveragePartsValuePerJob { get; set; }
        public bool IsVisible { get; set; }
        public string ProductGroup { get; set; }
    }

    public class OpportunityCalculatorModel
    {
        public int MarketId { get; set; }
        public int DealershipId { get; set; }
        public int CustomerId { get; set; }
        public double AveragePartsValue { get; set; }
        public double ActualMonthValue { get; set; }
        public double ActualYearValue { get; set; }
        public List<OpportunityCalculatorItemModel> Items { get; set; }
        public double VehicleAnnualPartsConsumption { get; set; }
        public double AverageAnnualWorkshopVisits { get; set; }
    }

    public class TextConfigurationModel
    {
    }
}
