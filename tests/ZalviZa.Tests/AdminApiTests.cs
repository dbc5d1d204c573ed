using System.Net;
using System.Net.Http.Json;
using ZalviZa.Models;

namespace ZalviZa.Tests;

public class AdminApiTests
{
    [Fact]
    public async Task AdminPasswordVerifiesAndChanges()
    {
        await using var gateway = await Gateway.StartAsync(BrokerStandIn.Host);
        var accessToken = await gateway.GetAccessTokenAsync("refresh-local");

        Assert.Equal(HttpStatusCode.OK, await VerifyAsync(gateway, accessToken, "admin-password"));

        var wrong = await gateway.SendAsync(HttpMethod.Post, "/api/Auth/verify", new { Password = "wrong" }, accessToken);
        var error = await wrong.Content.ReadFromJsonAsync<ErrorResponse>();
        Assert.Equal(HttpStatusCode.InternalServerError, wrong.StatusCode);
        Assert.Equal("The password is incorrect.", error!.Message);

        var change = await gateway.SendAsync(HttpMethod.Put, "/api/Users/admin/password",
            new { OldPassword = "admin-password", NewPassword = "changed-password" }, accessToken);
        Assert.Equal(HttpStatusCode.OK, change.StatusCode);
        Assert.Equal(HttpStatusCode.OK, await VerifyAsync(gateway, accessToken, "changed-password"));
        Assert.Equal(HttpStatusCode.InternalServerError, await VerifyAsync(gateway, accessToken, "admin-password"));

        await gateway.SendAsync(HttpMethod.Put, "/api/Users/admin/password",
            new { OldPassword = "changed-password", NewPassword = "admin-password" }, accessToken);
    }

    [Fact]
    public async Task CancellationKeyRidesOnTheActionsBrokerCallAndIsCancelledAtTheEnd()
    {
        await using var gateway = await Gateway.StartAsync(BrokerStandIn.Host);
        var accessToken = await gateway.GetAccessTokenAsync("refresh-local");
        var before = BrokerStandIn.Calls.Length;

        await VerifyAsync(gateway, accessToken, "admin-password");

        var calls = BrokerStandIn.Calls.Skip(before - 1).ToArray();
        var created = Assert.Single(calls, c => c.StartsWith("CreateCancellationToken(/api/Auth/verify)"));
        var key = created[(created.LastIndexOf("-> ") + 3)..];
        Assert.Contains(calls, c => c.StartsWith("VerifyPassword(") && c.Contains($"TokenHeader={key} "));
        Assert.Contains(calls, c => c.StartsWith($"CancelRequest({key}, /api/Auth/verify)"));
    }

    private static async Task<HttpStatusCode> VerifyAsync(Gateway gateway, string accessToken, string password)
    {
        return (await gateway.SendAsync(HttpMethod.Post, "/api/Auth/verify", new { Password = password }, accessToken)).StatusCode;
    }
}
