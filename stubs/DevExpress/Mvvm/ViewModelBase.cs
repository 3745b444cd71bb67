// Stand-in for the DevExpress MVVM library: ViewModelBase, a BindableBase with services and a parent view model.
namespace DevExpress.Mvvm
{
    public abstract class ViewModelBase : BindableBase, ISupportServices, ISupportParentViewModel
    {
        private readonly object sync = new object();
        private IServiceContainer serviceContainer;
        private object parentViewModel;

        IServiceContainer ISupportServices.ServiceContainer
        {
            get { return ServiceContainer; }
        }

        object ISupportParentViewModel.ParentViewModel
        {
            get { return parentViewModel; }
            set { parentViewModel = value; }
        }

        /// <summary>
        /// This view model's own services, made on first use.
        /// </summary>
        protected IServiceContainer ServiceContainer
        {
            get
            {
                lock (sync)
                {
                    return serviceContainer ?? (serviceContainer = new ServiceContainer(this));
                }
            }
        }

        /// <summary>
        /// The first service assignable to T, from this view model's services and its parents'.
        /// </summary>
        protected T GetService<T>(ServiceSearchMode searchMode = ServiceSearchMode.PreferLocal) where T : class
        {
            return ServiceContainer.GetService<T>(searchMode);
        }

        /// <summary>
        /// Meant for the design surface; this stand-in has none and never calls it.
        /// </summary>
        protected virtual void OnInitializeInDesignMode()
        {
        }
    }
}
