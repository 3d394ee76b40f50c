/*
 * Exercises the API service against the test server without the UI. It builds the service from
 * real dependencies, then calls in the order the code needs: download clients, choose the client
 * id, log in and store the login, and read notes and notifications. The jobs are read last, after
 * the client configuration is set. The server is stopped in finally, so a failed assertion does
 * not leave it running.
 */
using System.Linq;
using System.Threading.Tasks;
using ActivityManager.Core.API.APIService;
using ActivityManager.Core.Configuration;
using ActivityManager.Core.InternalServices.Archive;
using ActivityManager.Core.InternalServices.Helpers;
using ActivityManager.Core.InternalServices.Shared;
using ActivityManager.Core.InternalServices.Storage;
using AutoMapper;
using Xunit;

namespace ActivityManager.Tests
{
    public class ServerApiTests
    {
        [Fact]
        public async Task DownloadsClientsLogsInAndGetsJobsNotesAndNotifications()
        {
            // A new temp data folder keeps stored clients and logins from other tests out of this
            // run.
            TestData.UseFreshFolder();
            // The device service comes through Xamarin.Forms DependencyService, so it is
            // registered before the API service is used.
            Xamarin.Forms.DependencyService.Register<ActivityManager.Core.InternalServices.DeviceService.IDeviceService, ActivityManager.Host.DeviceService>();
            var server = await AppHarness.StartServer();
            try
            {
                var files = new FileSystemService();
                var shared = new SharedVariables(files);
                var mapper = new MapperConfiguration(cfg => cfg.AddProfile<AutoMapperProfile>()).CreateMapper();
                var api = new APIService(files, shared, new ArchiveService(files), mapper);

                await api.DownloadClients(true);
                // GetClient reads the chosen client, so the id is set after the download and
                // before that call.
                await shared.SetCurrentClientId("WELTETIX-Demo-Live");
                var client = await api.GetClient();
                Assert.Equal("WELTETIX", client.ClientName);

                // A wrong password comes back as a failed result carrying the OAuth invalid_grant
                // error instead of throwing.
                var wrong = await api.Login("alice", "wrong");
                Assert.False(wrong.Success);
                Assert.Equal("invalid_grant", wrong.ErrorMessage);

                var login = await api.Login("alice", "Passw0rd!");
                Assert.True(login.Success);
                // The login is stored before the role check and the data calls that follow.
                await api.StoreLogin(login);
                Assert.True(await api.HasRole("Menu_PurchaseReport"));

                var notes = await api.GetNotes(true);
                Assert.Equal(2, notes.Count);
                var notifications = await api.GetNotifications(true);
                Assert.Contains(notifications, n => n.NotificationText == "Price list updated");

                // The client configuration is put into the shared variables before the jobs are
                // requested.
                await shared.SetClientConfig(await api.GetClientConfiguration());
                var jobs = await api.GetAllJobs(true);
                // The ids are sorted before comparing, so the server's order does not matter.
                Assert.Equal(new[] { 5001, 5002, 5003 }, jobs.Select(j => j.JobId).OrderBy(id => id));
                Assert.Equal("Is the workshop clean?", jobs.Single(j => j.JobId == 5001).Sections[0].Questions[0].Name);
            }
            finally
            {
                await server.StopAsync();
            }
        }
    }
}
