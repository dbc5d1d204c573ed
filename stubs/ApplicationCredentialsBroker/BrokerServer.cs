/*
 * Part of the credentials broker stand-in (see Program.cs): the net.tcp side. It speaks the .NET
 * message framing with a TLS upgrade, decodes and encodes SOAP 1.2 / WS-Addressing 1.0 messages with
 * the WCF client library's own binary session encoder, and dispatches each request by reflection
 * over the operations of IApplicationCredentialsBroker to the method of the same name on Broker.
 */
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using ApplicationCredentialsBrokerInterface;
using Shared.Module;

namespace ApplicationCredentialsBroker;

public sealed class BrokerServer(Broker broker, TextWriter log) : IDisposable
{
    public const int Port = 22713;

    private const string Namespace = "http://tempuri.org/";
    private const string ActionPrefix = Namespace + nameof(IApplicationCredentialsBroker) + "/";

    private readonly X509Certificate2 _certificate = CreateCertificate();
    private TcpListener _listener;

    public void Start(IPAddress address)
    {
        _listener = new TcpListener(address, Port);
        _listener.Start();
        _ = AcceptAsync();
    }

    public void Dispose()
    {
        _listener?.Stop();
        _certificate.Dispose();
    }

    private async Task AcceptAsync()
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = await _listener.AcceptTcpClientAsync();
            }
            catch (Exception ex) when (ex is SocketException or ObjectDisposedException)
            {
                return;
            }

            _ = ServeAsync(client);
        }
    }

    private async Task ServeAsync(TcpClient client)
    {
        using var _ = client;
        try
        {
            var network = client.GetStream();

            // Preamble in plain TCP, read a byte at a time so that no TLS bytes are swallowed:
            // version, mode, via, encoding, then the upgrade request to TLS.
            while (true)
            {
                var record = await ReadByteAsync(network);
                if (record == 0x00) await ReadBytesAsync(network, 2);
                else if (record is 0x01 or 0x03) await ReadBytesAsync(network, 1);
                else if (record is 0x02 or 0x09) await ReadBytesAsync(network, await ReadSizeAsync(network));
                else throw new ProtocolViolationException($"Unexpected preamble record {record:X2}");

                if (record == 0x09) break;
            }

            await network.WriteAsync(new byte[] { 0x0A });

            await using var tls = new SslStream(network, leaveInnerStreamOpen: true);
            await tls.AuthenticateAsServerAsync(_certificate, false, SslProtocols.Tls12, false);

            if (await ReadByteAsync(tls) != 0x0C)
            {
                throw new ProtocolViolationException("Preamble end expected");
            }

            await tls.WriteAsync(new byte[] { 0x0B });

            var encoder = new BinaryMessageEncodingBindingElement().CreateMessageEncoderFactory().CreateSessionEncoder();
            var buffers = BufferManager.CreateBufferManager(0, int.MaxValue);

            while (await ReadByteAsync(tls) == 0x06)
            {
                var size = await ReadSizeAsync(tls);
                var buffer = buffers.TakeBuffer(size);
                await tls.ReadExactlyAsync(buffer, 0, size);

                using var request = encoder.ReadMessage(new ArraySegment<byte>(buffer, 0, size), buffers, encoder.ContentType);
                using var reply = Dispatch(request);
                var encoded = encoder.WriteMessage(reply, int.MaxValue, buffers);

                await tls.WriteAsync(new byte[] { 0x06 }.Concat(EncodeSize(encoded.Count)).ToArray());
                await tls.WriteAsync(encoded);
                buffers.ReturnBuffer(encoded.Array);
            }

            // The client's end record: answer it and close, without a TLS close_notify.
            await tls.WriteAsync(new byte[] { 0x07 });
        }
        catch (Exception ex) when (ex is IOException or EndOfStreamException or ProtocolViolationException
                                       or AuthenticationException or SocketException or ObjectDisposedException)
        {
            WriteLog($"connection dropped: {ex.Message}");
        }
    }

    private Message Dispatch(Message request)
    {
        var version = request.Version;
        var operation = request.Headers.Action.Substring(ActionPrefix.Length);
        var contract = typeof(IApplicationCredentialsBroker).GetMethod(operation);
        var session = ReadHeader(request, "ContextHeader");
        var cancellationKey = ReadHeader(request, "TokenHeader");

        var parameters = contract.GetParameters();
        var arguments = new object[parameters.Length];
        using (var body = request.GetReaderAtBodyContents())
        {
            body.ReadStartElement(operation, Namespace);
            for (var i = 0; i < parameters.Length; i++)
            {
                arguments[i] = new DataContractSerializer(parameters[i].ParameterType, parameters[i].Name, Namespace).ReadObject(body);
            }
        }

        Message reply;
        string outcome;
        lock (broker)
        {
            try
            {
                broker.Session = session;
                var result = typeof(Broker).GetMethod(operation).Invoke(broker, arguments);
                outcome = contract.ReturnType == typeof(void) ? "done" : $"{result}";
                reply = Message.CreateMessage(version, ActionPrefix + operation + "Response",
                    new ResponseBodyWriter(operation, contract.ReturnType, result));
            }
            catch (TargetInvocationException ex) when (ex.InnerException is BrokerFault fault)
            {
                outcome = $"fault {fault.Status}: {fault.Message}";
                reply = Message.CreateMessage(version, FaultCode.CreateSenderFaultCode(new FaultCode(fault.Status.ToString(), Namespace)),
                    fault.Message, new GenericFault { Status = fault.Status, Message = fault.Message },
                    ActionPrefix + operation + "GenericFaultFault");
            }

            WriteLog($"{operation}({string.Join(", ", arguments)}) ContextHeader={session} TokenHeader={cancellationKey} -> {outcome}");
        }

        reply.Headers.RelatesTo = request.Headers.MessageId;
        return reply;
    }

    private void WriteLog(string line)
    {
        lock (log)
        {
            log.WriteLine(line);
            log.Flush();
        }
    }

    private static string ReadHeader(Message message, string name)
    {
        var index = message.Headers.FindHeader(name, "");
        return index < 0 ? null : message.Headers.GetHeader<string>(index);
    }

    private static async Task<byte> ReadByteAsync(Stream stream)
    {
        return (await ReadBytesAsync(stream, 1))[0];
    }

    private static async Task<byte[]> ReadBytesAsync(Stream stream, int count)
    {
        var bytes = new byte[count];
        await stream.ReadExactlyAsync(bytes);
        return bytes;
    }

    // Sizes are 7-bit varints, low group first.
    private static async Task<int> ReadSizeAsync(Stream stream)
    {
        int size = 0, shift = 0, part;
        do
        {
            part = await ReadByteAsync(stream);
            size |= (part & 0x7F) << shift;
            shift += 7;
        } while ((part & 0x80) != 0);

        return size;
    }

    private static IEnumerable<byte> EncodeSize(int size)
    {
        do
        {
            var part = (byte)(size & 0x7F);
            size >>= 7;
            yield return size > 0 ? (byte)(part | 0x80) : part;
        } while (size > 0);
    }

    private static X509Certificate2 CreateCertificate()
    {
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=ServerEndpoint", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));

        // The gateway validates the broker's certificate (peer or chain trust), so the new one
        // replaces earlier ones in this user's trusted people store, as an operator would do.
        using var trustedPeople = new X509Store(StoreName.TrustedPeople, StoreLocation.CurrentUser);
        trustedPeople.Open(OpenFlags.ReadWrite);
        trustedPeople.RemoveRange(trustedPeople.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, "CN=ServerEndpoint", false));
        trustedPeople.Add(X509CertificateLoader.LoadCertificate(certificate.RawData));
        return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
    }

    private sealed class ResponseBodyWriter(string operation, Type resultType, object result) : BodyWriter(true)
    {
        protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
        {
            writer.WriteStartElement(operation + "Response", Namespace);
            if (resultType != typeof(void))
            {
                new DataContractSerializer(resultType, operation + "Result", Namespace).WriteObject(writer, result);
            }

            writer.WriteEndElement();
        }
    }
}
