// Stand-in for Akavache (not served here): a working key-value cache kept as JSON files under the
// app's folder, one folder per cache.
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using Newtonsoft.Json;

namespace Akavache
{
    public interface IBlobCache
    {
        IObservable<Unit> Insert(string key, byte[] data, DateTimeOffset? absoluteExpiration = null);
        IObservable<byte[]> Get(string key);
        IObservable<Unit> Invalidate(string key);
    }

    public interface ISecureBlobCache : IBlobCache { }

    class FileBlobCache : ISecureBlobCache
    {
        readonly string _name;
        public FileBlobCache(string name) { _name = name; }

        string PathOf(string key)
        {
            var folder = Path.Combine(Xamarin.Essentials.FileSystem.AppFolder("akavache"), BlobCache.ApplicationName ?? "app", _name);
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, Uri.EscapeDataString(key));
        }

        /// <summary>
        /// absoluteExpiration is ignored, so entries never expire, while Akavache stops returning
        /// an entry once that time has passed.
        /// </summary>
        public IObservable<Unit> Insert(string key, byte[] data, DateTimeOffset? absoluteExpiration = null)
        {
            File.WriteAllBytes(PathOf(key), data);
            return Observable.Return(Unit.Default);
        }

        public IObservable<byte[]> Get(string key)
        {
            var path = PathOf(key);
            return File.Exists(path) ? Observable.Return(File.ReadAllBytes(path)) : Observable.Throw<byte[]>(new System.Collections.Generic.KeyNotFoundException(key));
        }

        public IObservable<Unit> Invalidate(string key)
        {
            File.Delete(PathOf(key));
            return Observable.Return(Unit.Default);
        }
    }

    public static class BlobCache
    {
        public static string ApplicationName { get; set; }
        public static DateTimeKind? ForcedDateTimeKind { get; set; }
        /// <summary>
        /// Secure keeps plain files like the other two caches, while Akavache encrypts what its
        /// secure cache stores.
        /// </summary>
        public static ISecureBlobCache Secure { get; } = new FileBlobCache("secure");
        public static IBlobCache LocalMachine { get; } = new FileBlobCache("local");
        public static IBlobCache UserAccount { get; } = new FileBlobCache("user");
    }

    public static class JsonSerializationMixin
    {
        public static IObservable<Unit> InsertObject<T>(this IBlobCache cache, string key, T value, DateTimeOffset? absoluteExpiration = null) =>
            cache.Insert(key, System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)), absoluteExpiration);

        public static IObservable<T> GetObject<T>(this IBlobCache cache, string key) =>
            cache.Get(key).Select(data => JsonConvert.DeserializeObject<T>(System.Text.Encoding.UTF8.GetString(data)));
    }
}

namespace Akavache.Sqlite3
{
    public static class Registrations
    {
        /// <summary>Runs the SQLite initialisation the app hands in.</summary>
        public static void Start(string applicationName, Action initSql)
        {
            BlobCache.ApplicationName = applicationName;
            initSql?.Invoke();
        }
    }
}
