/*
 * Tests the web sign-in and sign-out pages. AtTheWebLogin enters the test client's access id on
 * the landing login and expects the web login page. Web hands a callback payload to the current
 * web view and waits for the app to settle. The tests check that an unknown user is refused and no
 * login is stored, that a known user is stored and logged in, and that the sign-out callback leads
 * back to the web login.
 */
using System.IO;
using System.Threading.Tasks;
using ActivityManager.Core.ViewModels;
using ActivityManager.Host;
using ActivityManager.UI.Views;
using MvvmCross;
using MvvmCross.Navigation;
using Xunit;

namespace ActivityManager.Tests
{
    public class WebLoginTests
    {
        static async Task<AppHarness> AtTheWebLogin()
        {
            var app = await AppHarness.Start();
            await User.Tap("Login");
            await User.Type("Access ID", "WELTETIX-Demo-Test");
            await User.Tap("Submit");
            Assert.IsType<LoginWebView>(User.Page);
            return app;
        }

        static async Task Web(string data)
        {
            // Fails unless the screen's web view accepted the data.
            Assert.True(Screen.Web(data));
            await Screen.Settle();
        }

        [Fact]
        public async Task TheSignInPageCallbackLogsAKnownUserInAndRefusesAnUnknownOne()
        {
            await using var app = await AtTheWebLogin();

            Assert.Contains(await User.Shown(() => Web("nobody")), s => s.Contains("Invalid Credentials"));
            Assert.IsType<LoginWebView>(User.Page);
            // A refused login writes no StoredLogin.json.
            Assert.False(File.Exists(app.SystemFile("StoredLogin.json")));

            await Web("sam");
            Assert.IsType<MasterDetailView>(User.Page);
            // The stored login carries the user name from the callback.
            Assert.Contains("\"UserName\":\"sam\"", File.ReadAllText(app.SystemFile("StoredLogin.json")));
        }

        [Fact]
        public async Task TheSignOutPageCallbackReturnsToTheWebLogin()
        {
            await using var app = await AtTheWebLogin();
            await Web("sam");

            // The sign-out page is opened by navigating straight to its view model.
            await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<LogoutWebViewModel>();
            await Screen.Settle();
            Assert.IsType<LogoutWebView>(User.Page);
            // The rendered page shows the sign-out address.
            Assert.Contains("sso/logout.html", Screen.Render());

            await Web("signed-out");
            Assert.IsType<LoginWebView>(User.Page);
        }
    }
}
