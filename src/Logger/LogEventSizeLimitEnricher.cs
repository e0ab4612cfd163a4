/*
 * Caps the serialized size of the AdditionalInfo property on each log event. An oversized value is
 * replaced with a note plus a truncated JSON prefix.
 */
using Newtonsoft.Json;
using Serilog.Core;
using Serilog.Events;

namespace Peldera.Logging.Logger
{
    public class LogEventSizeLimitEnricher : ILogEventEnricher
    {
        private const int _fieldSizeMaxLimit = 15000;
        private const string _additionalInfoKey = "AdditionalInfo";

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            // Events without AdditionalInfo, such as those written with the plain {Message}
            // template, are left untouched.
            if (logEvent.Properties.TryGetValue(_additionalInfoKey, out var value))
            {
                var stringValue = JsonConvert.SerializeObject(value);
                // The comparison is >=, so a 15000-character value is also replaced. For example,
                // a 20000-character value keeps its first 14999 characters after the note.
                if (stringValue.Length >= _fieldSizeMaxLimit)
                {
                    logEvent.AddOrUpdateProperty(
                        new LogEventProperty(_additionalInfoKey,
                            new ScalarValue(
                                $"AdditionalInfo field size exceeded {nameof(_fieldSizeMaxLimit)}: {_fieldSizeMaxLimit}; " + 
                                "AdditionalInfo truncated object: " +
                                stringValue.Substring(0, _fieldSizeMaxLimit - 1)))
                        );
                }
            }
        }
    }
}
