/*
 * Exchanges a refresh token for an access token by passing it, together with the caller's address,
 * to the credentials broker client and returning the token part of the reply.
 */
using ApplicationCredentialsBrokerInterface;
using ZalviZa.Controllers.Old;
using ZalviZa.Interfaces;
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ZalviZa.Models.Api;
using GetSecretDetailsRequest = ZalviZa.Models.Api.GetSecretDetailsRequest;
using ApplicationCredentialsBrokerInterface.Models;
using ZalviZa.Properties;

namespace ZalviZa.Service
{
    public class AuthService : IAuthService
    {
        private readonly IApplicationCredentialsBroker _acbClient;
        /// <summary>
        /// The logger's category is AuthController, so entries from this service appear under the
        /// controller's name.
        /// </summary>
        private readonly ILogger<AuthController> _logger;

        public AuthService(IApplicationCredentialsBroker acbClient, ILogger<AuthController> logger)
        {
            _acbClient = acbClient;
            _logger = logger;
        }

        public async Task<string> GetAccessTokenAsync(string refreshToken, string clientAddress)
        {
            // Only null is rejected here; an empty string is passed on to the broker.
            if (refreshToken is null)
            {
                throw new ArgumentNullException(Resources.RefreshTokenParameterRequired);
            }

            // The broker returns a pair, and only the second element, the access token, goes back
            // to the caller.
            var (_, accessToken) = await _acbClient.GetAccessTokenAsync(refreshToken, clientAddress);

            _logger.LogDebug("GetAccessToken completed for {ClientAddress}", clientAddress);
            return accessToken;
        }
    }
}
