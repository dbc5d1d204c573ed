/*
 * Stand-in for the Autofac.Wcf package (not served here), holding only the one extension that
 * the gateway calls: UseWcfSafeRelease() closes a WCF client when its lifetime scope releases it,
 * and aborts it when it is faulted or the close fails.
 */
using System.ServiceModel;
using Autofac.Builder;

namespace Autofac.Integration.Wcf;

public static class RegistrationExtensions
{
    public static IRegistrationBuilder<TLimit, TActivatorData, TRegistrationStyle>
        UseWcfSafeRelease<TLimit, TActivatorData, TRegistrationStyle>(
            this IRegistrationBuilder<TLimit, TActivatorData, TRegistrationStyle> registration)
    {
        return registration.OnRelease(instance => SafeRelease(instance as ICommunicationObject));
    }

    private static void SafeRelease(ICommunicationObject communicationObject)
    {
        if (communicationObject == null)
        {
            return;
        }

        if (communicationObject.State == CommunicationState.Faulted)
        {
            communicationObject.Abort();
            return;
        }

        try
        {
            communicationObject.Close();
        }
        catch
        {
            communicationObject.Abort();
        }
    }
}
