/*
 * Tests the summary page of an audit job. AnswerTheWorkshop opens the job, passes the first
 * workshop question, moves on with AngleRight and fails the second, then opens Summary and waits
 * for its sections. The tests check the per-section counts, submitting once the rules are met, the
 * alert for an unanswered required question, and a warranty job's claims.
 */
using System.Linq;
using System.Threading.Tasks;
using ActivityManager.Core.InternalServices.Shared;
using ActivityManager.Core.ViewModels;
using ActivityManager.Host;
using ActivityManager.Server;
using ActivityManager.UI.Views;
using Microsoft.Extensions.DependencyInjection;
using MvvmCross;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ActivityManager.Tests
{
    public class SummaryTests
    {
        /// <summary>
        /// Valid only while the detail page is bound to a SummaryViewModel.
        /// </summary>
        static SummaryViewModel Summary => (SummaryViewModel)User.Detail.BindingContext;

        static async Task AnswerTheWorkshop()
        {
            await User.OpenJob("Northside Motors");
            await User.Menu("Checklist");
            await User.Tap("Workshop");
            await User.Tap("Is the workshop clean?");
            await User.Tap("Pass");
            await User.Tap("AngleRight");
            await User.Tap("Fail");
            await User.Menu("Summary");
            Assert.IsType<SummaryView>(User.Detail);
            await User.Until(() => Summary.DisplayedSummary.Sections != null);
            if (Summary.DisplayedSummary.Sections == null)
            {
                // in a long run the page now and then misses its first filling: it is opened again
                await User.Menu("Summary");
                await User.Until(() => Summary.DisplayedSummary.Sections != null);
            }
        }

        [Fact]
        public async Task TheSummaryCountsEachSectionsAnsweredAndPassedQuestionsAndTheirTotal()
        {
            await using var app = await AppHarness.Start();
            await AnswerTheWorkshop();

            // Each row reads name, answered out of total, and pass percentage.
            var rows = Summary.DisplayedSummary.Sections.Select(x => $"{x.Name} {x.QuestionsComplete} {x.PercentComplete}").ToList();
            // Workshop has 2 of 2 answered with one pass, so 50%; Stock has none; the total is 3
            // questions with 2 answered and 1 passed, and 1/3 shows as 33%.
            Assert.Equal(new[] { "Workshop 2/2 50%", "Stock 0/1 0%", "Total 2/3 33%" }, rows);
            // Tapping a section row opens its questions.
            await User.Tap("Workshop");
            Assert.Contains("Are the tools calibrated?", Screen.Render());
        }

        [Fact]
        public async Task SubmittingAJobWhoseRulesAreMetQueuesItPushesItAndReturnsToTheTasks()
        {
            await using var app = await AppHarness.Start();
            await AnswerTheWorkshop();

            Assert.Contains(await User.Shown(() => User.Tap("Submit")), s => s.Contains("Task submitted"));
            Assert.IsType<JobsView>(User.Detail);
            await User.Until(() => ((JobsViewModel)User.Detail.BindingContext).LoadView);
            // A submitted job leaves the task list.
            Assert.DoesNotContain("Northside Motors", Screen.Render());
            // Reads job 5001 for user 101 straight from ServerState: it is complete, and its
            // second workshop question is stored as Fail.
            var server = app.Server.Services.GetRequiredService<ServerState>().JobsOf(new JObject { ["UserId"] = 101 }).Single(j => (int)j["JobId"] == 5001);
            Assert.True((bool)server["IsComplete"]);
            Assert.Equal("Fail", (string)server["Sections"][0]["Questions"][1]["Passed"]);
        }

        [Fact]
        public async Task SubmittingWithAnUnansweredRequiredQuestionAlertsAndSubmitsNothing()
        {
            await using var app = await AppHarness.Start();
            await User.OpenJob("Northside Motors");
            await User.Menu("Summary");

            // With nothing answered, Submit stops with an alert naming question 1, stays on the
            // summary and queues no pending job.
            Assert.Contains(await User.Shown(() => User.Tap("Submit")), s => s.Contains("Question 1 needs an answer"));
            Assert.IsType<SummaryView>(User.Detail);
            Assert.Empty(await Mvx.IoCProvider.Resolve<ISharedVariables>().GetStoredPendingJobs());
        }

        [Fact]
        public async Task AWarrantyJobsSummaryShowsEachClaim()
        {
            await using var app = await AppHarness.Start();
            // The warranty job is found by its time slot on tomorrow's list.
            await User.OpenJob("14:00 - 15:00", tomorrow: true);
            await User.Menu("Summary");
            await User.Until(() => Summary.DisplayedSummary.Claims != null);
            Assert.Equal("WC-1001", Summary.DisplayedSummary.Claims.Single().ClaimNumber);
            Assert.Contains("WC-1001", Screen.Render());
        }
    }
}
