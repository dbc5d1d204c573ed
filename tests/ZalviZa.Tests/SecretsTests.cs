using System.Net;
using System.Net.Http.Json;
using ZalviZa.Properties;

namespace ZalviZa.Tests;

public class SecretsTests
{
    [Fact]
    public async Task IssuedTokenReadsSecretAsJson()
    {
        await using var gateway = await Gateway.StartAsync(BrokerStandIn.Host);
        var accessToken = await gateway.GetAccessTokenAsync("refresh-local");

        var response = await gateway.Client.PostAsJsonAsync("/get_secret_details", new { AccessToken = accessToken, SecretId = 1 });

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("application/json", response.Content.Headers.ContentType!.MediaType);
        var secret = await response.Content.ReadFromJsonAsync<Dictionary<string, string>>();
        Assert.Equal("billing", secret!["Login"]);
    }

    [Fact]
    public async Task RefusedRequestsAnswerWithTheirMessages()
    {
        await using var gateway = await Gateway.StartAsync(BrokerStandIn.Host);
        var accessToken = await gateway.GetAccessTokenAsync("refresh-local");

        await AssertAnswer(gateway, "/get_access_token", new { RefreshToken = "unknown" },
            HttpStatusCode.Forbidden, Resources.GetAccessTokenResult_RefreshTokenNotFound);
        await AssertAnswer(gateway, "/get_access_token", new { RefreshToken = "refresh-remote" },
            HttpStatusCode.Forbidden, Resources.GetAccessTokenResult_IPNotMatch);
        await AssertAnswer(gateway, "/get_secret_details", new { AccessToken = accessToken, SecretId = 2 },
            HttpStatusCode.Forbidden, Resources.GetSecretDetailsResult_AccessDenied);
        await AssertAnswer(gateway, "/get_secret_details", new { SecretId = 1 },
            HttpStatusCode.BadRequest, Resources.AccessTokenParameterRequired);
        await AssertAnswer(gateway, "/get_secret_details", new { AccessToken = accessToken, SecretId = 0 },
            HttpStatusCode.BadRequest, Resources.SecretIdParameterRequired);
    }

    private static async Task AssertAnswer(Gateway gateway, string path, object body, HttpStatusCode status, string message)
    {
        var response = await gateway.Client.PostAsJsonAsync(path, body);

        Assert.Equal(status, response.StatusCode);
        Assert.Contains(message, await response.Content.ReadAsStringAsync());
    }
}
