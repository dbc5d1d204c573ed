/*
 * Part of the credentials broker stand-in (see Program.cs): the broker's rules, kept plain, over the
 * data file and state in memory. Its public methods carry the names and parameters of the sync
 * operations of IApplicationCredentialsBroker; BrokerServer calls them one at a time.
 */
using System.Security.Cryptography;
using System.Text.Json;
using ApplicationCredentialsBrokerInterface.Models;
using Shared.Module;

namespace ApplicationCredentialsBroker;

public class BrokerFault(GenericFaultStatus status, string message) : Exception(message)
{
    public GenericFaultStatus Status { get; } = status;
}

public class BrokerData
{
    public string AdminPassword { get; set; }

    public int AccessTokenLifetimeSeconds { get; set; }

    public List<RefreshTokenData> RefreshTokens { get; set; } = [];

    public List<SecretData> Secrets { get; set; } = [];
}

public class RefreshTokenData
{
    public string Token { get; set; }

    public string ClientAddress { get; set; }

    public List<int> SecretIds { get; set; } = [];

    public bool CanSignIn { get; set; }
}

public class SecretData
{
    public int Id { get; set; }

    public JsonElement Details { get; set; }
}

public class Broker(BrokerData data)
{
    private readonly Dictionary<string, (RefreshTokenData RefreshToken, string ClientAddress, DateTimeOffset Expires)> _accessTokens = [];
    private readonly Dictionary<string, DateTimeOffset> _sessions = [];
    private readonly Dictionary<string, string> _cancellations = [];

    /// <summary>The ContextHeader of the call being served.</summary>
    public string Session { get; set; }

    public static Broker Load(string path) => new(JsonSerializer.Deserialize<BrokerData>(File.ReadAllText(path)));

    public (GetAccessTokenResult, string) GetAccessToken(string refreshToken, string clientAddress)
    {
        var token = data.RefreshTokens.FirstOrDefault(t => t.Token == refreshToken);
        if (token == null)
        {
            return (GetAccessTokenResult.RefreshTokenNotFound, null);
        }

        if (token.ClientAddress != clientAddress)
        {
            return (GetAccessTokenResult.IPNotMatch, null);
        }

        var accessToken = NewKey();
        _accessTokens[accessToken] = (token, clientAddress, DateTimeOffset.UtcNow.AddSeconds(data.AccessTokenLifetimeSeconds));
        return (GetAccessTokenResult.Success, accessToken);
    }

    public (GetSecretDetailsResult, string) GetSecretDetails(string accessToken, int id, string clientAddress)
    {
        if (accessToken == null || !_accessTokens.TryGetValue(accessToken, out var access))
        {
            return (GetSecretDetailsResult.AccessTokenNotFound, null);
        }

        if (access.Expires <= DateTimeOffset.UtcNow)
        {
            return (GetSecretDetailsResult.AccessTokenExpired, null);
        }

        if (access.ClientAddress != clientAddress)
        {
            return (GetSecretDetailsResult.IPNotMatch, null);
        }

        var secret = data.Secrets.FirstOrDefault(s => s.Id == id);
        if (secret == null)
        {
            return (GetSecretDetailsResult.SecretNotFound, null);
        }

        return access.RefreshToken.SecretIds.Contains(id)
            ? (GetSecretDetailsResult.Success, secret.Details.GetRawText())
            : (GetSecretDetailsResult.SecretAccessDenied, null);
    }

    public string AuthenticateByAccessToken(AccessTokenLoginRequestDto request)
    {
        if (request?.AccessToken == null || !_accessTokens.TryGetValue(request.AccessToken, out var access)
            || access.ClientAddress != request.Ip)
        {
            throw new BrokerFault(GenericFaultStatus.Unauthorized, "The access token is not valid.");
        }

        if (access.Expires <= DateTimeOffset.UtcNow)
        {
            throw new BrokerFault(GenericFaultStatus.Expired, "The access token has expired.");
        }

        if (!access.RefreshToken.CanSignIn)
        {
            return string.Empty;
        }

        var session = NewKey();
        _sessions[session] = access.Expires;
        return session;
    }

    public void VerifyPassword(VerifyPasswordRequestDto verifyPasswordRequest)
    {
        CheckAdminPassword(verifyPasswordRequest?.Password);
    }

    public void ChangeAdminPassword(ChangeAdminPasswordRequestDto changeAdminPasswordRequest)
    {
        CheckAdminPassword(changeAdminPasswordRequest?.OldPassword);
        data.AdminPassword = changeAdminPasswordRequest.NewPassword;
    }

    public string CreateCancellationToken(string tag)
    {
        var key = NewKey();
        _cancellations[key] = tag;
        return key;
    }

    public void CancelRequest(string token, string tag)
    {
        if (token != null && _cancellations.TryGetValue(token, out var createdFor) && createdFor == tag)
        {
            _cancellations.Remove(token);
        }
    }

    private void CheckAdminPassword(string password)
    {
        if (Session == null || !_sessions.TryGetValue(Session, out var expires) || expires <= DateTimeOffset.UtcNow)
        {
            throw new BrokerFault(GenericFaultStatus.Unauthorized, "No signed-in session.");
        }

        if (password != data.AdminPassword)
        {
            throw new BrokerFault(GenericFaultStatus.IncorrectPassword, "The password is incorrect.");
        }
    }

    private static string NewKey() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
}
