/*
 * Tests the purchase report page for a job whose customer has seeded sales. OpenTheReport
 * navigates from the job menu and waits until LoadingVisible is false, so figures are read only
 * after loading. The tests then check the derived totals, the round trip of the comment through
 * the server and back through the API service, and the empty state when the selected job has no
 * customer.
 */
using ActivityManager.Host;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ActivityManager.Core.API.APIService;
using ActivityManager.Core.InternalServices.Shared;
using ActivityManager.Core.ViewModels;
using ActivityManager.UI.Views;
using MvvmCross;
using Xamarin.Forms;
using Xunit;

namespace ActivityManager.Tests
{
    /// <summary>Seeded sales of Quick Fix Garage: brakes 900 (12 units) in November 2026, last invoiced on 27 November,
    /// and filters 300 (40 units) in October 2026.</summary>
    public class PurchaseReportTests
    {
        /// <summary>
        /// Expects a job to be open already; returns the view model once loading has finished.
        /// </summary>
        static async Task<PurchaseReportViewModel> OpenTheReport()
        {
            await User.Menu("Purchase Report");
            Assert.IsType<PurchaseReportView>(User.Detail);
            var report = (PurchaseReportViewModel)User.Detail.BindingContext;
            await User.Until(() => !report.LoadingVisible);
            return report;
        }

        [Fact]
        public async Task TheReportSumsTheSalesShowsNegativeDifferencesRedAndCountsUnitsPerProduct()
        {
            await using var app = await AppHarness.Start();
            await User.OpenJob("Quick Fix Garage");
            var report = await OpenTheReport();

            var now = DateTime.Now;
            // Year to date is 900 + 300 = 1200 only in the seeded year; in any other year those
            // sales fall outside it and the total is 0.
            Assert.Equal((now.Year == 2026 ? 900 + 300 : 0), report.PurchasesYTD);
            // Deltas are current minus prior, e.g. 1200 − 0 = 1200 for the year when the prior
            // year has no sales.
            Assert.Equal(report.PurchasesYTD - report.PurchasesPriorYTD, report.PurchasesYTDDelta);
            Assert.Equal(report.PurchasesCurrentMonth - report.PurchasesPriorMonth, report.PurchasesMonthDelta);
            // Comparing the two booleans checks both ways: the label is red exactly when the month
            // delta is negative.
            Assert.Equal(report.PurchasesMonthDelta < 0, report.PurchasesMonthDeltaLabelTextColor == Color.Red);
            // The elapsed days may include part of today, so a one-day window above the whole
            // elapsed time is allowed.
            Assert.InRange(report.ElapsedDaysLastInvoice, (now - new DateTime(2026, 11, 27)).TotalDays, (now - new DateTime(2026, 11, 27)).TotalDays + 1);
            var service = report.DisplayedPurchaseReportList.Single(x => x.Description == "Service");
            // Units per product are the sum of the four quarters, giving 12 and 40.
            Assert.Equal(new[] { "Brakes 12", "Filters 40" }, service.VolumeSoldList.Select(x => $"{x.Description} {x.Q1 + x.Q2 + x.Q3 + x.Q4}"));

            await User.Tap("Service");
            Assert.Contains("Brakes", Screen.Render());
        }

        [Fact]
        public async Task TheReportCommentIsSavedWithTheJobOnTheServer()
        {
            await using var app = await AppHarness.Start();
            await User.OpenJob("Quick Fix Garage");
            await OpenTheReport();
            await User.Type("Comments", "Asked for a quote on filters");
            await User.Tap("Save");
            // The comment is on the server's customer of job 5002 once the save has reached it.
            await User.Until(() => (string)app.ServerJob(5002)["Customer"]["PurchaseReportComment"] == "Asked for a quote on filters");
            Assert.Equal("Asked for a quote on filters", (string)app.ServerJob(5002)["Customer"]["PurchaseReportComment"]);
            // Downloading the job again through the API service shows that the comment comes back
            // into the client model.
            var downloaded = await ((APIService)Mvx.IoCProvider.Resolve<IAPIService>()).GetServerJobsById(new List<int> { 5002 });
            Assert.Equal("Asked for a quote on filters", downloaded.Single().Customer.PurchaseReportComment);
        }

        [Fact]
        public async Task AJobWithoutACustomerHasNoSalesToReport()
        {
            await using var app = await AppHarness.Start();
            await User.OpenJob("Quick Fix Garage");
            // Clearing the customer on the selected job before opening the report drives the page
            // into its no-sales state.
            Mvx.IoCProvider.Resolve<ISharedVariables>().GetSelectedJob().Customer = null;
            var report = await OpenTheReport();
            Assert.True(report.NoRollingSalesVisible);
            Assert.False(report.RollingSalesVisible);
        }
    }
}
