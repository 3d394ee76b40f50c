using System.Linq;
using System.Threading.Tasks;
using ActivityManager.Core.API.APIService;
using ActivityManager.Core.InternalServices.Archive;
using ActivityManager.Core.InternalServices.Helpers;
using ActivityManager.Core.InternalServices.Shared;
using ActivityManager.Core.InternalServices.Storage;
using ActivityManager.Server;
using Xunit;

namespace ActivityManager.Tests
{
    public class ServerApiTests
    {
        [Fact]
        public async Task DownloadsClientsLogsInAndGetsNotesAndNotifications()
        {
            TestData.UseFreshFolder();
            var server = BackendServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            try
            {
                ApplicationSettings.ClientsUrl = BackendServer.Address(server) + "/api/v3/client/getall";
                var files = new FileSystemService();
                var shared = new SharedVariables(files);
                var api = new APIService(files, shared, new ArchiveService(files), null);

                await api.DownloadClients(true);
                await shared.SetCurrentClientId("WELTETIX-Demo-Live");
                var client = await api.GetClient();
                Assert.Equal("WELTETIX", client.ClientName);

                var wrong = await api.Login("alice", "wrong");
                Assert.False(wrong.Success);
                Assert.Equal("invalid_grant", wrong.ErrorMessage);

                var login = await api.Login("alice", "Passw0rd!");
                Assert.True(login.Success);
                await api.StoreLogin(login);
                Assert.True(await api.HasRole("Menu_PurchaseReport"));

                var notes = await api.GetNotes(true);
                Assert.Equal(2, notes.Count);
                var notifications = await api.GetNotifications(true);
                Assert.Contains(notifications, n => n.NotificationText == "Price list updated");
            }
            finally
            {
                await server.StopAsync();
            }
        }
    }
}
