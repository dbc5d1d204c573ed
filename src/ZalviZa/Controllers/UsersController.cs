/*
 * Exposes an endpoint for changing the admin password. It forwards the body to the broker and
 * answers 200 with no body once the call completes. It uses the high-load rate limit policy, keyed
 * by the access token claim or the client IP, together with the Cancellation filter.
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
    [EnableRateLimiting(RateLimiterConstants.RateLimiterHighloadPolicyName)]
    [Attributes.Cancellation]
    public class UsersController : ControllerBase
    {
        private readonly IApplicationCredentialsBroker _acbProvider;

        public UsersController(IApplicationCredentialsBroker acbProvider)
        {
            _acbProvider = acbProvider;
        }

        [HttpPut("admin/password")]
        public async Task<ActionResult<string>> ChangeAdminPasswordAsync(
            [FromBody] ChangeAdminPasswordRequestDto changeAdminPasswordRequest, CancellationToken cancellationToken)
        {
            await _acbProvider.ChangeAdminPasswordAsync(changeAdminPasswordRequest);

            return Ok();
        }
    }
}
