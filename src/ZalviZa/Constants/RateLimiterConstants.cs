/*
 * Names of four rate-limiter policies; any code that registers or applies a policy must use these
 * exact strings.
 */
namespace ZalviZa.Constants;

public static class RateLimiterConstants
{
    public const string RateLimiterAccessTokenPolicyName = "RateLimiterAccessTokenPolicy";
    
    public const string RateLimiterSecretDetailsPolicyName = "RateLimiterSecretDetailsPolicy";
    
    public const string RateLimiterNormalPolicyName = "RateLimiterNormalPolicy";
    
    public const string RateLimiterHighloadPolicyName = "RateLimiterHighloadPolicy";
}
