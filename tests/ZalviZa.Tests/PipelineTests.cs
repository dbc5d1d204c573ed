using System.Net;
using System.Net.Http.Json;

namespace ZalviZa.Tests;

public class PipelineTests
{
    [Fact]
    public async Task RateLimitHeadersCountDownAndTheCallPastTheLimitIsRefused()
    {
        await using var gateway = await Gateway.StartAsync(Gateway.BrokerDown,
            "--RateLimiter:AccessToken:PermitLimit", "2", "--RateLimiter:AccessToken:WindowSeconds", "60");

        var first = await gateway.Client.PostAsJsonAsync("/get_access_token", new { });
        var second = await gateway.Client.PostAsJsonAsync("/get_access_token", new { });
        var third = await gateway.Client.PostAsJsonAsync("/get_access_token", new { });

        Assert.Equal("2", Header(first, "X-RateLimit-Limit"));
        Assert.Equal("1", Header(first, "X-RateLimit-Remaining"));
        Assert.Equal("0", Header(second, "X-RateLimit-Remaining"));
        Assert.InRange(int.Parse(Header(second, "X-RateLimit-Reset")), 1, 60);
        Assert.Equal(HttpStatusCode.BadRequest, second.StatusCode);
        Assert.Equal(HttpStatusCode.TooManyRequests, third.StatusCode);
        Assert.NotNull(third.Headers.RetryAfter);
    }

    [Fact]
    public async Task ResponsesCarryTheSecurityHeaders()
    {
        await using var gateway = await Gateway.StartAsync(Gateway.BrokerDown);

        var response = await gateway.Client.PostAsJsonAsync("/get_access_token", new { });

        Assert.Equal("nosniff", Header(response, "X-Content-Type-Options"));
        Assert.Equal("max-age=31536000", Header(response, "Strict-Transport-Security"));
        Assert.Equal("DENY", Header(response, "X-Frame-Options"));
        Assert.Equal("default-src 'none'; frame-ancestors 'none';", Header(response, "Content-Security-Policy"));
        Assert.Equal("strict-origin-when-cross-origin", Header(response, "Referrer-Policy"));
    }

    private static string Header(HttpResponseMessage response, string name) => response.Headers.GetValues(name).Single();
}
