/*
 * Checks the static LogManager. After Initialize, it hands out loggers from the given factory, by
 * calling class, by type, or by type and session. Enrichers added through it show on events logged
 * after the call. A second test checks that ExtendedLoggerContextEnricher adds its properties only
 * inside the using block and accepts null.
 */
using System;
using System.Collections.Generic;
using Peldera.Logging.Enrichers;
using Peldera.Logging.Logger;
using Serilog.Core.Enrichers;
using Xunit;

namespace Peldera.Logging.Tests
{
    public class LogManagerTests
    {
        [Fact]
        public void HandsOutLoggersOfTheProcessWideFactory()
        {
            var sessionId = Guid.NewGuid();
            var factory = new ExtendedLoggerFactory(new CustomLoggerConfiguration());
            // LogManager is process-wide, so this replaces any factory an earlier test set.
            LogManager.Initialize(factory);
            // GetCurrentClassLogger names the class that calls it, here LogManagerTests.
            var current = LogManager.GetCurrentClassLogger();

            var lines = TestOutput.JsonLines(() =>
            {
                current.Info("current");
                LogManager.GetLogger(typeof(Uri), sessionId).Info("by type and session");
                LogManager.AddEnricher(new PropertyEnricher("Added", "yes"));
                LogManager.GetLogger(typeof(Uri)).Info("after enricher");
            });

            Assert.True(LogManager.IsInitialized());
            Assert.Same(factory, LogManager.GetFactory());
            Assert.Equal("LogManagerTests", lines[0].GetProperty("Class").GetString());
            Assert.Equal("Uri", lines[1].GetProperty("Class").GetString());
            Assert.Equal(sessionId.ToString(), lines[1].GetProperty("SessionId").GetString());
            // This event was logged before AddEnricher, so it lacks Added.
            Assert.False(lines[1].TryGetProperty("Added", out _));
            Assert.Equal("yes", lines[2].GetProperty("Added").GetString());
            // Initialize refuses null with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => LogManager.Initialize(null));
        }

        [Fact]
        public void AttachesContextPropertiesUntilDisposed()
        {
            var logger = new ExtendedLoggerFactory(new CustomLoggerConfiguration()).Create(typeof(LogManagerTests));
            var enricher = new ExtendedLoggerContextEnricher();

            var lines = TestOutput.JsonLines(() =>
            {
                using (enricher.Enrich(new Dictionary<string, object> { ["RequestId"] = "r-1" }))
                {
                    logger.Info("inside");
                }
                logger.Info("outside");
            });

            // The property shows only on the event logged inside the using block.
            Assert.Equal("r-1", lines[0].GetProperty("RequestId").GetString());
            Assert.False(lines[1].TryGetProperty("RequestId", out _));
            // Enrich accepts null and still returns a disposable handle.
            using (var handle = enricher.Enrich(null))
            {
                Assert.NotNull(handle);
            }
        }
    }
}
