// Stand-in for the DevExpress MVVM library: service containers of view models and the search through parent view models.
using System;
using System.Collections.Generic;

namespace DevExpress.Mvvm
{
    /// <summary>
    /// Where GetService looks first. ByInterface searches like PreferLocal here.
    /// </summary>
    public enum ServiceSearchMode
    {
        PreferLocal,
        LocalOnly,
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

        void UnregisterService(object service);

        T GetService<T>(ServiceSearchMode searchMode = ServiceSearchMode.PreferLocal) where T : class;
    }

    /// <summary>
    /// The services of one view model (its owner). A search looks through the services registered
    /// here, in the order they were registered, for the first one assignable to T, and through the
    /// container of the owner's parent view model (owner as ISupportParentViewModel, its
    /// ParentViewModel as ISupportServices), which searches its own parent in turn. PreferParents
    /// looks at the parents first, the other modes here first; LocalOnly only here.
    /// </summary>
    public class ServiceContainer : IServiceContainer
    {
        private const int MaxParentDepth = 64;

        private readonly object owner;
        private readonly List<object> services = new List<object>();

        public ServiceContainer(object owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Adds the service; a service already registered here is not added again.
        /// </summary>
        public void RegisterService(object service)
        {
            if (service == null)
            {
                throw new ArgumentNullException(nameof(service));
            }
            lock (services)
            {
                if (!services.Contains(service))
                {
                    services.Add(service);
                }
            }
        }

        public void UnregisterService(object service)
        {
            lock (services)
            {
                services.Remove(service);
            }
        }

        public T GetService<T>(ServiceSearchMode searchMode = ServiceSearchMode.PreferLocal) where T : class
        {
            return Find<T>(searchMode, 0);
        }

        private T Find<T>(ServiceSearchMode searchMode, int depth) where T : class
        {
            switch (searchMode)
            {
                case ServiceSearchMode.LocalOnly:
                    return FindLocal<T>();
                case ServiceSearchMode.PreferParents:
                    return FindInParent<T>(searchMode, depth) ?? FindLocal<T>();
                default:
                    return FindLocal<T>() ?? FindInParent<T>(searchMode, depth);
            }
        }

        private T FindLocal<T>() where T : class
        {
            lock (services)
            {
                foreach (object service in services)
                {
                    if (service is T found)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        private T FindInParent<T>(ServiceSearchMode searchMode, int depth) where T : class
        {
            if (depth >= MaxParentDepth)
            {
                return null;
            }
            var parent = (owner as ISupportParentViewModel)?.ParentViewModel as ISupportServices;
            if (parent == null || ReferenceEquals(parent, owner))
            {
                return null;
            }
            IServiceContainer container = parent.ServiceContainer;
            if (container is ServiceContainer parentContainer)
            {
                return parentContainer.Find<T>(searchMode, depth + 1);
            }
            return container?.GetService<T>(searchMode);
        }
    }
}
