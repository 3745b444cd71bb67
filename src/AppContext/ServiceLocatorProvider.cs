/*
 * Builds a dependency container once, in the constructor, and answers every GetService call from
 * it. Its one registration is a ProgramPreferenceViewModel singleton created through
 * ViewModelSource.
 */
using DevExpress.Mvvm.POCO;
using Microsoft.Extensions.DependencyInjection;
using PnToModbusConfigurationTool.ViewModels;
using System;

namespace PnToModbusConfigurationTool.AppContext
{
    /// <summary>
    /// The services behind ServiceLocator: one ProgramPreferenceViewModel, filled from the stored
    /// options.
    /// </summary>
    public class ServiceLocatorProvider : IServiceProvider
    {
        private readonly IServiceProvider _provider;

        public ServiceLocatorProvider()
        {
            var services = new ServiceCollection();
            // The factory runs on the first request, not here; when nothing is stored, Open gives
            // null and CopyToViewModel leaves the defaults.
            services.AddSingleton(_ =>
            {
                var viewModel = ViewModelSource.Create<ProgramPreferenceViewModel>();
                ProgramPreferenceFactory.CopyToViewModel(viewModel, ProgramPreferenceFactory.Open());
                return viewModel;
            });
            _provider = services.BuildServiceProvider();
        }

        public object GetService(Type serviceType)
        {
            return _provider.GetService(serviceType);
        }
    }
}
