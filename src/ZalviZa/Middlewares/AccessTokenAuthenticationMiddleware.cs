/*
 * Authenticates requests whose endpoint carries RequiresAuthenticationAttribute, and passes every
 * other request straight on. It sends the Authorization header value and the remote IP to the
 * credentials broker. A non-empty result becomes the Sid claim of a new ClaimsPrincipal on
 * context.User, and that Sid claim is what ContextBehavior later reads for outgoing WCF calls.
 * Every failure path writes a JSON body with a status code and returns without calling the next
 * middleware.
 */
using ApplicationCredentialsBrokerInterface;
using ApplicationCredentialsBrokerInterface.Models;
using ZalviZa.Attributes;
using ZalviZa.Helpers;
using Shared.Module;
using System.Diagnostics.CodeAnalysis;
using System.Security.Claims;

namespace ZalviZa.Middlewares;

using System.ServiceModel;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

/// <summary>
/// Represents a middleware component that handles access token authentication
/// for incoming HTTP requests. This middleware is designed to validate the
/// access token provided in the request headers and ensure that requests to
/// protected endpoints include a valid token.
/// </summary>
public class AccessTokenAuthenticationMiddleware(RequestDelegate next, 
    ILogger<AccessTokenAuthenticationMiddleware> logger)
{
    /// <summary>
    /// Parameters after HttpContext are resolved from the request's services on each call. This
    /// lets the broker be a scoped service, which constructor injection in middleware would not
    /// allow.
    /// </summary>
    public async Task InvokeAsync(
        HttpContext context,
        IApplicationCredentialsBroker applicationCredentialsBroker)
    {
        var endpoint = context.GetEndpoint();
        // A request with no matched endpoint has no metadata, so it is treated as not requiring
        // authentication.
        var requiresAuth = endpoint?.Metadata.GetMetadata<RequiresAuthenticationAttribute>() != null;

        if (!requiresAuth)
        {
        await next(context);
        return;
    }

        try
        {
            if (!context.Request.Headers.TryGetValue(ServiceHeaderNames.AuthorizationHeaderName, out var accessToken))
            {
                const string message = "Authorization header not found.";
                logger.LogWarning("{HeaderName} header not found.",
                    ServiceHeaderNames.AuthorizationHeaderName);
                await SetUnauthorizedResponse(context, message, GenericFaultStatus.Unauthorized);
                return;
            }

            // Count == 0 covers a header present with no values. The string conversion joins
            // several values with commas, and that joined text is also what gets validated.
            if (accessToken.Count == 0 || string.IsNullOrWhiteSpace(accessToken))
            {
                const string message = "Access token is empty";
                logger.LogWarning("{HeaderName} header found, but Access Token was null or empty",
                    ServiceHeaderNames.AuthorizationHeaderName);
                await SetUnauthorizedResponse(context, message, GenericFaultStatus.Unauthorized);
                return;
            }

            logger.LogDebug("Found the header {AuthorizationHeader}. Starting Access Token validation",
                ServiceHeaderNames.AuthorizationHeaderName);

            var ip = context.Connection.RemoteIpAddress?.ToString();

            // The header value is passed unchanged; no scheme prefix such as "Bearer " is
            // stripped.
            var request = new AccessTokenLoginRequestDto
            {
                AccessToken = accessToken,
                Ip = ip
            };

            // A null or empty result means rejection. Any other string is taken as the user's Sid.
            var result = await applicationCredentialsBroker.AuthenticateByAccessTokenAsync(request)
                .ConfigureAwait(false);

            if (string.IsNullOrEmpty(result))
            {
                const string message = "Access Token wasn't authorized";
                logger.LogWarning("{FailureMessage}", message);
                await SetUnauthorizedResponse(context, message, GenericFaultStatus.Unauthorized);
                return;
            }

            logger.LogDebug("The User successfully logged in with Access Token");

            var claims = new List<Claim>
            {
                new(Constants.ClaimTypes.AccessToken, accessToken),
                new(ClaimTypes.Sid, result)
            };

            if(!string.IsNullOrEmpty(ip)) claims.Add(new Claim(Constants.ClaimTypes.Ip, ip));

            // A non-empty authentication type makes the identity count as authenticated.
            context.User = new ClaimsPrincipal(new ClaimsIdentity(claims, "AccessToken"));
        }
        catch (EndpointNotFoundException ex)
        {
            // The int overload is chosen here, so the status is a literal 503.
            var message = Properties.Resources.BrirezoServerIsNotAvailable;
            logger.LogError(ex, Properties.Resources.BrirezoServerIsNotAvailable);
            await SetUnauthorizedResponse(context, message, StatusCodes.Status503ServiceUnavailable);
            return;
        }
        catch (ObjectDisposedException ex)
        {
            const string message = "Request was cancelled or service is shutting down";
            logger.LogError(ex, "ObjectDisposedException during authentication: {Message}", ex.Message);
            // With the default GenericFaultStatus.Generic, the enum overload answers 403, not 401.
            await SetUnauthorizedResponse(context, message);
            return;
        }
        catch (OperationCanceledException)
        {
           const string message = "Authentication request was cancelled";
            logger.LogError("{FailureMessage}", message);
            await SetUnauthorizedResponse(context, message);
            return;
        }
        catch (FaultException<GenericFault> ex)
        {
            logger.LogError(ex, "Error occurred while authenticating access token: {Message}", ex.Message);
            // A fault status of Unauthorized becomes 401. Any other fault status becomes 403.
            await SetUnauthorizedResponse(context, ex.Message, ex.Detail.Status);
            return;
        }
        catch (Exception ex)
        {
            const string message = "Service is unavailable";
            logger.LogError(ex, "Error occurred while authenticating access token: {Message}", ex.Message);
            await SetUnauthorizedResponse(context, message, StatusCodes.Status503ServiceUnavailable);
            return;
        }

        // Reached only after a successful authentication, because every failure path above
        // returns.
        await next(context);
    }

    /// <summary>
    /// Maps the fault status to HTTP: Unauthorized gives 401 and every other value gives 403. The
    /// body's StatusCode repeats the same code.
    /// </summary>
    private static async Task SetUnauthorizedResponse(
        HttpContext context,
        string message,
        GenericFaultStatus status = GenericFaultStatus.Generic)
    {
        context.Response.ContentType = "application/json";
        context.Response.StatusCode = status == GenericFaultStatus.Unauthorized ? 
            StatusCodes.Status401Unauthorized : 
            StatusCodes.Status403Forbidden;

        var response = new
        {
            StatusCode = status == GenericFaultStatus.Unauthorized ?
                StatusCodes.Status401Unauthorized :
                StatusCodes.Status403Forbidden,
            Message = message ?? "Access denied"
        };

        await context.Response.WriteAsJsonAsync(response);
    }

    /// <summary>
    /// Writes the given HTTP code unchanged. Calls that pass an int, such as 503, bind to this
    /// overload.
    /// </summary>
    private static async Task SetUnauthorizedResponse(
        HttpContext context,
        string message,
        int statusCode)
    {
        context.Response.ContentType = "application/json";
        context.Response.StatusCode = statusCode;

        var response = new
        {
            StatusCode = statusCode,
            Message = message ?? "Access denied"
        };

        await context.Response.WriteAsJsonAsync(response);
    }
}
