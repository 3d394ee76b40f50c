/*
 * End-to-end tests of creating a job from the task list: a valid job for a retailer or a customer,
 * and the date and time checks of the form. AtTheNewTask logs in, waits for the list, opens the
 * create page and picks the activity and retailer, then returns the harness for the test to
 * dispose. Pick asserts the picker offered the item and lets the UI settle, so later assertions
 * see the pick's effect. A new job is found in the device store by a JobId of 0 and on the server
 * by its offline appointment id.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ActivityManager.Core.InternalServices.Shared;
using ActivityManager.Core.ViewModels;
using ActivityManager.Host;
using ActivityManager.UI.Views;
using ActivityManager.Server;
using Microsoft.Extensions.DependencyInjection;
using MvvmCross;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace ActivityManager.Tests
{
    public class CreateJobTests
    {
        static Page Detail => User.Detail;

        /// <summary>
        /// The activity defaults to the dealer visit. A customer visit passes its own activity and
        /// picks the customer afterwards.
        /// </summary>
        static async Task<AppHarness> AtTheNewTask(string activity = "A visit to a dealer")
        {
            var app = await AppHarness.Start();
            await User.LogIn("alice", "Passw0rd!");
            await User.Until(() => ((JobsViewModel)Detail.BindingContext).LoadView);
            await User.Tap("Plus");
            Assert.IsType<CreateJobView>(Detail);
            await Pick("Activity", activity);
            await Pick("Retailer", "Northside Motors");
            return app;
        }

        static async Task Pick(string field, string item)
        {
            Assert.True(Screen.Pick(field, item), $"nothing to pick: {field} = {item}");
            await Screen.Settle();
        }

        /// <summary>
        /// Tomorrow's UTC date in the yyyy-MM-dd form the date picker lists, so a picked date falls
        /// after today.
        /// </summary>
        static string Tomorrow => DateTime.UtcNow.Date.AddDays(1).ToString("yyyy-MM-dd");

        [Fact]
        public async Task AJobCreatedFromGoodInputIsStoredListedOnItsDayAndKeptThroughASync()
        {
            await using var app = await AtTheNewTask();
            await Pick("Date of visit", Tomorrow);
            await Pick("From", "10:00");
            await Pick("To", "11:00");
            await User.Tap("Save");
            Assert.IsType<JobsView>(Detail);

            // A job made on the device has no server id yet, so JobId 0 finds it; exactly one such
            // job must exist.
            var created = (await Mvx.IoCProvider.Resolve<ISharedVariables>().GetStoredJobs()).Single(j => j.JobId == 0);
            Assert.Equal(DateTime.UtcNow.Date.AddDays(1), created.AppointmentDate.Date);
            Assert.Equal("Northside Motors", created.Dealer.DealerName);
            // The job is listed on tomorrow's page, one step to the right.
            await User.Tap("AngleRight");
            Assert.Contains("Northside Motors | (AddressCard) | A visit to a dealer | (Clock) | 10:00 - 11:00", Screen.Render());

            // Sync pushes completed jobs only: the new one stays stored, with the day's list, until it is submitted.
            await User.Tap("Sync");
            await User.Until(() => !((JobsViewModel)Detail.BindingContext).IsSyncing);
            Assert.Contains(await Mvx.IoCProvider.Resolve<ISharedVariables>().GetStoredJobs(), j => j.OfflineAppointmentId == created.OfflineAppointmentId);

            // Submitted from its profile page (it has no profile fields to save), it is pushed under its offline id.
            await User.Until(() => ((JobsViewModel)Detail.BindingContext).LoadView);
            // After the sync the list may already show tomorrow, so step right only when the new
            // slot is missing.
            if (!Screen.Render().Contains("10:00 - 11:00"))
                await User.Tap("AngleRight");
            await User.Tap("10:00 - 11:00");
            await User.Tap("Play");
            await User.Tap("Submit");
            var jobs = app.Server.Services.GetRequiredService<ServerState>();
            // The server keeps jobs per user id. The test waits until the job shows up there under
            // its offline id, then asserts it.
            await User.Until(() => jobs.JobsOf(new JObject { ["UserId"] = 101 }).Any(j => (string)j["OfflineAppointmentId"] == created.OfflineAppointmentId.ToString()));
            Assert.Contains(jobs.JobsOf(new JObject { ["UserId"] = 101 }), j => (string)j["OfflineAppointmentId"] == created.OfflineAppointmentId.ToString());
        }

        [Fact]
        public async Task ACustomerVisitIsCreatedForThePickedCustomerAndListedWithItsActivity()
        {
            await using var app = await AtTheNewTask("A visit to a repairer");
            await Pick("Customer", "Fleet Partners");
            await Pick("Date of visit", Tomorrow);
            await Pick("From", "10:00");
            await Pick("To", "11:00");
            await User.Tap("Save");
            // The picked customer's id is stored on the job.
            Assert.Equal(302, (await Mvx.IoCProvider.Resolve<ISharedVariables>().GetStoredJobs()).Single(j => j.JobId == 0).Customer.CustomerId);
            await User.Tap("AngleRight");
            Assert.Contains("Fleet Partners | (AddressCard) | A visit to a repairer | (Clock) | 10:00 - 11:00", Screen.Render());
            // The seeded warranty job for tomorrow stays listed beside the new one.
            Assert.Contains("(AddressCard) | A warranty check | (Clock) | 14:00 - 15:00", Screen.Render());
        }

        [Fact]
        public async Task ADateBeforeTodayAStartBeforeNowAndAnEndNotAfterTheStartAreEachRefusedAndReset()
        {
            await using var app = await AtTheNewTask();
            var form = (CreateJobViewModel)Detail.BindingContext;

            // Yesterday's date is refused, and the form goes back to today.
            Assert.Contains(await User.Shown(() => Pick("Date of visit", DateTime.UtcNow.Date.AddDays(-1).ToString("yyyy-MM-dd"))), s => s.Contains("cannot be before today"));
            Assert.Equal(DateTime.UtcNow.Date, form.NewAppointmentDate);

            Assert.Contains(await User.Shown(() => Pick("From", "00:00")), s => s.Contains("cannot be before current moment"));
            // A 00:00 start today is refused and reset to the next whole hour: at 13:25 UTC the
            // expected start is 14:00.
            Assert.Equal(new TimeSpan(DateTime.UtcNow.Hour + 1, 0, 0), form.NewAppointmentTimeFrom);

            // The end check runs on tomorrow, where a 10:00 start is allowed. A 09:00 end is
            // refused, and the end is reset to a time after the start.
            await Pick("Date of visit", Tomorrow);
            await Pick("From", "10:00");
            Assert.Contains(await User.Shown(() => Pick("To", "09:00")), s => s.Contains("cannot be before the start time"));
            Assert.True(form.NewAppointmentTimeTo > form.NewAppointmentTimeFrom);
        }
    }
}
