/*
 * Wraps a service collection so parser implementations can be registered as singletons against the
 * parser interfaces through chained calls. Each Add method registers its type only under its own
 * interface, so the type cannot be resolved as IFileParser.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace Evrerel.ImportExport
{
    public class FileConverterBuilder
    {
        public IServiceCollection Services { get; private set; }

        public FileConverterBuilder(IServiceCollection services)
        {
            Services = services;
        }

        private FileConverterBuilder AddSingleton(Type serviceType, Type concreteType)
        {
            Services.AddSingleton(serviceType, concreteType);
            return this;
        }

        private FileConverterBuilder AddSingleton<TService, TImplementation>()
            where TService : class
            where TImplementation : class, TService
        {
            Services.AddSingleton<TService, TImplementation>();
            return this;
        }

        public virtual FileConverterBuilder AddExcelParser<T>() where T : IExcelParser
        {
            // Calling this twice adds two registrations. With Microsoft's container, resolving a
            // single IExcelParser gives the last one, while IEnumerable<IExcelParser> gives both.
            return AddSingleton(typeof(IExcelParser), typeof(T));
        }

        public virtual FileConverterBuilder AddTextParser<T>() where T : ITextParser
        {
            return AddSingleton(typeof(ITextParser), typeof(T));
        }

        public virtual FileConverterBuilder AddCSVParser<T>() where T : ICsvParser
        {
            return AddSingleton(typeof(ICsvParser), typeof(T));
        }
    }
}
