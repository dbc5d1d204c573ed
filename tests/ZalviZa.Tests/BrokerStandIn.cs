using System.Net;
using ApplicationCredentialsBroker;

namespace ZalviZa.Tests;

/// <summary>
/// The broker stand-in of stubs/, started once for the test run on its port, with its call log kept.
/// </summary>
public static class BrokerStandIn
{
    private static readonly StringWriter CallLog = new();

    private static readonly Lazy<BrokerServer> Server = new(() =>
    {
        var server = new BrokerServer(Broker.Load(Path.Combine(AppContext.BaseDirectory, "broker-data.json")), CallLog);
        server.Start(IPAddress.Loopback);
        return server;
    });

    public static string Host
    {
        get
        {
            _ = Server.Value;
            return "127.0.0.1";
        }
    }

    public static string[] Calls
    {
        get
        {
            lock (CallLog)
            {
                return CallLog.ToString().Split(System.Environment.NewLine);
            }
        }
    }
}
