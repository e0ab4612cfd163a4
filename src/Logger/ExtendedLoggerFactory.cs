/*
 * Builds the Serilog pipeline from an ICustomLoggerConfiguration and hands out per-type
 * ExtendedLogger instances. InitializeLogger turns on the optional self-log, parses the level,
 * adds the Version, LogContext and size-limit enrichers, and adds the console, Seq and file sinks.
 * It then passes everything to DefaultLoggerFactory together with the caller's enrichers.
 * AddEnricher extends that list and rebuilds the root logger. Loggers returned earlier by Create
 * keep the pipeline they were built from.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Peldera.Infra;
using Peldera.Logging.Abstractions.Interfaces;
using Serilog;
using Serilog.Configuration;
using Serilog.Context;
using Serilog.Debugging;
using Serilog.Events;
using ILogger = Serilog.ILogger;

namespace Peldera.Logging.Logger
{
    public sealed class ExtendedLoggerFactory : ILoggerFactory
    {
        private ILogger _logger;
        private readonly ICustomLoggerConfiguration _loggerConfiguration;
        private List<Serilog.Core.ILogEventEnricher> _eventEnrichers;
        /// <summary>
        /// The field is static because Serilog's SelfLog is process-wide, so one writer is shared
        /// by every factory instance.
        /// </summary>
        private static TextWriter _selfLogWriter;
        
        private const string SeqDefaultUrl = "http://localhost:5341";
        private const string FullOutputTemplate =
            "{NewLine}{Timestamp:yyyy-MM-dd'T'HH:mm:sszzz} {Level}\t {Class} {Message} {@AdditionalInfo} {Exception} {Properties:j}";
        /// <summary>
        /// 100,000,000 bytes per file. When a file reaches this size, the sink rolls to a new file.
        /// </summary>
        private const int FileSizeLimitBytes = 100000000;

        public ExtendedLoggerFactory(ICustomLoggerConfiguration loggerConfiguration, List<Serilog.Core.ILogEventEnricher> eventEnrichers = null)
        {
            _loggerConfiguration = loggerConfiguration;
            // The list the caller passes in is kept and later appended to, not copied.
            _eventEnrichers = eventEnrichers == null ? new List<Serilog.Core.ILogEventEnricher>() : eventEnrichers;
            InitializeLogger();
        }
        
        public ExtendedLoggerFactory(LoggerConfiguration configuration, List<Serilog.Core.ILogEventEnricher> eventEnrichers = null)
        {
            _eventEnrichers = eventEnrichers == null ? new List<Serilog.Core.ILogEventEnricher>() : eventEnrichers;
            // This path uses the given LoggerConfiguration as it is. A later AddEnricher rebuilds
            // from this default CustomLoggerConfiguration through InitializeLogger.
            _loggerConfiguration = new CustomLoggerConfiguration();
            InitInstance(configuration);
        }

        private void InitializeLogger()
        {
            Ensure.NotNull(nameof(_loggerConfiguration), _loggerConfiguration);

            if (_loggerConfiguration.EnableInnerLog)
            {
                InitSelfSerilogLogger(_loggerConfiguration);
            }

            var configuration = new LoggerConfiguration();

            // Enum.TryParse is case-sensitive here. A value such as "information" fails the
            // Ensure.That check on the next line.
            var levelIsParsable = Enum.TryParse<LogEventLevel>(_loggerConfiguration.LogEventLevel, out LogEventLevel level);
            Ensure.That($"Couldn't parse '{_loggerConfiguration.LogEventLevel}' as {nameof(LogEventLevel)}", levelIsParsable);

            configuration = configuration
                .MinimumLevel
                .Is(level)
                .Enrich
                .WithProperty("Version", _loggerConfiguration.Version);

            // This enricher is what makes properties pushed by ExtendedLoggerContextEnricher
            // appear on events.
            configuration
                .Enrich
                .FromLogContext();

            // Added ahead of the caller's enrichers, which DefaultLoggerFactory appends later.
            configuration.Enrich.With(new LogEventSizeLimitEnricher());

            if (_loggerConfiguration.EnableStdout)
            {
                if (_loggerConfiguration.Pretty)
                {
                    configuration.WriteTo.Console(outputTemplate: _loggerConfiguration.PrettyTemplate);
                }
                else
                {
                    configuration.WriteTo.Console(new SimpleJsonFormatter());
                }
            }

            if (_loggerConfiguration.EnableSeq)
            {
                // Seq always gets the fixed local URL. Its Debug restriction sits on top of the
                // global minimum level, so it cannot lower that level.
                configuration = configuration.WriteTo.Seq(SeqDefaultUrl, restrictedToMinimumLevel: LogEventLevel.Debug);
            }

            if (!_loggerConfiguration.LogFileLocation.IsNullOrWhitespace())
            {
                // Each rebuild computes a new timestamped file name, so a call to AddEnricher
                // starts writing to a new file.
                configuration = configuration
                    .WriteTo.File(
                        path: CreateFilePath(_loggerConfiguration.LogFileLocation),
                        restrictedToMinimumLevel: LogEventLevel.Verbose,
                        outputTemplate: FullOutputTemplate,
                        fileSizeLimitBytes: FileSizeLimitBytes,
                        rollOnFileSizeLimit: true,
                        retainedFileCountLimit: _loggerConfiguration.LogFileMaxRetentionCount);
            }
            
            InitInstance(configuration);
        }

        private void InitInstance(LoggerConfiguration serilogConfiguration)
        {
            // The accumulated enrichers go in as an array on every build, so all enrichers added
            // earlier are applied again.
            var loggerFactory = new DefaultLoggerFactory(serilogConfiguration, _eventEnrichers.ToArray());
            _logger = loggerFactory.Create();
        }

        public IExtendedLogger Create(Type type, Guid sessionId = default)
        {
            // Class holds the short type name and Namespace holds the namespace. ForContext(type)
            // also sets Serilog's SourceContext to the full type name.
            var logCtx = _logger
                .ForContext("Class", type.Name)
                .ForContext("Namespace", type.Namespace)
                .ForContext(type);

            // Guid.Empty (the default) means no session, so no SessionId property is added.
            if (sessionId != Guid.Empty)
            {
                logCtx = logCtx.ForContext("SessionId", sessionId.ToString());
            }

            return new ExtendedLogger(logCtx);
        }
        
        public void AddEnricher(Serilog.Core.ILogEventEnricher enricher)
        {
            // The new root logger replaces _logger only for later Create calls.
            _eventEnrichers.Add(enricher);
            InitializeLogger();
        }

        private static void InitSelfSerilogLogger(ICustomLoggerConfiguration config)
        {
            // Without a log file location, the self-log is not enabled at all.
            if (config.LogFileLocation.IsNullOrWhitespace())
            {
                return;
            }
            
            var absoluteLogLocation = Path.GetFullPath(config.LogFileLocation);
            DirectoryUtils.CreateIfNotExists(absoluteLogLocation);
            var selfLogFile = Path.Combine(absoluteLogLocation, "serilog_inner_log.log");

            // The writer of an earlier build is closed before the file is created again.
            SelfLog.Disable();
            _selfLogWriter?.Dispose();
            // The writer is synchronized because Serilog can write self-log messages from several
            // threads.
            _selfLogWriter = TextWriter.Synchronized(File.CreateText(selfLogFile));
            SelfLog.Enable(_selfLogWriter);
        }

        private static string CreateFilePath(string logFilePathPrefix)
        {
            // The file name comes from local time in the form yyyy-MM-dd_HH_mm_ss.log and is
            // placed under the configured folder.
            return Path.Combine(logFilePathPrefix, $"{DateTime.Now:yyyy-MM-dd_HH_mm_ss}.log");
        }
    }
}
