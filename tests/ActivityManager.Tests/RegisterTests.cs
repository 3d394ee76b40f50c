/*
 * Tests the registration form. Fill types every field in order and, when asked, turns on the terms
 * switch. The first test registers and then logs in with the new account. The second checks that
 * the broken rules show their messages and keep the user on RegisterView.
 */
using System.Linq;
using System.Threading.Tasks;
using ActivityManager.Host;
using ActivityManager.UI.Views;
using Xunit;

namespace ActivityManager.Tests
{
    public class RegisterTests
    {
        static async Task Fill(string email, string confirmEmail, string password, string confirmPassword, bool agree)
        {
            await User.Type("Forename", "Rita");
            await User.Type("Surname", "Reg");
            await User.Type("Email Address", email);
            await User.Type("Confirm Email Address", confirmEmail);
            await User.Type("Password", password);
            await User.Type("Confirm Password", confirmPassword);
            // Toggle returns the switch's new state, and true confirms it went from off to on.
            if (agree)
                Assert.True(Screen.Toggle("AgreeToTerms"));
        }

        [Fact]
        public async Task GoodInputRegistersAUserWhoCanThenLogIn()
        {
            await using var app = await AppHarness.Start();
            await User.Tap("Register");
            Assert.IsType<RegisterView>(User.Page);

            await Fill("rita@example.com", "rita@example.com", "Str0ng!Pass", "Str0ng!Pass", agree: true);
            // The typed form must survive a trip to the terms page and back; GoBack runs on the UI
            // thread through the presenter and must report that it went back.
            await User.Tap("Terms and Conditions");
            Assert.IsType<TermsWebView>(User.Page);
            Assert.True(Xamarin.Forms.UiThread.Invoke(app.Setup.Presenter.GoBack));
            await Screen.Settle();
            // This is the form's Register button, not the landing page's.
            await User.Tap("Register");
            Assert.IsType<RegisterSuccessView>(User.Page);

            await User.Tap("Continue to login");
            // The new account's email address is its user name for the normal login.
            await User.Type("Username", "rita@example.com");
            await User.Type("Password", "Str0ng!Pass");
            await User.Tap("Login");
            Assert.IsType<MasterDetailView>(User.Page);
        }

        [Fact]
        public async Task EachRuleStopsTheRegistrationWithItsMessage()
        {
            await using var app = await AppHarness.Start();
            await User.Tap("Register");

            // Submitting the empty form shows several required-field messages together, not only
            // the first.
            await User.Tap("Register");
            var screen = Screen.Render();
            Assert.Contains("A forename is required.", screen);
            Assert.Contains("An email address is required.", screen);
            Assert.Contains("You need to agree to the terms and conditions", screen);

            // Each pair of inputs breaks a rule, and the terms stay unaccepted, so all five
            // messages must appear at once.
            await Fill("not-an-email", "other@example.com", "weakpass", "weakpas", agree: false);
            await User.Tap("Register");
            screen = Screen.Render();
            Assert.Contains("Email address needs to be valid", screen);
            Assert.Contains("Confirmation email address needs to match email address", screen);
            Assert.Contains("Your password needs to be at least 8 characters long", screen);
            Assert.Contains("Confirmation password needs to match password", screen);
            Assert.Contains("You need to agree to the terms and conditions", screen);
            Assert.IsType<RegisterView>(User.Page);
        }
    }
}
