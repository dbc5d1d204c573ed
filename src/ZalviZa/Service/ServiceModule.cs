/*
 * Autofac module that registers the credentials broker WCF client, built on demand once per
 * lifetime scope. The client connects over net.tcp to the configured host on port 22713 and uses
 * the shared binding and endpoint settings from ServiceUtils. It also gets two endpoint behaviors,
 * each given the HTTP context accessor and its own logger.
 */
using ApplicationCredentialsBrokerInterface;
using Autofac;
using Autofac.Integration.Wcf;
using ZalviZa.Helpers;
using ZalviZa.Interfaces;
using ZalviZa.Properties;
using Microsoft.Extensions.Logging;
using System.Diagnostics.CodeAnalysis;
using System.Security.Authentication;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace ZalviZa.Service
{
    [ExcludeFromCodeCoverage]
    internal class ServiceModule : Module
    {
        private readonly string _server;

        public ServiceModule(string server)
        {
            _server = server;
        }

        protected override void Load(ContainerBuilder builder)
        {
            // The lambda runs at resolve time, so a wrong or missing host value shows up at the
            // first resolution, not at startup.
            builder.Register(context =>
            {
                var client = new ApplicationCredentialsBrokerClient(ServiceUtils.CreateTcpBinding(), ServiceUtils.CreateEndpoint($"net.tcp://{_server}:22713/ApplicationCredentialsBrokerInterface.Module/ApplicationCredentialsBroker.svc/ApplicationCredentialsBrokerCore"));
                // Has to run after the client is created, because it looks up the
                // ClientCredentials behavior that is already on the endpoint.
                ServiceUtils.SetupClientEndpoint(client.Endpoint);

                var httpCtxAccessor = context.Resolve<Microsoft.AspNetCore.Http.IHttpContextAccessor>();
                var cancellationContextBehaviorLogger = context.Resolve<ILogger<CancellationContextBehavior>>();
                var contextBehaviorLogger = context.Resolve<ILogger<ContextBehavior>>();

                client.Endpoint.EndpointBehaviors.Add(new ContextBehavior(httpCtxAccessor, contextBehaviorLogger));
                client.Endpoint.EndpointBehaviors.Add(new CancellationContextBehavior(httpCtxAccessor, cancellationContextBehaviorLogger));

                return client;
            }).As<IApplicationCredentialsBroker>().InstancePerLifetimeScope().UseWcfSafeRelease();
        }
    }
}
