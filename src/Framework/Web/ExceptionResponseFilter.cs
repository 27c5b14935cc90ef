/*
 * Turns the exceptions the business layer throws into HTTP answers. Each known type picks a status
 * code, and its message, plus any validation errors, goes back in a failed BaseResponse body.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.IdentityModel.Tokens;
using TestMaker.Framework.Exceptions;

namespace TestMaker.Framework.Web
{
    /// <summary>
    /// Answers the known exceptions with their status code and a failed BaseResponse; any other
    /// exception is left to the host.
    /// </summary>
    public class ExceptionResponseFilter : IExceptionFilter
    {
        public void OnException(ExceptionContext context)
        {
            // Zero marks an exception this filter does not know; SecurityTokenException also
            // covers its subclasses.
            var statusCode = context.Exception switch
            {
                RequestNotValidatedException => StatusCodes.Status400BadRequest,
                ResourceNotFoundException => StatusCodes.Status404NotFound,
                InvalidRefreshTokenException or SecurityTokenException => StatusCodes.Status401Unauthorized,
                _ => 0
            };

            if (statusCode == 0)
            {
                return;
            }

            context.Result = new ObjectResult(new BaseResponse
            {
                Succeeded = false,
                Message = context.Exception.Message,
                Errors = (context.Exception as RequestNotValidatedException)?.Errors
            })
            {
                StatusCode = statusCode
            };
            // Marking it handled stops the exception from spreading once the result is set.
            context.ExceptionHandled = true;
        }
    }
}
