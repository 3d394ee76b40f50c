/*
 * Drives the app through the shared harness and the User and Screen helpers to check the
 * master-detail menus. LoggedIn starts a harness and logs in, and Menu reads the menu view model
 * from the master page's binding context. ActivityMenu switches that menu to the per-job activity
 * entries by publishing a refresh message through the messenger. Each harness is disposed with
 * await using, so the two logins in the first test run on two separate harness instances, one
 * after the other.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ActivityManager.Core.Models.Login;
using ActivityManager.Core.Models.MenuItems;
using ActivityManager.Core.ViewModels;
using ActivityManager.Host;
using ActivityManager.UI.Views;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xunit;

namespace ActivityManager.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Fails at once unless the login ends on the master-detail page, so callers can cast
        /// User.Page to a MasterDetailPage afterwards.
        /// </summary>
        static async Task<AppHarness> LoggedIn(string user, string password)
        {
            var app = await AppHarness.Start();
            await User.LogIn(user, password);
            Assert.IsType<MasterDetailView>(User.Page);
            return app;
        }

        /// <summary>
        /// Valid only after a successful login; the cast throws if the current page is not a
        /// master-detail page.
        /// </summary>
        static MenuViewModel Menu => (MenuViewModel)((MasterDetailPage)User.Page).Master.BindingContext;

        static async Task<string[]> ActivityMenu()
        {
            // Asks the menu to rebuild itself for the activity option; Settle waits for the
            // rebuilt items before they are read.
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new RefreshMenuItems(Menu) { SelectedMenu = MenuOptions.ActivityManager });
            await Screen.Settle();
            return Menu.MenuItems.Select(m => m.ViewModel).ToArray();
        }

        /// <summary>
        /// The expected global menu, compared by each item's target view model name; Assert.Equal
        /// checks order as well as content.
        /// </summary>
        static readonly string[] GlobalTargets = { "JobsViewModel", "SubmittedViewModel", "NotesViewModel", "NotificationsViewModel", "AccountViewModel", "LoginViewModel" };

        [Fact]
        public async Task TheGlobalMenuIsTheSameForEveryUserAndTheActivityMenuShowsGatedEntriesOnlyToTheirRoles()
        {
            await using (var app = await LoggedIn("alice", "Passw0rd!"))
            {
                Assert.Equal(GlobalTargets, Menu.MenuItems.Select(m => m.ViewModel));
                await User.Menu("Tasks");
                Assert.IsType<JobsView>(((MasterDetailPage)User.Page).Detail);
                // The role-gated entries are checked by membership only, while the last entry is
                // pinned to the jobs view model as the way back.
                var entries = await ActivityMenu();
                Assert.Contains("PriceEnquiryViewModel", entries);
                Assert.Contains("PurchaseReportViewModel", entries);
                Assert.Equal("JobsViewModel", entries.Last());
            }
            await using (var app = await LoggedIn("bob", "Secret#22"))
            {
                Assert.Equal(GlobalTargets, Menu.MenuItems.Select(m => m.ViewModel));
                // The second user gets exactly these six entries in this order, so neither gated
                // entry seen for the first user is among them.
                Assert.Equal(new[] { "ProfileViewModel", "AgendaViewModel", "ActionsViewModel", "NextAppointmentViewModel", "AttachmentsViewModel", "JobsViewModel" }, await ActivityMenu());
            }
        }

        [Fact]
        public async Task TodaysJobsShowOnceTheLoginEndsAndAJobsMenuLeadsBackToThem()
        {
            await using var app = await LoggedIn("alice", "Passw0rd!");
            // Render returns the screen as text; the job titles must be there straight after
            // login, with no menu step.
            var screen = Screen.Render();
            Assert.Contains("A dealer audit", screen);
            Assert.Contains("A visit to a dealer", screen);
            // Opening a job and pressing Play leaves the task list, so the Tasks entry must
            // navigate back to JobsView.
            await User.Tap("A visit to a dealer");
            await User.Tap("Play");
            await User.Menu("Tasks");
            Assert.IsType<JobsView>(User.Detail);
        }

        [Fact]
        public async Task LogOutClearsTheTokenKeepsTheClientAndReachesTheLoginFormAgainAfterARestart()
        {
            await using var app = await LoggedIn("alice", "Passw0rd!");
            await User.Menu("Log Out");
            Assert.IsType<LoginView>(User.Page);
            // After logout the token is emptied but the client id stays, which is what lets a
            // restart go straight to the login form.
            var stored = JsonConvert.DeserializeObject<StoredLogin>(File.ReadAllText(app.SystemFile("StoredLogin.json")));
            Assert.True(string.IsNullOrEmpty(stored.AccessToken));
            Assert.Equal("WELTETIX-Demo-Live", stored.CurrentClientId);

            // A fresh Setup is initialised and started again over the same stored files, and it
            // must land on LoginView.
            var restart = new Setup();
            restart.Initialize();
            await restart.StartAsync();
            await Screen.Settle();
            Assert.IsType<LoginView>(User.Page);
        }
    }
}
