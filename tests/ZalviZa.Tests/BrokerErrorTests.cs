using System.Net;
using System.Net.Http.Json;
using ZalviZa.Properties;

namespace ZalviZa.Tests;

public class BrokerErrorTests
{
    [Fact]
    public async Task MissingRefreshTokenIsRefusedAndUnreachableBrokerAnswers503()
    {
        await using var gateway = await Gateway.StartAsync(Gateway.BrokerDown);

        var missing = await gateway.Client.PostAsJsonAsync("/get_access_token", new { });
        Assert.Equal(HttpStatusCode.BadRequest, missing.StatusCode);
        Assert.Equal(Resources.RefreshTokenParameterRequired, await missing.Content.ReadAsStringAsync());

        var down = await gateway.Client.PostAsJsonAsync("/get_access_token", new { RefreshToken = "any" });
        Assert.Equal(HttpStatusCode.ServiceUnavailable, down.StatusCode);
        Assert.Contains(Resources.BrirezoServerIsNotAvailable, await down.Content.ReadAsStringAsync());
    }
}
