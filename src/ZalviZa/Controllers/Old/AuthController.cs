/*
 * Serves the root-level get_access_token endpoint, which exchanges a refresh token for an access
 * token through the broker. It passes the caller's IP so the broker can check it. The broker's
 * result decides the response: success returns the token as 200, and every failure becomes 403,
 * with a specific message for the known cases. Requests are throttled per client IP by the
 * access-token rate limit policy.
 */
using ApplicationCredentialsBrokerInterface;
using ApplicationCredentialsBrokerInterface.Models;
using ZalviZa.Constants;
using ZalviZa.Extensions;
using ZalviZa.Models.Api;
using ZalviZa.Properties;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.RateLimiting;

namespace ZalviZa.Controllers.Old;

[ApiController]
[EnableRateLimiting(RateLimiterConstants.RateLimiterAccessTokenPolicyName)]
[Route("/")]
public class AuthController : ControllerBase
{
    private readonly IApplicationCredentialsBroker _acbClient;
    private readonly ILogger<AuthController> _logger;

    public AuthController(
        IApplicationCredentialsBroker acbClient,
        ILogger<AuthController> logger)
    {
        _acbClient = acbClient;
        _logger = logger;
    }

    [HttpPost("get_access_token")]
    public async Task<IActionResult> GetAccessToken(GetAccessTokenRequest request)
    {
        // A missing refresh token is rejected before any broker call. An empty string still goes
        // through to the broker.
        if (request.RefreshToken == null)
        {
            return BadRequest(Resources.RefreshTokenParameterRequired);
        }

        // This can be "unknown" when there is neither a remote address nor a forwarded header.
        var clientAddr = HttpContext.GetClientIp();

        var (result, accessToken) = await _acbClient.GetAccessTokenAsync(request.RefreshToken, clientAddr);

        _logger.LogDebug("GetAccessToken returns {Result} for {ClientAddress}", result, clientAddr);

        return result switch
        {
            GetAccessTokenResult.Success => Ok(accessToken),
            GetAccessTokenResult.RefreshTokenNotFound => StatusCode(StatusCodes.Status403Forbidden,
                Resources.GetAccessTokenResult_RefreshTokenNotFound),
            GetAccessTokenResult.IPNotMatch => StatusCode(StatusCodes.Status403Forbidden,
                Resources.GetAccessTokenResult_IPNotMatch),
            _ => StatusCode(StatusCodes.Status403Forbidden),
        };
    }
}
