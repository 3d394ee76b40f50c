using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ActivityManager.Core.InternalServices.Helpers;
using ActivityManager.Host;
using ActivityManager.Server;
using Microsoft.AspNetCore.Builder;

namespace ActivityManager.Tests
{
    /// <summary>The server stand-in on a free loopback port and the app started through the host's Setup, with its own data folder.</summary>
    sealed class AppHarness : IAsyncDisposable
    {
        /// <summary>
        /// Used by Start, which fills the properties one by one as each part comes up.
        /// </summary>
        AppHarness() { }

        public AppHarness(WebApplication server, Setup setup, string dataFolder)
        {
            Server = server;
            Setup = setup;
            DataFolder = dataFolder;
        }

        public WebApplication Server { get; private set; }
        public Setup Setup { get; private set; }
        public string DataFolder { get; private set; }

        public static async Task<WebApplication> StartServer()
        {
            // Port 0 lets the OS choose a free port; Address reads the one that was taken.
            var server = BackendServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            // Set before the app starts, so its client lookup goes to this server.
            ApplicationSettings.ClientsUrl = BackendServer.Address(server) + "/api/v3/client/getall";
            return server;
        }

        public static async Task<AppHarness> Start()
        {
            // The fresh folder is made before the app is set up, so nothing from an earlier test
            // is read.
            var harness = new AppHarness { DataFolder = TestData.UseFreshFolder() };
            harness.Server = await StartServer();
            harness.Setup = new Setup();
            harness.Setup.Initialize();
            await harness.Setup.StartAsync();
            await Screen.Settle();
            return harness;
        }

        /// <summary>The job as the server stand-in holds it for alice.</summary>
        public Newtonsoft.Json.Linq.JObject ServerJob(int jobId) => Microsoft.Extensions.DependencyInjection.ServiceProviderServiceExtensions.GetRequiredService<ServerState>(Server.Services)
            .JobsOf(new Newtonsoft.Json.Linq.JObject { ["UserId"] = 101 }).Single(j => (int)j["JobId"] == jobId);

        public string SystemFile(string name) => Path.Combine(DataFolder, "files", "System", name);

        /// <summary>Lets the app finish its background work (a sync, a save to the server) before the next test swaps the data folder.</summary>
        public async ValueTask DisposeAsync()
        {
            var shared = MvvmCross.Mvx.IoCProvider.Resolve<ActivityManager.Core.InternalServices.Shared.ISharedVariables>();
            // Polls every 200 ms for at most 20 s, then goes on even if a save is still running.
            for (var waited = 0; shared.IsServerSaving() && waited < 20000; waited += 200)
                await Task.Delay(200);
            // A longer quiet spell of 1500 ms lets queued work finish before the server stops.
            await Screen.Settle(quietMilliseconds: 1500);
            // The server stops last, so the app's final calls still reach it.
            await Server.StopAsync();
        }
    }
}

namespace ActivityManager.Tests
{
    using System.Linq;
    using Acr.UserDialogs;
    using Xamarin.Forms;
    using Xunit;

    /// <summary>The user's actions on the host's screen, each followed by the app settling.</summary>
    static class User
    {
        static ConsoleUserDialogs Dialogs => (ConsoleUserDialogs)UserDialogs.Instance;

        /// <summary>
        /// A failed tap fails the test, naming the text, instead of going on against the wrong
        /// page.
        /// </summary>
        public static async Task Tap(string text) { Assert.True(Screen.Tap(text), $"nothing to tap: {text}"); await Screen.Settle(); }
        public static async Task Type(string field, string text) { Assert.True(Screen.Type(field, text), $"no field {field}"); await Screen.Settle(); }
        /// <summary>
        /// The next dialog shown takes this answer, so call this before the action that opens the
        /// dialog.
        /// </summary>
        public static void Answer(string text) => Dialogs.QueueAnswer(text);

        /// <summary>Waits for what a page does in the background past the screen's quiet spells (the tasks page's loading and sync).</summary>
        public static async Task Until(Func<bool> done)
        {
            // Polls every 200 ms for at most 20 s and does not fail on timeout; callers assert
            // afterwards.
            for (var waited = 0; !done() && waited < 20000; waited += 200)
                await Task.Delay(200);
            await Screen.Settle();
        }

        /// <summary>From Landing: the client id of the live client, then the user's login.</summary>
        public static async Task LogIn(string user, string password)
        {
            await Tap("Login");
            await Type("Access ID", "WELTETIX-Demo-Live");
            await Tap("Submit");
            await Type("Username", user);
            await Type("Password", password);
            await Tap("Login");
        }

        /// <summary>Alice's tasks page once loaded (on tomorrow's date when asked), then the job's details, and with start its first page.</summary>
        public static async Task OpenJob(string job, bool start = true, bool tomorrow = false)
        {
            await LogIn("alice", "Passw0rd!");
            // LoadView turns true once the tasks page has loaded.
            await Until(() => ((ActivityManager.Core.ViewModels.JobsViewModel)Detail.BindingContext).LoadView);
            if (tomorrow)
                await Tap("AngleRight");
            await Tap(job);
            if (start)
                await Tap("Play");
        }

        /// <summary>Opens the menu and taps its entry.</summary>
        public static async Task Menu(string entry)
        {
            Assert.True(Screen.Menu());
            await Tap(entry);
        }

        public static Page Detail => ((MasterDetailPage)Page).Detail;

        /// <summary>The dialogs shown while the action ran.</summary>
        public static async Task<string[]> Shown(Func<Task> action)
        {
            var before = Dialogs.Shown.Count;
            await action();
            // Locked while copying, since background work may add dialogs meanwhile.
            lock (Dialogs.Shown)
                return Dialogs.Shown.Skip(before).ToArray();
        }

        public static Page Page => Application.Current.MainPage;
    }
}
