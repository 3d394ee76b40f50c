/*
 * Serilog sink that writes each run's events to a new numbered file in the "System" folder. The
 * constructor resolves the archive and file services, then starts Setup, which finds the highest
 * existing Application_N number and opens Application_{N+1}.log, or Application_0.log when none
 * exist, for appending in UTF-16. Emit formats and flushes each event under a lock. Setup is not
 * awaited, so events arriving before the file is open are dropped through the _disposed flag,
 * which starts true and clears only once the writer exists.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ActivityManager.Core.InternalServices.Archive;
using ActivityManager.Core.InternalServices.Storage;
using MvvmCross.Base;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Xamarin.Forms;

namespace ActivityManager.Core.InternalServices.Logs.SeriLog.Sinks
{
    public class PCLRollingFileSink : ILogEventSink, IDisposable
    {
        readonly ITextFormatter _formatter;
        readonly IArchiveService _archiveService;
        readonly IFileSystemService _fileSystemService;
        StreamWriter _output;

        object _lock;
        /// <summary>
        /// Starts true so Emit ignores events until Setup has opened the writer.
        /// </summary>
        bool _disposed = true;

        public PCLRollingFileSink(
            ITextFormatter formatter)
        {
            _formatter = formatter;
            _lock = new object();
            MvxSingleton<MvvmCross.IoC.IMvxIoCProvider>.Instance.TryResolve<IArchiveService>(out _archiveService);
            MvxSingleton<MvvmCross.IoC.IMvxIoCProvider>.Instance.TryResolve<IFileSystemService>(out _fileSystemService);

            // If either service is missing from MvvmCross IoC, both are taken from Xamarin
            // DependencyService.
            if (_archiveService == null || _fileSystemService == null)
            {
                _archiveService = DependencyService.Get<IArchiveService>();
                _fileSystemService = DependencyService.Get<IFileSystemService>();
            }

            // Not awaited: the constructor returns before the file is open, and any exception
            // inside Setup stays in the returned task.
            Setup();
        }

        async Task Setup()
        {
            var count = 0;
            var lastCountNumber = (await _fileSystemService.GetFiles("System"))
                .Select(x => Path.GetFileName(x))
                    .Where(x => x.StartsWith("Application_"))
                    .Select(x => 
                    {
                        var number = int.Parse(Regex.Match(x, @"\d+").Value); return new { File = x, Number = number };
                    })
                    .OrderBy(x => x.Number).ToList().LastOrDefault();
            if (lastCountNumber != null)
            {
                count = lastCountNumber.Number + 1;
            }

            var currentLog = await _fileSystemService.NavigateFullPath($"Application_{count}.log", "System");
            // Append mode keeps any existing content if a file with this name is opened again.
            _output = new StreamWriter(currentLog, true, Encoding.Unicode);

            _disposed = false;
        }

        /// <summary>
        /// Flushes and closes the file and sets _disposed so Emit stops writing to it.
        /// </summary>
        public void Dispose()
        {
            _output.Flush();
            _output.Dispose();
            _lock = null;
            _disposed = true;
        }

        public void Emit(LogEvent logEvent)
        {
            lock (_lock)
            {
                if (!_disposed)
                {
                    _formatter.Format(logEvent, _output);
                    // Flushing after every event keeps the file on disk complete whenever
                    // LogReaderService reads or zips it.
                    _output.Flush();
                }
            }
        }
    }
}
