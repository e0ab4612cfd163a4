/*
 * Pushes a set of key/value pairs onto Serilog's ambient LogContext. Each event logged before the
 * returned handle is disposed carries them, provided the logger was built with
 * Enrich.FromLogContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peldera.Infra;
using Peldera.Logging.Abstractions.Interfaces;
using Serilog.Context;
using Serilog.Core.Enrichers;

namespace Peldera.Logging.Enrichers
{
    public class ExtendedLoggerContextEnricher : IExtendedLoggerEnricher
    {
        public IDisposable Enrich(IDictionary<string, object> properties)
        {
            // When there are no entries, Push is still called with no enrichers, so callers always
            // get a disposable and can keep a using block either way.
            if (properties.IsNullOrEmpty())
            {
                return LogContext.Push();
            }
            
            var propertyEnrichersArray = properties
                .Select(ae => new PropertyEnricher(ae.Key, ae.Value))
                .ToArray();

            return LogContext.Push(propertyEnrichersArray);
        }
    }
}
