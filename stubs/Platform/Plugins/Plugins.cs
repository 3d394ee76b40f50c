// Stand-ins for Plugin.Settings (settings kept as JSON in the app's shared_prefs folder) and
// Plugin.Connectivity (reports the Essentials connectivity state; reachability touches no network).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue, string fileName = null);
        bool AddOrUpdateValue<T>(string key, T value, string fileName = null);
        void Remove(string key, string fileName = null);
    }
}

namespace Plugin.Settings
{
    using Plugin.Settings.Abstractions;

    public static class CrossSettings
    {
        public static ISettings Current { get; } = new JsonFileSettings();
    }

    class JsonFileSettings : ISettings
    {
        static string FilePath => Path.Combine(Xamarin.Essentials.FileSystem.AppFolder("shared_prefs"), "Settings.json");

        JObject Load() => File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();

        /// <summary>
        /// fileName is ignored in all three methods, so every key shares one file, while the plugin
        /// keeps each fileName as a store of its own.
        /// </summary>
        public T GetValueOrDefault<T>(string key, T defaultValue, string fileName = null)
        {
            lock (this)
            {
                var token = Load()[key];
                return token == null ? defaultValue : token.ToObject<T>();
            }
        }

        public bool AddOrUpdateValue<T>(string key, T value, string fileName = null)
        {
            lock (this)
            {
                var settings = Load();
                settings[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                File.WriteAllText(FilePath, settings.ToString(Formatting.Indented));
                return true;
            }
        }

        public void Remove(string key, string fileName = null)
        {
            lock (this)
            {
                var settings = Load();
                settings.Remove(key);
                File.WriteAllText(FilePath, settings.ToString(Formatting.Indented));
            }
        }
    }
}

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
        Task<bool> IsRemoteReachable(string host, TimeSpan timeout);
    }
}

namespace Plugin.Connectivity
{
    using Plugin.Connectivity.Abstractions;
    using Xamarin.Essentials;

    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new DeviceConnectivity();
    }

    class DeviceConnectivity : IConnectivity
    {
        public bool IsConnected => Connectivity.NetworkAccess == NetworkAccess.Internet;

        /// <summary>
        /// host and timeout are not used.
        /// </summary>
        public Task<bool> IsRemoteReachable(string host, TimeSpan timeout) => Task.FromResult(IsConnected);
    }
}
