/*
 * Links an HTTP request's abort signal to cancellation on the credentials broker, but only for
 * actions that declare a CancellationToken parameter. Before the action runs, it asks the broker
 * for a key tagged with the request path, stores the key in HttpContext.Items, and registers a
 * callback that sends CancelRequest if the request is aborted. After the action, whether it
 * completed or threw, it sends the same CancelRequest as cleanup unless the callback already did,
 * and then disposes the registration. Broker errors in these steps are logged and swallowed, so
 * the action itself still runs.
 */
using ApplicationCredentialsBrokerInterface;
using ZalviZa.Helpers;
using Microsoft.AspNetCore.Mvc.Filters;

namespace ZalviZa.Filters;

public class CancellationAsyncActionFilter : IAsyncActionFilter
{
    private readonly IApplicationCredentialsBroker _acbService;
    private readonly ILogger<CancellationAsyncActionFilter>? _logger;

    public CancellationAsyncActionFilter(IApplicationCredentialsBroker acbService, ILogger<CancellationAsyncActionFilter> logger)
    {
        _acbService = acbService;
        _logger = logger;
    }

    public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
    {
        // Actions without a CancellationToken argument run unchanged, with no broker calls.
        var cancellationToken = FindCancellationToken(context);

        if (cancellationToken == null)
        {
            await next();

            return;
        }

        var requestPath = context.HttpContext.Request.Path.ToString();

        // Broker failures do not propagate from this call. On failure Key stays null, and the
        // action runs without broker-side cancellation.
        var tokenInfo = await CreateCancellationTokenAsync(requestPath, cancellationToken.Value);

        if (tokenInfo.Key != null)
        {
            // This puts the key in the request's item bag so later code in the same request can
            // read it.
            context.HttpContext.Items[ServiceHeaderNames.HeaderTokenName] = tokenInfo.Key;
        }

        try
        {
            await next();
        }
        finally
        {
            // Cleanup comes before the registration is disposed. The CleanupCalled flag stops this
            // path and an abort callback from both sending CancelRequest.
            await CleanupCancellationTokenAsync(tokenInfo, requestPath);
            await (tokenInfo.Registration?.DisposeAsync() ?? ValueTask.CompletedTask).ConfigureAwait(false);
        }
    }

    private static CancellationToken? FindCancellationToken(ActionExecutingContext context)
    {
        foreach (var parameter in context.ActionArguments.Values)
        {
            // The empty property pattern always matches a value type, so the first
            // CancellationToken argument wins.
            if (parameter is CancellationToken { } token)
                return token;
        }

        return null;
    }

    private async Task<CancellationTokenInfo> CreateCancellationTokenAsync(string requestPath, CancellationToken cancellationToken)
    {
        var tokenInfo = new CancellationTokenInfo
        {
            CancellationToken = cancellationToken
        };

        try
        {
            tokenInfo.Key = await _acbService.CreateCancellationTokenAsync(requestPath).ConfigureAwait(false);

            // The callback is registered only after the key exists, because the callback needs the
            // key.
            tokenInfo.Registration = RegisterCancellationCallback(tokenInfo, requestPath);
        }
        catch (ObjectDisposedException ex)
        {
            LogServiceDisposed("cancellation token creation", ex);
        }
        catch (Exception ex)
        {
            LogError("Error creating cancellation token", ex);
        }

        return tokenInfo;
    }

    private CancellationTokenRegistration? RegisterCancellationCallback(CancellationTokenInfo tokenInfo, string requestPath)
    {
        if (tokenInfo.Key == null)
            return null;

        try
        {
            return tokenInfo.CancellationToken.Register(async () =>
            {
                // Whichever of this callback and CleanupCancellationTokenAsync first swaps 0 to 1
                // sends CancelRequest. The other one sees 1 and skips.
                if (Interlocked.CompareExchange(ref tokenInfo.CleanupCalled, 1, 0) == 0)
                {
                    await ExecuteCancellationAsync(tokenInfo.Key, requestPath);
                }
            });
        }
        catch (Exception ex)
        {
            LogError("Error registering cancellation callback", ex);

            return null;
        }
    }

    private async Task ExecuteCancellationAsync(string cancellationTokenKey, string requestPath)
    {
        try
        {
            await _acbService.CancelRequestAsync(cancellationTokenKey, requestPath).ConfigureAwait(false);
        }
        catch (ObjectDisposedException ex)
        {
            LogServiceDisposed("cancellation", ex);
        }
        catch (Exception ex)
        {
            LogError("Error during request cancellation", ex);
        }
    }

    private async Task CleanupCancellationTokenAsync(CancellationTokenInfo tokenInfo, string requestPath)
    {
        // A null or empty key means creation failed, so there is nothing to cancel on the broker.
        if (string.IsNullOrEmpty(tokenInfo.Key) || Interlocked.CompareExchange(ref tokenInfo.CleanupCalled, 1, 0) != 0)
            return;

        try
        {
            await _acbService.CancelRequestAsync(tokenInfo.Key, requestPath).ConfigureAwait(false);
        }
        catch (ObjectDisposedException ex)
        {
            LogServiceDisposed("cleanup", ex);
        }
        catch (Exception ex)
        {
            // Cleanup failures are logged only at debug level, unlike failures during
            // cancellation.
            _logger?.LogDebug(ex, "Error during cancellation token cleanup: {Message}", ex.Message);
        }
    }

    private void LogServiceDisposed(string operation, ObjectDisposedException ex)
    {
        _logger?.LogDebug("Service was disposed during {Operation}: {Message}", operation, ex.Message);
    }

    private void LogError(string message, Exception ex)
    {
        _logger?.LogError(ex, "{Message}: {ExceptionMessage}", message, ex.Message);
    }

    private sealed class CancellationTokenInfo
    {
        public string? Key { get; set; }
        public CancellationToken CancellationToken { get; set; }
        /// <summary>
        /// This is a field rather than a property so it can be passed by ref to Interlocked. A
        /// value of 0 means nothing has been sent yet, and 1 means one path has claimed the
        /// CancelRequest call.
        /// </summary>
        public int CleanupCalled;
        public CancellationTokenRegistration? Registration { get; set; }
    }
}
