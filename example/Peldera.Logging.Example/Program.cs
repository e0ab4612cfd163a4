/*
 * Starts a web app that logs through the extended logger from Information up. Its endpoint takes
 * message from the query string, logs it through the host ILogger and through a LogManager logger
 * with message and length attached, then echoes it back.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Logging;
using Peldera.Logging.Extensions;
using Peldera.Logging.Logger;

namespace Peldera.Logging.Example
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            // No configuration is given, so the settings come from environment variables.
            builder.WebHost.ConfigureExtendedLogger(minimumLevel: LogLevel.Information);

            var app = builder.Build();
            app.MapGet("/", (string message, ILogger<Program> logger) =>
            {
                logger.LogInformation("Received {Message}", message);
                LogManager.GetLogger(typeof(Program)).Info($"Received {message}", new { Message = message, Length = message.Length });
                return $"Logged: {message}";
            });
            app.Run();
        }
    }
}
