/*
 * Helpers shared by the tests. They capture what is written to Console.Out, parse it as one JSON
 * document a line, clear LogManager's static factory by reflection, and name a fresh temp folder.
 * ListSink collects events in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Peldera.Logging.Logger;
using Serilog.Core;
using Serilog.Events;
using Xunit;

// LogManager, the console and the environment are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Peldera.Logging.Tests
{
    public static class TestOutput
    {
        public static string CaptureConsole(Action action)
        {
            var original = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                // Restored in finally, so an action that throws doesn't leave the console
                // redirected for later tests.
                Console.SetOut(original);
            }
            return output.ToString();
        }

        public static List<JsonElement> JsonLines(Action action)
        {
            // Splitting on \n with empty entries removed drops the trailing blank line; a leftover
            // \r is JSON whitespace, so Windows line ends still parse.
            return CaptureConsole(action)
                .Split('\n', StringSplitOptions.RemoveEmptyEntries)
                .Select(line => JsonDocument.Parse(line).RootElement)
                .ToList();
        }

        /// <summary>
        /// LogManager has no reset, so tests that need it uninitialized clear its field.
        /// </summary>
        public static void ResetLogManager()
        {
            // A static field takes null as the target object; if _loggerFactory were renamed,
            // GetField would return null and this line would throw.
            typeof(LogManager)
                .GetField("_loggerFactory", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, null);
        }

        public static string TempDirectory()
        {
            // Only returns a path; the folder is not created here.
            return Path.Combine(Path.GetTempPath(), "peldera-tests-" + Guid.NewGuid());
        }
    }

    /// <summary>
    /// Keeps each emitted event in memory, in order, so assertions can read its properties.
    /// </summary>
    public class ListSink : ILogEventSink
    {
        public List<LogEvent> Events { get; } = new List<LogEvent>();

        public void Emit(LogEvent logEvent)
        {
            Events.Add(logEvent);
        }
    }
}
