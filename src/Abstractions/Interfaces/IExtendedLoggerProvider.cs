/*
 * Adds no members to ILoggerProvider; it only names a provider type.
 */
using Microsoft.Extensions.Logging;

namespace Peldera.Logging.Abstractions.Interfaces
{
    public interface IExtendedLoggerProvider : ILoggerProvider
    {
    }
}
