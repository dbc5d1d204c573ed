/*
 * Helpers that pick the key identifying a caller: either the client IP or the access token claim
 * of the user.
 */
using ZalviZa.Constants;

namespace ZalviZa.Extensions;

public static class HttpContextExtensions
{
    public static string GetClientIp(this HttpContext context)
    {
        // The remote address wins. The forwarded header is read only when the address is null, and
        // "unknown" groups every unidentified caller under one key.
        return context.Connection.RemoteIpAddress?.ToString()  ??
               context.Request.Headers["X-Forwarded-For"].FirstOrDefault() ?? "unknown";
    }
    
    public static string? GetAccessToken(this HttpContext context) =>
        context.User.Claims.FirstOrDefault(c => c.Type == ClaimTypes.AccessToken)?.Value;
}
