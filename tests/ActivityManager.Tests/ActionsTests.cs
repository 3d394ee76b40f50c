using System.Linq;
using System.Threading.Tasks;
using ActivityManager.Host;
using ActivityManager.UI.Views;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ActivityManager.Tests
{
    public class ActionsTests
    {
        /// <summary>
        /// Leaves the app on the Actions page and returns only once the server copy holds exactly
        /// two actions, so callers can inspect it at once; it assumes the job starts with no
        /// actions.
        /// </summary>
        static async Task AddTwoActions(AppHarness app)
        {
            await User.OpenJob("Quick Fix Garage");
            await User.Menu("Actions");
            Assert.IsType<ActionsView>(User.Detail);
            foreach (var title in new[] { "Send the price list", "Book a training" })
            {
                await User.Tap("Plus");
                Assert.IsType<ActionsDetailsView>(User.Detail);
                await User.Type("Action", title);
                await User.Tap("Save");
            }
            await User.Until(() => ((JArray)app.ServerJob(5002)["LastMeetingKeyPointsModel"]["Actions"]).Count == 2);
        }

        [Fact]
        public async Task ActionsAddedAndEditedKeepTheirOwnIdsOnTheServer()
        {
            await using var app = await AppHarness.Start();
            await AddTwoActions(app);
            // The tap on an action opens a choice dialog, so the answer that picks editing must be
            // queued before the tap.
            User.Answer("Edit Action");
            await User.Tap("Title: Book a training");
            await User.Type("Action", "Book two trainings");
            await User.Tap("Save");

            await User.Until(() => ((JArray)app.ServerJob(5002)["LastMeetingKeyPointsModel"]["Actions"]).Any(a => (string)a["Title"] == "Book two trainings"));
            var actions = ((JArray)app.ServerJob(5002)["LastMeetingKeyPointsModel"]["Actions"]);
            Assert.Equal(new[] { "Send the price list", "Book two trainings" }, actions.Select(a => (string)a["Title"]));
            // Two titles with only one distinct ActionId fail here, so each action must keep its
            // own id through the edit.
            Assert.Equal(2, actions.Select(a => (string)a["ActionId"]).Distinct().Count());
        }

        [Fact]
        public async Task ClosingAndDeletingAnActionReachTheServer()
        {
            await using var app = await AppHarness.Start();
            await AddTwoActions(app);

            // Tapping the checkbox row closes the action on screen; the row shows it Closed with
            // the default due date, today plus seven days, in the current culture's short date
            // format.
            await User.Tap("[ ] Send the price list");
            Assert.Contains("Send the price list | Responsible Party: | Responsible Name: | Due Date: " + System.DateTime.Now.AddDays(7).ToString("d") + " | [ ] | Closed", Screen.Render());
            // The screen changes before the upload, so the server's StatusOpen flag is awaited
            // separately.
            await User.Until(() => ((JArray)app.ServerJob(5002)["LastMeetingKeyPointsModel"]["Actions"]).Any(a => (bool)a["StatusOpen"] == false));
            Assert.False((bool)((JArray)app.ServerJob(5002)["LastMeetingKeyPointsModel"]["Actions"]).Single(a => (string)a["Title"] == "Send the price list")["StatusOpen"]);

            // Queued before the tap so the dialog that opens for Book a training takes the delete
            // entry; the server then keeps only the closed action.
            User.Answer("Delete Action");
            await User.Tap("Title: Book a training");
            await User.Until(() => ((JArray)app.ServerJob(5002)["LastMeetingKeyPointsModel"]["Actions"]).Count == 1);
            Assert.Equal("Send the price list", (string)((JArray)app.ServerJob(5002)["LastMeetingKeyPointsModel"]["Actions"]).Single()["Title"]);
        }
    }
}
