/*
 * Stores files below the app data directory. Each path is the root, then optional folder names,
 * then a file name. Objects pass through Json.NET with type names embedded, and the object helpers
 * default to the system folder. Reading a missing file gives null or default, and writes create
 * their folder first. Reads and writes share one static lock; deletes and listings do not use it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ActivityManager.Core.Constants;
using Newtonsoft.Json;
using Serilog;
using Xamarin.Essentials;

namespace ActivityManager.Core.InternalServices.Storage
{
    /// <summary>
    /// Files under the app data folder: objects are JSON files in the System folder, attachments
    /// live in a folder per client (made by Initialisation) and per job.
    /// </summary>
    public class FileSystemService : IFileSystemService
    {
        /// <summary>
        /// Stored files carry type names, so a type renamed later fails to deserialize, and
        /// ReadFileJson then returns default.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        /// <summary>
        /// Static, so file access is serialized across every instance in the process.
        /// </summary>
        private static readonly object FileLock = new object();

        private static string Root => FileSystem.AppDataDirectory;

        /// <summary>
        /// A null folder list means the root itself. Path.Combine omits empty strings, so the
        /// helpers that pass string.Empty get a folder path. Example: ("a.json", ["System"]) gives
        /// Root/System/a.json.
        /// </summary>
        private static string Combine(string fileName, string[] path) =>
            Path.Combine(new[] { Root }.Concat(path ?? new string[0]).Concat(new[] { fileName }).ToArray());

        public Task<T> RetrieveObject<T>(string name) => ReadFileJson<T>(name, FileSystemConstants.SystemFolder);

        public Task StoreObject<T>(string dataName, T Data) => WriteFileJson(Data, dataName, FileSystemConstants.SystemFolder);

        /// <summary>
        /// No folders means the system folder. The result is the deleted file's size in bytes, or 0
        /// when the file was missing.
        /// </summary>
        public Task<long> DeleteFile(string FileName, params string[] Path)
        {
            if (Path == null || Path.Length == 0)
                Path = new[] { FileSystemConstants.SystemFolder };

            var file = new FileInfo(Combine(FileName, Path));
            if (!file.Exists)
                return Task.FromResult(0L);

            var length = file.Length;
            file.Delete();
            return Task.FromResult(length);
        }

        public Task DeleteAll()
        {
            // Removes every folder and file under the root and recreates only the system folder,
            // so client folders need Initialisation again.
            foreach (var directory in Directory.GetDirectories(Root))
                Directory.Delete(directory, true);
            foreach (var file in Directory.GetFiles(Root))
                File.Delete(file);
            Directory.CreateDirectory(Combine(string.Empty, new[] { FileSystemConstants.SystemFolder }));
            return Task.CompletedTask;
        }

        public Task Initialisation(string ClientId)
        {
            Directory.CreateDirectory(Combine(string.Empty, new[] { FileSystemConstants.SystemFolder }));
            if (!string.IsNullOrEmpty(ClientId))
                Directory.CreateDirectory(Combine(string.Empty, new[] { ClientId }));
            return Task.CompletedTask;
        }

        public async Task<T> ReadFileJson<T>(string FileName, params string[] Path)
        {
            var text = await ReadFileText(FileName, Path);
            // A missing or empty file gives default(T), just as an unparseable one does below.
            if (string.IsNullOrEmpty(text))
                return default(T);

            try
            {
                return JsonConvert.DeserializeObject<T>(text, JsonSettings);
            }
            catch (JsonException e)
            {
                // Only Json.NET errors are caught and logged with the file name; IO errors from
                // the read still reach the caller.
                Log.Error("{0} could not be read: {1}", FileName, e.Message);
                return default(T);
            }
        }

        public Task WriteFileJson<T>(T Data, string FileName, params string[] Path) =>
            WriteFileText(JsonConvert.SerializeObject(Data, Formatting.None, JsonSettings), FileName, Path);

        public Task<byte[]> ReadFileBytes(string FileName, params string[] Path)
        {
            var file = Combine(FileName, Path);
            lock (FileLock)
                return Task.FromResult(File.Exists(file) ? File.ReadAllBytes(file) : null);
        }

        public Task<byte[]> WriteFileBytes(byte[] Data, string FileName, params string[] Path)
        {
            var file = Combine(FileName, Path);
            // A null array is written as an empty file, but the task still returns the null.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            lock (FileLock)
                File.WriteAllBytes(file, Data ?? new byte[0]);
            return Task.FromResult(Data);
        }

        public Task<string> ReadFileText(string FileName, params string[] Path)
        {
            var file = Combine(FileName, Path);
            lock (FileLock)
            {
                if (!File.Exists(file))
                    return Task.FromResult<string>(null);
                // FileShare.ReadWrite lets the read proceed while another handle has the file open
                // for writing; a byte order mark, if present, overrides UTF-8.
                using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var reader = new StreamReader(stream, Encoding.UTF8, true))
                    return Task.FromResult(reader.ReadToEnd());
            }
        }

        public Task WriteFileText(string Data, string FileName, params string[] Path)
        {
            var file = Combine(FileName, Path);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            lock (FileLock)
                File.WriteAllText(file, Data ?? string.Empty);
            return Task.CompletedTask;
        }

        public Task<string> NavigatePath(params string[] Path)
        {
            var directory = Combine(string.Empty, Path);
            // The folder is created if missing, so the returned path exists when the call returns.
            Directory.CreateDirectory(directory);
            return Task.FromResult(directory);
        }

        public async Task<string> NavigateFullPath(string fileName, params string[] Path) =>
            System.IO.Path.Combine(await NavigatePath(Path), fileName);

        public Task<IEnumerable<string>> GetFiles(params string[] Path) => GetFiles(false, Path);

        public Task<IEnumerable<string>> GetFiles(bool includeSubdirectories = false, params string[] Path)
        {
            var directory = Combine(string.Empty, Path);
            // A missing folder gives an empty sequence instead of an exception, and GetDirectories
            // does the same.
            if (!Directory.Exists(directory))
                return Task.FromResult(Enumerable.Empty<string>());
            var option = includeSubdirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            return Task.FromResult<IEnumerable<string>>(Directory.GetFiles(directory, "*", option));
        }

        public Task<IEnumerable<string>> GetDirectories(params string[] Path)
        {
            var directory = Combine(string.Empty, Path);
            if (!Directory.Exists(directory))
                return Task.FromResult(Enumerable.Empty<string>());
            return Task.FromResult<IEnumerable<string>>(Directory.GetDirectories(directory));
        }
    }
}
