/*
 * Checks each level method of a Debug-level logger and how extra data is shaped. Anonymous objects
 * and dictionaries become JSON objects, with nested objects and null entries dropped. The limits
 * cap the key count, catch throwing getters and truncate large values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peldera.Logging.Abstractions.Interfaces;
using Peldera.Logging.Logger;
using Xunit;

namespace Peldera.Logging.Tests
{
    public class ExtendedLoggerTests
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so each test gets its own factory; the
        /// Debug level lets the Debug call through.
        /// </summary>
        private readonly IExtendedLogger _logger = new ExtendedLoggerFactory(new CustomLoggerConfiguration { LogEventLevel = "Debug" })
            .Create(typeof(ExtendedLoggerTests));

        [Fact]
        public void LogsEachLevelWithItsExtraData()
        {
            var lines = TestOutput.JsonLines(() =>
            {
                _logger.Debug("debug", new { Id = 1, Nested = new object() });
                _logger.Info("info", new Dictionary<string, object> { ["Key"] = "value", ["Empty"] = null });
                _logger.Warning("warning", new InvalidOperationException("w"));
                _logger.Error("error", new InvalidOperationException("e"), "plain text");
                _logger.Fatal("fatal");
                _logger.LogGracefulShutdown("Run");
            });

            Assert.Equal(new[] { "Debug", "Information", "Warning", "Error", "Fatal", "Information" },
                lines.Select(line => line.GetProperty("Level").GetString()));
            // Nested holds a plain object and is left out, so only Id remains.
            Assert.Equal("{\"Id\":1}", lines[0].GetProperty("AdditionalInfo").GetRawText());
            // The null entry Empty is dropped.
            Assert.Equal("{\"Key\":\"value\"}", lines[1].GetProperty("AdditionalInfo").GetRawText());
            Assert.Contains("InvalidOperationException: w", lines[2].GetProperty("Exception").GetString());
            // A plain string passed as extra data comes out as this object.
            Assert.Equal("{\"$type\":\"Object\"}", lines[3].GetProperty("AdditionalInfo").GetRawText());
            // With no extra data, the AdditionalInfo property is left out entirely.
            Assert.False(lines[4].TryGetProperty("AdditionalInfo", out _));
            // LogGracefulShutdown logs at Information with a fixed message: "Run" gives "Run was
            // canceled on request".
            Assert.Equal("Run was canceled on request", lines[5].GetProperty("Message").GetString());
        }

        [Fact]
        public void LimitsExtraData()
        {
            var lines = TestOutput.JsonLines(() =>
            {
                _logger.Info("many", Enumerable.Range(0, 25).ToDictionary(i => "Key" + i, i => (object)i));
                _logger.Info("throwing", new ThrowingGetter());
                _logger.Info("large", new { Text = new string('x', 20000) });
            });

            // The 25 keys are cut to 20.
            Assert.Equal(20, lines[0].GetProperty("AdditionalInfo").EnumerateObject().Count());
            // A throwing getter doesn't fail the call; its exception text is stored under
            // AdditionalInfoError.
            Assert.Contains("getter failed", lines[1].GetProperty("AdditionalInfo").GetProperty("AdditionalInfoError").GetString());
            var large = lines[2].GetProperty("AdditionalInfo").GetString();
            // A 20000-character value is over the 15000 limit, so the extra data becomes one
            // string: a fixed prefix and then the truncated object, under 15200 characters in all.
            Assert.StartsWith("AdditionalInfo field size exceeded _fieldSizeMaxLimit: 15000; AdditionalInfo truncated object: ", large);
            Assert.True(large.Length < 15200);
        }

        private class ThrowingGetter
        {
            public string Value => throw new InvalidOperationException("getter failed");
        }
    }
}
