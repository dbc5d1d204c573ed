using ZalviZa.Constants;

namespace ZalviZa.Extensions;

public static class HttpContextExtensions
{
    public static string GetClientIp(this HttpContext context)
    {
        var result = context.Connection.RemoteIpAddress?.ToString()  ??
                     context.Request.Headers["X-Forwarded-For"].FirstOrDefault() ?? "unknown";

        return result;
    }
    
    public static string? GetAccessToken(this HttpContext context) =>
        context.User.Claims.FirstOrDefault(c => c.Type == ClaimTypes.AccessToken)?.Value;
}
