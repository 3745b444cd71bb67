// Stand-in for the DevExpress MVVM library: extension methods that reach the services and parent of any view model.
using System;

namespace DevExpress.Mvvm.POCO
{
    public static class POCOViewModelExtensions
    {
        /// <summary>
        /// The first service assignable to T in the view model's container or its parents'. The view
        /// model must support services: a ViewModelBase, or any class made by ViewModelSource.
        /// </summary>
        public static T GetService<T>(this object viewModel, ServiceSearchMode searchMode = ServiceSearchMode.PreferLocal) where T : class
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }
            if (!(viewModel is ISupportServices supportServices))
            {
                throw new InvalidOperationException($"{viewModel.GetType().FullName} has no services: create it with ViewModelSource.");
            }
            return supportServices.ServiceContainer.GetService<T>(searchMode);
        }

        /// <summary>
        /// Sets the view model's parent view model, whose services its GetService also searches.
        /// </summary>
        public static void SetParentViewModel(this object viewModel, object parentViewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }
            if (!(viewModel is ISupportParentViewModel supportParent))
            {
                throw new InvalidOperationException($"{viewModel.GetType().FullName} has no parent view model: create it with ViewModelSource.");
            }
            supportParent.ParentViewModel = parentViewModel;
        }
    }
}
