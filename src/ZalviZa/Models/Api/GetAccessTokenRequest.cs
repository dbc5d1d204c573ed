/*
 * Request body that carries the refresh token to be exchanged for an access token.
 */
namespace ZalviZa.Models.Api
{
    public class GetAccessTokenRequest
    {
        public string RefreshToken { get; set; }
    }
}
