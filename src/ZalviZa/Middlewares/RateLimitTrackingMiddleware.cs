using ZalviZa.Constants;
using ZalviZa.Extensions;
using ZalviZa.Interfaces;
using ZalviZa.Models;
using Microsoft.AspNetCore.RateLimiting;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using System.Threading.RateLimiting;

namespace ZalviZa.Middlewares;

/// <summary>
/// Middleware that tracks rate limit information for requests.
/// </summary>
/// <param name="next">The next middleware in the pipeline.</param>
/// <param name="cache">The memory cache service.</param>
/// <param name="environment">The environment service.</param>
public class RateLimitTrackingMiddleware(
    RequestDelegate next,
    IMemoryCache cache,
    IEnvironment environment,
    IOptions<RequestRateLimiterOptions> rateLimiterOptions)
{
    private readonly RequestRateLimiterOptions _requestRateLimiterOptions = rateLimiterOptions.Value;

    /// <summary>
    /// Processes the HTTP request to add rate limit information.
    /// </summary>
    /// <param name="context">The HTTP context.</param>
    public async Task InvokeAsync(HttpContext context)
    {
        var endpoint = context.GetEndpoint();
        var rateLimitAttribute = endpoint?.Metadata.GetMetadata<EnableRateLimitingAttribute>();

        if (rateLimitAttribute is null)
        {
            // No rate limiting applied to this endpoint
            await next(context);
            return;
        }

        var policyName = rateLimitAttribute.PolicyName;
        var clientIp = context.GetClientIp();

        // Get rate limit settings from configuration based on policy
        var rateLimitSettings = GetRateLimitSettings(policyName);

        // Generate cache key for this client and policy
        var rateLimitKey = $"rate_limit_{policyName}_{clientIp}";

        // Get current time using the environment service
        var now = environment.OffsetUtcNow;

        // Get or create a window start time
        var windowStartKey = $"{rateLimitKey}_window_start";
        var windowStart = cache.GetOrCreate(windowStartKey, entry =>
        {
            entry.AbsoluteExpiration = now.Add(rateLimitSettings.Window);
            return now;
        });

        // Calculate reset time based on when the window started
        var resetTime = windowStart.Add(rateLimitSettings.Window);
        var secondsUntilReset = Math.Max(0, (int)(resetTime - now).TotalSeconds);

        // Get or create the current count
        var currentCount = cache.GetOrCreate(
            rateLimitKey,
            entry =>
            {
                entry.AbsoluteExpiration = resetTime;
                return 0;
            });

        // Calculate remaining requests
        var remainingRequests = Math.Max(0, rateLimitSettings.PermitLimit - currentCount - 1);

        // Add rate limit headers
        context.Response.Headers["X-RateLimit-Limit"] = rateLimitSettings.PermitLimit.ToString();
        context.Response.Headers["X-RateLimit-Remaining"] = remainingRequests.ToString();
        context.Response.Headers["X-RateLimit-Reset"] = secondsUntilReset.ToString();

        // Increment the count and update the cache
        cache.Set(rateLimitKey, currentCount + 1, resetTime);

        // Call the next middleware
        await next(context);
    }

    /// <summary>
    /// Gets rate limit settings based on the policy name.
    /// </summary>
    /// <param name="policyName">The rate limit policy name.</param>
    /// <returns>Rate limit settings.</returns>
    public FixedWindowRateLimiterOptions GetRateLimitSettings(string policyName)
    {
        switch (policyName)
        {
            case RateLimiterConstants.RateLimiterAccessTokenPolicyName:
                return MapFixedWindowRateLimiterOptions(_requestRateLimiterOptions.AccessToken);
            case RateLimiterConstants.RateLimiterSecretDetailsPolicyName:
                return MapFixedWindowRateLimiterOptions(_requestRateLimiterOptions.SecretDetails);
            case RateLimiterConstants.RateLimiterNormalPolicyName:
                return MapFixedWindowRateLimiterOptions(_requestRateLimiterOptions.Normal);
            case RateLimiterConstants.RateLimiterHighloadPolicyName:
                return MapFixedWindowRateLimiterOptions(_requestRateLimiterOptions.Highload);

            default:
                throw new ArgumentException($"Unknown rate limit policy: {policyName}");
        }
    }

    private static FixedWindowRateLimiterOptions MapFixedWindowRateLimiterOptions(RateLimiterPolicyOptions rateLimiterOptions)
    {
        return new FixedWindowRateLimiterOptions
        {
            PermitLimit = rateLimiterOptions.PermitLimit,
            Window = rateLimiterOptions.Window,
        };
    }
}
