/*
 * Holds the settings that ExtendedLoggerFactory reads to build the Serilog pipeline: the minimum
 * level, console output, Seq, the log file and the self-log. The parameterless constructor sets
 * defaults for console-only JSON or pretty output at Information level. The other constructor
 * requires a log location and a level.
 */
using System;
using Peldera.Infra;
using Peldera.Logging.Abstractions.Interfaces;

namespace Peldera.Logging.Logger
{
    public sealed class CustomLoggerConfiguration : ICustomLoggerConfiguration
    {
        public string LogFileLocation { get; set; }
        /// <summary>
        /// The factory uses this fixed value as the file sink's retained file count, so only one
        /// log file is kept.
        /// </summary>
        public int LogFileMaxRetentionCount => 1;
        public bool EnableStdout { get; set; }
        public bool EnableInnerLog { get; set; }
        /// <summary>
        /// SeqUrl, Version and ServiceName have no setter, and neither constructor assigns them, so
        /// they stay null. The factory enriches every event with Version.
        /// </summary>
        public Uri SeqUrl { get; }
        public bool EnableSeq { get; set; }
        public string StackName => null;
        public string LogEventLevel { get; set; }
        public string LogGroupName => null;
        public string Version { get; }
        public string ServiceName { get; }
        public string Environment { get; set; }
        public bool EnableApm { get; set; }
        public string ApmServiceName { get; set; }
        public int ApmMaxBatchEventCount { get; set; }
        public Uri ApmServerUrl { get; set; }
        public bool Pretty { get; set; }
        public string PrettyTemplate { get; set; }
        public int SystemMetricIntervalSeconds { get; set; }
        public bool EnableSystemMetric { get; set; }
        public string ApmSecretToken { get; set; }
        public double ApmMetricsIntervalInSeconds { get; set; }
        public double ApmTransactionSampleRate { get; set; }

        /// <summary>
        /// LogFileLocation stays null here, so the factory adds no file sink and no self-log.
        /// </summary>
        public CustomLoggerConfiguration()
        {
            EnableStdout = true;
            LogEventLevel = "Information";
            PrettyTemplate =
                "{NewLine}{Timestamp:yyyy-MM-dd'T'HH:mm:sszzz} {Level}\t {Class} {Message} {@AdditionalInfo} {Exception}";
        }

        /// <summary>
        /// logLevel must be a LogEventLevel name that Enum.TryParse accepts, such as "Information".
        /// Otherwise the factory's parse check fails when it builds the logger.
        /// </summary>
        public CustomLoggerConfiguration(string logLocation, bool enableStdout, bool enableSeq, string logLevel)
        {
            Ensure.NotNullOrWhitespace(nameof(logLocation), logLocation);
            Ensure.NotNullOrWhitespace(nameof(logLevel), logLevel);
            
            LogFileLocation = logLocation;
            EnableStdout = enableStdout;
            EnableSeq = enableSeq;
            LogEventLevel = logLevel;
        }
    }
}
