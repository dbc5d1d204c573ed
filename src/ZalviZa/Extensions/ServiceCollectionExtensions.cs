/*
 * Registers ASP.NET Core rate limiting from configuration. The options are bound once from the
 * configured section, and four named fixed-window policies plus a global per-IP limiter are built
 * from them. Controllers pick a policy by name through EnableRateLimiting, and the global limiter
 * applies as well. A rejected request gets 429, a warning log line and, when the lease supplies
 * one, a Retry-After header.
 */
using ZalviZa.Constants;
using ZalviZa.Middlewares;
using ZalviZa.Models;
using Microsoft.AspNetCore.RateLimiting;
using System.Diagnostics.CodeAnalysis;
using System.Threading.RateLimiting;

namespace ZalviZa.Extensions;

[ExcludeFromCodeCoverage]
public static class ServiceCollectionExtensions
{
    public static void AddRateLimiters(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        var rateLimiterOptions = new RequestRateLimiterOptions();

        // Binding happens once, at registration. The lambdas below capture this instance, so
        // configuration changes made later are not picked up.
        configuration.GetSection(RequestRateLimiterOptions.SectionName).Bind(rateLimiterOptions);
        
        services.AddRateLimiter(options =>
        {
            options.RejectionStatusCode = StatusCodes.Status429TooManyRequests;

            options.OnRejected = async (context, _) => {
                // The logger is resolved from the request's services because this callback runs
                // separately for each rejected request.
                var logger = context.HttpContext.RequestServices.GetRequiredService<ILogger<RateLimitTrackingMiddleware>>();

                logger.LogWarning("Rate limit exceeded for {Path}. Ip: {IP}.", context.HttpContext.Request.Path, context.HttpContext.GetClientIp());

                // The header is whole seconds, truncated and formatted with invariant culture. For
                // example, a retry-after of 90.7 seconds is sent as "90".
                if (context.Lease.TryGetMetadata(MetadataName.RetryAfter, out var retryAfter))
                {
                    context.HttpContext.Response.Headers.RetryAfter =
                        ((int)retryAfter.TotalSeconds).ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                }

                // This ends the response once the status and header are set.
                await context.HttpContext.Response.CompleteAsync();
            };
            
            options.AddPolicy(
                policyName: RateLimiterConstants.RateLimiterAccessTokenPolicyName,
                httpContext => 
                    RateLimitPartition.GetFixedWindowLimiter(httpContext.GetClientIp(),
                        _ => new FixedWindowRateLimiterOptions()
                        {
                            PermitLimit = rateLimiterOptions.AccessToken.PermitLimit,
                            Window = rateLimiterOptions.AccessToken.Window
                        }));

            options.AddPolicy(
                policyName: RateLimiterConstants.RateLimiterSecretDetailsPolicyName,
                httpContext => 
                    RateLimitPartition.GetFixedWindowLimiter(httpContext.GetAccessToken() ?? httpContext.GetClientIp(),
                        _ => new FixedWindowRateLimiterOptions()
                        {
                            PermitLimit = rateLimiterOptions.SecretDetails.PermitLimit,
                            Window = rateLimiterOptions.SecretDetails.Window
                        }));

            options.AddPolicy(
                policyName: RateLimiterConstants.RateLimiterNormalPolicyName,
                httpContext => 
                    RateLimitPartition.GetFixedWindowLimiter(httpContext.GetAccessToken() ?? httpContext.GetClientIp(),
                        _ => new FixedWindowRateLimiterOptions()
                        {
                            PermitLimit = rateLimiterOptions.Normal.PermitLimit,
                            Window = rateLimiterOptions.Normal.Window
                        }));

            options.AddPolicy(
                policyName: RateLimiterConstants.RateLimiterHighloadPolicyName,
                httpContext => 
                    RateLimitPartition.GetFixedWindowLimiter(httpContext.GetAccessToken() ?? httpContext.GetClientIp(),
                        _ => new FixedWindowRateLimiterOptions()
                        {
                            PermitLimit = rateLimiterOptions.Highload.PermitLimit,
                            Window = rateLimiterOptions.Highload.Window
                        }));

            // The global limiter counts every request per client IP. A request that also falls
            // under a named policy needs a permit from both.
            options.GlobalLimiter = PartitionedRateLimiter.Create<HttpContext, string>(
                httpContext => RateLimitPartition.GetFixedWindowLimiter(
                    httpContext.GetClientIp(),
                    _ => new FixedWindowRateLimiterOptions
                    {
                        PermitLimit = rateLimiterOptions.Global.PermitLimit,
                        Window = rateLimiterOptions.Global.Window
                    }));
        });
    } 
}
