/*
 * Drives ExtendedLoggerFactory through each of its outputs and checks what arrives: JSON lines on
 * stdout captured by TestOutput, the pretty console template, a log file named by time, Serilog's
 * inner error log, events posted to the SeqStub process, and a Serilog configuration the caller
 * builds. Each test builds its own factory, so settings don't carry over between tests. Files go
 * to a fresh temp folder from TestOutput.TempDirectory.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Peldera.Logging.Logger;
using Serilog;
using Serilog.Core;
using Serilog.Core.Enrichers;
using Serilog.Events;
using Xunit;

namespace Peldera.Logging.Tests
{
    public class ExtendedLoggerFactoryTests
    {
        [Fact]
        public void WritesOneJsonLineAnEventAboveTheLevel()
        {
            var sessionId = Guid.NewGuid();
            // The default configuration writes JSON to stdout at Information, so the Debug call
            // below is filtered out.
            var factory = new ExtendedLoggerFactory(new CustomLoggerConfiguration());

            var lines = TestOutput.JsonLines(() =>
            {
                factory.Create(typeof(ExtendedLoggerFactoryTests), sessionId).Info("with session");
                factory.Create(typeof(ExtendedLoggerFactoryTests)).Debug("below level");
                factory.Create(typeof(ExtendedLoggerFactoryTests)).Info("without session");
            });

            // Three calls give two lines because Debug is below the default Information level.
            Assert.Equal(2, lines.Count);
            Assert.Equal("with session", lines[0].GetProperty("Message").GetString());
            Assert.Equal("Information", lines[0].GetProperty("Level").GetString());
            Assert.Equal("ExtendedLoggerFactoryTests", lines[0].GetProperty("Class").GetString());
            Assert.Equal("Peldera.Logging.Tests", lines[0].GetProperty("Namespace").GetString());
            // Class and Namespace split the type's full name, while SourceContext keeps it whole.
            Assert.Equal(typeof(ExtendedLoggerFactoryTests).FullName, lines[0].GetProperty("SourceContext").GetString());
            Assert.Equal(sessionId.ToString(), lines[0].GetProperty("SessionId").GetString());
            Assert.True(lines[0].TryGetProperty("Version", out _));
            // A logger created without a session id writes no SessionId property at all.
            Assert.False(lines[1].TryGetProperty("SessionId", out _));
        }

        [Fact]
        public void RefusesALevelThatNamesNoLevel()
        {
            // The level is matched case-sensitively.
            var configuration = new CustomLoggerConfiguration { LogEventLevel = "information" };

            // The level name is checked when the factory is constructed, and the error message
            // quotes the rejected text.
            var exception = Assert.Throws<ArgumentException>(() => new ExtendedLoggerFactory(configuration));
            Assert.Contains("'information'", exception.Message);
        }

        [Fact]
        public void WritesThePrettyTemplateWhenPrettyIsOn()
        {
            var factory = new ExtendedLoggerFactory(new CustomLoggerConfiguration { Pretty = true });

            var output = TestOutput.CaptureConsole(() =>
                factory.Create(typeof(ExtendedLoggerFactoryTests)).Info("pretty", new { Id = 7 }));

            // The output starts with a line break, then the timestamp with its offset, the level,
            // a tab and a space, the class, and the quoted message. The extra data closes it:
            // Info("pretty", new { Id = 7 }) ends in [("Id": 7)] followed by a space.
            Assert.Matches(@"^\r?\n\d{4}-\d\d-\d\dT\d\d:\d\d:\d\d[+-]\d\d:\d\d Information\t ExtendedLoggerFactoryTests ""pretty"" .*\[\(""Id"": 7\)\] $", output);
        }

        [Fact]
        public void WritesTheFullTemplateToAFileNamedByTime()
        {
            var directory = TestOutput.TempDirectory();
            // Stdout is off, so only the file is looked at.
            var factory = new ExtendedLoggerFactory(new CustomLoggerConfiguration { LogFileLocation = directory, EnableStdout = false });

            factory.Create(typeof(ExtendedLoggerFactoryTests)).Warning("to file", new InvalidOperationException("bad"), new { Id = 7 });

            // One event gives exactly one file, named by time to the second in the form
            // yyyy-MM-dd_HH_mm_ss.log.
            var file = Assert.Single(Directory.GetFiles(directory));
            Assert.Matches(@"\d{4}-\d\d-\d\d_\d\d_\d\d_\d\d\.log$", file);
            var text = File.ReadAllText(file);
            // The file line shows the level, a tab, the class, the quoted message, the extra data
            // as [("Id": 7)] twice, and then the exception type and message.
            Assert.Contains("Warning\t ExtendedLoggerFactoryTests \"to file\" [(\"Id\": 7)] [(\"Id\": 7)] System.InvalidOperationException: bad", text);
            // The remaining properties follow as one JSON object; with the default configuration,
            // Version is written as null.
            Assert.Contains("{\"SourceContext\":\"Peldera.Logging.Tests.ExtendedLoggerFactoryTests\",\"Namespace\":\"Peldera.Logging.Tests\",\"Version\":null}", text);
        }

        [Fact]
        public void WritesSerilogsOwnErrorsToTheInnerLog()
        {
            var directory = TestOutput.TempDirectory();
            // The enricher throws on every event, so Serilog reports the failure through its own
            // error log.
            var factory = new ExtendedLoggerFactory(
                new CustomLoggerConfiguration { LogFileLocation = directory, EnableInnerLog = true, EnableStdout = false },
                new List<ILogEventEnricher> { new FailingEnricher() });

            // The inner log sits in the configured log folder under a fixed file name.
            var innerLog = Path.Combine(directory, "serilog_inner_log.log");

            factory.Create(typeof(ExtendedLoggerFactoryTests)).Info("enriched");
            // The Info call still returns normally; the enricher's exception shows up in the inner
            // log instead of reaching the caller.
            Assert.Contains("enricher failed", File.ReadAllText(innerLog));

            // A rebuild closes the inner log it opened before and opens it anew.
            factory.AddEnricher(new FailingEnricher());
            factory.Create(typeof(ExtendedLoggerFactoryTests)).Info("enriched again");
            Assert.Contains("enricher failed", File.ReadAllText(innerLog));
            // /proc/self/fd lists this process's open file handles, so this check only runs on
            // Linux. Exactly one handle pointing at the inner log shows that the earlier handle
            // was closed.
            Assert.Single(new DirectoryInfo("/proc/self/fd").GetFiles(), fd => fd.LinkTarget == innerLog);
        }

        [Fact]
        public void SendsEventsToSeq()
        {
            var stubProject = Path.Combine(RepositoryRoot(), "stubs", "SeqStub");
            var received = new ConcurrentQueue<string>();
            // dotnet run builds and then starts the stub project, which is why the first wait
            // allows up to three minutes. Stdout is redirected so the test can read what the stub
            // prints.
            using (var stub = Process.Start(new ProcessStartInfo("dotnet", $"run --project \"{stubProject}\"") { RedirectStandardOutput = true }))
            {
                // e.Data is null once the output stream closes, and that case is stored as an
                // empty string.
                stub.OutputDataReceived += (_, e) => received.Enqueue(e.Data ?? "");
                stub.BeginOutputReadLine();
                try
                {
                    // Waits for the stub's listening line before logging; on timeout, the
                    // assertion message shows everything printed so far.
                    Assert.True(SpinWait.SpinUntil(() => received.Any(line => line.Contains("listening")), TimeSpan.FromMinutes(3)), string.Join("\n", received));
                    // A fresh Guid in the message means a match can't come from any other output.
                    var message = "to seq " + Guid.NewGuid();
                    var factory = new ExtendedLoggerFactory(new CustomLoggerConfiguration { EnableSeq = true, EnableStdout = false });

                    factory.Create(typeof(ExtendedLoggerFactoryTests)).Info(message);

                    // The sink sends in batches about every two seconds.
                    Assert.True(SpinWait.SpinUntil(() => received.Any(line => line.Contains(message)), TimeSpan.FromSeconds(30)));
                }
                finally
                {
                    // Kills the whole tree, so the stub process stops as well as the dotnet run
                    // that launched it; the stub's loop never ends on its own.
                    stub.Kill(entireProcessTree: true);
                }
            }
        }

        [Fact]
        public void UsesACallersOwnSerilogConfiguration()
        {
            var sink = new ListSink();
            // This constructor takes a ready Serilog LoggerConfiguration plus enrichers; Tenant
            // reaching the ListSink shows the enrichers are applied to it.
            var factory = new ExtendedLoggerFactory(new LoggerConfiguration().WriteTo.Sink(sink),
                new List<ILogEventEnricher> { new PropertyEnricher("Tenant", "a") });
            var defaultSink = new ListSink();
            // AddEnricher on DefaultLoggerFactory returns a logger whose events carry the added
            // property.
            var defaultFactory = new DefaultLoggerFactory(new LoggerConfiguration().WriteTo.Sink(defaultSink));

            factory.Create(typeof(ExtendedLoggerFactoryTests)).Info("own");
            defaultFactory.AddEnricher(new PropertyEnricher("Added", 1)).Information("default");

            Assert.Equal("a", ((ScalarValue)Assert.Single(sink.Events).Properties["Tenant"]).Value);
            Assert.True(Assert.Single(defaultSink.Events).Properties.ContainsKey("Added"));
        }

        /// <summary>
        /// Walks up from the test binaries' folder until it reaches a folder that contains stubs.
        /// </summary>
        private static string RepositoryRoot()
        {
            var directory = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(directory.FullName, "stubs")))
            {
                directory = directory.Parent;
            }
            return directory.FullName;
        }

        /// <summary>
        /// Throws from every Enrich call, which makes Serilog write to its inner log.
        /// </summary>
        private class FailingEnricher : ILogEventEnricher
        {
            public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
            {
                throw new InvalidOperationException("enricher failed");
            }
        }
    }
}
