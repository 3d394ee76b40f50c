/*
 * Tests the Submitted page. SubmitTheAuditJob answers the audit job's required question and
 * submits it from the summary with the online toggle set as asked. It then waits for the task list
 * and the Submitted list and returns that list's single job. DebugOnlineToggle is static, so it is
 * set back to true in finally to keep later tests online.
 */
using System.Linq;
using System.Threading.Tasks;
using ActivityManager.Core.InternalServices.Helpers;
using ActivityManager.Core.InternalServices.Shared;
using ActivityManager.Core.Models.Job;
using ActivityManager.Core.ViewModels;
using ActivityManager.Host;
using MvvmCross;
using Xamarin.Forms;
using Xunit;

namespace ActivityManager.Tests
{
    public class SubmittedTests
    {
        /// <summary>
        /// Valid only while the detail page is bound to a SubmittedViewModel.
        /// </summary>
        static SubmittedViewModel Submitted => (SubmittedViewModel)User.Detail.BindingContext;

        /// <summary>Answers the audit job's required question, submits it from its summary (offline when asked) and opens Submitted.</summary>
        static async Task<JobListModel> SubmitTheAuditJob(bool offline = false)
        {
            await User.OpenJob("Northside Motors");
            await User.Menu("Checklist");
            await User.Tap("Workshop");
            await User.Tap("Is the workshop clean?");
            await User.Tap("Pass");
            await User.Menu("Summary");
            // False makes the submit behave as offline, so the job stays queued on the device.
            ApplicationSettings.DebugOnlineToggle = !offline;
            await User.Tap("Submit");
            // Submit returns to the task list; waiting on its LoadView makes sure the submit
            // finished before Submitted is opened.
            await User.Until(() => ((JobsViewModel)User.Detail.BindingContext).LoadView);
            await User.Menu("Submitted");
            await User.Until(() => Submitted.LoadView);
            // Single throws unless exactly one job is listed.
            return Submitted.DisplayedJobs.Single();
        }

        [Fact]
        public async Task ASubmittedJobIsListedOnTheDeviceOnlyWhileOfflineAndOnTheServerOnceSynced()
        {
            await using var app = await AppHarness.Start();
            try
            {
                // Orange marks a job held only on the device, and the server still has it
                // incomplete.
                Assert.Equal(Color.Orange, (await SubmitTheAuditJob(offline: true)).JobState);
                Assert.False((bool)app.ServerJob(5001)["IsComplete"]);
            }
            finally
            {
                ApplicationSettings.DebugOnlineToggle = true;
            }
            // With the toggle back online, Sync pushes the queued job; green on the page and
            // IsComplete on the server confirm it.
            await User.Tap("Sync");
            await User.Until(() => !Submitted.IsSyncing && Submitted.DisplayedJobs.Single().JobState == Color.Green);
            Assert.Equal(Color.Green, Submitted.DisplayedJobs.Single().JobState);
            Assert.True((bool)app.ServerJob(5001)["IsComplete"]);
        }

        [Fact]
        public async Task ResubmittingAJobPushesItToTheServerAgain()
        {
            await using var app = await AppHarness.Start();
            await SubmitTheAuditJob();
            // The server records when the job was pushed, and resubmitting must leave a strictly
            // later time.
            var pushed = (System.DateTime)app.ServerJob(5001)["Pushed"];

            await User.Tap("Northside Motors");
            // Shown collects the messages the tap displays.
            Assert.Contains(await User.Shown(() => User.Tap("ReSubmit")), s => s.Contains("Task re-submitted"));
            await User.Until(() => (System.DateTime)app.ServerJob(5001)["Pushed"] > pushed);
            Assert.True((System.DateTime)app.ServerJob(5001)["Pushed"] > pushed);
        }

        [Fact]
        public async Task DeletingAJobAsksFirstAndOnYesRemovesItFromTheListAndTheDevice()
        {
            await using var app = await AppHarness.Start();
            await SubmitTheAuditJob();
            var shared = Mvx.IoCProvider.Resolve<ISharedVariables>();

            await User.Tap("Northside Motors");
            // The queued No declines the confirmation, so the job stays both in the list and in
            // storage.
            User.Answer("No");
            await User.Tap("Delete");
            Assert.Single(Submitted.DisplayedJobs);
            Assert.NotNull(await shared.GetJobById("5001"));

            // This time the job must leave the list and the device's stored jobs, after the
            // removal message.
            Assert.Contains(await User.Shown(() => User.Tap("Delete")), s => s.Contains("Task removed from device"));
            await User.Until(() => Submitted.LoadView && Submitted.DisplayedJobs.Count == 0);
            Assert.Empty(Submitted.DisplayedJobs);
            Assert.Null(await shared.GetJobById("5001"));
        }
    }
}
