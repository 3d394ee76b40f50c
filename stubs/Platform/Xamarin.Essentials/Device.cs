// Stand-in for Xamarin.Essentials' device services: the device is an Android 13 phone, permissions
// are granted, the file picker returns a blank placeholder image, main-thread calls go to the UI thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string _name;
        DevicePlatform(string name) { _name = name; }
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public static DevicePlatform UWP { get; } = new DevicePlatform("UWP");
        public bool Equals(DevicePlatform other) => _name == other._name;
        public override bool Equals(object obj) => obj is DevicePlatform p && Equals(p);
        public override int GetHashCode() => _name?.GetHashCode() ?? 0;
        public static bool operator ==(DevicePlatform a, DevicePlatform b) => a.Equals(b);
        public static bool operator !=(DevicePlatform a, DevicePlatform b) => !a.Equals(b);
        public override string ToString() => _name;
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Always Android 13 with model "Host", unlike Xamarin.Essentials, which reports the real
        /// device.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static Version Version { get; } = new Version(13, 0);
        public static string VersionString => Version.ToString();
        public static string Model => "Host";
    }

    public static class VersionTracking
    {
        /// <summary>
        /// Records nothing here; Xamarin.Essentials keeps a version history.
        /// </summary>
        public static void Track() { }

        /// <summary>
        /// Read from this assembly, or "1.0.0" when it has no version; Xamarin.Essentials reads the
        /// app package.
        /// </summary>
        public static string CurrentVersion => typeof(VersionTracking).Assembly.GetName().Version?.ToString(3) ?? "1.0.0";
    }

    public static class MainThread
    {
        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask) => Xamarin.Forms.UiThread.InvokeAsync(funcTask);
        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => Xamarin.Forms.UiThread.InvokeAsync(funcTask);
        public static Task InvokeOnMainThreadAsync(Action action) => Xamarin.Forms.UiThread.InvokeAsync(() => { action(); return Task.CompletedTask; });
        public static void BeginInvokeOnMainThread(Action action) => Xamarin.Forms.UiThread.Enqueue(action);
    }

    public static class Permissions
    {
        public abstract class BasePermission
        {
            /// <summary>
            /// Always Granted without asking, unlike Xamarin.Essentials, which prompts the user.
            /// </summary>
            public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);
            public virtual Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);
        }

        public class Camera : BasePermission { }
        public class StorageRead : BasePermission { }
        public class StorageWrite : BasePermission { }
        public class Photos : BasePermission { }
    }

    public class FilePickerFileType
    {
        public FilePickerFileType(IDictionary<DevicePlatform, IEnumerable<string>> fileTypes) { Value = fileTypes; }
        public IDictionary<DevicePlatform, IEnumerable<string>> Value { get; }
    }

    public class PickOptions
    {
        public string PickerTitle { get; set; }
        public FilePickerFileType FileTypes { get; set; }
    }

    public class FileResult
    {
        public FileResult(string fullPath) { FullPath = fullPath; FileName = Path.GetFileName(fullPath); }
        public string FullPath { get; }
        public string FileName { get; set; }
        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public static class FilePicker
    {
        /// <summary>The file the next pick gives, when a test's own call sets it.</summary>
        public static string NextPick { get; set; }

        /// <summary>Picks the blank placeholder image, as a user picking a photo would (or the file a test set).</summary>
        public static Task<FileResult> PickAsync(PickOptions options = null)
        {
            var path = NextPick ?? Placeholder.NewImageFile();
            NextPick = null;
            return Task.FromResult(new FileResult(path));
        }
    }

    /// <summary>Opens a link (a phone number, a page) in the phone's app for it: here it prints the link.</summary>
    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            Console.WriteLine($"[open] {uri}");
            return Task.CompletedTask;
        }
    }

    /// <summary>A blank 1x1 PNG written to a new file, what the camera and gallery give here.</summary>
    public static class Placeholder
    {
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");

        public static string NewImageFile()
        {
            var path = Path.Combine(FileSystem.AppFolder("cache"), $"IMG_{DateTime.UtcNow:yyyyMMdd_HHmmss_fff}.png");
            File.WriteAllBytes(path, Png);
            return path;
        }
    }
}
