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

        // Calls the constructor that the expression calls (protected ones included): () => new MyViewModel(arg).
        public static T Create<T>(Expression<Func<T>> constructorExpression) where T : class
        {
            var body = (NewExpression)constructorExpression.Body;
            object[] arguments = body.Arguments.Select(a => Expression.Lambda<Func<object>>(Expression.Convert(a, typeof(object))).Compile()()).ToArray();
            return (T)New(body.Type, body.Constructor.GetParameters().Select(p => p.ParameterType).ToArray(), arguments);
        }

        public static object Create(Type type)
        {
            return New(type, Type.EmptyTypes, null);
        }

        private static object New(Type type, Type[] parameterTypes, object[] arguments)
        {
            return POCOTypeBuilder.Get(type).GetConstructor(parameterTypes).Invoke(BindingFlags.DoNotWrapExceptions, null, arguments, null);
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
