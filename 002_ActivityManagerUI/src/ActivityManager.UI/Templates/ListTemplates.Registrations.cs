/*
 * Registers each list's DataTemplate in this dictionary under the key pages look it up by; each
 * template builds a new cell per item through its factory method or loader.
 */
using Xamarin.Forms;

namespace ActivityManager.UI.Templates
{
    /// <summary>The list templates, under the keys the pages use.</summary>
    public partial class ListTemplates
    {
        private void InitializeComponent()
        {
            Add("NotesListTemplate", new DataTemplate(CreateNoteCell));
            Add("MenuTemplate", new DataTemplate(CreateIconRowCell));
            Add("JobsListTemplate", new DataTemplate(CreateAppointmentCell));
            Add("NotificationsListTemplate", new DataTemplate(CreateNotificationTextCell));
            Add("JobDetailsAgendaTemplate", new DataTemplate(CreateJobDetailsAgendaCell));
            Add("SectionsListTemplate", new DataTemplate(LoadSectionDataTemplate));
            Add("ClaimsListTemplate", new DataTemplate(CreateClaimCell));
            Add("QuestionsListTemplate", new DataTemplate(() => new QuestionItemTemplate().LoadDataTemplate()));
            Add("SummaryQuestionContentTemplate", new DataTemplate(LoadQuestionView));
            Add("AgendaItemsListTemplate", new DataTemplate(new AgendaItemTemplateLoader().LoadDataTemplate));
            Add("PriceEnquiryListTemplate", new DataTemplate(LoadProductListItemTemplate));
            Add("ActionsListTemplate", new DataTemplate(LoadActivityItemTemplate));
            Add("AttachmentsListTemplate", new DataTemplate(new FileItemTemplate { root = this }.LoadDataTemplate));
        }

        private sealed partial class OpportunityCalculatorItemTemplate
        {
            internal object[] parentValues;
            internal ListTemplates root;
        }

        private sealed partial class QuestionAnswerTemplate
        {
            internal object[] parentValues;
            internal ListTemplates root;
        }

        /// <summary>A question of an opened summary section: its compliance row.</summary>
        private object LoadQuestionItemView() => LoadComplianceRowTemplate();

        /// <summary>An agenda item of the job details page: its title and text.</summary>
        private static object CreateJobDetailsAgendaCell()
        {
            // The bound item needs Title and Text properties; a missing one leaves that line
            // empty.
            var cell = new TextCell();
            cell.SetBinding(TextCell.TextProperty, "Title");
            cell.SetBinding(TextCell.DetailProperty, "Text");
            return cell;
        }
    }
}
