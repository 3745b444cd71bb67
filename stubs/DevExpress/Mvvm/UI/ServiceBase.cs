// Stand-in for the DevExpress MVVM library: the base of the view services, behaviors that register themselves with their element's view model.
using System.Windows;
using DevExpress.Mvvm.UI.Interactivity;

namespace DevExpress.Mvvm.UI
{
    /// <summary>
    /// A service placed in an element's Interaction.Behaviors. Once attached it registers itself in
    /// the ServiceContainer of the element's DataContext (when that is ISupportServices), and again
    /// whenever the DataContext changes; a container never holds it twice. Detaching unregisters it.
    /// </summary>
    public abstract class ServiceBase : Behavior<FrameworkElement>
    {
        private IServiceContainer registeredIn;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DataContextChanged += OnDataContextChanged;
            Register(AssociatedObject.DataContext);
        }

        protected override void OnDetaching()
        {
            AssociatedObject.DataContextChanged -= OnDataContextChanged;
            registeredIn?.UnregisterService(this);
            registeredIn = null;
            base.OnDetaching();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Register(e.NewValue);
        }

        private void Register(object dataContext)
        {
            IServiceContainer container = (dataContext as ISupportServices)?.ServiceContainer;
            if (container != null)
            {
                container.RegisterService(this);
                registeredIn = container;
            }
        }

        /// <summary>
        /// The window of the element, as owner of the dialogs; null when it has none.
        /// </summary>
        protected Window GetOwnerWindow()
        {
            return AssociatedObject == null ? null : Window.GetWindow(AssociatedObject);
        }
    }
}
