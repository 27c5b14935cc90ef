/*
 * Runs as a MediatR pipeline step around every request. It gathers the messages of all validators
 * registered for the request type, then either throws them together or passes the request on to
 * the handler.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FluentValidation;
using MediatR;
using TestMaker.Framework.Exceptions;

namespace TestMaker.Framework
{
    /// <summary>
    /// Validates a request after the controller has filled it and before its handler runs.
    /// </summary>
    public class ValidationBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
        where TRequest : notnull
    {
        private readonly IEnumerable<IValidator<TRequest>> _validators;

        public ValidationBehavior(IEnumerable<IValidator<TRequest>> validators)
        {
            _validators = validators;
        }

        public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next, CancellationToken cancellationToken)
        {
            // Messages from all validators are collected, so one failure does not hide the others.
            var errors = new List<string>();
            foreach (var validator in _validators)
            {
                var result = await validator.ValidateAsync(request, cancellationToken);
                errors.AddRange(result.Errors.Select(w => w.ErrorMessage));
            }

            // With no validators registered, the list stays empty and the request goes straight
            // on.
            if (errors.Count > 0)
            {
                throw new RequestNotValidatedException("Request is not valid", errors.ToArray());
            }

            return await next();
        }
    }
}
