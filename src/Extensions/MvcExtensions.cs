/*
 * Adds extension methods that put the extended logger in place as the only
 * Microsoft.Extensions.Logging provider on a web host builder or a generic host builder. Both
 * overloads register the same service callback, and that callback builds the provider and replaces
 * any existing providers.
 */
using System;
using Peldera.Infra;
using Peldera.Logging.Abstractions.Interfaces;
using Peldera.Logging.Logger;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Peldera.Logging.Extensions
{
    public static class MvcExtensions
    {
        public static IWebHostBuilder ConfigureExtendedLogger(this IWebHostBuilder hostBuilder, 
            ICustomLoggerConfiguration configuration = null,
            LogLevel minimumLevel = LogLevel.Warning)
        {
            // BuildLoggerConfigAction is called inside the ConfigureServices callback. Loading the
            // configuration and creating the provider therefore happen when the host configures
            // its services, not when this extension is called.
            hostBuilder.ConfigureServices((_, collection) => BuildLoggerConfigAction(configuration, minimumLevel).Invoke(collection));
            return hostBuilder;
        }
        
        public static IHostBuilder ConfigureExtendedLogger(this IHostBuilder hostBuilder, 
            ICustomLoggerConfiguration configuration = null,
            LogLevel minimumLevel = LogLevel.Warning)
        {
            hostBuilder.ConfigureServices((_, collection) => BuildLoggerConfigAction(configuration, minimumLevel).Invoke(collection));
            return hostBuilder;
        }
        
        private static Action<IServiceCollection> BuildLoggerConfigAction(ICustomLoggerConfiguration configuration = null,
            LogLevel minimumLevel = LogLevel.Warning)
        {
            // When no configuration is passed, one is loaded through
            // ConfigurationProvider.LoadFromEnvironmentVariables.
            configuration = configuration
                            ?? new ConfigurationProvider().LoadFromEnvironmentVariables<ICustomLoggerConfiguration>();

            // Creating the provider also initializes the static LogManager if it has not been
            // initialized yet.
            var loggerProvider = new ExtendedLoggerProvider(configuration);

            return services =>
                services.AddLogging(builder => ConfigureLogging(builder, minimumLevel, loggerProvider));
        }
        
        private static void ConfigureLogging(ILoggingBuilder builder, LogLevel minimumLevel,
            ILoggerProvider loggerProvider)
        {
            // Clearing first leaves this provider as the only one. Events below minimumLevel
            // (Warning by default) are dropped here, before Serilog applies its own minimum level.
            builder.ClearProviders();
            builder.SetMinimumLevel(minimumLevel);
            builder.AddProvider(loggerProvider);
        }
    }
}
