/*
 * End-to-end tests of sending the app's logs, from the hidden logs screen before login and from My
 * Account after it. Each send is checked against the logs the test server has received, read
 * through State, and against the rendered screen text. AtTheLoginForm passes only the client step
 * and asserts that the login page shows.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ActivityManager.Core.InternalServices.Helpers;
using ActivityManager.Core.Models.Login;
using ActivityManager.Host;
using ActivityManager.Server;
using ActivityManager.UI.Views;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Xunit;

namespace ActivityManager.Tests
{
    public class LogsAndAccountTests
    {
        static ServerState State(AppHarness app) => app.Server.Services.GetRequiredService<ServerState>();

        static async Task AtTheLoginForm()
        {
            await User.Tap("Login");
            await User.Type("Access ID", "WELTETIX-Demo-Live");
            await User.Tap("Submit");
            Assert.IsType<LoginView>(User.Page);
        }

        [Fact]
        public async Task TheLogsScreenSendsTheLogsAndNothingLeavesTheAppWhileItIsForcedOffline()
        {
            await using var app = await AppHarness.Start();
            await AtTheLoginForm();
            // Answers in advance the prompt raised by three taps on the top bar, which opens the
            // logs screen.
            User.Answer("Logs");
            for (var i = 0; i < 3; i++)
                await User.Tap("TopBar");
            Assert.IsType<LogView>(User.Page);
            Assert.Contains("Downloaded Clients.json", Screen.Render());

            await User.Tap("FileUpload");
            // Exactly one log reaches the server, tagged with the client ID.
            var sent = Assert.Single(State(app).Logs);
            Assert.Equal("WELTETIX-Demo-Live", (string)sent["ClientId"]);

            // The signal button forces the app offline; an upload then sends nothing, and the
            // screen says why.
            await User.Tap("FullSignal");
            await User.Until(() => Screen.Render().Contains("[Offline]"));
            Assert.Contains("[Offline]", Screen.Render());
            await User.Tap("FileUpload");
            Assert.Single(State(app).Logs);
            Assert.Contains("SendLogs wasn't called as app is offline", Screen.Render());
            // Restores the static online setting for later tests.
            ApplicationSettings.DebugOnlineToggle = true;
        }

        [Fact]
        public async Task MyAccountSendsTheLogsAndShowsWhenTheyWereSent()
        {
            await using var app = await AppHarness.Start();
            await AtTheLoginForm();
            await User.Type("Username", "alice");
            await User.Type("Password", "Passw0rd!");
            await User.Tap("Login");
            await User.Menu("My Account");
            Assert.Contains("Alice Auditor (alice)", Screen.Render());
            // No logs have been sent yet, so the date reads N/A.
            Assert.Contains("Logs last sent: N/A", Screen.Render());

            await User.Tap("Send Logs");
            Assert.Single(State(app).Logs);
            var stored = JsonConvert.DeserializeObject<StoredLogin>(File.ReadAllText(app.SystemFile("StoredLogin.json")));
            // The shown date is the send time stored with the login, in dd MMM yy form.
            Assert.Contains($"Logs last sent: {stored.LogsSent:dd MMM yy}", Screen.Render());
        }
    }
}
