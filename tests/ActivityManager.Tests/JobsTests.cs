/*
 * End-to-end tests of the task list and its sync. AtTheTasks logs in and waits for the list; Tasks
 * reads the list's view model from the shell's detail page, and Listed gives the shown job ids in
 * order. The first test steps between days, then forces the app offline through
 * ApplicationSettings and restores it in a finally block, since the setting is static and would
 * carry into later tests. The second test queues completed jobs through ISharedVariables and
 * checks what a sync leaves on the server, in the device store and in the pending file.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ActivityManager.Core.InternalServices.Helpers;
using ActivityManager.Core.InternalServices.Shared;
using ActivityManager.Core.InternalServices.Storage;
using ActivityManager.Core.ViewModels;
using ActivityManager.Host;
using ActivityManager.Server;
using Microsoft.Extensions.DependencyInjection;
using MvvmCross;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace ActivityManager.Tests
{
    public class JobsTests
    {
        static async Task<AppHarness> AtTheTasks()
        {
            var app = await AppHarness.Start();
            await User.LogIn("alice", "Passw0rd!");
            await Loaded();
            return app;
        }

        static Task Loaded() => User.Until(() => Tasks.LoadView);

        /// <summary>
        /// Throws unless the shell is shown with the task list in its detail area.
        /// </summary>
        static JobsViewModel Tasks => (JobsViewModel)((MasterDetailPage)User.Page).Detail.BindingContext;

        static int[] Listed => Tasks.DisplayedJobs.Select(j => j.JobId).ToArray();

        [Fact]
        public async Task TodaysJobsComeFromTheServerTheArrowsStepToDaysWithJobsAndOfflineTheStoredListShows()
        {
            await using var app = await AtTheTasks();
            Assert.Equal(DateTime.UtcNow.Date, Tasks.SelectedDate.Date);
            // Today holds jobs 5001 and 5002 in that order; the next day holds only 5003.
            Assert.Equal(new[] { 5001, 5002 }, Listed);

            await User.Tap("AngleRight");
            Assert.Equal(DateTime.UtcNow.Date.AddDays(1), Tasks.SelectedDate.Date);
            Assert.Equal(new[] { 5003 }, Listed);
            await User.Tap("AngleLeft");
            Assert.Equal(new[] { 5001, 5002 }, Listed);

            ApplicationSettings.DebugOnlineToggle = false;
            try
            {
                Assert.True(Screen.Menu());
                // Offline, opening the tasks warns that the app is not online and still shows the
                // stored list.
                Assert.Contains(await User.Shown(() => User.Tap("Tasks")), s => s.Contains("not online"));
                Assert.Equal(new[] { 5001, 5002 }, Listed);
                await User.Tap("Sync");
                // A sync tapped while offline leaves no loading dialog open.
                Assert.False(((Acr.UserDialogs.ConsoleUserDialogs)Acr.UserDialogs.UserDialogs.Instance).IsLoading);
            }
            finally
            {
                ApplicationSettings.DebugOnlineToggle = true;
            }
        }

        [Fact]
        public async Task SyncPushesAPendingCompletedJobAndARefusedOneStaysPending()
        {
            await using var app = await AtTheTasks();
            var shared = Mvx.IoCProvider.Resolve<ISharedVariables>();
            var server = app.Server.Services.GetRequiredService<ServerState>();
            var user = new JObject { ["UserId"] = 101 };

            var job = (await shared.GetStoredJobs()).Single(j => j.JobId == 5001);
            job.IsComplete = true;
            await shared.AddToPendingQueue(job);
            (await shared.GetStoredJobs()).Single(j => j.JobId == 5003).Pushed = DateTime.UtcNow.AddDays(-20);
            await User.Tap("Sync");
            await User.Until(() => !Tasks.IsSyncing);
            Assert.DoesNotContain(await shared.GetStoredJobs(), j => j.JobId == 5003);
            // The queued job reaches the server as synced and leaves the pending queue.
            Assert.True((bool)server.JobsOf(user).Single(j => (int)j["JobId"] == 5001)["IsSynced"]);
            Assert.DoesNotContain(await shared.GetStoredPendingJobs(), j => j.JobId == 5001);

            var refused = (await shared.GetStoredJobs()).Single(j => j.JobId == 5002);
            refused.IsComplete = true;
            await shared.AddToPendingQueue(refused);
            var login = await shared.GetStoredLogin();
            // With the stored token replaced, the server refuses the push. Its copy stays
            // incomplete, and the local job stays pending and unsynced.
            login.AccessToken = "revoked";
            await shared.SetLoggedUser(login);
            await User.Tap("Sync");
            await User.Until(() => !Tasks.IsSyncing);
            Assert.False((bool)server.JobsOf(user).Single(j => (int)j["JobId"] == 5002)["IsComplete"]);
            Assert.Contains(await shared.GetStoredPendingJobs(), j => j.JobId == 5002 && !j.IsSynced);

            var files = Mvx.IoCProvider.Resolve<IFileSystemService>();
            // A new SharedVariables over the same file system appends to the queue already saved
            // in PendingSending, so the file lists 5002, then 5001.
            await new SharedVariables(files).AddToPendingQueue(job);
            Assert.Equal(new[] { 5002, 5001 }, (await files.RetrieveObject<System.Collections.Generic.List<ActivityManager.Core.Models.Job.JobModel>>("PendingSending")).Select(j => j.JobId));
        }
    }
}
