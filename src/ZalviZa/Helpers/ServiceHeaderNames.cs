using System.Diagnostics.CodeAnalysis;

namespace ZalviZa.Helpers;

/// <summary>
/// Provides the names of the custom headers used by the service.
/// </summary>
[ExcludeFromCodeCoverage]
public static class ServiceHeaderNames
{
    /// <summary>
    /// Represents the custom header name for the client context
    /// </summary>
    public static readonly string HeaderName = "ContextHeader";

    /// <summary>
    /// Represents the custom header name for the token context.
    /// </summary>
    public static readonly string HeaderTokenName = "TokenHeader";

    /// <summary>
    /// Represents the custom header name for the authorization context.
    /// </summary>
    public static readonly string AuthorizationHeaderName = "Authorization";
}
