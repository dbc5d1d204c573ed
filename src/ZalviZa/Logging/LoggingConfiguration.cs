/*
 * Registers two Serilog enrichers through extension methods on the enrichment configuration:
 * "Caller" and "ThreadId". CallerEnricher walks up the stack from inside Enrich until it reaches
 * the first frame that belongs neither to the Serilog assembly nor to a Serilog or
 * Microsoft.Extensions.Logging namespace. It renders that frame as the abbreviated namespace, type
 * and method. For async methods it reports the method name in place of MoveNext. Both enrichers
 * use AddPropertyIfAbsent, so a property already on the event is kept.
 */
using ZalviZa.Extensions;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;

namespace ZalviZa.Logging;

[ExcludeFromCodeCoverage]
public static class LoggerCallerEnrichmentConfiguration
{
    public static LoggerConfiguration WithCaller(this LoggerEnrichmentConfiguration enrichmentConfiguration)
    {
        return enrichmentConfiguration.With<CallerEnricher>();
    }

    public static LoggerConfiguration WithThreadId(this LoggerEnrichmentConfiguration enrichmentConfiguration)
    {
        return enrichmentConfiguration.With<ThreadIdEnricher>();
    }
}

[ExcludeFromCodeCoverage]
public partial class CallerEnricher : ILogEventEnricher
{
    // <MethodName>d__11
    private static readonly Regex AsyncMethodCallRegex = AsyncMethodNameRegex();

    [GeneratedRegex("<([^>]+)>")]
    private static partial Regex AsyncMethodNameRegex();

    public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
    {
        // StackFrame(0) is Enrich itself. Starting at 3 passes over Enrich and the next two frames
        // without checking them.
        var skip = 3;

        while (true)
        {
            var stack = new StackFrame(skip);
            // Running past the top of the stack without finding a caller records "<unknown
            // method>".
            if (!stack.HasMethod())
            {
                logEvent.AddPropertyIfAbsent(new LogEventProperty("Caller", new ScalarValue("<unknown method>")));
                return;
            }

            var method = stack.GetMethod();
            // the frames of Serilog, of Microsoft.Extensions.Logging and of its Serilog provider lead to the caller
            if (method?.DeclaringType?.Assembly != typeof(Log).Assembly && !IsLoggingNamespace(method?.DeclaringType?.Namespace))
            {
                // Each namespace segment is cut to its first character, so "ZalviZa.Middlewares"
                // becomes "Z.M". A null namespace gives an empty prefix, and the result then
                // starts with ".".
                var abbreviateNamespace = string.Join(
                    '.',
                    method?.DeclaringType?.Namespace?.Split('.')!.Select(p => p.First()) ?? []);

                var type = method?.DeclaringType?.Name ?? string.Empty;
                var name = method?.Name ?? string.Empty;

                // Handle async method calls
                if (name.Contains("MoveNext"))
                {
                    // An async method runs as MoveNext on a nested state-machine type. The outer
                    // declaring type is the real class.
                    type = method?.DeclaringType?.DeclaringType?.Name ?? string.Empty;
                    // Capture group 1 holds the text between the first "<" and ">", so
                    // "<InvokeAsync>d__11" gives "InvokeAsync". With no match, the name stays
                    // "MoveNext".
                    var asyncName = AsyncMethodCallRegex.Matches(method?.DeclaringType?.Name ?? string.Empty)
                        .FirstOrDefault()?.Groups.Values.Skip(1).FirstOrDefault()?.Value;

                    name = asyncName ?? name;
                }

                // For example, "Z.M.AccessTokenAuthenticationMiddleware.InvokeAsync".
                var caller =  $"{abbreviateNamespace}.{type}.{name}";

                logEvent.AddPropertyIfAbsent(new LogEventProperty("Caller", new ScalarValue(caller)));
                return;
            }

            skip++;
        }
    }

    private static bool IsLoggingNamespace(string typeNamespace) =>
        typeNamespace != null && (typeNamespace.StartsWith("Serilog") || typeNamespace.StartsWith("Microsoft.Extensions.Logging"));
}

[ExcludeFromCodeCoverage]
public class ThreadIdEnricher : ILogEventEnricher
{
    public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
    {
        logEvent.AddPropertyIfAbsent(
            propertyFactory.CreateProperty("ThreadId", Environment.CurrentManagedThreadId));
    }
}
