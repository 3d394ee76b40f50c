/*
 * Serilog sink that keeps the current session's log text in memory. Its constructor creates a new
 * StringBuilder, publishes it as LogReaderServiceHelpers.CurrentLogBuilder and wraps it in a
 * StringWriter, so LogReaderService and CurrentLog both see what Emit writes. Because _output is
 * static, a second instance makes every instance write to the newest builder.
 */
using System;
using System.IO;
using System.Text;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;

namespace ActivityManager.Core.InternalServices.Logs.SeriLog.Sinks
{
    public class PreviewCurrentLogSink : ILogEventSink, IDisposable
    {
        private static readonly string ThisObjectName = "PreviewCurrentLogSink";
        readonly ITextFormatter _formatter;
        /// <summary>
        /// Static, so all instances and CurrentLog share one writer; CurrentLog reads only after
        /// some instance has been constructed.
        /// </summary>
        static StringWriter _output;

        public static string CurrentLog
        {
            get
            {
                return _output.ToString();
            }
        }

        object _lock;
        bool _disposed = true;
    
        public PreviewCurrentLogSink(ITextFormatter formatter)
        {
            _formatter = formatter;
            _lock = new object();

            LogReaderServiceHelpers.CurrentLogBuilder = new StringBuilder();
            _output = new StringWriter(LogReaderServiceHelpers.CurrentLogBuilder);

            _disposed = false;
        }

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
                // Unlike PCLRollingFileSink, which drops events once disposed, this sink throws
                // when written to after Dispose.
                if (_disposed)
                {
                    throw new ObjectDisposedException(
                        ThisObjectName,
                        "Cannot write to disposed StringWriter");
                }
               
                _formatter.Format(logEvent, _output);
                _output.Flush();
            }
        }
    }
}
