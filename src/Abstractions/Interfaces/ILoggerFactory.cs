/*
 * Makes per-type loggers, optionally tagged with a session id, and takes Serilog enrichers.
 */
using System;
using Serilog.Core;

namespace Peldera.Logging.Abstractions.Interfaces
{
    public interface ILoggerFactory
    {
        IExtendedLogger Create(Type type, Guid sessionId = default);
        void AddEnricher(ILogEventEnricher enricher);
    }
}
