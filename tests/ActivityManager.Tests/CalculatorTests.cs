/*
 * End-to-end tests of the two calculator pages of the seeded garage job, checking the figures
 * their view models derive from the seeded profile and rolling sales. Each test starts its own
 * AppHarness, opens the job through the menu, reads the page's view model through Page, and waits
 * for loading before asserting. Edits made on a page are checked on the view model and on the
 * server's copy of the job, which the test waits for.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ActivityManager.Core.InternalServices.Shared;
using ActivityManager.Core.ViewModels;
using ActivityManager.Host;
using ActivityManager.UI.Views;
using MvvmCross;
using Xunit;

namespace ActivityManager.Tests
{
    /// <summary>Seeded: 40 vehicles a month, average parts value 180, rolling sales of brakes 900/10100 and filters 300/3600
    /// (one month/twelve months), brakes on 12 % of vehicles at 150 a job, filters on 30 % at 40.</summary>
    public class CalculatorTests
    {
        /// <summary>
        /// Casts the binding context of the page in the detail area. A wrong view model type
        /// throws, so call it only after asserting which view is shown.
        /// </summary>
        static T Page<T>() => (T)User.Detail.BindingContext;

        [Fact]
        public async Task TheOpportunityCalculatorsFiguresFollowTheVehiclesAndTheServerKeepsTheirNumber()
        {
            await using var app = await AppHarness.Start();
            await User.OpenJob("Quick Fix Garage");
            await User.Menu("Calculator");
            Assert.IsType<OpportunityCalculatorView>(User.Detail);
            var calculator = Page<OpportunityCalculatorViewModel>();
            await User.Until(() => calculator.RollingSalesVisible);

            // With 40 vehicles and a parts value of 180, the potential is 40 × 180 = 7200. The
            // actual purchase is the one-month sales, 900 + 300 = 1200.
            Assert.Equal(7200, calculator.PurchasePerPotential);
            Assert.Equal(1200, calculator.PurchasePerActual);
            // Loyalty is the twelve-month sales, 10100 + 3600 = 13700, over a yearly potential of
            // 7200 × 12 = 86400, as a percentage to six places.
            Assert.Equal(13700.0 / 86400 * 100, calculator.OverallPurchaseLoyalty, 6);
            // Each line's percentage is its yearly sales over its yearly opportunity. Brakes: 480
            // vehicles × 12 % × 150 = 8640. Filters: 480 × 30 % × 40 = 5760.
            Assert.Equal(new[] { 10100.0 / 8640 * 100, 3600.0 / 5760 * 100 }, calculator.PresentationList.Select(x => x.Percentage), new RoundedComparer());

            Assert.True(Screen.Pick("Vehicles seen per month:", "50"));
            await User.Tap("Save");
            // At 50 vehicles the potential is 50 × 180 = 9000. Brakes need 600 × 12 % × 150 =
            // 10800, and filters need 600 × 30 % × 40 = 7200, so filters come to 3600 / 7200 = 50
            // %.
            Assert.Equal(9000, calculator.PurchasePerPotential);
            Assert.Equal(new[] { 10100.0 / 10800 * 100, 50.0 }, calculator.PresentationList.Select(x => x.Percentage), new RoundedComparer());
            // The first profile entry of server job 5002 is expected to take the new count; the
            // test waits for it before asserting.
            await User.Until(() => (string)app.ServerJob(5002)["ProfileData"][0]["Value"] == "50");
            Assert.Equal("50", (string)app.ServerJob(5002)["ProfileData"][0]["Value"]);
        }

        [Fact]
        public async Task TheSalesPenetrationCalculatorGivesConsumptionResidualAndLoyalty()
        {
            await using var app = await AppHarness.Start();
            await User.OpenJob("Quick Fix Garage");
            await User.Menu("Sales Calculator");
            Assert.IsType<SalesPenetrationCalculatorView>(User.Detail);
            var calculator = Page<SalesPenetrationCalculatorViewModel>();
            await User.Until(() => calculator.RollingSalesVisible);

            // 40 vehicles a month times twelve.
            Assert.Equal(480, calculator.AmountOfVehiclesPerYear);
            Assert.Equal(420 * 40 / 1.6, calculator.TotalOpportunityMonthly, 6);
            // Yearly is twelve times monthly: 10500 × 12 = 126000, the base of the residual and
            // loyalty below.
            Assert.Equal(420 * 40 / 1.6 * 12, calculator.TotalOpportunityYearly, 6);
            // 126000 − 13700 = 112300.
            Assert.Equal(126000 - 13700, calculator.ResidualOpportunity, 6);
            Assert.Equal(13700.0 / 126000 * 100, calculator.OverallPurchaseLoyalty, 6);

            var job = Mvx.IoCProvider.Resolve<ISharedVariables>().GetSelectedJob();
            // With the profile data emptied, Save is expected to add the vehicle count back as a
            // new entry holding the calculator's 40.
            job.ProfileData.Clear();
            await User.Tap("Save");
            Assert.Equal("40", job.ProfileData.Single(x => x.Id == "Profile.NumberOfVehiclesRepaired").Value);
        }

        [Fact]
        public async Task ACustomerWithoutRollingSalesGetsTheNoRollingSalesView()
        {
            await using var app = await AppHarness.Start();
            await User.OpenJob("Quick Fix Garage");
            // Removing the customer's rolling sales before the page opens leaves it nothing to
            // show.
            Mvx.IoCProvider.Resolve<ISharedVariables>().GetSelectedJob().Customer.RollingSales = null;
            await User.Menu("Calculator");
            var calculator = Page<OpportunityCalculatorViewModel>();
            await User.Until(() => !calculator.LoadingVisible);
            Assert.True(calculator.NoRollingSalesVisible);
            Assert.False(calculator.RollingSalesVisible);
        }

        /// <summary>
        /// Compares doubles within 1e-6 so computed percentages match the expected fractions
        /// despite rounding. The constant hash code leaves every decision to Equals.
        /// </summary>
        class RoundedComparer : System.Collections.Generic.IEqualityComparer<double>
        {
            public bool Equals(double x, double y) => Math.Abs(x - y) < 1e-6;
            public int GetHashCode(double obj) => 0;
        }
    }
}
