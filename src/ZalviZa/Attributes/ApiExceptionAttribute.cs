/*
 * Turns exceptions raised by controller actions while calling the broker into JSON error bodies
 * with matching HTTP status codes. An unreachable service host becomes 503 with a localized
 * message. A typed GenericFault is mapped by its Status. Any other exception leaves Result unset,
 * so the rest of the pipeline deals with it.
 */
using System.Net;
using System.ServiceModel;
using ApplicationCredentialsBrokerInterface;
using ZalviZa.Models;
using ZalviZa.Properties;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Shared.Module;

namespace ZalviZa.Attributes;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class ApiExceptionAttribute: ExceptionFilterAttribute
{
    private readonly ILogger<ApiExceptionAttribute> _logger;

    /// <summary>
    /// The constructor takes a logger, so the filter is resolved from DI, as SecretsController does
    /// through ServiceFilter.
    /// </summary>
    public ApiExceptionAttribute(ILogger<ApiExceptionAttribute> logger)
    {
        _logger = logger;
    }

    public override void OnException(ExceptionContext context)
    {
        _logger.LogDebug(context.Exception, "Error occurred");
        
        // service host not found
        if (context.Exception is EndpointNotFoundException)
        {
            SetErrorResult(context, Resources.BrirezoServerIsNotAvailable, StatusCodes.Status503ServiceUnavailable);
        }

        if (context.Exception is FaultException<GenericFault> fault)
        {
            // For example, NotAllowedAction gives 403 and Unauthorized gives 401, while any status
            // not listed gives 500.
            var statusCode = fault.Detail.Status switch
            {
                // internal status -> http codes mapping
                GenericFaultStatus.InvalidOperationException => HttpStatusCode.BadRequest,
                GenericFaultStatus.Unauthorized => HttpStatusCode.Unauthorized,
                GenericFaultStatus.NotAllowedAction => HttpStatusCode.Forbidden,
                _ => HttpStatusCode.InternalServerError,
            };

            // The text comes from the FaultException itself, not from Detail.Message.
            SetErrorResult(context, fault.Message, (int)statusCode);
        }
    }

    private static void SetErrorResult(ExceptionContext context, string message, int statusCode)
    {
        // The body repeats the status code, so clients that read only the body still see it.
        context.Result = new ObjectResult(new ErrorResponse { Status = statusCode, Message = message })
        {
            StatusCode = statusCode
        };
    }
}
