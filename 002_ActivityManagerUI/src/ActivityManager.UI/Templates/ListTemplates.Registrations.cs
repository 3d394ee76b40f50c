using Xamarin.Forms;
using Xamarin.Forms.Internals;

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
            Add("QuestionsListTemplate", new DataTemplate(() => new bp().LoadDataTemplate()));
            Add("SummaryQuestionContentTemplate", new DataTemplate(CreateSummaryQuestionContent));
        }

        /// <summary>The questions of an opened summary section, a compliance row each.</summary>
        private object CreateSummaryQuestionContent()
        {
            var questions = new StackLayout { StyleId = "QuestionView" };
            var nameScope = new NameScope();
            NameScope.SetNameScope(questions, nameScope);
            nameScope.RegisterName("QuestionView", questions);
            questions.SetBinding(BindableLayout.ItemsSourceProperty, "Questions");
            BindableLayout.SetItemTemplate(questions, new DataTemplate(LoadComplianceRowTemplate));
            return questions;
        }

        /// <summary>An agenda item of the job details page: its title and text.</summary>
        private static object CreateJobDetailsAgendaCell()
        {
            var cell = new TextCell();
            cell.SetBinding(TextCell.TextProperty, "Title");
            cell.SetBinding(TextCell.DetailProperty, "Text");
            return cell;
        }
    }
}
