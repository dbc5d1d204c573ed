/*
 * Entry point of the process. It sets up the static Serilog logger, logs build and OS details,
 * then builds and runs the web host. The host uses Autofac as its container, and Startup supplies
 * the services and the request pipeline. Any exception that escapes the host is logged as fatal.
 */
using Serilog;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Serilog.Configuration;
using ZalviZa.Logging;
using Serilog.Events;
using Serilog.Sinks.SystemConsole.Themes;
using Autofac;
using Autofac.Extensions.DependencyInjection;

namespace ZalviZa
{
    [ExcludeFromCodeCoverage]
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Debug is the global floor, so the Verbose levels on both sinks still let nothing
            // below Debug through. Microsoft namespaces drop to Warning, except hosting lifetime,
            // where the more specific override keeps start and stop messages at Information. The
            // file sink rolls only by size: 10 * 1024 * 1024 = 10,485,760 bytes per file, with at
            // most 31 files kept.
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Debug()
                .MinimumLevel.Override("Microsoft", LogEventLevel.Warning)
                .MinimumLevel.Override("Microsoft.Hosting.Lifetime", LogEventLevel.Information)
                .Enrich
                    .FromLogContext()
                .Enrich
                    .WithCaller()
                .Enrich
                    .WithThreadId()
                .WriteTo
                    .Console(
                        LogEventLevel.Verbose,
                        outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff z} [{ThreadId}] {Level:u3} {Caller} - {Message}{NewLine}{Exception}",
                        theme: ConsoleTheme.None
                    )
                .WriteTo
                    .File(
                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Sellenix System", "Sellenix System Application Credentials Broker", "Logs", $"ZalviZa.log"),
                        fileSizeLimitBytes: 10L * 1024 * 1024,
                        restrictedToMinimumLevel: LogEventLevel.Verbose,
                        rollOnFileSizeLimit: true,
                        retainedFileCountLimit: 31,
                        rollingInterval: RollingInterval.Infinite
                    )
                .CreateLogger();

            try
            {
                LogAssemblyInformation();

                Log.Information("Starting...");
                // Run blocks until the host shuts down, so the following log line is written only
                // after shutdown.
                CreateHostBuilder(args)
                    .Build()
                    .Run();
                Log.Information("Started!");
            }
            catch (Exception e)
            {
                Log.Fatal(e, "Host terminated unexpectedly");
            }
            finally
            {
                // Flushes buffered events to the sinks before the process exits, including after a
                // fatal error.
                Log.CloseAndFlush();
            }
        }

        /// <summary>
        /// UseSerilog sends the host's ILogger output through the static logger set in Main, and
        /// the Autofac factory is what lets Startup.ConfigureContainer receive a ContainerBuilder.
        /// </summary>
        public static IHostBuilder CreateHostBuilder(string[] args) =>
            Host.CreateDefaultBuilder(args)
                .UseSerilog()
                .UseServiceProviderFactory(new AutofacServiceProviderFactory())
                .ConfigureWebHostDefaults(webBuilder =>
                {
                    webBuilder.UseStartup<Startup>();
                });

        private static void LogAssemblyInformation()
        {
            // Reads the version resource of the assembly that contains Startup, found through that
            // assembly's file path.
            var versionInfo = FileVersionInfo.GetVersionInfo(typeof(Startup).Assembly.Location);
            Log.Information("Company: {CompanyName}, Product: {ProductName}", versionInfo.CompanyName, versionInfo.ProductName);
            Log.Information("Product version: {ProductVersion}", versionInfo.ProductVersion);
            Log.Information("File version: {FileVersion}", versionInfo.FileVersion);
            Log.Information("OS version: {OSVersion}", Environment.OSVersion);
            Log.Information("Is 64Bit Process: {Is64BitProcess}", Environment.Is64BitProcess);
        }
    }
}
