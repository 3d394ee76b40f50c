/*
 * Adds two Serilog sink extensions, used as WriteTo.PCLStorage(...) and
 * WriteTo.CurrentPreview(...). Both check their arguments, build a MessageTemplateTextFormatter
 * from the template and format provider, and register the new sink with the given minimum level
 * and optional level switch. PCLStorage writes to numbered files on disk; CurrentPreview writes to
 * the in-memory log that LogReaderService reads.
 */
using System;
using ActivityManager.Core.InternalServices.Logs.SeriLog.Sinks;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Display;

namespace ActivityManager.Core.InternalServices.Logs.SeriLog
{
    public static class LoggerConfigurationExtensions
    {
        /// <summary>
        /// Timestamp to milliseconds with its UTC offset, the level in brackets, the message, a
        /// newline, then the exception text when there is one.
        /// </summary>
        const string DefaultOutputTemplate = "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] {Message}{NewLine}{Exception}";

        public static LoggerConfiguration PCLStorage(
        this LoggerSinkConfiguration sinkConfiguration,
        LogEventLevel minimumLevel = LogEventLevel.Verbose,
        string outputTemplate = DefaultOutputTemplate,
        IFormatProvider formatProvider = null,
        LoggingLevelSwitch levelSwitch = null)
        {
            // Null arguments fail here, before any sink is built.
            if (sinkConfiguration == null) throw new ArgumentNullException(nameof(sinkConfiguration));
            if (outputTemplate == null) throw new ArgumentNullException(nameof(outputTemplate));


            var f = new MessageTemplateTextFormatter(outputTemplate, formatProvider);
            // Constructing this sink starts opening the next numbered log file right away.
            var sink = new PCLRollingFileSink(f);
            return sinkConfiguration.Sink(sink, minimumLevel, levelSwitch);
        }


        public static LoggerConfiguration CurrentPreview(
        this LoggerSinkConfiguration sinkConfiguration,
        LogEventLevel minimumLevel = LogEventLevel.Verbose,
        string outputTemplate = DefaultOutputTemplate,
        IFormatProvider formatProvider = null,
        LoggingLevelSwitch levelSwitch = null)
        {
            if (sinkConfiguration == null) throw new ArgumentNullException(nameof(sinkConfiguration));
            if (outputTemplate == null) throw new ArgumentNullException(nameof(outputTemplate));


            var f = new MessageTemplateTextFormatter(outputTemplate, formatProvider);
            // Constructing this sink replaces the shared CurrentLogBuilder, so after a second call
            // LogReaderService sees only the newest sink's text.
            var sink = new PreviewCurrentLogSink(f);
            return sinkConfiguration.Sink(sink, minimumLevel, levelSwitch);
        }
    }
}
