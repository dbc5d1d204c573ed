/*
 * Exposes a password verification endpoint. It hands the request body to the broker and answers
 * 200 with no body once the call completes. Broker failures surface as exceptions rather than
 * results.
 */
using ApplicationCredentialsBrokerInterface;
using ApplicationCredentialsBrokerInterface.Models;
using ZalviZa.Constants;
using ZalviZa.Properties;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.RateLimiting;


namespace ZalviZa.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    [Attributes.RequiresAuthentication]
    [EnableRateLimiting(RateLimiterConstants.RateLimiterNormalPolicyName)]
    [Attributes.Cancellation]
    public class AuthController : ControllerBase
    {
        private readonly IApplicationCredentialsBroker _acbProvider;

        public AuthController(IApplicationCredentialsBroker acbProvider) 
        {
            _acbProvider = acbProvider;
        }

        [HttpPost("verify")]
        public async Task<ActionResult<string>> VerifyPasswordAsync([FromBody] VerifyPasswordRequestDto verifyPasswordRequest, CancellationToken cancellationToken)
        {
           await _acbProvider.VerifyPasswordAsync(verifyPasswordRequest);

            return Ok();
        }
    }
}
