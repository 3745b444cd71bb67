// Stand-in for the DevExpress MVVM library: service containers of view models and the search through parent view models.
namespace DevExpress.Mvvm
{
    // ByInterface searches like PreferLocal here.
    public enum ServiceSearchMode
    {
        PreferLocal,
        PreferParents,
        ByInterface
    }

    public interface ISupportParentViewModel
    {
        object ParentViewModel { get; set; }
    }

    public interface ISupportServices
    {
        IServiceContainer ServiceContainer { get; }
    }

    public interface IServiceContainer
    {
        void RegisterService(object service);

        T GetService<T>(ServiceSearchMode searchMode = ServiceSearchMode.PreferLocal) where T : class;
    }

    // The services of one view model: the first one registered that is a T, searched here and in
    // the container of the owner's parent view model (PreferParents there first).
    public class ServiceContainer : IServiceContainer
    {
        private readonly object owner;
        private readonly List<object> services = new List<object>();

        public ServiceContainer(object owner)
        {
            this.owner = owner;
        }

        public void RegisterService(object service)
        {
            lock (services)
            {
                if (!services.Contains(service))
                {
                    services.Add(service);
                }
            }
        }

        public T GetService<T>(ServiceSearchMode searchMode = ServiceSearchMode.PreferLocal) where T : class
        {
            T local;
            lock (services)
            {
                local = services.OfType<T>().FirstOrDefault();
            }
            T Parent() => ((owner as ISupportParentViewModel)?.ParentViewModel as ISupportServices)?.ServiceContainer.GetService<T>(searchMode);
            return searchMode == ServiceSearchMode.PreferParents ? Parent() ?? local : local ?? Parent();
        }
    }
}
