/*
 * Lists, reads, zips and uploads the app's logs. AvailableLogFiles takes the rolled Application_N
 * files from the "System" folder, newest first, and also writes the in-memory current log
 * (LogReaderServiceHelpers.CurrentLogBuilder, filled by PreviewCurrentLogSink) to a file that it
 * appends to the list. ZipLogs reads each listed file through GetFileStream into one zip byte
 * array, and ZipJobsFolder does the same for stored jobs serialized to JSON. SendLogs attaches
 * both archives to a PostLogsRequest and posts it. IO and access failures on reads fall back to
 * the in-memory log text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ActivityManager.Core.API.HttpClient;
using ActivityManager.Core.InternalServices.DeviceService;
using ActivityManager.Core.InternalServices.Shared;
using ActivityManager.Core.InternalServices.Storage;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.Login;
using AnyForms.Data.Models.V3;
using Xamarin.Essentials;
using MvvmCross.Base;
using Newtonsoft.Json;
using Serilog;
using Serilog.Events;
using Xamarin.Forms;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace ActivityManager.Core.InternalServices.Logs
{
    public class LogReaderService : ILogReaderService
    {
        /// <summary>
        /// Same prefix that PCLRollingFileSink uses when it names files "Application_{count}.log";
        /// only files starting with it are treated as rolled logs.
        /// </summary>
        private readonly string ApplicationLogFilename = "Application_";

        private readonly IDeviceService _deviceService;
        private readonly ISharedVariables _sharedVariablesService;
        private readonly IFileSystemService _fileSystemService;

        /// <summary>
        /// Services are resolved once here. On iOS and Android the device service comes from
        /// Xamarin DependencyService, elsewhere from MvvmCross IoC; TryResolve leaves a field null
        /// when nothing is registered.
        /// </summary>
        public LogReaderService()
        {
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                _deviceService = DependencyService.Get<IDeviceService>();
            }
            else
            {
                MvxSingleton<MvvmCross.IoC.IMvxIoCProvider>.Instance.TryResolve<IDeviceService>(out _deviceService);
            }

            MvxSingleton<MvvmCross.IoC.IMvxIoCProvider>.Instance.TryResolve<ISharedVariables>(out _sharedVariablesService);
            MvxSingleton<MvvmCross.IoC.IMvxIoCProvider>.Instance.TryResolve<IFileSystemService>(out _fileSystemService);
        }

        public async Task<ICollection<string>> AvailableLogFiles()
        {
            var fileNames
                = (await _fileSystemService.GetFiles("System"))
                    .Select(x => Path.GetFileName(x))
                    .Where(x => x.StartsWith(ApplicationLogFilename))
                    .Select(x => 
                    { 
                        // The first run of digits in the name is its roll number, so
                        // "Application_12.log" sorts as 12. Descending order puts the newest file
                        // from the rolling sink first, and each name with the prefix must contain
                        // digits for int.Parse to succeed.
                        var number = int.Parse(Regex.Match(x, @"\d+").Value); return new { File = x, Number = number }; 
                    })
                    .OrderByDescending(x => x.Number);

            var orderedFiles = fileNames.Select(x => x.File).ToList();
            // Snapshot of the current in-memory log, written so it can be listed, read and zipped
            // like the rolled files. It is added last, and only when the write succeeded.
            var currentLogFileName = "_CurrentLog.log";
            if(await WriteCurrentLogFile(currentLogFileName)) {
                orderedFiles.Add(currentLogFileName);
            }
            return orderedFiles ?? new List<string>();
        }

        /// <summary>
        /// Reads the process-wide switch shared with the logger configuration, so the value
        /// reflects any change made through SetLogLevel.
        /// </summary>
        public LogEventLevel GetCurrentLogLevel() => AppLoggingLevelSwitch.GetCurrentSwitch().MinimumLevel;

        public async Task<string> ReadFile(string FileName)
        {
            try
            {
                // On an IO or access error the caller gets the in-memory current session log
                // instead of an exception.
                return await _fileSystemService.ReadFileText(FileName, "System");
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                return await Task.FromResult(LogReaderServiceHelpers.CurrentLogBuilder.ToString());
            }
        }

        /// <summary>
        /// Overwrites the file in "System" with the whole in-memory log. Only IO and access errors
        /// become false; any other exception propagates to AvailableLogFiles.
        /// </summary>
        public async Task<bool> WriteCurrentLogFile(string FileName) {
            try
            {
                await _fileSystemService.WriteFileText(LogReaderServiceHelpers.CurrentLogBuilder.ToString(), FileName, "System");
                return true;
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                return false;
            }
        }

        public async Task<Stream> GetFileStream(string FileName)
        {
            try
            {
                // Loads the whole file into memory. The fallback encodes the in-memory log as
                // UTF-16 (Encoding.Unicode), the same encoding PCLRollingFileSink writes.
                return new MemoryStream(await _fileSystemService.ReadFileBytes(FileName, "System"));
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                return new MemoryStream(Encoding.Unicode.GetBytes(LogReaderServiceHelpers.CurrentLogBuilder.ToString()));
            }
        }

        public void SetLogLevel(LogEventLevel Level)
        {
            // Logged before the switch changes, so the message is filtered by the old level.
            Log.Warning("Logging Level switched to {Level}", Level);
            AppLoggingLevelSwitch.GetCurrentSwitch().MinimumLevel = Level;
        }

        /// <summary>
        /// Returns false without sending when offline or when the client has no ApiUrl; otherwise
        /// returns whether the server answered with a success status.
        /// </summary>
        public async Task<bool> SendLogs(ClientModel client, StoredLogin login = null)
        {
            if (!await HttpService.IsConnected())
            {
                Log.Information("SendLogs wasn't called as app is offline");

                return false;
            }

            if (client == null || string.IsNullOrEmpty(client.ApiUrl))
            {
                Log.Information("SendLogs wasn't called as the client was null");

                return false;
            }

            var request = new PostLogsRequest()
            {
                Url = $"{client.ApiUrl}/api/v3/logs/post",
                ClientId = client.ClientId,
                Version = _deviceService.Version,
                Idiom = Device.Idiom.ToString(),
                Device = Device.RuntimePlatform
            };

            // Each archive is built in its own try, so a failure in one still lets the other
            // archive and the request go out. An empty file list yields an empty byte array, which
            // is still attached.
            try
            {
                var logs = await ZipLogs();
                request.Attachments.Add(logs);
            }
            catch
            {
                Log.Information("SendLogs didn't zip logs");
            }

            try
            {
                var jobs = await ZipJobsFolder();
                request.Attachments.Add(jobs);
            }
            catch
            {
                Log.Information("SendLogs didn't zip jobs");
            }

            // Without a login the request carries no bearer header and no username.
            if (login != null)
            {
                request.AuthenticationHeaderValue = new AuthenticationHeaderValue("Bearer", login.AccessToken);
                request.Username = login.UserName;
            }

            var result = await HttpService.ExecuteRequest(request, 120);
            return result.IsSuccessStatusCode;
        }

        private async Task<byte[]> ZipJobsFolder()
        {
            // Each stored job becomes one entry named "Job{JobId}.log" holding its indented JSON;
            // no jobs gives an empty array.
            var jobs = await _sharedVariablesService.GetStoredJobs();
            if (jobs != null && jobs.Any())
            {

                using (var outputMemoryStream = new MemoryStream())
                {
                    using (var zipStream = new ZipOutputStream(outputMemoryStream))
                    {
                        // 9 is SharpZipLib's highest compression level.
                        zipStream.SetLevel(9);

                        foreach (var job in jobs) {
                            // Uses the class-wide JsonSettings, so type names are written where
                            // runtime and declared types differ and reference loops are skipped
                            // instead of throwing.
                            var jobLog = JsonConvert.SerializeObject(job, Formatting.Indented, JsonSettings);
                            var jobLogData = new MemoryStream(Encoding.Unicode.GetBytes(jobLog));
                            if (jobLogData != null && jobLogData.Length > 0)
                            {
                                using (var fileStream = jobLogData)
                                {
                                    var newEntry = new ZipEntry($"Job{job.JobId}.log") { DateTime = DateTime.UtcNow };
                                    zipStream.PutNextEntry(newEntry);

                                    StreamUtils.Copy(fileStream, zipStream, new byte[4096]);
                                    zipStream.CloseEntry();
                                }
                                jobLogData.Dispose();
                            }
                        }

                        // With IsStreamOwner false, disposing zipStream leaves outputMemoryStream
                        // open. Finish writes the zip directory first, so the array returned by
                        // ToArray is a complete archive.
                        zipStream.IsStreamOwner = false;
                        zipStream.Finish();
                        outputMemoryStream.Position = 0;
                        return outputMemoryStream.ToArray();
                    }
                }
            }
            return new byte[0];
        }
    
        /// <summary>
        /// Each call also rewrites "_CurrentLog.log", because it goes through AvailableLogFiles.
        /// </summary>
        public async Task<byte[]> ZipLogs()
        {
            var logFiles = await AvailableLogFiles();
            if (logFiles != null && logFiles.Any())
            {

                using (var outputMemoryStream = new MemoryStream())
                {
                    using (var zipStream = new ZipOutputStream(outputMemoryStream))
                    {
                        zipStream.SetLevel(9);

                        foreach (var file in logFiles)
                        {
                            var fileStream = await GetFileStream(file);
                            // Empty files are skipped, so the archive has no zero-length entries;
                            // each entry is named after the bare file name.
                            if (fileStream != null && fileStream.Length > 0)
                            {
                                using (fileStream)
                                {
                                    // The entry timestamp is the time of zipping, not the file's
                                    // own modification time.
                                    var newEntry = new ZipEntry(file) { DateTime = DateTime.UtcNow };
                                    zipStream.PutNextEntry(newEntry);

                                    StreamUtils.Copy(fileStream, zipStream, new byte[4096]);
                                    zipStream.CloseEntry();
                                }
                                fileStream.Dispose();
                            }
                        }

                        zipStream.IsStreamOwner = false;
                        zipStream.Finish();
                        outputMemoryStream.Position = 0;
                        return outputMemoryStream.ToArray();
                    }
                }
            }
            return new byte[0];
        }



        /// <summary>
        /// Shared by every job serialization in ZipJobsFolder.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore

        };
    }

    /// <summary>
    /// CurrentLogBuilder is assigned by PreviewCurrentLogSink's constructor; that sink must exist
    /// before LogReaderService reads or falls back to the current log.
    /// </summary>
    internal static class LogReaderServiceHelpers
    {
        public static StringBuilder CurrentLogBuilder { get; set; }
    }


}
