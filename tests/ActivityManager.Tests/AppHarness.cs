using System;
using System.IO;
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
        public WebApplication Server { get; private set; }
        public Setup Setup { get; private set; }
        public string DataFolder { get; private set; }

        public static async Task<WebApplication> StartServer()
        {
            var server = BackendServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            ApplicationSettings.ClientsUrl = BackendServer.Address(server) + "/api/v3/client/getall";
            return server;
        }

        public static async Task<AppHarness> Start()
        {
            var harness = new AppHarness { DataFolder = TestData.UseFreshFolder() };
            harness.Server = await StartServer();
            harness.Setup = new Setup();
            harness.Setup.Initialize();
            await harness.Setup.StartAsync();
            await Screen.Settle();
            return harness;
        }

        public string SystemFile(string name) => Path.Combine(DataFolder, "files", "System", name);

        public async ValueTask DisposeAsync() => await Server.StopAsync();
    }
}
