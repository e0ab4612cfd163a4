/*
 * Exposes the extended logger to Microsoft.Extensions.Logging. Creating the provider initializes
 * the static LogManager once, and each logger it creates comes from LogManager.
 */
using Peldera.Logging.Abstractions.Interfaces;
using Microsoft.Extensions.Logging;

namespace Peldera.Logging.Logger
{
    public class ExtendedLoggerProvider : IExtendedLoggerProvider
    {
        private IExtendedLogger _logger;

        public ExtendedLoggerProvider(ICustomLoggerConfiguration configuration)
        {
            // If LogManager already has a factory, it is kept and this configuration is not used.
            if (!LogManager.IsInitialized())
            {
                LogManager.Initialize(new ExtendedLoggerFactory(configuration));
            }
        }

        public void Dispose()
        {
        }

        public ILogger CreateLogger(string categoryName)
        {
            // categoryName is not used. Every logger is created for this provider's type, so the
            // Class property on those events reads ExtendedLoggerProvider.
            _logger = LogManager.GetLogger(typeof(ExtendedLoggerProvider));
            return _logger;
        }
    }
}
