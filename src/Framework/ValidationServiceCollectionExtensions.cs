using System.Collections.Generic;
using System.Reflection;
using FluentValidation;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace TestMaker.Framework
{
    public static class ValidationServiceCollectionExtensions
    {
        /// <summary>
        /// Registers the validators of the given assemblies and runs them on every MediatR request
        /// before its handler.
        /// </summary>
        public static IServiceCollection AddFluentValidation(this IServiceCollection services, IEnumerable<Assembly> assemblies)
        {
            services.AddValidatorsFromAssemblies(assemblies);
            services.AddTransient(typeof(IPipelineBehavior<,>), typeof(ValidationBehavior<,>));

            return services;
        }
    }
}
