/*
 * Checks the notes and notifications pages against the in-process server. OnThePage starts the
 * harness, logs in and opens a menu entry, and Page reads the detail page's view model.
 * OnTheServer queries the server's ServerState for user id 101, so each UI action is verified by
 * what the server stored as well as by the screen.
 */
using System.Linq;
using System.Threading.Tasks;
using ActivityManager.Core.Constants;
using ActivityManager.Core.ViewModels;
using ActivityManager.Host;
using ActivityManager.Server;
using ActivityManager.UI.Views;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace ActivityManager.Tests
{
    public class NotesTests
    {
        static async Task<AppHarness> OnThePage(string entry)
        {
            var app = await AppHarness.Start();
            await User.LogIn("alice", "Passw0rd!");
            await User.Menu(entry);
            return app;
        }

        /// <summary>
        /// Resolves ServerState from the server's service provider and asks it for one named list
        /// filtered by UserId 101.
        /// </summary>
        static JArray OnTheServer(AppHarness app, string list) =>
            app.Server.Services.GetRequiredService<ServerState>().Of(list, new JObject { ["UserId"] = 101 });

        /// <summary>
        /// Valid only while the current page is a master-detail page whose detail is bound to T.
        /// </summary>
        static T Page<T>() => (T)((MasterDetailPage)User.Page).Detail.BindingContext;

        [Fact]
        public async Task NotesAreListedOpenRemindersFirstOverdueInRedAndAddedAndCompletedOnTheServer()
        {
            await using var app = await OnThePage("Notes");
            var notes = Page<NotesViewModel>();
            Assert.Equal(new[] { "Call Northside about the brake order", "Bring the new catalogue" }, notes.DisplayedNotes.Select(n => n.NoteText));
            // The first note is overdue and coloured AppSoftRed; the second is not.
            Assert.Equal(ColorConstants.AppSoftRed, notes.DisplayedNotes[0].IsDueColor);
            Assert.NotEqual(ColorConstants.AppSoftRed, notes.DisplayedNotes[1].IsDueColor);

            // Saving an empty note adds nothing, so both the list and the server keep their two
            // notes.
            await User.Tap("Plus");
            await User.Tap("Save");
            Assert.Equal(2, notes.DisplayedNotes.Count);
            Assert.Equal(2, OnTheServer(app, "Notes").Count);

            await User.Tap("Plus");
            await User.Type("Type your note here", "Call the dealer");
            // Toggle flips the switch and returns its new state, and true means the reminder is
            // on. The saved note then appears between the two seeded notes.
            Assert.True(Screen.Toggle("switch"));
            await User.Tap("Save");
            Assert.Equal(new[] { "Call Northside about the brake order", "Call the dealer", "Bring the new catalogue" }, notes.DisplayedNotes.Select(n => n.NoteText));
            Assert.Contains(OnTheServer(app, "Notes"), n => (string)n["NoteText"] == "Call the dealer" && (bool)n["HasReminder"]);

            // Tapping the note's checkbox label completes it: it leaves the displayed list, and
            // the server marks it IsCompleted.
            await User.Tap("[ ] Call the dealer");
            Assert.DoesNotContain(notes.DisplayedNotes, n => n.NoteText == "Call the dealer");
            Assert.True((bool)OnTheServer(app, "Notes").Single(n => (string)n["NoteText"] == "Call the dealer")["IsCompleted"]);
            // Eye shows completed notes too, so the note comes back with IsCompleted set.
            await User.Tap("Eye");
            Assert.Contains(notes.DisplayedNotes, n => n.NoteText == "Call the dealer" && n.IsCompleted);
        }

        [Fact]
        public async Task SelectingANotificationDismissesItOnTheServer()
        {
            await using var app = await OnThePage("Notifications");
            Assert.IsType<NotificationsView>(((MasterDetailPage)User.Page).Detail);
            // Selecting a notification removes it from the list, leaving one, and sets Read on the
            // server's copy.
            await User.Tap("Price list updated");
            Assert.Equal(new[] { "New audit checklist published" }, Page<NotificationsViewModel>().DisplayedNotifications.Select(n => n.NotificationText));
            Assert.True((bool)OnTheServer(app, "Notifications").Single(n => (string)n["NotificationText"] == "Price list updated")["Read"]);
        }
    }
}
