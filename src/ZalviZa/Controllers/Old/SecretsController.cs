/*
 * Serves the root-level get_secret_details endpoint. It validates the access token and secret id,
 * asks the broker for the secret along with the caller's IP, and on success returns the broker's
 * string as JSON. Every result other than success becomes 403. Three separate failure causes share
 * one access-denied message, so a caller sees the same text whichever of them occurred. Broker
 * faults and an unreachable host are turned into HTTP errors by ApiExceptionAttribute, which runs
 * as a service filter.
 */
using ApplicationCredentialsBrokerInterface;
using ApplicationCredentialsBrokerInterface.Models;
using ZalviZa.Attributes;
using ZalviZa.Constants;
using ZalviZa.Models.Api;
using ZalviZa.Properties;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.RateLimiting;

namespace ZalviZa.Controllers.Old;

[ApiController]
[EnableRateLimiting(RateLimiterConstants.RateLimiterSecretDetailsPolicyName)]
[ServiceFilter(typeof(ApiExceptionAttribute))]
[Route("/")]
public class SecretsController : ControllerBase
{
    private readonly ILogger<SecretsController> _logger;
    private readonly IApplicationCredentialsBroker _acbClient;

    public SecretsController(ILogger<SecretsController> logger, IApplicationCredentialsBroker acbClient)
    {
        _logger = logger;
        _acbClient = acbClient;
    }

    [Produces("application/json")]
    [HttpPost("get_secret_details")]
    public async Task<IActionResult> GetSecretDetails(GetSecretDetailsRequest request)
    {
        if (request.AccessToken == null)
        {
            return StatusCode(StatusCodes.Status400BadRequest, Resources.AccessTokenParameterRequired);
        }

        // For example, a SecretId of null, 0 or -5 gives 400, while 1 passes.
        if (!request.SecretId.HasValue || request.SecretId.Value <= 0)
        {
            return StatusCode(StatusCodes.Status400BadRequest, Resources.SecretIdParameterRequired);
        }

        // Unlike GetClientIp, this reads only the connection's remote address. It can therefore be
        // null, and no forwarded header is consulted.
        var clientAddr = Request?.HttpContext.Connection.RemoteIpAddress?.ToString();

        var (result, response) = await _acbClient.GetSecretDetailsAsync(
            request.AccessToken, request.SecretId.GetValueOrDefault(), clientAddr);

        _logger.LogDebug("GetAccessToken returns {Result} for {ClientAddress}", result, clientAddr);

        return result switch
        {
            GetSecretDetailsResult.Success => new ContentResult()
            {
                Content = response,
                ContentType = "application/json",
                StatusCode = StatusCodes.Status200OK
            },
            GetSecretDetailsResult.AccessTokenNotFound
                or GetSecretDetailsResult.SecretNotFound
                or GetSecretDetailsResult.SecretAccessDenied => StatusCode(StatusCodes.Status403Forbidden,
                Resources.GetSecretDetailsResult_AccessDenied),
            GetSecretDetailsResult.AccessTokenExpired => StatusCode(StatusCodes.Status403Forbidden,
                Resources.GetSecretDetailsResult_AccessTokenExpired),
            GetSecretDetailsResult.IPNotMatch => StatusCode(StatusCodes.Status403Forbidden,
                Resources.GetSecretDetailsResult_IPNotMatch),
            _ => StatusCode(StatusCodes.Status403Forbidden),
        };
    }
}
