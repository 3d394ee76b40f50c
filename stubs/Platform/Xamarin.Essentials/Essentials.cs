// Stand-in for Xamarin.Essentials: the app data folder (ACTIVITYMANAGER_DATA when set), connectivity
// (connected unless a test switches it off, no network touched) and permission states.
using System;
using System.Collections.Generic;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        /// <summary>The app's own folder, as Android's /data/data/(package): ACTIVITYMANAGER_DATA when set.</summary>
        public static string AppFolder(string name)
        {
            var root = Environment.GetEnvironmentVariable("ACTIVITYMANAGER_DATA");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ActivityManager");
            var path = Path.Combine(root, name);
            Directory.CreateDirectory(path);
            return path;
        }

        public static string AppDataDirectory => AppFolder("files");
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public enum ConnectionProfile { Unknown, Bluetooth, Cellular, Ethernet, WiFi }

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> profiles)
        {
            NetworkAccess = access;
            ConnectionProfiles = profiles;
        }

        public NetworkAccess NetworkAccess { get; }
        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    public static class Connectivity
    {
        static NetworkAccess _access = NetworkAccess.Internet;

        public static NetworkAccess NetworkAccess => _access;

        public static IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.WiFi };

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>Switches the device's network on or off, as a test or the host would.</summary>
        public static void SetNetworkAccess(NetworkAccess access)
        {
            if (_access == access)
                return;
            _access = access;
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access, ConnectionProfiles));
        }
    }
}
