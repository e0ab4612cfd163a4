/*
 * Adapts a Serilog logger to both the project's IExtendedLogger methods (Debug through Fatal) and
 * the Microsoft ILogger contract. Every write passes the caller's text as a property value, and a
 * non-null additional-info object is normalized into a small dictionary that Serilog destructures.
 * Microsoft logging calls go through Log, which formats the state once and forwards it to the
 * matching level method.
 */
using System;
using Peldera.Infra;
using Peldera.Logging.Abstractions.Interfaces;
using Microsoft.Extensions.Logging;
using ILogger = Serilog.ILogger;

namespace Peldera.Logging.Logger
{
    public sealed class ExtendedLogger : IExtendedLogger
    {
        private readonly ILogger _logger;
        /// <summary>
        /// The caller's message is passed as the value of {Message} rather than used as the
        /// template. Braces inside the message are therefore never parsed as placeholders.
        /// </summary>
        private const string Message = "{Message}";
        /// <summary>
        /// The @ prefix makes Serilog destructure the normalized dictionary into structured
        /// properties instead of calling ToString on it.
        /// </summary>
        private const string MessageAdditionalInfo = "{Message} {@AdditionalInfo}";

        public ExtendedLogger(ILogger logger)
        {
            Ensure.NotNull(nameof(logger), logger);
            _logger = logger;
        }

        public void Debug(string message, object? additionalInfo = null)
        {
            // With no additional info, the shorter template is used, so the event has no
            // AdditionalInfo property at all.
            if (additionalInfo == null)
            {
                _logger.Debug(Message, message);
                return;
            }
            _logger.Debug(MessageAdditionalInfo, message, additionalInfo.NormalizeAdditionalInfo());
        }

        public void Info(string message, object? additionalInfo = null)
        {
            if (additionalInfo == null)
            {
                _logger.Information(Message, message);
                return;
            }
            _logger.Information(MessageAdditionalInfo, message, additionalInfo.NormalizeAdditionalInfo());
        }

        public void Warning(string message, Exception? exception = null, object? additionalInfo = null)
        {
            if (additionalInfo == null)
            {
                _logger.Warning(exception, Message, message);
                return;
            }
            _logger.Warning(exception, MessageAdditionalInfo, message, additionalInfo.NormalizeAdditionalInfo());
        }

        public void Error(string message, Exception? exception = null, object? additionalInfo = null)
        {
            if (additionalInfo == null)
            {
                _logger.Error(exception, Message, message);
                return;
            }
            _logger.Error(exception, MessageAdditionalInfo, message, additionalInfo.NormalizeAdditionalInfo());
        }
        
        public void Fatal(string message, Exception? exception = null, object? additionalInfo = null)
        {
            if (additionalInfo == null)
            {
                _logger.Fatal(exception, Message, message);
                return;
            }
            _logger.Fatal(exception, MessageAdditionalInfo, message, additionalInfo.NormalizeAdditionalInfo());
        }

        public void LogGracefulShutdown(string methodName)
        {
            Ensure.NotNullOrWhitespace(nameof(methodName), methodName);
            // For example, "Run" is written at Information level as "Run was canceled on request".
            Info($"{methodName} was canceled on request");
        }

        /// <summary>
        /// Maps Microsoft levels onto this logger. Only Error, Warning and Critical carry the
        /// exception; Critical is written as Fatal. Trace and any other level are written as Debug.
        /// </summary>
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, 
            Func<TState, Exception, string> formatter)
        {
            // IsEnabled rejects only LogLevel.None. Real level filtering happens in the Microsoft
            // minimum level and in Serilog's configured minimum level.
            if (!IsEnabled(logLevel))
            {
                return;
            }
            var message = formatter(state, exception);

            switch (logLevel)
            {
                case LogLevel.Information:
                    Info(message);
                    break;   
                case LogLevel.Debug:
                    Debug(message);
                    break;
                case LogLevel.Error:
                    Error(message, exception);
                    break;
                case LogLevel.Warning:
                    Warning(message, exception);
                    break;
                case LogLevel.Critical:
                    Fatal(message, exception);
                    break;
                default:
                    Debug(message);
                    break;
            }
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            return logLevel != LogLevel.None;
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            return null;
        }
    }
}
