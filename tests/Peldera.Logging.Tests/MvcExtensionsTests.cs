/*
 * Checks ConfigureExtendedLogger on the generic host and on the web host. Host ILogger<T> loggers
 * write JSON lines through the extended logger, filtered by the host's minimum level, which is
 * Warning when none is given; Critical comes out as Fatal. Without a configuration, the settings
 * come from environment variables.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Peldera.Logging.Extensions;
using Peldera.Logging.Logger;
using Xunit;

namespace Peldera.Logging.Tests
{
    public class MvcExtensionsTests
    {
        /// <summary>
        /// xUnit calls this before each test, so each test starts with LogManager uninitialized.
        /// </summary>
        public MvcExtensionsTests()
        {
            TestOutput.ResetLogManager();
        }

        [Fact]
        public void HostLoggersWriteThroughTheProviderFromWarningByDefault()
        {
            var lines = TestOutput.JsonLines(() =>
            {
                using (var host = Host.CreateDefaultBuilder()
                           .ConfigureExtendedLogger(new CustomLoggerConfiguration { LogEventLevel = "Debug" })
                           .Build())
                {
                    var logger = host.Services.GetRequiredService<ILogger<MvcExtensionsTests>>();
                    logger.LogInformation("below minimum");
                    logger.LogWarning("warning {Count}", 2);
                    logger.LogCritical(new InvalidOperationException("bad"), "critical");
                }
            });

            // Information is dropped even though the configuration allows Debug, because the host
            // minimum defaults to Warning. Arguments are rendered into Message: "warning {Count}"
            // with 2 gives "warning 2".
            Assert.Equal(new[] { "warning 2", "critical" }, lines.Select(line => line.GetProperty("Message").GetString()));
            // LogCritical arrives as Fatal.
            Assert.Equal(new[] { "Warning", "Fatal" }, lines.Select(line => line.GetProperty("Level").GetString()));
            Assert.Contains("InvalidOperationException: bad", lines[1].GetProperty("Exception").GetString());
            // Class holds the provider's type name, not the category MvcExtensionsTests.
            Assert.Equal(nameof(ExtendedLoggerProvider), lines[0].GetProperty("Class").GetString());
        }

        [Fact]
        public void WebHostLoggersWriteFromTheGivenLevel()
        {
            var lines = TestOutput.JsonLines(() =>
            {
                var builder = WebApplication.CreateBuilder();
                // With minimumLevel Information, Debug is dropped at the host even though the
                // configuration allows it.
                builder.WebHost.ConfigureExtendedLogger(new CustomLoggerConfiguration { LogEventLevel = "Debug" }, LogLevel.Information);
                using (var app = builder.Build())
                {
                    var logger = app.Services.GetRequiredService<ILogger<MvcExtensionsTests>>();
                    logger.LogDebug("below minimum");
                    logger.LogError(new InvalidOperationException("bad"), "error");
                }
            });

            var line = Assert.Single(lines);
            Assert.Equal("Error", line.GetProperty("Level").GetString());
            Assert.Contains("InvalidOperationException: bad", line.GetProperty("Exception").GetString());
        }

        [Fact]
        public void ReadsTheSettingsFromTheEnvironmentWhenNoneAreGiven()
        {
            // The variables are named after the configuration properties. Warning here drops the
            // Information event below, even though the host minimum is Information.
            Environment.SetEnvironmentVariable("LogEventLevel", "Warning");
            Environment.SetEnvironmentVariable("EnableStdout", "true");
            try
            {
                var lines = TestOutput.JsonLines(() =>
                {
                    using (var host = Host.CreateDefaultBuilder().ConfigureExtendedLogger(minimumLevel: LogLevel.Information).Build())
                    {
                        var logger = host.Services.GetRequiredService<ILogger<MvcExtensionsTests>>();
                        logger.LogInformation("below the environment's level");
                        logger.LogWarning("from environment");
                    }
                });

                Assert.Equal("from environment", Assert.Single(lines).GetProperty("Message").GetString());
            }
            finally
            {
                // Clearing the variables in finally keeps them from reaching other tests in the
                // process.
                Environment.SetEnvironmentVariable("LogEventLevel", null);
                Environment.SetEnvironmentVariable("EnableStdout", null);
            }
        }
    }
}
