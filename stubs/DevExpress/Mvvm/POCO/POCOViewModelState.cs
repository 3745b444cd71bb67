// Stand-in for the DevExpress MVVM library: the per-instance state behind the interfaces that ViewModelSource adds to plain classes.
using System.ComponentModel;
using System.Threading;

namespace DevExpress.Mvvm.POCO
{
    /// <summary>
    /// PropertyChanged handlers, service container and parent view model of a view model made by
    /// ViewModelSource from a class that lacks INotifyPropertyChanged, ISupportServices or
    /// ISupportParentViewModel. The runtime subclass keeps one in a field and forwards the
    /// interfaces' members to it. Not meant to be used directly.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class POCOViewModelState
    {
        private readonly object owner;
        private readonly object sync = new object();
        private PropertyChangedEventHandler propertyChanged;
        private IServiceContainer serviceContainer;
        private object parentViewModel;

        public POCOViewModelState(object owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// The state in the field, made on first use.
        /// </summary>
        public static POCOViewModelState Get(ref POCOViewModelState field, object owner)
        {
            POCOViewModelState state = Volatile.Read(ref field);
            if (state != null)
            {
                return state;
            }
            return Interlocked.CompareExchange(ref field, new POCOViewModelState(owner), null) ?? field;
        }

        public IServiceContainer ServiceContainer
        {
            get
            {
                lock (sync)
                {
                    return serviceContainer ?? (serviceContainer = new ServiceContainer(owner));
                }
            }
        }

        public object ParentViewModel
        {
            get { return Volatile.Read(ref parentViewModel); }
            set { Volatile.Write(ref parentViewModel, value); }
        }

        public void AddPropertyChangedHandler(PropertyChangedEventHandler handler)
        {
            lock (sync)
            {
                propertyChanged += handler;
            }
        }

        public void RemovePropertyChangedHandler(PropertyChangedEventHandler handler)
        {
            lock (sync)
            {
                propertyChanged -= handler;
            }
        }

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = Volatile.Read(ref propertyChanged);
            handler?.Invoke(owner, new PropertyChangedEventArgs(propertyName));
        }
    }
}
