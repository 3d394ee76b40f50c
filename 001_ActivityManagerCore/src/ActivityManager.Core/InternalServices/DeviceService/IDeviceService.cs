/*
 * Gathers device-level work behind one interface: app version and store checks, opening a file
 * given its path and bytes, Android file cleanup, setting the app color and resizing images.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace ActivityManager.Core.InternalServices.DeviceService
{
    public interface IDeviceService
    {
        string Version { get; }
        #region File Viewer
        Task OpenFile(string path, byte[] data);
        #endregion
        Task CleanAndroidFiles();
        Task SetAppColor(bool reset);
        Task<byte[]> ResizeImage(byte[] imageData);
        Task<bool> IsUsingLatestVersion();
        Task<string> GetLatestVersionNumber();
        Task OpenAppInStore();
    }
}
