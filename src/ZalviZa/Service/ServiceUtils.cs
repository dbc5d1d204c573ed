/*
 * Shared WCF settings for the broker client. It has factories for a transport-secured net.tcp
 * binding, either plain or with an ordered reliable session, and for an endpoint address with a
 * fixed DNS identity. A routine raises serializer limits and sets certificate validation on an
 * existing client endpoint.
 */
using ApplicationCredentialsBrokerInterface;
using ZalviZa.Helpers;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace ZalviZa.Service
{
    public static class ServiceUtils
    {
        public static NetTcpBinding CreateTcpBinding(TransferMode mode = TransferMode.Buffered, TcpClientCredentialType clientCredentialType = TcpClientCredentialType.None)
        {
            // The send timeout is 10 minutes, the receive timeout is unbounded, and message,
            // buffer and reader quotas are all Int32.MaxValue. In buffered mode MaxBufferSize and
            // MaxReceivedMessageSize must match, and here they do. Transport security is pinned to
            // TLS 1.2, and the client presents no credential unless the caller passes one.
            return new NetTcpBinding
            {
                SendTimeout = new TimeSpan(0, 10, 0),
                ReceiveTimeout = TimeSpan.MaxValue,
                MaxReceivedMessageSize = Int32.MaxValue,
                MaxBufferSize = Int32.MaxValue,
                MaxBufferPoolSize = 0,
                ReaderQuotas = new System.Xml.XmlDictionaryReaderQuotas
                {
                    MaxArrayLength = Int32.MaxValue,
                    MaxStringContentLength = Int32.MaxValue
                },
                Security = new NetTcpSecurity
                {
                    Mode = SecurityMode.Transport,
                    Transport = new TcpTransportSecurity
                    {
                        ClientCredentialType = clientCredentialType,
                        SslProtocols = System.Security.Authentication.SslProtocols.Tls12,
                    }
                },
                TransferMode = mode
            };
        }

        public static Binding CreateDuplexTcpBinding()
        {
            var tcp = new NetTcpBinding
            {
                SendTimeout = new TimeSpan(0, 10, 0),
                ReceiveTimeout = TimeSpan.MaxValue,
                MaxReceivedMessageSize = Int32.MaxValue,
                MaxBufferSize = Int32.MaxValue,
                MaxBufferPoolSize = 0,
                ReaderQuotas = new System.Xml.XmlDictionaryReaderQuotas
                {
                    MaxArrayLength = Int32.MaxValue,
                    MaxStringContentLength = Int32.MaxValue
                },
                Security = new NetTcpSecurity
                {
                    Mode = SecurityMode.Transport,
                    Transport = new TcpTransportSecurity
                    {
                        SslProtocols = System.Security.Authentication.SslProtocols.Tls12,
                        ClientCredentialType = TcpClientCredentialType.None
                    }
                },
                ReliableSession =
                {
                    Enabled = true,
                    Ordered = true,
                    InactivityTimeout = TimeSpan.MaxValue,
                }
            };

            // NetTcpBinding does not expose MaxPendingChannels, so the binding is split into its
            // elements to set that value on the reliable session element before they are wrapped
            // in a CustomBinding.
            var elements = tcp.CreateBindingElements();
            elements.Find<ReliableSessionBindingElement>().MaxPendingChannels = 255;

            // A new CustomBinding starts with its own default timeouts, so the TCP binding's
            // values are copied over.
            return new CustomBinding(elements)
            {
                SendTimeout = tcp.SendTimeout,
                ReceiveTimeout = tcp.ReceiveTimeout
            };
        }

        public static EndpointAddress CreateEndpoint(string serviceUrl)
        {
            // The DNS identity makes the client check the server certificate against that name
            // instead of the host in the URL; a malformed URL makes the Uri constructor throw.
            return new EndpointAddress(new Uri(serviceUrl), new DnsEndpointIdentity("ServerEndpoint"));
        }

        public static void SetupClientEndpoint(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription op in endpoint.Contract.Operations)
            {
                // Operations that have no DataContractSerializer behavior are left unchanged.
                var dataContractBehavior = op.Behaviors.Find<DataContractSerializerOperationBehavior>();
                if (dataContractBehavior != null)
                {
                    dataContractBehavior.MaxItemsInObjectGraph = Int32.MaxValue;
                }
            }
            // Single throws unless the endpoint carries exactly one ClientCredentials behavior.
            var credentials = endpoint.EndpointBehaviors.OfType<ClientCredentials>().Single();
            // PeerOrChainTrust accepts a server certificate that is in the trusted people store or
            // that chains to a trusted root.
            credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.PeerOrChainTrust;
        }
    }
}
