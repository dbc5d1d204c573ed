/*
 * Holds the rate limiter settings read from the RateLimiter configuration section, with one permit
 * count and one window length per policy and built-in defaults for each.
 */
using System;

namespace ZalviZa.Models
{
    public class RequestRateLimiterOptions
    {
        public const string SectionName = "RateLimiter";

        public RateLimiterPolicyOptions AccessToken { get; } = new RateLimiterPolicyOptions { PermitLimit = 10, WindowSeconds = 60 };

        /// <summary>
        /// The default is 10 permits per 1-second window, far shorter than the 60-second windows of
        /// the other policies.
        /// </summary>
        public RateLimiterPolicyOptions SecretDetails { get; } = new RateLimiterPolicyOptions { PermitLimit = 10, WindowSeconds = 1 };

        public RateLimiterPolicyOptions Normal { get; } = new RateLimiterPolicyOptions { PermitLimit = 10, WindowSeconds = 60 };

        public RateLimiterPolicyOptions Highload { get; } = new RateLimiterPolicyOptions { PermitLimit = 5, WindowSeconds = 60 };

        public RateLimiterPolicyOptions Global { get; } = new RateLimiterPolicyOptions { PermitLimit = 20, WindowSeconds = 60 };
    }

    public class RateLimiterPolicyOptions
    {
        public int PermitLimit { get; init; }

        public int WindowSeconds { get; init; }

        /// <summary>
        /// Converts the seconds count into a TimeSpan for the limiter APIs, so 60 becomes one
        /// minute.
        /// </summary>
        public TimeSpan Window => TimeSpan.FromSeconds(WindowSeconds);
    }
}
