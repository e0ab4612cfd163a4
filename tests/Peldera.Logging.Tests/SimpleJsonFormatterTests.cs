/*
 * Formats one hand-built Serilog event with SimpleJsonFormatter and parses the result as JSON.
 * Checks the timestamp, template, rendered formats, level, exception and properties, and that the
 * optional fields are left out when they have nothing to hold.
 */
using System;
using System.IO;
using System.Text.Json;
using Peldera.Logging.Logger;
using Serilog.Events;
using Serilog.Parsing;
using Xunit;

namespace Peldera.Logging.Tests
{
    public class SimpleJsonFormatterTests
    {
        [Fact]
        public void WritesTheEventAsOneJsonObject()
        {
            var json = Format("Took {Elapsed:0.00} ms", new InvalidOperationException("bad"));

            // The event's 03:04:05 at +02:00 is written as 01:04:05 in UTC, with seven fractional
            // digits.
            Assert.Equal("2026-01-02T01:04:05.0000000Z", json.GetProperty("@timestamp").GetString());
            Assert.Equal("Took {Elapsed:0.00} ms", json.GetProperty("@mt").GetString());
            // @r holds the rendered text of each formatted token: Elapsed 1.5 with 0.00 gives
            // "1.50".
            Assert.Equal("1.50", json.GetProperty("@r")[0].GetString());
            Assert.Equal("Error", json.GetProperty("Level").GetString());
            Assert.StartsWith("System.InvalidOperationException: bad", json.GetProperty("Exception").GetString());
            Assert.Equal(1.5, json.GetProperty("Elapsed").GetDouble());
            // A property named @mt is written as @@mt, so it doesn't clash with the template
            // field.
            Assert.Equal("own", json.GetProperty("@@mt").GetString());

            var plain = Format("Took {Elapsed} ms", null);
            // A template with no format strings gives no @r, and no exception gives no Exception
            // field.
            Assert.False(plain.TryGetProperty("@r", out _));
            Assert.False(plain.TryGetProperty("Exception", out _));
        }

        private static JsonElement Format(string template, Exception exception)
        {
            var logEvent = new LogEvent(
                new DateTimeOffset(2026, 1, 2, 3, 4, 5, TimeSpan.FromHours(2)),
                LogEventLevel.Error,
                exception,
                new MessageTemplateParser().Parse(template),
                new[]
                {
                    new LogEventProperty("Elapsed", new ScalarValue(1.5)),
                    new LogEventProperty("@mt", new ScalarValue("own"))
                });
            var output = new StringWriter();

            new SimpleJsonFormatter().Format(logEvent, output);

            return JsonDocument.Parse(output.ToString()).RootElement;
        }
    }
}
