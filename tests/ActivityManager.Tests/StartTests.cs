/*
 * Checks the landing page after start-up: the live client is selected, the downloaded clients are
 * written to Clients.json, and both buttons are on screen. It also checks that three taps on the
 * top bar open a hidden menu whose Sandbox mode choice switches to the test client.
 */
using System.IO;
using System.Threading.Tasks;
using ActivityManager.Core.ViewModels;
using ActivityManager.Host;
using ActivityManager.UI.Views;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xunit;

namespace ActivityManager.Tests
{
    public class StartTests
    {
        [Fact]
        public async Task StartShowsLandingWithTheLiveClientAndStoresTheClients()
        {
            await using var app = await AppHarness.Start();

            var page = Assert.IsType<LandingView>(Application.Current.MainPage);
            var viewModel = Assert.IsType<LandingViewModel>(page.ViewModel);
            Assert.Equal("WELTETIX-Demo-Live", viewModel.ClientId);
            Assert.True(File.Exists(app.SystemFile("Clients.json")));
            Assert.Contains("[Login]", Screen.Render());
            Assert.Contains("[Register]", Screen.Render());
        }

        [Fact]
        public async Task ThreeTapsOnTheTopBarOpenTheSecretMenuAndSandboxModeSwitchesClient()
        {
            await using var app = await AppHarness.Start();
            ((ConsoleUserDialogs)UserDialogs.Instance).QueueAnswer("Sandbox mode");

            // The answer was queued before the taps, so the dialog opened by the third tap takes
            // it at once.
            Screen.Tap("TopBar");
            Screen.Tap("TopBar");
            // After two taps the client is unchanged.
            Assert.Equal("WELTETIX-Demo-Live", ((LandingViewModel)((LandingView)Application.Current.MainPage).ViewModel).ClientId);
            Screen.Tap("TopBar");
            // Settle lets the client switch finish before the id is read.
            await Screen.Settle();

            Assert.Equal("WELTETIX-Demo-Test", ((LandingViewModel)((LandingView)Application.Current.MainPage).ViewModel).ClientId);
        }
    }
}
