// Stand-in for the DevExpress MVVM library: the view services (message box, file dialogs, dispatcher) on WPF, and the view helpers.
using System.Windows;
using System.Windows.Markup;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using DevExpress.Mvvm.UI.Interactivity;
using Microsoft.Win32;

namespace DevExpress.Mvvm.UI
{
    // A service in an element's Interaction.Behaviors: registers itself in the ServiceContainer of
    // the element's DataContext, now and whenever the DataContext changes.
    public abstract class ServiceBase : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            AssociatedObject.DataContextChanged += (sender, e) => Register(e.NewValue);
            Register(AssociatedObject.DataContext);
        }

        private void Register(object dataContext)
        {
            (dataContext as ISupportServices)?.ServiceContainer.RegisterService(this);
        }
    }

    // The dialogs are owned by the element's window.
    public abstract class FileDialogServiceBase : ServiceBase
    {
        public string Filter { get; set; }

        public IFileInfo File { get; private set; }

        protected bool Show(FileDialog dialog)
        {
            dialog.Filter = Filter;
            if (dialog.ShowDialog(Window.GetWindow(AssociatedObject)) != true)
            {
                return false;
            }
            File = new FileInfoWrapper(dialog.FileName);
            return true;
        }
    }

    public class OpenFileDialogService : FileDialogServiceBase, IOpenFileDialogService
    {
        public bool ShowDialog()
        {
            return Show(new OpenFileDialog());
        }
    }

    public class SaveFileDialogService : FileDialogServiceBase, ISaveFileDialogService
    {
        public string DefaultExt { get; set; }

        public string DefaultFileName { get; set; }

        public bool ShowDialog()
        {
            return Show(new SaveFileDialog { DefaultExt = DefaultExt, FileName = DefaultFileName });
        }
    }

    public class DispatcherService : ServiceBase, IDispatcherService
    {
        public void Invoke(Action action)
        {
            AssociatedObject.Dispatcher.Invoke(action);
        }
    }

    // dxmvvm:ViewModelExtensions.ParentViewModel on an element: its DataContext, when
    // ISupportParentViewModel, gets the value as parent, now and after each DataContext change.
    public static class ViewModelExtensions
    {
        public static readonly DependencyProperty ParentViewModelProperty = DependencyProperty.RegisterAttached("ParentViewModel", typeof(object), typeof(ViewModelExtensions), new PropertyMetadata(null, (d, e) =>
        {
            var element = (FrameworkElement)d;
            element.DataContextChanged -= OnDataContextChanged;
            element.DataContextChanged += OnDataContextChanged;
            Apply(element.DataContext, e.NewValue);
        }));

        public static object GetParentViewModel(DependencyObject obj)
        {
            return obj.GetValue(ParentViewModelProperty);
        }

        public static void SetParentViewModel(DependencyObject obj, object value)
        {
            obj.SetValue(ParentViewModelProperty, value);
        }

        private static void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Apply(e.NewValue, GetParentViewModel((DependencyObject)sender));
        }

        private static void Apply(object viewModel, object parentViewModel)
        {
            if (viewModel is ISupportParentViewModel child && parentViewModel != null && viewModel != parentViewModel)
            {
                child.ParentViewModel = parentViewModel;
            }
        }
    }

    // {dxmvvm:ViewModelSource Type={x:Type vm:MainViewModel}}: a view model made by ViewModelSource.Create.
    public class ViewModelSourceExtension : MarkupExtension
    {
        public Type Type { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return ViewModelSource.Create(Type);
        }
    }
}

namespace DevExpress.Xpf.Core
{
    public class DXMessageBoxService : DevExpress.Mvvm.UI.ServiceBase, IMessageBoxService
    {
        public MessageResult Show(string messageBoxText, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult)
        {
            return Dispatcher.Invoke(() =>
            {
                Window owner = Window.GetWindow(AssociatedObject);
                var buttons = (MessageBoxButton)button;
                var image = (MessageBoxImage)icon;
                var result = (MessageBoxResult)defaultResult;
                return (MessageResult)(owner != null ? MessageBox.Show(owner, messageBoxText, caption, buttons, image, result) : MessageBox.Show(messageBoxText, caption, buttons, image, result));
            });
        }
    }
}
