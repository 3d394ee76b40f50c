/*
 * Covers the Agenda and Next Visit pages of Quick Fix Garage (job 5002), whose compulsory agenda
 * item is Sales review. Agenda items are added, edited and deleted and checked both in the view
 * model's list and in the stored Jobs object. An agenda item's actions are checked on the server
 * under Agenda[0]. A next appointment is booked, reopened and checked against bad times and past
 * dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ActivityManager.Core.InternalServices.Storage;
using ActivityManager.Core.Models.Job;
using ActivityManager.Core.ViewModels;
using ActivityManager.Host;
using ActivityManager.UI.Views;
using MvvmCross;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ActivityManager.Tests
{
    public class AgendaTests
    {
        /// <summary>
        /// Reads the titles from the page's view model, not the rendered screen, so it works only
        /// while the detail page is the Agenda page.
        /// </summary>
        static string[] Agenda => ((AgendaViewModel)User.Detail.BindingContext).DisplayedAgendaItemsList.Select(x => x.Title).ToArray();

        /// <summary>
        /// SpecialDates is loaded in the background, so it is awaited before booking is switched
        /// on; the assert fails when Screen.Toggle returns false.
        /// </summary>
        static async Task<NextAppointmentViewModel> BookTheNextVisit()
        {
            await User.OpenJob("Quick Fix Garage");
            await User.Menu("Next Visit");
            var next = (NextAppointmentViewModel)User.Detail.BindingContext;
            await User.Until(() => next.SpecialDates != null);
            Assert.True(Screen.Toggle("BookingSwitch"));
            return next;
        }

        /// <summary>
        /// Returns only the dialogs shown during the pick and the settle after it, so a validation
        /// message raised by that pick can be asserted.
        /// </summary>
        static Task<string[]> Pick(string field, string item) => User.Shown(() =>
        {
            Assert.True(Screen.Pick(field, item));
            return Screen.Settle();
        });

        [Fact]
        public async Task AnAddedAgendaItemIsEditedAndDeletedWhileTheCompulsoryOneCannotBeDeleted()
        {
            await using var app = await AppHarness.Start();
            await User.OpenJob("Quick Fix Garage");
            await User.Menu("Agenda");
            await User.Tap("Plus");
            Assert.IsType<AgendaDetailsView>(User.Detail);
            await User.Type("Title", "Stock check");
            await User.Tap("Save");
            // The new item is listed after the existing Sales review.
            Assert.Equal(new[] { "Sales review", "Stock check" }, Agenda);

            User.Answer("Edit Agenda Item");
            await User.Tap("Stock check");
            await User.Type("Title", "Stock count");
            await User.Tap("Save");
            Assert.Equal(new[] { "Sales review", "Stock count" }, Agenda);

            // The dialog for the compulsory Sales review is checked to offer viewing its actions
            // and editing, and the final list shows it was not deleted.
            User.Answer("Delete agenda item");
            Assert.Contains(await User.Shown(() => User.Tap("Sales review")), s => s.Contains("View actions for this agenda item | Edit Agenda Item ->"));
            User.Answer("Delete agenda item");
            await User.Tap("Stock count");
            Assert.Equal(new[] { "Sales review" }, Agenda);
            // Checks that the deletion also reached local storage, in the Jobs object read back
            // through IFileSystemService, not only the screen.
            var stored = await Mvx.IoCProvider.Resolve<IFileSystemService>().RetrieveObject<List<JobModel>>("Jobs");
            Assert.Equal(new[] { "Sales review" }, stored.Single(j => j.JobId == 5002).Agenda.Select(x => x.Title));
        }

        [Fact]
        public async Task AnAgendaItemsActionsOpenInAgendaModeAndReachTheServer()
        {
            await using var app = await AppHarness.Start();
            await User.OpenJob("Quick Fix Garage");
            await User.Menu("Agenda");
            // With this answer, tapping an agenda item opens its actions instead of editing the
            // item.
            User.Answer("View actions for this agenda item");
            await User.Tap("Sales review");
            Assert.IsType<ActionsView>(User.Detail);
            foreach (var title in new[] { "Share the sales figures", "Agree the targets" })
            {
                await User.Tap("Plus");
                await User.Type("Action", title);
                await User.Tap("Save");
            }
            // Actions added from an agenda item are expected under the server job's first agenda
            // entry, not under LastMeetingKeyPointsModel.
            JToken Actions() => app.ServerJob(5002)["Agenda"][0]["Actions"];
            await User.Until(() => Actions().Count() == 2);
            Assert.Equal(new[] { "Share the sales figures", "Agree the targets" }, Actions().Select(a => (string)a["Title"]));

            User.Answer("Delete Action");
            await User.Tap("Title: Share the sales figures");
            User.Answer("Edit Action");
            await User.Tap("Title: Agree the targets");
            await User.Type("Action", "Agree the new targets");
            await User.Tap("Save");
            // SequenceEqual waits for both changes at once: the deletion leaves one action, and
            // the edit renames it.
            await User.Until(() => Actions().Select(a => (string)a["Title"]).SequenceEqual(new[] { "Agree the new targets" }));
            Assert.Equal("Agree the new targets", (string)Actions().Single()["Title"]);
        }

        [Fact]
        public async Task ABookedNextAppointmentIsSavedWithItsAgendaPoints()
        {
            await using var app = await AppHarness.Start();
            await BookTheNextVisit();
            // Five days ahead keeps the date clear of the past-date check; the picker takes the
            // date as yyyy-MM-dd.
            var date = DateTime.UtcNow.Date.AddDays(5);
            Assert.True(Screen.Pick("Date", date.ToString("yyyy-MM-dd")));
            // To is picked first, so the end is already 15:00 when From becomes 14:00 and the
            // start-before-end check passes.
            Assert.True(Screen.Pick("To", "15:00"));
            Assert.True(Screen.Pick("From", "14:00"));
            await User.Tap("Plus");
            await User.Type("Agenda point", "Follow up on filters");
            await User.Tap("Add");
            await User.Tap("Save");

            // NextAppointment is a JSON object only once the booking is uploaded; the
            // null-conditional covers the property being absent.
            await User.Until(() => app.ServerJob(5002)["NextAppointment"]?.Type == JTokenType.Object);
            var next = app.ServerJob(5002)["NextAppointment"];
            Assert.Equal(date, ((DateTime)next["Date"]).Date);
            // StartTime is stored as a TimeSpan string, so a 14:00 pick reads back as 14:00:00.
            Assert.Equal("14:00:00", (string)next["StartTime"]);
            Assert.Equal("Follow up on filters", (string)next["Agenda"].Single());

            // Opened again, it shows the saved times as they are.
            await User.Menu("Agenda");
            // Leaving through Agenda and coming back reloads the page, and no start-time
            // validation dialog may appear for the saved times.
            Assert.DoesNotContain(await User.Shown(() => User.Menu("Next Visit")), s => s.Contains("Start time"));
            var reopened = (NextAppointmentViewModel)User.Detail.BindingContext;
            await User.Until(() => reopened.SpecialDates != null);
            Assert.Equal((new TimeSpan(14, 0, 0), new TimeSpan(15, 0, 0)), (reopened.AppointmentTimeFrom, reopened.AppointmentTimeTo));
        }

        [Fact]
        public async Task ANextAppointmentEndingBeforeItStartsOrInThePastIsRefused()
        {
            await using var app = await AppHarness.Start();
            var next = await BookTheNextVisit();
            // A From of 11:00 is refused with this message and From keeps its 9:00 value.
            Assert.Contains(await Pick("From", "11:00"), s => s.Contains("Start time cannot be less or equal to the end time"));
            Assert.Equal(new TimeSpan(9, 0, 0), next.AppointmentTimeFrom);

            await Pick("From", "10:00");
            // After From is set to 10:00, Save shows the same message.
            Assert.Contains(await User.Shown(() => User.Tap("Save")), s => s.Contains("Start time cannot be less or equal to the end time"));
            // Yesterday's date is refused and SelectedDate stays on today; as nothing was saved,
            // the job's NextAppointment is still null.
            Assert.Contains(await Pick("Date", DateTime.UtcNow.Date.AddDays(-1).ToString("yyyy-MM-dd")), s => s.Contains("Appointment date cannot be in the past"));
            Assert.Equal(DateTime.UtcNow.Date, next.SelectedDate.Date);
            Assert.Null(next.SelectedJob.NextAppointment);
        }
    }
}
