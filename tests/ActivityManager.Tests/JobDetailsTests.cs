/*
 * End-to-end tests of opening a job: its details and agenda, the profile page of an activity job,
 * the details page of an audit job, and the checks made when a profile is submitted. Saves are
 * checked on the server's copy of the job, which the test waits for, and on the job stored on the
 * device. After a job is started, the side menu offers the pages that fit its type.
 */
using System.Linq;
using System.Threading.Tasks;
using ActivityManager.Core.InternalServices.Shared;
using ActivityManager.Core.ViewModels;
using ActivityManager.Host;
using ActivityManager.UI.Views;
using ActivityManager.UI.Views.GlobalMenu;
using MvvmCross;
using Xunit;

namespace ActivityManager.Tests
{
    public class JobDetailsTests
    {
        [Fact]
        public async Task TappingAJobShowsItsDetailsWithItsAgenda()
        {
            await using var app = await AppHarness.Start();
            // With start false the job is only tapped, so its details page shows rather than its
            // profile.
            await User.OpenJob("Quick Fix Garage", start: false);
            Assert.IsType<JobDetailsView>(User.Detail);
            Assert.Contains("11:30 - 12:30", Screen.Render());
            Assert.Contains("- Sales review", Screen.Render());
        }

        [Fact]
        public async Task StartingAnActivityJobOpensItsProfileWhoseSaveReachesTheServer()
        {
            await using var app = await AppHarness.Start();
            await User.OpenJob("Quick Fix Garage");
            Assert.IsType<ProfileView>(User.Detail);

            await User.Type("Vehicles repaired a month", "35");
            await User.Tap("Save");
            // The vehicle count is the first profile entry of job 5002; the test waits for the
            // server to hold it.
            await User.Until(() => (string)app.ServerJob(5002)["ProfileData"][0]["Value"] == "35");
            Assert.Equal("35", (string)app.ServerJob(5002)["ProfileData"][0]["Value"]);
            var stored = await Mvx.IoCProvider.Resolve<ISharedVariables>().GetJobById("5002");
            Assert.Equal("35", (string)stored.ProfileData[0].Value);
            // Opening the menu shows the agenda entry offered to a started activity job.
            Assert.True(Screen.Menu());
            Assert.Contains("| Agenda", Screen.Render());
        }

        [Fact]
        public async Task StartingAnAuditJobOpensItsDetailsAndOneWithoutProfileDataSaysSo()
        {
            await using var app = await AppHarness.Start();
            await User.OpenJob("Northside Motors");
            Assert.IsType<AuditDetailsView>(User.Detail);
            Assert.Contains("- Dealer | entry: [Northside Motors]", Screen.Render());
            await User.Type("Date", "10/12/2026");
            await User.Tap("Save");
            // The date is the audit job's second profile entry.
            await User.Until(() => (string)app.ServerJob(5001)["ProfileData"][1]["Value"] == "10/12/2026");
            Assert.Equal("10/12/2026", (string)app.ServerJob(5001)["ProfileData"][1]["Value"]);
            Assert.True(Screen.Menu());
            Assert.Contains("| Checklist", Screen.Render());

            // Tomorrow's 14:00 - 15:00 job has no profile data, so its details page reports that
            // instead of showing fields.
            await User.Tap("Tasks");
            await User.Tap("AngleRight");
            await User.Tap("14:00 - 15:00");
            await User.Tap("Play");
            await User.Until(() => ((AuditDetailsViewModel)User.Detail.BindingContext).NoDetailsAvalable);
            Assert.True(((AuditDetailsViewModel)User.Detail.BindingContext).NoDetailsAvalable);
        }

        [Fact]
        public async Task SubmittingAProfileWithAnEmptyOrNonNumericRequiredFieldShowsItsMessageAndSubmitsNothing()
        {
            await using var app = await AppHarness.Start();
            await User.OpenJob("Quick Fix Garage");

            // An empty value fails the required check, and a non-numeric one fails the number
            // check. Both keep the profile page open.
            await User.Type("Vehicles repaired a month", "");
            Assert.Contains(await User.Shown(() => User.Tap("Submit")), s => s.Contains("Vehicles repaired a month is required"));
            await User.Type("Vehicles repaired a month", "many");
            Assert.Contains(await User.Shown(() => User.Tap("Submit")), s => s.Contains("Vehicles repaired a month needs to be numerical"));
            Assert.IsType<ProfileView>(User.Detail);
            // Neither refused submit places the job in the pending queue.
            Assert.Empty(await Mvx.IoCProvider.Resolve<ISharedVariables>().GetStoredPendingJobs());
        }
    }
}
