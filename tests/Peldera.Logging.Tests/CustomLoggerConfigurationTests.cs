/*
 * Checks the defaults of the parameterless configuration: stdout on, the Information level, and a
 * pretty template with class, message and extra data. Also checks that the four-argument
 * constructor rejects a blank first argument with ArgumentException and a null level with
 * ArgumentNullException.
 */
using System;
using Peldera.Logging.Logger;
using Xunit;

namespace Peldera.Logging.Tests
{
    public class CustomLoggerConfigurationTests
    {
        [Fact]
        public void DefaultsToJsonStdoutAtInformationAndRefusesBlankSettings()
        {
            var defaults = new CustomLoggerConfiguration();

            Assert.True(defaults.EnableStdout);
            Assert.Equal("Information", defaults.LogEventLevel);
            Assert.Contains("{Class} {Message} {@AdditionalInfo}", defaults.PrettyTemplate);
            Assert.Throws<ArgumentException>(() => new CustomLoggerConfiguration(" ", true, false, "Information"));
            Assert.Throws<ArgumentNullException>(() => new CustomLoggerConfiguration("logs", true, false, null));
        }
    }
}
