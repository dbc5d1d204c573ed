using Microsoft.Net.Http.Headers;

namespace ZalviZa.Middlewares;

/// <summary>
/// Middleware for adding and removing HTTP response headers to enhance security.
/// </summary>
public class ResponseHeadersMiddleware(RequestDelegate next)
{
    /// <summary>
    /// Invokes the middleware to modify response headers.
    /// Removes unnecessary headers like Server and X-Powered-By,
    /// and adds standard security headers to protect against common attacks.
    /// </summary>
    /// <param name="context">The HTTP context for the current request.</param>
    public async Task InvokeAsync(HttpContext context)
    {
        context.Response.OnStarting(() =>
        {
            var headers = context.Response.Headers;

            // Remove headers that might expose server information
            headers.Remove(HeaderNames.Server);
            headers.Remove(HeaderNames.XPoweredBy);
            headers.Remove("X-AspNet-Version");
            headers.Remove("X-AspNetMvc-Version");

            // Set content-type options to prevent MIME-sniffing
            headers.XContentTypeOptions = "nosniff";

            // Set HTTP Strict Transport Security header
            headers.StrictTransportSecurity = "max-age=31536000";

            // Set X-Frame-Options to prevent the site from being embedded into other sites
            headers.XFrameOptions = "DENY";

            // Replace the Content-Security-Policy header with the appropriate policy
            headers.ContentSecurityPolicy = "default-src 'none'; frame-ancestors 'none';";

            // Set the referrer policy
            headers["Referrer-Policy"] = "strict-origin-when-cross-origin";

            return Task.CompletedTask;
        });

        await next(context);
    }
}
