using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Extensions.Logging;
using ZalviZa.Logging;

namespace ZalviZa.Tests;

public class LoggingTests : ILogEventSink
{
    private readonly List<LogEvent> _events = [];

    void ILogEventSink.Emit(LogEvent logEvent) => _events.Add(logEvent);

    [Fact]
    public async Task EventsCarryTheAbbreviatedCallerAndTheThreadId()
    {
        using var logger = new LoggerConfiguration()
            .MinimumLevel.Debug()
            .Enrich.WithCaller()
            .Enrich.WithThreadId()
            .WriteTo.Sink(this)
            .CreateLogger();

        LogFromPlainMethod(logger);
        await LogFromAsyncMethod(new SerilogLoggerFactory(logger).CreateLogger(nameof(LoggingTests)));

        Assert.Equal(
            ["Z.T.LoggingTests.LogFromPlainMethod", "Z.T.LoggingTests.LogFromAsyncMethod"],
            _events.Select(e => ((ScalarValue)e.Properties["Caller"]).Value));
        Assert.All(_events, e => Assert.IsType<int>(((ScalarValue)e.Properties["ThreadId"]).Value));
    }

    private static void LogFromPlainMethod(Serilog.ILogger logger)
    {
        logger.Information("plain");
    }

    private static async Task LogFromAsyncMethod(Microsoft.Extensions.Logging.ILogger logger)
    {
        await Task.Yield();
        Microsoft.Extensions.Logging.LoggerExtensions.LogDebug(logger, "async");
    }
}
