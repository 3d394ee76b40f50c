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
        public List<string> AttachmentFileTypes { get; set; }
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
        public int Type { get; set; }
        public int UserId { get; set; }
        public DateTime AppointmentDate { get; set; }
        public DateTime DueDate { get; set; }
        public bool IsComplete { get; set; }
        public bool IsSynced { get; set; }
        public bool PartialSave { get; set; }
        public DateTime? Pushed { get; set; }
        public List<DynamicFieldModel> ProfileData { get; set; } = new List<DynamicFieldModel>();
    }
}
