/*
 * Contract for exchanging a refresh token and a client address for an access token string,
 * asynchronously.
 */
using System.Threading.Tasks;

namespace ZalviZa.Interfaces;

public interface IAuthService
{
    Task<string> GetAccessTokenAsync(string refreshToken, string clientAddress);
}
