// Stand-in for the DevExpress MVVM library: ViewModelSource, which makes view models as runtime subclasses (POCO view models).
using System.Linq.Expressions;
using System.Reflection;

namespace DevExpress.Mvvm.POCO
{
    // Makes view models as instances of the subclass that POCOTypeBuilder makes for their class.
    public static class ViewModelSource
    {
        public static T Create<T>() where T : class
        {
            return (T)Create(typeof(T));
        }

        // () => new MyViewModel(): the class that the expression names, through its parameterless
        // constructor (protected ones included).
        public static T Create<T>(Expression<Func<T>> constructorExpression) where T : class
        {
            return (T)Create(constructorExpression.Body.Type);
        }

        public static object Create(Type type)
        {
            return POCOTypeBuilder.Get(type).GetConstructor(Type.EmptyTypes).Invoke(BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public static class POCOViewModelExtensions
    {
        // The first service that is a T, in the view model's container or its parents'.
        public static T GetService<T>(this object viewModel, ServiceSearchMode searchMode = ServiceSearchMode.PreferLocal) where T : class
        {
            return ((ISupportServices)viewModel).ServiceContainer.GetService<T>(searchMode);
        }

        public static void SetParentViewModel(this object viewModel, object parentViewModel)
        {
            ((ISupportParentViewModel)viewModel).ParentViewModel = parentViewModel;
        }
    }
}
