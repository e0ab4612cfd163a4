/*
 * Settings that choose the outputs (stdout, a log folder with a retention count, Serilog's inner
 * log, Seq), the level name, a version value and the pretty console template.
 */
namespace Peldera.Logging.Abstractions.Interfaces
{
    /// <summary>
    /// The settings that ExtendedLoggerFactory reads.
    /// </summary>
    public interface ICustomLoggerConfiguration
    {
        string LogFileLocation { get; }
        int LogFileMaxRetentionCount { get; }
        bool EnableStdout { get; }
        bool EnableInnerLog { get; }
        bool EnableSeq { get; }
        string LogEventLevel { get; }
        string Version { get; }
        bool Pretty { get; }
        string PrettyTemplate { get; }
    }
}
