using System.Net;
using System.Net.Http.Json;
using ZalviZa.Properties;

namespace ZalviZa.Tests;

public class AuthenticationTests
{
    [Fact]
    public async Task RefusedAuthenticationAnswersWithTheMiddlewaresMessages()
    {
        await using var gateway = await Gateway.StartAsync(BrokerStandIn.Host);
        var readerToken = await gateway.GetAccessTokenAsync("refresh-reader");

        await AssertRefused(gateway, null, HttpStatusCode.Unauthorized, "Authorization header not found.");
        await AssertRefused(gateway, " ", HttpStatusCode.Unauthorized, "Access token is empty");
        await AssertRefused(gateway, "unknown", HttpStatusCode.Unauthorized, "The access token is not valid.");
        await AssertRefused(gateway, readerToken, HttpStatusCode.Unauthorized, "Access Token wasn't authorized");

        await using var brokerDown = await Gateway.StartAsync(Gateway.BrokerDown);
        await AssertRefused(brokerDown, "any", HttpStatusCode.ServiceUnavailable, Resources.BrirezoServerIsNotAvailable);
    }

    private static async Task AssertRefused(Gateway gateway, string authorization, HttpStatusCode status, string message)
    {
        var response = await gateway.SendAsync(HttpMethod.Post, "/api/Auth/verify", new { Password = "admin-password" }, authorization);
        var answer = await response.Content.ReadFromJsonAsync<Dictionary<string, object>>();

        Assert.Equal(status, response.StatusCode);
        Assert.Equal(message, answer!["message"].ToString());
    }
}
