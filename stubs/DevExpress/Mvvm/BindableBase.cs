// Stand-in for the DevExpress MVVM library: BindableBase (property storage with change notification) and ViewModelBase.
using System.ComponentModel;
using System.Linq.Expressions;

namespace DevExpress.Mvvm
{
    // Values kept by property name, named by expressions: GetProperty(() => Name).
    public abstract class BindableBase : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> propertyBag = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        protected T GetProperty<T>(Expression<Func<T>> expression)
        {
            lock (propertyBag)
            {
                return propertyBag.TryGetValue(((MemberExpression)expression.Body).Member.Name, out object value) ? (T)value : default(T);
            }
        }

        // Stores the value and raises PropertyChanged when it differs from the stored one.
        protected bool SetProperty<T>(Expression<Func<T>> expression, T value)
        {
            string name = ((MemberExpression)expression.Body).Member.Name;
            lock (propertyBag)
            {
                if (EqualityComparer<T>.Default.Equals(GetProperty(expression), value))
                {
                    return false;
                }
                propertyBag[name] = value;
            }
            RaisePropertyChanged(name);
            return true;
        }

        protected internal void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public abstract class ViewModelBase : BindableBase, ISupportServices, ISupportParentViewModel
    {
        private object parentViewModel;

        protected ViewModelBase()
        {
            ServiceContainer = new ServiceContainer(this);
        }

        object ISupportParentViewModel.ParentViewModel
        {
            get { return parentViewModel; }
            // This setter only stores the value; DevExpress's ViewModelBase also calls
            // OnParentViewModelChanged when the parent changes.
            set { parentViewModel = value; }
        }

        IServiceContainer ISupportServices.ServiceContainer
        {
            get { return ServiceContainer; }
        }

        protected IServiceContainer ServiceContainer { get; }

        protected T GetService<T>(ServiceSearchMode searchMode = ServiceSearchMode.PreferLocal) where T : class
        {
            return ServiceContainer.GetService<T>(searchMode);
        }

        // Meant for the design surface; never called here.
        protected virtual void OnInitializeInDesignMode()
        {
        }
    }
}
