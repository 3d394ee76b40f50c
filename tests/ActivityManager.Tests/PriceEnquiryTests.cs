/*
 * Tests price enquiries on a job against the server's copy of job 5002. Add opens the details
 * page, waits for its brand list to load, then types and saves. ServerEnquiries re-reads the job's
 * PriceEnquiries array on each call, so the tests poll it with User.Until while the save reaches
 * the server.
 */
using System.Linq;
using System.Threading.Tasks;
using ActivityManager.Core.ViewModels;
using ActivityManager.UI.Views;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ActivityManager.Tests
{
    public class PriceEnquiryTests
    {
        /// <summary>
        /// Fetched anew on every call; the cast fails if the job has no PriceEnquiries array.
        /// </summary>
        static JArray ServerEnquiries(AppHarness app) => (JArray)app.ServerJob(5002)["PriceEnquiries"];

        static async Task Add(string product, string quantity)
        {
            await User.Tap("Plus");
            Assert.IsType<PriceEnquiryDetailsView>(User.Detail);
            // Brands is null until the page has loaded it, hence the null-conditional; typing
            // waits for the list so it does not race the loading.
            await User.Until(() => ((PriceEnquiryDetailsViewModel)User.Detail.BindingContext).Brands?.Count > 0);
            await User.Type("Product Description", product);
            await User.Type("Quantity", quantity);
            await User.Tap("Save");
        }

        [Fact]
        public async Task AnEnquiryTakesTheDealersOnlyBrandAndIsSavedWithItsQuantity()
        {
            await using var app = await AppHarness.Start();
            await User.OpenJob("Quick Fix Garage");
            await User.Menu("Price Enquiry");
            await User.Tap("Plus");
            var details = (PriceEnquiryDetailsViewModel)User.Detail.BindingContext;
            // With one brand on offer, the page selects it by itself, and waiting on SelectedBrand
            // shows that.
            await User.Until(() => details.SelectedBrand != null);
            Assert.Equal(new[] { "Weltex" }, details.Brands.Select(b => b.Name));
            await User.Type("Product Description", "Brake pads");
            // A non-numeric quantity is still saved and reaches the server as 0.
            await User.Type("Quantity", "a few");
            await User.Tap("Save");

            await User.Until(() => ServerEnquiries(app).Count == 1);
            var enquiry = ServerEnquiries(app).Single();
            Assert.Equal("Weltex", (string)enquiry["Brand"]["Name"]);
            Assert.Equal(0, (int)enquiry["Quantity"]);
        }

        [Fact]
        public async Task EnquiriesAreEditedAndDeletedOnTheServer()
        {
            await using var app = await AppHarness.Start();
            await User.OpenJob("Quick Fix Garage");
            await User.Menu("Price Enquiry");
            await Add("Brake pads", "4");
            await Add("Oil filters", "10");
            await User.Until(() => ServerEnquiries(app).Count == 2);

            // Answer queues the choice for the action sheet that the next row tap shows, so it
            // must be set before the tap.
            User.Answer("Edit Price Enquiry");
            await User.Tap("Brake pads");
            await User.Type("Quantity", "6");
            await User.Tap("Save");
            await User.Until(() => ServerEnquiries(app).Any(e => (int)e["Quantity"] == 6));
            // The edit changed the first enquiry in place, so the order stays 6 then 10.
            Assert.Equal(new[] { 6, 10 }, ServerEnquiries(app).Select(e => (int)e["Quantity"]));

            // The same queued answer picks delete for the next tapped row.
            User.Answer("Delete Price Enquiry");
            await User.Tap("Oil filters");
            await User.Until(() => ServerEnquiries(app).Count == 1);
            Assert.Equal("Brake pads", (string)ServerEnquiries(app).Single()["ProductDescription"]);
        }
    }
}
