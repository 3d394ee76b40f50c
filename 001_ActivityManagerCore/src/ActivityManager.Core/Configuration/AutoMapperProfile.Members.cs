/*
 * Holds the member rules of an AutoMapper profile, one destination member per method. They derive
 * progress text and colours for checklists and answers, wrap server question fields in
 * ValidatableObject, and read typed values from dynamic JSON objects by case-insensitive key. The
 * two resolvers convert dropdown answers between the server's plain value and the app's wrapped
 * one, mapping the inner option through the mapper that called them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActivityManager.Core.Models.Attachments;
using ActivityManager.Core.Models.CheckList;
using ActivityManager.Core.Models.Common;
using ActivityManager.Core.Models.Dropdown;
using ActivityManager.Core.Validation;
using AutoMapper;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Data = AnyForms.Data.Models.V3;
using Appointment = ActivityManager.Core.Models.Appointment;
using Job = ActivityManager.Core.Models.Job;

namespace ActivityManager.Core.Configuration
{
    /// <summary>The member mappings the profile's constructor names.</summary>
    public partial class AutoMapperProfile
    {
        #region Checklist progress and colours

        /// <summary>
        /// A section counts as done when its question list is non-null and every question is
        /// completed; an empty list counts as done because All is true on no items. Example: three
        /// sections, two fully answered and one with Questions null, give "2/3".
        /// </summary>
        private void MapSectionsCompleted(IMemberConfigurationExpression<ClaimModel, ClaimPresentationModel, string> opt) =>
            opt.MapFrom(s => $"{s.Sections.Count(x => x.Questions != null && x.Questions.All(q => q.IsCompleted))}/{s.Sections.Count}");

        private void MapClaimCompletionColor(IMemberConfigurationExpression<ClaimModel, ClaimPresentationModel, Color> opt) =>
            opt.MapFrom(s => ClaimCompletionColor(s.Sections));

        /// <summary>
        /// A null question list reads "0/0"; otherwise the text is completed over total, so one of
        /// four done gives "1/4".
        /// </summary>
        private void MapQuestionsCompleted(IMemberConfigurationExpression<SectionModel, SectionPresentationModel, string> opt) =>
            opt.MapFrom(s => s.Questions == null ? "0/0" : $"{s.Questions.Count(q => q.IsCompleted)}/{s.Questions.Count}");

        private void MapSectionCompletionColor(IMemberConfigurationExpression<SectionModel, SectionPresentationModel, Color> opt) =>
            opt.MapFrom(s => SectionCompletionColor(s.Questions));

        private void MapQuestionCompletionColor(IMemberConfigurationExpression<QuestionModel, QuestionPresentationModel, Color> opt) =>
            opt.MapFrom(s => s.IsCompleted ? Color.Green : Color.Red);

        /// <summary>
        /// True only when the question is marked answered and its stored result equals the given
        /// text exactly, with case counting; a stored result without Answered set counts as no
        /// answer.
        /// </summary>
        private static bool IsAnswer(QuestionModel s, string answer) => s.Answered != null && s.Answered.Value && s.Passed != null && s.Passed.Value == answer;

        /// <summary>
        /// Each of the Pass, Fail and Let buttons takes its colour only when its own answer is the
        /// stored one, and stays gray otherwise, so at most one button is coloured.
        /// </summary>
        private void MapPassButtonColor(IMemberConfigurationExpression<QuestionModel, QuestionPresentationModel, Color> opt) =>
            opt.MapFrom(s => IsAnswer(s, "Pass") ? Color.Green : Color.Gray);

        private void MapFailButtonColor(IMemberConfigurationExpression<QuestionModel, QuestionPresentationModel, Color> opt) =>
            opt.MapFrom(s => IsAnswer(s, "Fail") ? Color.Red : Color.Gray);

        private void MapLetButtonColor(IMemberConfigurationExpression<QuestionModel, QuestionPresentationModel, Color> opt) =>
            opt.MapFrom(s => IsAnswer(s, "Let") ? Color.Orange : Color.Gray);

        /// <summary>
        /// A missing dropdown or option list maps to a new empty list, so the bound list is not
        /// null.
        /// </summary>
        private void MapDropdownOptions(IMemberConfigurationExpression<QuestionModel, QuestionPresentationModel, List<DropdownConfigurationModel>> opt) =>
            opt.MapFrom(s => s.Dropdown != null && s.Dropdown.Options != null ? s.Dropdown.Options : new List<DropdownConfigurationModel>());

        /// <summary>
        /// In the same way, a missing value becomes a wrapper around null instead of a null
        /// wrapper.
        /// </summary>
        private void MapDropdownValue(IMemberConfigurationExpression<QuestionModel, QuestionPresentationModel, ValidatableObject<DropdownConfigurationModel>> opt) =>
            opt.MapFrom(s => s.Dropdown != null && s.Dropdown.Value != null ? s.Dropdown.Value : new ValidatableObject<DropdownConfigurationModel>(null));

        /// <summary>
        /// Green once the attachment has been pushed to the server, and orange until then.
        /// </summary>
        private void MapAttachmentCircleColor(IMemberConfigurationExpression<Data.AttachmentModel, AttachmentPresentationModel, Color> opt) =>
            opt.MapFrom(s => s.HasPushedToServer ? Color.Green : Color.Orange);

        #endregion

        #region Appointment

        /// <summary>
        /// Only the hour and minute of each date are kept, and the day is dropped. Example: 09:30
        /// to 17:15 gives StartHour 9, StartMinute 30, EndHour 17, EndMinute 15.
        /// </summary>
        private void MapAppointmentTime(IMemberConfigurationExpression<Appointment.AppointmentModel, Job.JobModel, TimeRangeModel> opt) =>
            opt.MapFrom(s => new TimeRangeModel { StartHour = s.StartDate.Hour, StartMinute = s.StartDate.Minute, EndHour = s.EndDate.Hour, EndMinute = s.EndDate.Minute });

        #endregion

        #region Server question answers into validatable values

        /// <summary>
        /// Each server answer field gets its own new ValidatableObject, built from the raw value.
        /// </summary>
        private void MapAnswered(IMemberConfigurationExpression<Data.QuestionModel, QuestionModel, ValidatableObject<bool>> opt) =>
            opt.MapFrom(s => new ValidatableObject<bool>(s.Answered));

        private void MapPassed(IMemberConfigurationExpression<Data.QuestionModel, QuestionModel, ValidatableObject<string>> opt) =>
            opt.MapFrom(s => new ValidatableObject<string>(s.Passed));

        private void MapComments(IMemberConfigurationExpression<Data.QuestionModel, QuestionModel, ValidatableObject<string>> opt) =>
            opt.MapFrom(s => new ValidatableObject<string>(s.Comments));

        private void MapReasonForFailure(IMemberConfigurationExpression<Data.QuestionModel, QuestionModel, ValidatableObject<string>> opt) =>
            opt.MapFrom(s => new ValidatableObject<string>(s.ReasonForFailure));

        private void MapActionPlan(IMemberConfigurationExpression<Data.QuestionModel, QuestionModel, ValidatableObject<string>> opt) =>
            opt.MapFrom(s => new ValidatableObject<string>(s.ActionPlan));

        private void MapAttachmentsCount(IMemberConfigurationExpression<Data.QuestionModel, QuestionModel, ValidatableObject<int>> opt) =>
            opt.MapFrom(s => new ValidatableObject<int>(s.AttachmentsCount));

        private void MapInformation(IMemberConfigurationExpression<Data.QuestionModel, QuestionModel, ValidatableObject<string>> opt) =>
            opt.MapFrom(s => new ValidatableObject<string>(s.Information));

        #endregion

        #region Dynamic fields kept as JSON

        /// <summary>
        /// Matching ignores case, so "value" and "Value" both match; a missing property gives null.
        /// </summary>
        private static JToken Token(JObject source, string name) => source.GetValue(name, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Gives default(T), such as false or null, when the property is missing or is JSON null.
        /// Any other token goes through ToObject, which throws if it cannot become T.
        /// </summary>
        private static T Read<T>(JObject source, string name) => Token(source, name) is JToken token && token.Type != JTokenType.Null ? token.ToObject<T>() : default(T);

        /// <summary>
        /// Keeps the raw JToken, so objects and arrays stay as JSON.
        /// </summary>
        private void MapDynamicFieldValue(IMemberConfigurationExpression<JObject, Data.DynamicFieldModel, object> opt) =>
            opt.MapFrom(s => Token(s, "Value"));

        /// <summary>
        /// Unwraps a primitive token to its CLR value and leaves objects and arrays as tokens. For
        /// {"value": 5} the result is 5 as a long, because Json.NET reads integers as Int64.
        /// </summary>
        private void RemapDynamicFieldValue(IMemberConfigurationExpression<JObject, Data.DynamicFieldModel, object> opt) =>
            opt.MapFrom(s => PlainValue(Token(s, "Value")));

        /// <summary>
        /// A missing token is null rather than a JValue, so it comes back as null.
        /// </summary>
        private static object PlainValue(JToken token) => token is JValue value ? value.Value : token;

        private void MapDynamicAnswered(IMemberConfigurationExpression<JObject, Data.DynamicQuestionModel, bool> opt) => opt.MapFrom(s => Read<bool>(s, "Answered"));
        private void MapDynamicComment(IMemberConfigurationExpression<JObject, Data.DynamicQuestionModel, string> opt) => opt.MapFrom(s => Read<string>(s, "Comment"));
        private void MapDynamicCommentLabelLocalizationKey(IMemberConfigurationExpression<JObject, Data.DynamicQuestionModel, string> opt) => opt.MapFrom(s => Read<string>(s, "CommentLabelLocalizationKey"));
        private void MapDynamicFailButtonColor(IMemberConfigurationExpression<JObject, Data.DynamicQuestionModel, string> opt) => opt.MapFrom(s => Read<string>(s, "FailButtonColor"));
        private void MapDynamicFailButtonLocalizationKey(IMemberConfigurationExpression<JObject, Data.DynamicQuestionModel, string> opt) => opt.MapFrom(s => Read<string>(s, "FailButtonLocalizationKey"));
        private void MapDynamicPassButtonColor(IMemberConfigurationExpression<JObject, Data.DynamicQuestionModel, string> opt) => opt.MapFrom(s => Read<string>(s, "PassButtonColor"));
        /// <summary>
        /// The key's lower-case "k" still matches a PassButtonLocalizationKey property, because the
        /// lookup ignores case.
        /// </summary>
        private void MapDynamicPassButtonLocalizationKey(IMemberConfigurationExpression<JObject, Data.DynamicQuestionModel, string> opt) => opt.MapFrom(s => Read<string>(s, "PassButtonLocalizationkey"));
        private void MapDynamicLetButtonColor(IMemberConfigurationExpression<JObject, Data.DynamicQuestionModel, string> opt) => opt.MapFrom(s => Read<string>(s, "LetButtonColor"));
        private void MapDynamicLetButtonLocalizationKey(IMemberConfigurationExpression<JObject, Data.DynamicQuestionModel, string> opt) => opt.MapFrom(s => Read<string>(s, "LetButtonLocalizationKey"));
        private void MapDynamicPassed(IMemberConfigurationExpression<JObject, Data.DynamicQuestionModel, string> opt) => opt.MapFrom(s => Read<string>(s, "Passed"));
        private void MapDynamicQuestionText(IMemberConfigurationExpression<JObject, Data.DynamicQuestionModel, string> opt) => opt.MapFrom(s => Read<string>(s, "QuestionText"));
        private void MapDynamicQuestionLocalizationKey(IMemberConfigurationExpression<JObject, Data.DynamicQuestionModel, string> opt) => opt.MapFrom(s => Read<string>(s, "QuestionLocalizationKey"));
        private void MapDynamicShowCommentBox(IMemberConfigurationExpression<JObject, Data.DynamicQuestionModel, bool> opt) => opt.MapFrom(s => Read<bool>(s, "ShowCommentBox"));
        private void MapDynamicShowLetButton(IMemberConfigurationExpression<JObject, Data.DynamicQuestionModel, bool> opt) => opt.MapFrom(s => Read<bool>(s, "ShowLetButton"));
        private void MapDynamicShowLetComment(IMemberConfigurationExpression<JObject, Data.DynamicQuestionModel, bool> opt) => opt.MapFrom(s => Read<bool>(s, "ShowLetComment"));

        #endregion
    }

    /// <summary>The server's dropdown answer as the app's validatable value.</summary>
    public class DropdownModelResolver : IValueResolver<Data.DropdownModel, DropdownModel, ValidatableObject<DropdownConfigurationModel>>
    {
        /// <summary>
        /// A null server value becomes a wrapper around null. Otherwise the option is mapped with
        /// the calling mapper, so the DropdownConfigurationModel map must exist in the same
        /// configuration.
        /// </summary>
        public ValidatableObject<DropdownConfigurationModel> Resolve(Data.DropdownModel source, DropdownModel destination, ValidatableObject<DropdownConfigurationModel> destMember, ResolutionContext context) =>
            new ValidatableObject<DropdownConfigurationModel>(source.Value == null ? null : context.Mapper.Map<DropdownConfigurationModel>(source.Value));
    }

    /// <summary>The app's validatable dropdown answer as the server's value.</summary>
    public class AppDropdownModelResolver : IValueResolver<DropdownModel, Data.DropdownModel, Data.DropdownConfigurationModel>
    {
        /// <summary>
        /// Gives null when either the wrapper or the option inside it is null; otherwise the option
        /// is mapped back to the server type.
        /// </summary>
        public Data.DropdownConfigurationModel Resolve(DropdownModel source, Data.DropdownModel destination, Data.DropdownConfigurationModel destMember, ResolutionContext context) =>
            source.Value?.Value == null ? null : context.Mapper.Map<Data.DropdownConfigurationModel>(source.Value.Value);
    }
}
