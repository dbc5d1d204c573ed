/*
 * Adds one SOAP header to each outgoing WCF client call, with a value taken from the current
 * ASP.NET Core HTTP context. The abstract base registers a message inspector when the behavior is
 * applied to a client endpoint. Before each request is sent, the inspector calls the subclass's
 * value generator and adds the header only when the value is non-null. ContextBehavior sends the
 * Sid claim of the current user, and CancellationContextBehavior sends the item stored in
 * HttpContext.Items under the token header name. Both log any exception and swallow it, so
 * building the header never fails the outgoing call.
 */
using Microsoft.AspNetCore.Http;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;

namespace ZalviZa.Helpers;

using System;
using System.ServiceModel;
using System.Security.Claims;

[ExcludeFromCodeCoverage]
public abstract class ClientContextProviderBehavior : IEndpointBehavior
{
    public abstract string FieldHeaderName { get; }

    public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
    {
    }

    public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
    {
        // The method group binds to the GenerateValue(Message) overload because the inspector
        // expects a Func<Message, string?>. FieldHeaderName is read once, here, when the behavior
        // is applied to the endpoint.
        clientRuntime.ClientMessageInspectors.Add(new ClientInspector(FieldHeaderName, GenerateValue));
    }

    public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
    {
    }

    public void Validate(ServiceEndpoint endpoint)
    {
    }

    protected abstract string? GenerateValue();

    /// <summary>
    /// By default the outgoing message is ignored. A subclass can override this overload to build
    /// the value from the request itself.
    /// </summary>
    protected virtual string? GenerateValue(Message message)
    {
        return GenerateValue();
    }

    private sealed class ClientInspector(string headerName, Func<Message, string?> valueGenerator) : IClientMessageInspector
    {
        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            var generatedValue = valueGenerator(request);
            if (generatedValue is not null)
            {
                // The header goes into an empty namespace. An empty-string value is not null, so
                // it still produces a header.
                request.Headers.Add(MessageHeader.CreateHeader(headerName, string.Empty, generatedValue));
            }
            // Null is returned as the correlation state because AfterReceiveReply does nothing
            // with it.
            return null;
        }
    }
}

[ExcludeFromCodeCoverage]
internal class ContextBehavior(IHttpContextAccessor httpContextAccessor, ILogger<ContextBehavior> logger) : ClientContextProviderBehavior
{
    public override string FieldHeaderName => ServiceHeaderNames.HeaderName;

    protected override string? GenerateValue()
    {
        try
        {
            // With no current HttpContext, or no Sid claim, this yields null and the inspector
            // adds no header.
            return httpContextAccessor.HttpContext?.User.Claims
                .FirstOrDefault(x => x.Type == ClaimTypes.Sid)?.Value;
        }
        catch (ObjectDisposedException ex)
        {
            logger.LogError(ex, "ObjectDisposedException during request cancellation: {Message}", ex.Message);
            return null;
        }
        catch (InvalidOperationException ex)
        {
            logger.LogError(ex, "InvalidOperationException: {Message}", ex.Message);
            return null;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "{Message}", ex.Message);
            return null;
        }
    }
}

[ExcludeFromCodeCoverage]
internal class CancellationContextBehavior(
    IHttpContextAccessor httpContextAccessor,
    ILogger<CancellationContextBehavior> logger)
    : ClientContextProviderBehavior
{
    public override string FieldHeaderName => ServiceHeaderNames.HeaderTokenName;

    protected override string? GenerateValue()
    {
        try
        {
            object cancellationId = null;

            var isFound = httpContextAccessor.HttpContext?.Items?.TryGetValue(
                ServiceHeaderNames.HeaderTokenName,
                out cancellationId) is true;

            // A missing item yields string.Empty, so an empty header is still sent. A stored item
            // whose value is null yields null, so no header is sent.
            return isFound ? cancellationId?.ToString() : string.Empty;
        }
        catch (ObjectDisposedException ex)
        {
            logger.LogError(ex, "ObjectDisposedException during request cancellation: {Message}", ex.Message);
            return string.Empty;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "{Message}", ex.Message);
            return string.Empty;
        }
    }
}
