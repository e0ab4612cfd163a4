using System;
using Microsoft.Extensions.Logging;

namespace Peldera.Logging.Abstractions.Interfaces
{
    /// <summary>
    /// A per-type logger. It is also a Microsoft.Extensions.Logging logger, so a host can write
    /// through it.
    /// </summary>
    public interface IExtendedLogger : ILogger
    {
        void Debug(string message, object? additionalInfo = null);
        void Info(string message, object? additionalInfo = null);
        void Warning(string message, Exception? exception = null, object? additionalInfo = null);
        void Error(string message, Exception? exception = null, object? additionalInfo = null);
        void Fatal(string message, Exception? exception = null, object? additionalInfo = null);
        void LogGracefulShutdown(string methodName);
    }
}
