/*
 * Registers, as the Android head's setup does, host versions of the localisation, device and
 * media-permission services before MvvmCross starts the app. Each object goes into both the
 * MvvmCross container and the Xamarin.Forms DependencyService, so code resolving through either
 * one gets the same instance. The device service compares against the store version that Program
 * sets from --store-version.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using ActivityManager.Core.InternalServices.DeviceService;
using ActivityManager.Core.InternalServices.Localization;
using MvvmCross.Forms.Platforms;
using MvvmCross.IoC;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ActivityManager.Host
{
    /// <summary>What the Android head registers: localisation, the device service and the media permission.</summary>
    public class Setup : MvxFormsSetup<Core.App, UI.App>
    {
        protected override void InitializeFirstChance(IMvxIoCProvider iocProvider)
        {
            var localize = new Localize();
            var device = new DeviceService();
            var permission = new ReadMediaImagesPermission();
            iocProvider.RegisterSingleton<ILocalize>(localize);
            iocProvider.RegisterSingleton<IDeviceService>(device);
            iocProvider.RegisterSingleton<IReadMediaImagesPermission>(permission);
            DependencyService.RegisterSingleton<ILocalize>(localize);
            DependencyService.RegisterSingleton<IDeviceService>(device);
            DependencyService.RegisterSingleton<IReadMediaImagesPermission>(permission);
        }
    }

    /// <summary>The phone's language: the culture the app sets.</summary>
    public class Localize : ILocalize
    {
        private CultureInfo _culture = new CultureInfo("en-GB");

        public CultureInfo GetCurrentCultureInfo() => _culture;

        public CultureInfo SetLocale(CultureInfo ci)
        {
            _culture = ci;
            // Only CurrentUICulture is set; CurrentCulture, which formats numbers and dates, is
            // left unchanged.
            CultureInfo.CurrentUICulture = ci;
            return ci;
        }
    }

    /// <summary>The device: the store's version is the installed one unless the host is told otherwise; files open in the host's viewer (printed).</summary>
    public class DeviceService : IDeviceService
    {
        public static string StoreVersion { get; set; }

        public string Version => VersionTracking.CurrentVersion;

        /// <summary>
        /// Prints the path and the byte count (zero for null data) instead of opening the file.
        /// </summary>
        public Task OpenFile(string path, byte[] data)
        {
            Console.WriteLine($"[open file] {path} ({data?.Length ?? 0} bytes)");
            return Task.CompletedTask;
        }

        /// <summary>
        /// Cleaning files and setting the app colour do nothing here.
        /// </summary>
        public Task CleanAndroidFiles() => Task.CompletedTask;

        public Task SetAppColor(bool reset) => Task.CompletedTask;

        public Task<byte[]> ResizeImage(byte[] imageData) => Task.FromResult(imageData);

        /// <summary>
        /// Installed 1.2.0 against store 1.3 gives false. With no store version, the installed
        /// version is compared with itself and gives true. Version throws on a string it cannot
        /// parse.
        /// </summary>
        public Task<bool> IsUsingLatestVersion() => Task.FromResult(new Version(Version) >= new Version(StoreVersion ?? Version));

        public Task<string> GetLatestVersionNumber() => Task.FromResult(StoreVersion ?? Version);

        public Task OpenAppInStore()
        {
            Console.WriteLine("[store] the app's store page");
            return Task.CompletedTask;
        }
    }

    public class ReadMediaImagesPermission : IReadMediaImagesPermission
    {
        /// <summary>
        /// Both calls answer Granted without asking.
        /// </summary>
        public Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);

        public Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);
    }
}
