/*
 * Writes each Serilog event as a single line of compact JSON. The line holds the UTC timestamp,
 * the raw message template, renderings of any formatted tokens, the level, the exception text and
 * every property. Property names beginning with @ are escaped so they cannot collide with the
 * reserved @ fields.
 */
using System;
using System.IO;
using System.Linq;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Json;
using Serilog.Parsing;

namespace Peldera.Logging.Logger
{
    public sealed class SimpleJsonFormatter : ITextFormatter
    {
        private readonly JsonValueFormatter _valueFormatter;

        public SimpleJsonFormatter(JsonValueFormatter valueFormatter = null)
        {
            // By default, the $type tag name is used when structured values record their type.
            _valueFormatter = valueFormatter ?? new JsonValueFormatter(typeTagName: "$type");
        }

        public void Format(LogEvent logEvent, TextWriter output)
        {
            FormatEvent(logEvent, output, _valueFormatter);
            // The line break after each object makes the output newline-delimited JSON, one event
            // per line.
            output.WriteLine();
        }

        public static void FormatEvent(LogEvent logEvent, TextWriter output, JsonValueFormatter valueFormatter)
        {
            if (logEvent == null)
            {
                throw new ArgumentNullException(nameof(logEvent));
            }
            if (output == null)
            {
                throw new ArgumentNullException(nameof(output));
            }
            if (valueFormatter == null)
            {
                throw new ArgumentNullException(nameof(valueFormatter));
            }

            output.Write("{\"@timestamp\":\"");
            // The "O" round-trip format keeps full precision and ends in Z, because the timestamp
            // is converted to UTC first.
            output.Write(logEvent.Timestamp.UtcDateTime.ToString("O"));
            output.Write("\",\"@mt\":");
            JsonValueFormatter.WriteQuotedJsonString(logEvent.MessageTemplate.Text, output);

            // Only placeholders that carry a format string, such as {Elapsed:0.00}, get a rendered
            // value in @r, in template order. If there are none, the @r key is omitted.
            var tokensWithFormat = logEvent.MessageTemplate.Tokens
                .OfType<PropertyToken>()
                .Where(pt => pt.Format != null);

            if (tokensWithFormat.Any())
            {
                output.Write(",\"@r\":[");
                var delimStart = "";
                foreach (var r in tokensWithFormat)
                {
                    output.Write(delimStart);
                    delimStart = ",";
                    var space = new StringWriter();
                    r.Render(logEvent.Properties, space);
                    JsonValueFormatter.WriteQuotedJsonString(space.ToString(), output);
                }

                output.Write(']');
            }

            output.Write(",\"Level\":\"");
            output.Write(logEvent.Level);
            output.Write('\"');

            if (logEvent.Exception != null)
            {
                output.Write(",\"Exception\":");
                JsonValueFormatter.WriteQuotedJsonString(logEvent.Exception.ToString(), output);
            }

            foreach (var property in logEvent.Properties)
            {
                var name = property.Key;
                // A name such as "@foo" is written as "@@foo", so it cannot clash with @timestamp,
                // @mt or @r.
                if (name.Length > 0 && name[0] == '@')
                {
                    name = '@' + name;
                }

                output.Write(',');
                JsonValueFormatter.WriteQuotedJsonString(name, output);
                output.Write(':');
                // Each value is written by the JsonValueFormatter, so destructured objects such as
                // AdditionalInfo come out as nested JSON.
                valueFormatter.Format(property.Value, output);
            }

            output.Write('}');
        }
    }
}
