/*
 * Adds properties to log events until the returned handle is disposed.
 */
using System;
using System.Collections.Generic;

namespace Peldera.Logging.Abstractions.Interfaces
{
    public interface IExtendedLoggerEnricher
    {
        IDisposable Enrich(IDictionary<string, object> properties);
    }
}
