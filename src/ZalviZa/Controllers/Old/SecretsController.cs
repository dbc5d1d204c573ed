using ApplicationCredentialsBrokerInterface;
using ApplicationCredentialsBrokerInterface.Models;
using ZalviZa.Attributes;
using ZalviZa.Models.Api;
using ZalviZa.Properties;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.RateLimiting;

namespace ZalviZa.Controllers.Old;

[ApiController]
[EnableRateLimiting("RateLimiterSecretDetailsPolicy")]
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
            return StatusCode(400, Resources.AccessTokenParameterRequired);
        }

        if (!request.SecretId.HasValue || request.SecretId.Value <= 0)
        {
            return StatusCode(400, Resources.SecretIdParameterRequired);
        }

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
                StatusCode = 200
            },
            GetSecretDetailsResult.AccessTokenNotFound
                or GetSecretDetailsResult.SecretNotFound
                or GetSecretDetailsResult.SecretAccessDenied => StatusCode(403,
                Resources.GetSecretDetailsResult_AccessDenied),
            GetSecretDetailsResult.AccessTokenExpired => StatusCode(403,
                Resources.GetSecretDetailsResult_AccessTokenExpired),
            GetSecretDetailsResult.IPNotMatch => StatusCode(403,
                Resources.GetSecretDetailsResult_IPNotMatch),
            _ => StatusCode(403),
        };
    }
}
