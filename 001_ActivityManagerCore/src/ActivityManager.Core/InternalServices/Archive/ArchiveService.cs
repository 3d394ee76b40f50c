/*
 * Works with zip archives through SharpZipLib. It adds log streams to a Logs.zip in the system
 * folder, and turns an incoming zip stream into in-memory files, either as a name-to-bytes
 * dictionary or as items tagged with a job id. Both read paths share ReadEntries, which skips
 * directory entries.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ActivityManager.Core.Constants;
using ActivityManager.Core.InternalServices.Storage;
using ICSharpCode.SharpZipLib.Zip;

namespace ActivityManager.Core.InternalServices.Archive
{
    /// <summary>Zip archives, through SharpZipLib.</summary>
    public class ArchiveService : IArchiveService
    {
        private const string LogArchive = "Logs.zip";
        private readonly IFileSystemService _fileSystemService;

        public ArchiveService(IFileSystemService fileSystemService)
        {
            _fileSystemService = fileSystemService;
        }

        public async Task AddFileToLogArchive(string Name, Stream File)
        {
            var path = await _fileSystemService.NavigateFullPath(LogArchive, FileSystemConstants.SystemFolder);
            // Opens the existing archive or creates one, so each call adds to what earlier calls
            // wrote.
            using (var zip = System.IO.File.Exists(path) ? new ZipFile(path) : ZipFile.Create(path))
            using (var memory = new MemoryStream())
            {
                // The input is buffered and rewound because the data source is read only when
                // CommitUpdate runs.
                await File.CopyToAsync(memory);
                memory.Position = 0;
                zip.BeginUpdate();
                zip.Add(new StreamDataSource(memory), Name);
                zip.CommitUpdate();
            }
        }

        public Task<Dictionary<string, byte[]>> ExpandArchive(Stream Archive)
        {
            // Entry names become the keys, so two entries with the same name make ToDictionary
            // throw.
            return Task.FromResult(ReadEntries(Archive).ToDictionary(e => e.Name, e => e.Data));
        }

        /// <summary>The files of a jobs zip; a file in a folder belongs to the job that the folder names.</summary>
        public Task<List<ZippedFileItem>> UnzipArchive(Stream Archive)
        {
            // Example: "1234/photo.jpg" gets JobId "1234", and so does a top-level "1234.json";
            // for "a/b/c.png" only the first folder, "a", is used.
            return Task.FromResult(ReadEntries(Archive).Select(e => new ZippedFileItem
            {
                Filename = e.Name,
                Data = e.Data,
                JobId = e.Name.Contains("/") ? e.Name.Split('/')[0] : Path.GetFileNameWithoutExtension(e.Name)
            }).ToList());
        }

        private static List<(string Name, byte[] Data)> ReadEntries(Stream archive)
        {
            var entries = new List<(string, byte[])>();
            using (var zip = new ZipInputStream(archive))
            {
                ZipEntry entry;
                while ((entry = zip.GetNextEntry()) != null)
                {
                    if (!entry.IsFile)
                        continue;
                    using (var memory = new MemoryStream())
                    {
                        // ZipInputStream yields only the current entry's data, so one file is
                        // copied here.
                        zip.CopyTo(memory);
                        entries.Add((entry.Name, memory.ToArray()));
                    }
                }
            }
            return entries;
        }

        private class StreamDataSource : IStaticDataSource
        {
            private readonly Stream _stream;
            public StreamDataSource(Stream stream) { _stream = stream; }
            public Stream GetSource() => _stream;
        }
    }
}
