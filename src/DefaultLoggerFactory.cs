/*
 * Wraps a Serilog LoggerConfiguration so that extra enrichers are attached before the Serilog
 * logger is built. ExtendedLoggerFactory passes its configuration and its enricher list here and
 * then calls Create once to get its root logger.
 */
using Serilog;
using Serilog.Core;

namespace Peldera.Logging
{
    public class DefaultLoggerFactory
    {
        private LoggerConfiguration _configuration;
        
        /// <summary>
        /// The enrichers are added to the configuration object the caller passed in, so the
        /// caller's configuration changes too.
        /// </summary>
        public DefaultLoggerFactory(LoggerConfiguration configuration, ILogEventEnricher[] enrichers = null)
        {
            if (enrichers != null)
            {
                configuration.Enrich.With(enrichers);
            }
            
            _configuration = configuration;
        }

        public ILogger AddEnricher(ILogEventEnricher enricher)
        {
            _configuration.Enrich.With(enricher);
            return Create();
        }

        public ILogger Create()
        {
            return _configuration.CreateLogger();
        }
    }
}
