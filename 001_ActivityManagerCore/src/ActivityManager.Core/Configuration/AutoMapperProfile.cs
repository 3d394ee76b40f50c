/*
 * Registers the AutoMapper type maps that convert between the V3 data models, the core models and
 * the presentation models that screens bind to. All of the work happens in the constructor. Each
 * CreateMap call records one source and destination pair, and a nested member is later converted
 * by looking up its own pair among the others registered here. The first block pairs core models
 * with presentation models and adds display-only values such as colours and visibility flags. The
 * second block pairs V3 data models with core models, mostly in both directions. Members without a
 * ForMember rule are filled by AutoMapper's name matching.
 */
using System;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.Common;
using ActivityManager.Core.Models.Customer;
using ActivityManager.Core.Models.DynamicFields;
using ActivityManager.Core.Models.Dropdown;
using AutoMapper;
using CheckList = ActivityManager.Core.Models.CheckList;
using System.Collections.Generic;
using Data = AnyForms.Data.Models.V3;
using Job = ActivityManager.Core.Models.Job;
using Activity = ActivityManager.Core.Models.Activity;
using Agenda = ActivityManager.Core.Models.Agenda;
using Appointment = ActivityManager.Core.Models.Appointment;
using Attachments = ActivityManager.Core.Models.Attachments;
using Report = ActivityManager.Core.Models.PurchaseReport;
using Common = ActivityManager.Core.Models.Common;
using PriceEnquiry = ActivityManager.Core.Models.PriceEnquiry;
using Visit = ActivityManager.Core.Models.Visit;
using Opportunity = ActivityManager.Core.Models.OpportunityCalculator;
using Customer = ActivityManager.Core.Models.Customer;
using Meeting = ActivityManager.Core.Models.MeetingKeypoints;
using MeetingKeypoints = ActivityManager.Core.Models.MeetingKeypoints;
using ClientService = ActivityManager.Core.Models.ClientService;
using Validation = ActivityManager.Core.Validation;
using Appointments = ActivityManager.Core.Models.Appointment;
using Company = ActivityManager.Core.Models.Company;
using Dealer = ActivityManager.Core.Models.Dealer;
using Action = ActivityManager.Core.Models.Actions;
using Brand = ActivityManager.Core.Models.Brand;
using Translation = ActivityManager.Core.Models.Translation;
using ActivityManager.Core.ViewModels;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace ActivityManager.Core.Configuration
{
    public partial class AutoMapperProfile : Profile
    {
        /// <summary>
        /// Only records maps, so the order of the CreateMap calls does not matter. A map can rely
        /// on a nested pair registered further down, because AutoMapper resolves pairs when the
        /// configuration is built, not while this runs.
        /// </summary>
        public AutoMapperProfile()
        {
            #region ViewModel Mappings
            #region JobModel
            // The list entry renames AppointmentDate to Date and always starts with a transparent
            // circle. Any other circle colour has to be set after mapping.
            CreateMap<Job.JobModel, Job.JobListModel>()
                .ForMember(d => d.Date, opt => opt.MapFrom(s => s.AppointmentDate))
                .ForMember(d => d.AppointmentTime, opt => opt.MapFrom(s => s.AppointmentTime))
                .ForMember(d => d.CircleColor, opt => opt.MapFrom(x => Color.Transparent));

            // Reverses the list mapping by renaming Date back to AppointmentDate. CircleColor has
            // no rule here and is not carried back.
            CreateMap<Job.JobListModel, Job.JobModel>()
              .ForMember(d => d.AppointmentDate, opt => opt.MapFrom(s => s.Date))
              .ForMember(d => d.AppointmentTime, opt => opt.MapFrom(s => s.AppointmentTime));
            #endregion

            #region ClaimModel
            // SectionsCompleted and CompletionColor are computed by the MapSectionsCompleted and
            // MapClaimCompletionColor options rather than copied. The reverse map below uses name
            // matching only.
            CreateMap<CheckList.ClaimModel, CheckList.ClaimPresentationModel>()
                .ForMember(d => d.SectionsCompleted, MapSectionsCompleted)
                .ForMember(d => d.CompletionColor, MapClaimCompletionColor);

            CreateMap<CheckList.ClaimPresentationModel, CheckList.ClaimModel>();
            #endregion

            #region SectionModel
            // The section equivalent of the claim map. Question progress and colour come from
            // option methods, and LocalizationKey is copied explicitly.
            CreateMap<CheckList.SectionModel, CheckList.SectionPresentationModel>()
                .ForMember(d => d.QuestionsCompleted, MapQuestionsCompleted)
                .ForMember(d => d.CompletionColor, MapSectionCompletionColor)
                .ForMember(d => d.LocalizationKey, opt => opt.MapFrom(s => s.LocalizationKey));

            CreateMap<CheckList.SectionPresentationModel, CheckList.SectionModel>();
            #endregion

            #region QuestionModel
            // Rebuilds the nested Dropdown from the flattened Dropdown* members that the opposite
            // map (QuestionModel to QuestionPresentationModel) produces. Because this runs in
            // AfterMap, it replaces whatever name matching put into dest.Dropdown.
            CreateMap<CheckList.QuestionPresentationModel, CheckList.QuestionModel>()
                .AfterMap((src, dest) =>
                {
                    // When DropdownValue is null, Value is still a ValidatableObject that wraps
                    // null, so the dropdown never carries a null Value object.
                    dest.Dropdown = new DropdownModel
                    {
                        Title = src.DropdownTitle,
                        Visible = src.DropdownVisible,
                        Options = src.DropdownOptions,
                        VisibleOn = src.DropdownVisibleOn,
                        Value = (src.DropdownValue != null) ? new Validation.ValidatableObject<DropdownConfigurationModel>(src.DropdownValue.Value) : new Validation.ValidatableObject<DropdownConfigurationModel>(null),
                        LocalisationKey = src.DropdownLocalisationKey,
                        SelectedIndex = src.DropdownSelectedIndex
                    };
                });
            // The three visibility flags each need Answered.Value to be true, and each compares
            // Passed.Value with a different word. At most one can be true. For example, answered
            // with Passed "Let" gives LetVisibility true and the other two false, and an
            // unanswered question gives all three false.
            CreateMap<CheckList.QuestionModel, CheckList.QuestionPresentationModel>()
                .ForMember(d => d.CompletionColor, MapQuestionCompletionColor)
                .ForMember(d => d.FailedVisibility, opt => opt.MapFrom(s => s.Answered.Value && s.Passed.Value == "Fail"))
                .ForMember(d => d.PassedVisibility, opt => opt.MapFrom(s => s.Answered.Value && s.Passed.Value == "Pass"))
                .ForMember(d => d.LetVisibility, opt => opt.MapFrom(s => s.Answered.Value && s.Passed.Value == "Let"))
                .ForMember(d => d.PassButtonColor, MapPassButtonColor)
                .ForMember(d => d.FailButtonColor, MapFailButtonColor)
                .ForMember(d => d.LetButtonColor, MapLetButtonColor)
                .ForMember(d => d.DropdownTitle, opt => opt.MapFrom(s => s.Dropdown != null ? s.Dropdown.Title : string.Empty))
                .ForMember(d => d.DropdownLocalisationKey, opt => opt.MapFrom(s => s.Dropdown != null ? s.Dropdown.LocalisationKey : string.Empty))
                .ForMember(d => d.DropdownVisibility, opt => opt.MapFrom(s => s.Dropdown != null && s.Answered.Value && s.Dropdown.Visible && s.Passed.Value=="Fail"))
                .ForMember(d => d.DropdownOptions, MapDropdownOptions)
                .ForMember(d => d.DropdownVisibleOn, opt => opt.MapFrom(s => s.Dropdown != null ? s.Dropdown.VisibleOn : VisibleOn.None))
                .ForMember(d => d.DropdownValue, MapDropdownValue)
                .ForMember(d => d.DropdownSelectedIndex, opt => opt.MapFrom(s => s.Dropdown != null ? s.Dropdown.SelectedIndex : -1));

            // Registers SectionPresentationModel to SectionModel, the same pair as the earlier
            // SectionModel region.
            CreateMap<CheckList.SectionPresentationModel, CheckList.SectionModel>();
            #endregion

            #region Attachments

            // The icon is chosen by GetIcon from the whole attachment, not from a single member.
            // The circle colour comes from MapAttachmentCircleColor.
            CreateMap<Data.AttachmentModel, Attachments.AttachmentPresentationModel>()
                .ForMember(d => d.Icon, opt => opt.MapFrom(s => GetIcon(s)))
                .ForMember(d => d.CircleColor, MapAttachmentCircleColor);

            #endregion

            #region Price Enquiry
            // Price enquiry models copy in both directions by matching member names.
            CreateMap<PriceEnquiry.PriceEnquiryPresentationModel, PriceEnquiry.PriceEnquiryModel>();
            CreateMap<PriceEnquiry.PriceEnquiryModel, PriceEnquiry.PriceEnquiryPresentationModel>();
            #endregion

            #region Opportunity Calculator
            CreateMap<Opportunity.OpportunityCalculatorPresentationModel, Opportunity.OpportunityCalculatorItemModel>();
            // The item's Icon passes through GetIcon on the way to the presentation model. The
            // reverse direction copies Icon by name.
            CreateMap<Opportunity.OpportunityCalculatorItemModel, Opportunity.OpportunityCalculatorPresentationModel>()
                .ForMember(d => d.Icon, opt => opt.MapFrom(s => GetIcon(s.Icon)));
            CreateMap<Data.OpportunityCalculatorItemModel, Opportunity.OpportunityCalculatorItemModel>()
                .ForMember(d => d.Icon, opt => opt.MapFrom(s => GetIcon(s.Icon)));
            #endregion

            #region Purchase Report
            // The purchase report presentation model is paired with VolumeSoldModel in both
            // directions, by member names only.
            CreateMap<Report.PurchaseReportPresentationModel, Report.VolumeSoldModel>();
            CreateMap<Report.VolumeSoldModel, Report.PurchaseReportPresentationModel>();
            #endregion

            #region Actions
            // Action and agenda presentation pairs use name matching alone, in both directions.
            CreateMap<Action.ActionModel, Action.ActionPresentationModel>();
            CreateMap<Action.ActionPresentationModel, Action.ActionModel>();
            #endregion

            #region Agenda
            CreateMap<Agenda.AgendaItemPresentationModel, Agenda.AgendaModel>();

            CreateMap<Agenda.AgendaModel, Agenda.AgendaItemPresentationModel>();
            #endregion
            #endregion

            #region Model Mappings           
            #region ActionModel
            // From here on, each V3 data model is paired with its core model, and most pairs are
            // registered in both directions so a value can round-trip between storage and the app.
            CreateMap<Data.ActionModel, Action.ActionModel>();
            CreateMap<Action.ActionModel, Data.ActionModel>();
            #endregion

            #region ActivityModel
            // Activity data copies by name both ways.
            CreateMap<Data.ActivityModel, Activity.ActivityModel>();
            CreateMap<Activity.ActivityModel, Data.ActivityModel>();
            #endregion

            #region AgendaModel
            CreateMap<Data.AgendaModel, Agenda.AgendaModel>();
            CreateMap<Agenda.AgendaModel, Data.AgendaModel>();
            #endregion

            #region AppointmentModel
            // Turns an appointment into a new job that has not been started. Collections and
            // nested models are new empty instances, every status flag is false except
            // IsVisibleAfterSubmit, and JobId is 0.
            CreateMap<Appointments.AppointmentModel, Job.JobModel>()
                .ForMember(j => j.ActivityId, opt => opt.MapFrom(s => s.ActivityId))
                .ForMember(j => j.Agenda, opt => opt.MapFrom(s => new List<Agenda.AgendaModel>()))
                .ForMember(j => j.AppointmentDate, opt => opt.MapFrom(s => s.StartDate.Date))
                .ForMember(j => j.AppointmentId, opt => opt.MapFrom(s => s.AppointmentId))
                .ForMember(j => j.AppointmentTime, MapAppointmentTime)
                .ForMember(j => j.Customer, opt => opt.MapFrom(s => new Customer.CustomerModel()))
                .ForMember(j => j.DueDate, opt => opt.MapFrom(s => s.EndDate.Date))
                .ForMember(j => j.IsAttachmentDownloaded, opt => opt.MapFrom(s => false))
                .ForMember(j => j.IsComplete, opt => opt.MapFrom(s => false))
                .ForMember(j => j.IsSynced, opt => opt.MapFrom(s => false))
                .ForMember(j => j.IsOfflineComplete, opt => opt.MapFrom(s => false))
                .ForMember(j => j.IsVisibleAfterSubmit, opt => opt.MapFrom(s => true))
                .ForMember(j => j.JobId, opt => opt.MapFrom(s => 0))
                .ForMember(j => j.LastMeetingKeyPointsModel, opt => opt.MapFrom(s => new MeetingKeypoints.KeyPoints()))
                .ForMember(j => j.NextAppointment, opt => opt.MapFrom(s => new Appointment.NextAppointmentModel()))
                .ForMember(j => j.NextVisit, opt => opt.MapFrom(s => new Visit.VisitModel()))
                .ForMember(j => j.OfflineAppointmentId, opt => opt.MapFrom(s => Guid.NewGuid()))
                .ForMember(j => j.ProfileData, opt => opt.MapFrom(s => new List<DynamicFieldModel>()))
                .ForMember(j => j.Sections, opt => opt.MapFrom(s => new List<CheckList.SectionModel>()))
                .ForMember(j => j.Type, opt => opt.MapFrom(s => s.Type))
                .ForMember(j => j.UserId, opt => opt.MapFrom(s => Int32.Parse(s.UserId)))
                .ForMember(j => j.Visit, opt => opt.MapFrom(s => new Visit.VisitModel()));
     
            #endregion

            #region BaseModel
            // Base model data copies both ways by matching member names.
            CreateMap<Data.BaseModel, BaseModel>();
            CreateMap<BaseModel, Data.BaseModel>();
            #endregion

            #region BrandDealershipModel
            // Brand and brand dealership models copy both ways by name.
            CreateMap<Data.BrandDealershipModel, Brand.BrandDealershipModel>();
            CreateMap<Brand.BrandDealershipModel, Data.BrandDealershipModel>();
            #endregion

            #region BrandModel
            CreateMap<Data.BrandModel, Brand.BrandModel>();
            CreateMap<Brand.BrandModel, Data.BrandModel>();
            #endregion

            #region JobModel
            // When a job is mapped, its nested sections, customer, agenda and similar members are
            // converted through their own pairs registered in this constructor.
            CreateMap<Data.JobModel, Job.JobModel>();
            CreateMap<Job.JobModel, Data.JobModel>();
            #endregion

            #region ClaimModel
            // Claim and section data copy both ways by name, which is what the job map relies on
            // for its nested members.
            CreateMap<Data.ClaimModel, CheckList.ClaimModel>();
            CreateMap<CheckList.ClaimModel, Data.ClaimModel>();
            #endregion

            #region SectionModel
            CreateMap<Data.SectionModel, CheckList.SectionModel>();
            CreateMap<CheckList.SectionModel, Data.SectionModel>();
            #endregion

            #region ClientConfiguration
            // Client configuration copies both ways by name.
            CreateMap<Data.ClientConfiguration, ClientService.ClientConfiguration>();
            CreateMap<ClientService.ClientConfiguration, Data.ClientConfiguration>();

            // Builds a data client configuration straight from a job. ProfileData is named
            // explicitly, and the other members are filled only where their names match.
            CreateMap<Job.JobModel, Data.ClientConfiguration>()
                .ForMember(dest => dest.ProfileData, opt => opt.MapFrom(src => src.ProfileData));
            #endregion

            #region SalesDataModel
            // Sales data copies both ways by name.
            CreateMap<Data.SalesDataModel, Report.SalesDataModel>();
            CreateMap<Report.SalesDataModel, Data.SalesDataModel>();
            #endregion

            #region CompanyModel
            CreateMap<Data.CompanyModel, Company.CompanyModel>();
            CreateMap<Company.CompanyModel, Data.CompanyModel>();

            // A dealer has no separate contact, so DealerName fills both CompanyName and
            // ContactName. The address and postcode members are matched explicitly across their
            // differing names.
            CreateMap<Dealer.DealerModel, Company.CompanyModel>()
                .ForMember(m => m.CompanyName, opt => opt.MapFrom(c => c.DealerName))
                .ForMember(m => m.ContactName, opt => opt.MapFrom(c => c.DealerName))
                .ForMember(m => m.Address1, opt => opt.MapFrom(c => c.AddressLine1))
                .ForMember(m => m.PostCode, opt => opt.MapFrom(c => c.Postcode));
            #endregion

            #region CustomerModel
            CreateMap<Data.CustomerModel, Customer.CustomerModel>();
            CreateMap<Customer.CustomerModel, Data.CustomerModel>();

            // Builds a customer from the create-job screen. The ids are read through
            // SelectedCustomer and SelectedDealer, and Details always starts as a new empty
            // CustomerDetailsModel.
            CreateMap<CreateJobViewModel, Customer.CustomerModel>()
                .ForMember(dest => dest.CompanyName, opt => opt.MapFrom(src => src.CustomerName))
                .ForMember(dest => dest.CustomerId, opt => opt.MapFrom(src => src.SelectedCustomer.CustomerId))
                .ForMember(dest => dest.DealershipId, opt => opt.MapFrom(src => src.SelectedDealer.DealerId))
                .ForMember(dest => dest.Details, opt => opt.MapFrom(src => new Customer.CustomerDetailsModel()));
            
            #endregion

            #region CustomerDetailsModel
            // Customer details and dealer data copy both ways by name.
            CreateMap<Data.CustomerDetailsModel, Customer.CustomerDetailsModel>();
            CreateMap<Customer.CustomerDetailsModel, Data.CustomerDetailsModel>();
            #endregion

            #region DealerModel
            CreateMap<Data.DealerModel, Dealer.DealerModel>();
            CreateMap<Dealer.DealerModel, Data.DealerModel>();
            #endregion

            #region DynamicFieldModel
            // Dynamic fields copy both ways by name between the data and core types.
            CreateMap<Data.DynamicFieldModel, DynamicFieldModel>();
            CreateMap<DynamicFieldModel, Data.DynamicFieldModel>();

            // Builds a data dynamic field from a raw JSON object, with Value produced by
            // MapDynamicFieldValue.
            CreateMap<JObject, Data.DynamicFieldModel>()
                .ForMember(dest => dest.Value, MapDynamicFieldValue);

            // Registers the same JObject source and destination pair again, this time producing
            // Value through RemapDynamicFieldValue.
            CreateMap<JObject, Data.DynamicFieldModel>()
                .ForMember(dest => dest.Value, RemapDynamicFieldValue);
            #endregion

            // Builds a data dynamic question from a raw JSON object. Because a JObject has no
            // typed members to match by name, every member here is filled by its own option
            // method.
            CreateMap<JObject, Data.DynamicQuestionModel>()
                .ForMember(dest => dest.Answered, MapDynamicAnswered)
                .ForMember(dest => dest.Comment, MapDynamicComment)
                .ForMember(dest => dest.CommentLabelLocalizationKey, MapDynamicCommentLabelLocalizationKey)
                .ForMember(dest => dest.FailButtonColor, MapDynamicFailButtonColor)
                .ForMember(dest => dest.FailButtonLocalizationKey, MapDynamicFailButtonLocalizationKey)
                .ForMember(dest => dest.PassButtonColor, MapDynamicPassButtonColor)
                .ForMember(dest => dest.PassButtonLocalizationkey, MapDynamicPassButtonLocalizationKey)
                .ForMember(dest => dest.LetButtonColor, MapDynamicLetButtonColor)
                .ForMember(dest => dest.LetButtonLocalizationKey, MapDynamicLetButtonLocalizationKey)
                .ForMember(dest => dest.Passed, MapDynamicPassed)
                .ForMember(dest => dest.QuestionText, MapDynamicQuestionText)
                .ForMember(dest => dest.QuestionLocalizationKey, MapDynamicQuestionLocalizationKey)
                .ForMember(dest => dest.ShowCommentBox, MapDynamicShowCommentBox)
                .ForMember(dest => dest.ShowLetButton, MapDynamicShowLetButton)
                .ForMember(dest => dest.ShowLetComment, MapDynamicShowLetComment);
            #region TranslationModel
            // Language, key point, next appointment and price enquiry data copy both ways by
            // matching member names.
            CreateMap<Data.LanguageModel, Translation.LanguageModel>();
            CreateMap<Translation.LanguageModel, Data.LanguageModel>();
            #endregion

            #region MeetingKeypointsModel
            CreateMap<Data.KeyPoints, Meeting.KeyPoints>();
            CreateMap<Meeting.KeyPoints, Data.KeyPoints>();
            #endregion

            #region NextAppointmentModel
            CreateMap<Data.NextAppointmentModel, Appointment.NextAppointmentModel>();
            CreateMap<Appointment.NextAppointmentModel, Data.NextAppointmentModel>();
            #endregion

            #region PriceEnquiryModel
            CreateMap<Data.PriceEnquiryModel, PriceEnquiry.PriceEnquiryModel>();
            CreateMap<PriceEnquiry.PriceEnquiryModel, Data.PriceEnquiryModel>();
            #endregion

            #region QuestionModel

            // Answered, Passed, Comments and the other validated fields go through option methods
            // rather than name matching. The plain values listed after them are copied explicitly.
            CreateMap<Data.QuestionModel, CheckList.QuestionModel>()
                .ForMember(d => d.Data, opt => opt.MapFrom(s => s.Data))
                .ForMember(d => d.Answered, MapAnswered)
                .ForMember(d => d.Passed, MapPassed)
                .ForMember(d => d.Comments, MapComments)
                .ForMember(d => d.ReasonForFailure, MapReasonForFailure)
                .ForMember(d => d.ActionPlan, MapActionPlan)
                .ForMember(d => d.AttachmentsCount, MapAttachmentsCount)
                .ForMember(d => d.Information, MapInformation)
                .ForMember(d => d.IsCompleted, opt => opt.MapFrom(s => s.IsCompleted))
                .ForMember(d => d.Name, opt => opt.MapFrom(s => s.Name))
                .ForMember(d => d.Number, opt => opt.MapFrom(s => s.Number))
                .ForMember(d => d.QuestionId, opt => opt.MapFrom(s => s.QuestionId))
                .ForMember(d => d.ShowLetButton, opt => opt.MapFrom(s => s.ShowLetButton))
                .ForMember(d => d.Dropdown, opt => opt.MapFrom(s => s.Dropdown))
                .ForMember(d => d.ShowLetComment, opt => opt.MapFrom(s => s.ShowLetComment))
                .ForMember(d => d.ShowInformationTextBox, opt => opt.MapFrom(s => s.ShowInformationTextBox))
                .ForMember(d => d.InformationTextBoxRequired, opt => opt.MapFrom(s => s.InformationTextBoxRequired));

            // The reverse direction relies on name matching only.
            CreateMap<CheckList.QuestionModel, Data.QuestionModel>();
            #endregion

            #region DropdownModel
            CreateMap<Data.DropdownConfigurationModel, DropdownConfigurationModel>();
            CreateMap<DropdownConfigurationModel, Data.DropdownConfigurationModel>();

            // Lets a validated dropdown value cross between the data and core configuration types.
            // Nested dropdown values need this pair.
            CreateMap<Validation.ValidatableObject<Data.DropdownConfigurationModel>, Validation.ValidatableObject<DropdownConfigurationModel>>();
            CreateMap<Validation.ValidatableObject<DropdownConfigurationModel>, Validation.ValidatableObject<Data.DropdownConfigurationModel>>();

            // Value is produced by a custom resolver in each direction. The remaining dropdown
            // members are matched by name.
            CreateMap<Data.DropdownModel, DropdownModel>()
                .ForMember(m => m.Value, opt => opt.MapFrom<DropdownModelResolver>());

            CreateMap<DropdownModel, Data.DropdownModel>()
                .ForMember(m => m.Value, opt => opt.MapFrom<AppDropdownModelResolver>());

            // The enum pair converts VisibleOn between the data and core namespaces.
            CreateMap<Data.VisibleOn, VisibleOn>();
            CreateMap<VisibleOn, Data.VisibleOn>();
            #endregion

            #region ResponsiblePartyModel
            // Responsible party, time range and validation rule data copy both ways by name.
            CreateMap<Data.ResponsiblePartyModel, Action.ResponsiblePartyModel>();
            CreateMap<Action.ResponsiblePartyModel, Data.ResponsiblePartyModel>();
            #endregion
         
            #region TimeRangeModel
            CreateMap<Data.TimeRangeModel, Common.TimeRangeModel>();
            CreateMap<Common.TimeRangeModel, Data.TimeRangeModel>();
            #endregion

            #region ValidationRule
            CreateMap<Data.ValidationRule, Validation.ValidationRule>();
            CreateMap<Validation.ValidationRule, Data.ValidationRule>();
            #endregion

            #region VisitModel
            // Visit, text configuration, user job and attachment file type data all copy both ways
            // by name.
            CreateMap<Data.VisitModel, Visit.VisitModel>();
            CreateMap<Visit.VisitModel, Data.VisitModel>();
            #endregion

            #region TextConfigurationModel
            CreateMap<Data.TextConfigurationModel, TextConfigurationModel>();
            CreateMap<TextConfigurationModel, Data.TextConfigurationModel>();
            #endregion

            #region UserJobModel
            CreateMap<Data.UserJobModel, Job.UserJobModel>();
            CreateMap<Job.UserJobModel, Data.UserJobModel>();
            #endregion

            #region AttachmentFileTypeModel
            CreateMap<Data.AttachmentFileTypeModel, Attachments.AttachmentFileTypeModel>();
            CreateMap<Attachments.AttachmentFileTypeModel, Data.AttachmentFileTypeModel>();
            #endregion

            #region OpportunityCalculatorItemModel
            // In these two maps, the lambda named s is the destination and d is the source.
            // Inbound, Icon passes through GetIcon. Outbound, it is written back as its ToString
            // text.
            CreateMap<Data.OpportunityCalculatorItemModel, Opportunity.OpportunityCalculatorItemModel>()
                .ForMember(s => s.Icon, opt => opt.MapFrom(d => GetIcon(d.Icon)));

            CreateMap<Opportunity.OpportunityCalculatorItemModel, Data.OpportunityCalculatorItemModel>()
                .ForMember(s => s.Icon, opt => opt.MapFrom(d => d.Icon.ToString()));
            #endregion

            #region OpportunityCalculatorModel
            // The calculator model copies both ways by name, with its items converted through the
            // item pair above.
            CreateMap<Data.OpportunityCalculatorModel, Opportunity.OpportunityCalculatorModel>();
            CreateMap<Opportunity.OpportunityCalculatorModel, Data.OpportunityCalculatorModel>();
            #endregion
            #endregion
        }
    }
}
