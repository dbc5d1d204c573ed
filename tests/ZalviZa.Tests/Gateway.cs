using System.Net.Http.Json;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace ZalviZa.Tests;

/// <summary>
/// The gateway started as Program starts it, on Kestrel at 127.0.0.1 with a free port.
/// </summary>
public sealed class Gateway : IAsyncDisposable
{
    // 127.0.0.2 is loopback, and nothing listens there: the broker stand-in binds 127.0.0.1.
    public const string BrokerDown = "127.0.0.2";

    private readonly IHost _host;

    private Gateway(IHost host, HttpClient client)
    {
        _host = host;
        Client = client;
    }

    public HttpClient Client { get; }

    public IServiceProvider Services => _host.Services;

    public static async Task<Gateway> StartAsync(string brokerHost, params string[] settings)
    {
        var args = new[] { "--urls", "http://127.0.0.1:0", "--Sellenix:ServerHost", brokerHost }.Concat(settings).ToArray();
        var host = Program.CreateHostBuilder(args).Build();
        await host.StartAsync();

        var address = host.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        return new Gateway(host, new HttpClient { BaseAddress = new Uri(address) });
    }

    public async Task<string> GetAccessTokenAsync(string refreshToken)
    {
        var response = await Client.PostAsJsonAsync("/get_access_token", new { RefreshToken = refreshToken });
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadAsStringAsync();
    }

    public Task<HttpResponseMessage> SendAsync(HttpMethod method, string path, object body, string authorization)
    {
        var request = new HttpRequestMessage(method, path) { Content = JsonContent.Create(body) };
        if (authorization != null)
        {
            request.Headers.TryAddWithoutValidation("Authorization", authorization);
        }

        return Client.SendAsync(request);
    }

    public async ValueTask DisposeAsync()
    {
        Client.Dispose();
        await _host.StopAsync();
        _host.Dispose();
    }
}
