/*
 * End-to-end tests of the audit checklist: answering a question, moving between questions and
 * sections, the checks made on submit, and a claim's own checklist on a warranty job. AtQuestion
 * walks from the seeded audit job down to one question of the Workshop section, asserting each
 * view on the way. Saved answers are checked both on the server's copy of the job and on the job
 * stored on the device through ISharedVariables.
 */
using System.Linq;
using System.Threading.Tasks;
using ActivityManager.Core.InternalServices.Shared;
using ActivityManager.Core.Models;
using ActivityManager.Core.ViewModels;
using ActivityManager.Host;
using ActivityManager.UI.Views;
using MvvmCross;
using Xunit;

namespace ActivityManager.Tests
{
    public class ChecklistTests
    {
        /// <summary>
        /// Needs a started harness. It asserts the view type after each tap, so the next tap lands
        /// on the expected page.
        /// </summary>
        static async Task AtQuestion(string question)
        {
            await User.OpenJob("Northside Motors");
            await User.Menu("Checklist");
            Assert.IsType<ChecklistView>(User.Detail);
            await User.Tap("Workshop");
            Assert.IsType<QuestionListView>(User.Detail);
            await User.Tap(question);
            Assert.IsType<QuestionView>(User.Detail);
        }

        [Fact]
        public async Task AFailedAnswerWithItsFieldsIsSavedOnTheDeviceAndOnTheServer()
        {
            await using var app = await AppHarness.Start();
            await AtQuestion("Is the workshop clean?");
            await User.Type("Odometer reading", "12000");
            await User.Tap("Fail");
            await User.Type("Reason for failure", "Oil on the floor");
            await User.Tap("Save");

            // Waits for the reason to reach the first question of the first section on the server,
            // then checks that question's other saved fields.
            await User.Until(() => (string)app.ServerJob(5001)["Sections"][0]["Questions"][0]["ReasonForFailure"] == "Oil on the floor");
            var server = app.ServerJob(5001)["Sections"][0]["Questions"][0];
            Assert.Equal("Fail", (string)server["Passed"]);
            // The odometer reading is the question's first data field, held as text.
            Assert.Equal("12000", (string)server["Data"][0]["Value"]);
            var stored = (await Mvx.IoCProvider.Resolve<ISharedVariables>().GetJobById("5001")).Sections[0].Questions[0];
            Assert.Equal("Fail", stored.Passed.Value);
            Assert.Equal("Oil on the floor", stored.ReasonForFailure.Value);
        }

        [Fact]
        public async Task NextFromASectionsLastQuestionOpensTheNextSectionAndBackReturns()
        {
            await using var app = await AppHarness.Start();
            await AtQuestion("Are the tools calibrated?");
            var question = (QuestionViewModel)User.Detail.BindingContext;
            // Stepping right from the last question of section 1 shows section 2's title and
            // selects its first question, 2.1. Stepping left goes back to 1.2, the last question
            // of section 1.
            Assert.Contains(await User.Shown(() => User.Tap("AngleRight")), s => s.Contains("2. Stock"));
            Assert.Equal("2.1", question.SelectedQuestion.Number);
            Assert.Contains(await User.Shown(() => User.Tap("AngleLeft")), s => s.Contains("1. Workshop"));
            Assert.Equal("1.2", question.SelectedQuestion.Number);
        }

        [Fact]
        public async Task AQuestionsRuleNeedsAnAnswerAndAFailNeedsItsReason()
        {
            await using var app = await AppHarness.Start();
            await AtQuestion("Is the workshop clean?");

            // An unanswered question is named by its number. After Fail, the answer rule is met,
            // but a reason becomes required.
            Assert.Contains(await User.Shown(() => User.Tap("Submit")), s => s.Contains("Question 1 needs an answer"));
            await User.Tap("Fail");
            var shown = await User.Shown(() => User.Tap("Submit"));
            Assert.Contains(shown, s => s.Contains("Question 1 needs a reason for failure"));
            Assert.DoesNotContain(shown, s => s.Contains("needs an answer"));
            await User.Type("Reason for failure", "Oil on the floor");
            await User.Tap("Save");
            // Once the reason is saved, the warning button's value is emptied, so no warning count
            // stays on the page.
            Assert.Equal(string.Empty, ((QuestionViewModel)User.Detail.BindingContext).ActionButtons.Single(b => b.Icon == FontAwesomeIcon.Warning).Value);
        }

        [Fact]
        public async Task AWarrantyJobsClaimOpensItsOwnChecklist()
        {
            await using var app = await AppHarness.Start();
            // The warranty job is the 14:00 - 15:00 slot on the next day's list.
            await User.OpenJob("14:00 - 15:00", tomorrow: true);
            await User.Menu("Claims");
            Assert.IsType<ClaimsView>(User.Detail);
            await User.Tap("WC-1001");
            Assert.IsType<ChecklistView>(User.Detail);
            await User.Tap("Claim checks");
            await User.Tap("Is the part returned?");
            await User.Tap("Pass");
            await User.Tap("Save");

            // Back on the claims page while the question page's save runs: the claim is listed and its answer kept.
            await User.Menu("Claims");
            Assert.Contains("WC-1001", Screen.Render());
            // The answer is kept on the claim's first section, not on the job's own sections.
            var stored = (await Mvx.IoCProvider.Resolve<ISharedVariables>().GetJobById("5003")).Claims[0].Sections[0].Questions[0];
            Assert.Equal("Pass", stored.Passed.Value);
        }
    }
}
