using System.Threading.Tasks;
using ActivityManager.Core.ViewModels;
using ActivityManager.Host;
using ActivityManager.UI.Views.GlobalMenu;
using Xamarin.Forms;
using Xunit;

namespace ActivityManager.Tests
{
    public class JobDetailsTests
    {
        [Fact]
        public async Task TappingAJobShowsItsDetailsWithItsAgenda()
        {
            await using var app = await AppHarness.Start();
            await User.LogIn("alice", "Passw0rd!");
            await User.Until(() => ((JobsViewModel)((MasterDetailPage)User.Page).Detail.BindingContext).LoadView);

            await User.Tap("Quick Fix Garage");
            Assert.IsType<JobDetailsView>(((MasterDetailPage)User.Page).Detail);
            Assert.Contains("11:30 - 12:30", Screen.Render());
            Assert.Contains("- Sales review", Screen.Render());
        }
    }
}
