using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;
using Xunit.Abstractions;

namespace ActivityManager.Tests
{
    public class ScratchTests
    {
        readonly ITestOutputHelper _out;
        public ScratchTests(ITestOutputHelper o) { _out = o; }

        [Fact]
        public async Task Scratch()
        {
            await using var app = await AppHarness.Start();
            await User.LogIn("alice", "Passw0rd!");
            Assert.True(Host.Screen.Menu());
            await User.Tap("Submitted");
            await Task.Delay(5000);
            var vm = (ActivityManager.Core.ViewModels.SubmittedViewModel)User.Detail.BindingContext;
            _out.WriteLine("loadview " + vm.LoadView);
            try { await (Task)vm.GetType().GetMethod("UpdateUi", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, new object[] { false }); }
            catch (Exception e) { _out.WriteLine(e.ToString()); }
            _out.WriteLine("loadview " + vm.LoadView + " " + vm.DisplayedJobs.Count);
            _out.WriteLine(Host.Screen.Render());
        }
    }
}
