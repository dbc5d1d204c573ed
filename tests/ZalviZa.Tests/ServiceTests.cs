/*
 * Two xUnit tests: one starts a gateway, gets an access token from its auth service and uses that
 * token to read secret 1 over HTTP; the other checks the reliable-session and TCP transport
 * elements of the duplex binding.
 */
using System.Net;
using System.Net.Http.Json;
using System.ServiceModel.Channels;
using Microsoft.Extensions.DependencyInjection;
using ZalviZa.Interfaces;
using ZalviZa.Service;

namespace ZalviZa.Tests;

public class ServiceTests
{
    [Fact]
    public async Task AuthServiceFromTheGatewayGivesATokenThatReadsASecret()
    {
        await using var gateway = await Gateway.StartAsync(BrokerStandIn.Host);
        // The scope is disposed before the gateway, because using declarations are released in
        // reverse order.
        using var scope = gateway.Services.CreateScope();
        var authService = scope.ServiceProvider.GetRequiredService<IAuthService>();

        var accessToken = await authService.GetAccessTokenAsync("refresh-local", "127.0.0.1");
        var secret = await gateway.Client.PostAsJsonAsync("/get_secret_details", new { AccessToken = accessToken, SecretId = 1 });

        Assert.Equal(HttpStatusCode.OK, secret.StatusCode);
        await Assert.ThrowsAsync<ArgumentNullException>(() => authService.GetAccessTokenAsync(null, "127.0.0.1"));
    }

    [Fact]
    public void DuplexBindingHasAReliableSession()
    {
        var binding = (CustomBinding)ServiceUtils.CreateDuplexTcpBinding();

        // Find returns null when the element is absent, so the next line would then throw instead
        // of failing an assertion.
        var reliableSession = binding.Elements.Find<ReliableSessionBindingElement>();
        Assert.True(reliableSession.Ordered);
        Assert.Equal(255, reliableSession.MaxPendingChannels);
        Assert.NotNull(binding.Elements.Find<TcpTransportBindingElement>());
    }
}
