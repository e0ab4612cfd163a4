/*
 * Holds one process-wide ILoggerFactory and gives static access to per-type loggers and to
 * enricher registration. Initialize must run before any other member except IsInitialized and
 * GetFactory is used.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Peldera.Infra;
using Peldera.Logging.Abstractions.Interfaces;
using Serilog.Core;

namespace Peldera.Logging.Logger
{
    public static class LogManager
    {
        private static ILoggerFactory _loggerFactory;

        public static void Initialize(ILoggerFactory loggerFactory)
        {
            Ensure.NotNull(nameof(loggerFactory), loggerFactory);
            // A second call replaces the factory. Loggers created earlier keep the factory that
            // made them.
            _loggerFactory = loggerFactory;
        }

        public static bool IsInitialized() => _loggerFactory != null;

        public static IExtendedLogger GetLogger(Type type)
        {
            Ensure.NotNull(nameof(type), type);
            // If Initialize has not run, _loggerFactory is null and this call throws.
            return _loggerFactory.Create(type);
        }
        
        public static IExtendedLogger GetLogger(Type type, Guid sessionId)
        {
            Ensure.NotNull(nameof(type), type);
            return _loggerFactory.Create(type, sessionId);
        }

        public static ILoggerFactory GetFactory()
        {
            return _loggerFactory;
        }

        public static IExtendedLogger GetCurrentClassLogger()
        {
            // Frame 1 is the method that called GetCurrentClassLogger, so the logger is named
            // after that method's declaring type.
            var type = new System.Diagnostics.StackFrame(1).GetMethod().DeclaringType;
            return _loggerFactory.Create(type);
        }

        public static void AddEnricher(ILogEventEnricher enricher)
        {
            _loggerFactory.AddEnricher(enricher);
        }
    }
}
