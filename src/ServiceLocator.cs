/*
 * Static holder for a single IServiceProvider. SetLocatorProvider invokes the factory once and
 * stores the result, and a null factory clears it. Ioc resolves services from the stored provider
 * and throws InvalidOperationException while none is set.
 */
using Microsoft.Extensions.DependencyInjection;
using System;

namespace PnToModbusConfigurationTool
{
    public class ServiceLocator
    {
        static IServiceProvider _serviceProvider;

        public static void SetLocatorProvider(Func<IServiceProvider> providerImplementation)
        {
            if (providerImplementation != null)
                _serviceProvider = providerImplementation();
            else
                _serviceProvider = null;
        }

        public static T Ioc<T>()
        {
            if (_serviceProvider == null)
                throw new InvalidOperationException("ServiceLocationProvider 未设置");

            return _serviceProvider.GetService<T>();
        }
    }
}
