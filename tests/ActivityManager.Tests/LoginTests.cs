/*
 * End-to-end tests of the two-step login: the client step that checks an access ID, the login
 * form, and the automatic login on the next start. AtTheLoginForm passes the client step with a
 * known access ID and returns the harness on the login form. Outcomes are checked on the page
 * shown and on the files the app writes to its data folder: ClientConfig after a known client,
 * StoredLogin.json after a good login. Restart starts the app again on an existing data folder, so
 * a test can edit those files between starts and see how the next start reacts.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ActivityManager.Core.Models.Login;
using ActivityManager.Core.ViewModels;
using ActivityManager.Host;
using ActivityManager.UI.Views;
using Newtonsoft.Json;
using Xunit;

namespace ActivityManager.Tests
{
    public class LoginTests
    {
        static async Task<AppHarness> AtTheLoginForm()
        {
            var app = await AppHarness.Start();
            await User.Tap("Login");
            await User.Type("Access ID", "WELTETIX-Demo-Live");
            await User.Tap("Submit");
            return app;
        }

        [Fact]
        public async Task ClientStepChecksTheIdAndAKnownIdReachesTheLoginForm()
        {
            await using var app = await AppHarness.Start();
            await User.Tap("Login");
            Assert.IsType<ClientView>(User.Page);

            // An empty ID is refused with a prompt. An unknown ID is refused as invalid, and the
            // client page stays.
            Assert.Contains(await User.Shown(() => User.Tap("Submit")), s => s.Contains("Please enter a Client and try again"));
            await User.Type("Access ID", "NOT-A-CLIENT");
            Assert.Contains(await User.Shown(() => User.Tap("Submit")), s => s.Contains("Invalid Client"));
            Assert.IsType<ClientView>(User.Page);

            await User.Type("Access ID", "WELTETIX-Demo-Live");
            await User.Tap("Submit");
            var login = Assert.IsType<LoginView>(User.Page);
            Assert.IsType<LoginViewModel>(login.ViewModel);
            // A known client leaves its configuration in the data folder.
            Assert.True(File.Exists(app.SystemFile("ClientConfig")));
        }

        [Fact]
        public async Task LoginStoresTheLoginAndOpensTheShellAndAWrongPasswordDoesNot()
        {
            await using var app = await AtTheLoginForm();
            await User.Type("Username", "alice");
            await User.Type("Password", "wrong");
            Assert.Contains(await User.Shown(() => User.Tap("Login")), s => s.Contains("Invalid Credentials"));
            Assert.IsType<LoginView>(User.Page);
            // A refused login writes no stored login.
            Assert.False(File.Exists(app.SystemFile("StoredLogin.json")));

            await User.Type("Password", "Passw0rd!");
            await User.Tap("Login");
            Assert.IsType<MasterDetailView>(User.Page);
            var stored = JsonConvert.DeserializeObject<StoredLogin>(File.ReadAllText(app.SystemFile("StoredLogin.json")));
            Assert.Equal("alice", stored.UserName);
            Assert.False(string.IsNullOrEmpty(stored.AccessToken));
            Assert.Equal("WELTETIX-Demo-Live", stored.CurrentClientId);
            // The stored login keeps the user name, a token, the client and the user's roles.
            Assert.Contains("WELTETIX_Menu_PurchaseReport", stored.Roles);
        }

        [Fact]
        public async Task NextStartLogsInStraightAwayUnlessTheLoginHasExpired()
        {
            await using (var first = await AtTheLoginForm())
            {
                await User.Type("Username", "alice");
                await User.Type("Password", "Passw0rd!");
                await User.Tap("Login");
                // Points the following starts at the first run's data folder.
                Environment.SetEnvironmentVariable("ACTIVITYMANAGER_DATA", first.DataFolder);

                await using (var again = await Restart(first))
                    Assert.True(User.Page is MasterDetailView, User.Page?.GetType().Name + " " + string.Join("\n", ((Acr.UserDialogs.ConsoleUserDialogs)Acr.UserDialogs.UserDialogs.Instance).Shown));

                var path = first.SystemFile("StoredLogin.json");
                var stored = JsonConvert.DeserializeObject<StoredLogin>(File.ReadAllText(path));
                // A login date nine days back makes the stored login count as expired, so the next
                // start shows the login form.
                stored.LoggedInDate = DateTime.UtcNow.AddDays(-9);
                File.WriteAllText(path, JsonConvert.SerializeObject(stored));

                await using (var expired = await Restart(first))
                    Assert.IsType<LoginView>(User.Page);

                // With the login marked unsuccessful and the client configuration deleted, the
                // next start goes back to the client step.
                stored.Success = false;
                File.WriteAllText(path, JsonConvert.SerializeObject(stored));
                File.Delete(first.SystemFile("ClientConfig"));
                await using (var withoutConfiguration = await Restart(first))
                    Assert.IsType<ClientView>(User.Page);
            }
        }

        /// <summary>A new start of the app on the same data, against a new server stand-in.</summary>
        static async Task<AppHarness> Restart(AppHarness previous)
        {
            // Setup is initialized before it starts. Settle lets the first page appear before a
            // harness over the old data folder is returned.
            var server = await AppHarness.StartServer();
            var setup = new Setup();
            setup.Initialize();
            await setup.StartAsync();
            await Screen.Settle();
            return new AppHarness(server, setup, previous.DataFolder);
        }
    }
}
