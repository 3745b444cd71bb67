// Stand-in for the DevExpress MVVM library: the ParentViewModel attached property for views.
using System.Windows;

namespace DevExpress.Mvvm.UI
{
    public static class ViewModelExtensions
    {
        /// <summary>
        /// <c>dxmvvm:ViewModelExtensions.ParentViewModel="{Binding ...}"</c> on an element: the
        /// element's DataContext, when ISupportParentViewModel, gets this value as its
        /// ParentViewModel, now and whenever the DataContext changes later (never itself as parent).
        /// </summary>
        public static readonly DependencyProperty ParentViewModelProperty = DependencyProperty.RegisterAttached(
            "ParentViewModel",
            typeof(object),
            typeof(ViewModelExtensions),
            new PropertyMetadata(null, OnParentViewModelChanged));

        public static object GetParentViewModel(DependencyObject obj)
        {
            return obj.GetValue(ParentViewModelProperty);
        }

        public static void SetParentViewModel(DependencyObject obj, object value)
        {
            obj.SetValue(ParentViewModelProperty, value);
        }

        private static void OnParentViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement element)
            {
                // Removing first keeps a single subscription however often the value changes.
                element.DataContextChanged -= OnDataContextChanged;
                element.DataContextChanged += OnDataContextChanged;
                Apply(element.DataContext, e.NewValue);
            }
        }

        private static void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Apply(e.NewValue, GetParentViewModel((DependencyObject)sender));
        }

        private static void Apply(object viewModel, object parentViewModel)
        {
            if (viewModel is ISupportParentViewModel child && parentViewModel != null && !ReferenceEquals(viewModel, parentViewModel))
            {
                child.ParentViewModel = parentViewModel;
            }
        }
    }
}
