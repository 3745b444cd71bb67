// Stand-in for the DevExpress MVVM library: ViewModelSource, which makes view models as runtime subclasses (POCO view models).
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace DevExpress.Mvvm.POCO
{
    /// <summary>
    /// Makes view models as instances of a runtime subclass of the given class (made once per class,
    /// see POCOTypeBuilder): each virtual property raises PropertyChanged and calls On[Name]Changed()
    /// when it changes, each public method with at most one parameter has a [Name]Command
    /// property, and the class gets INotifyPropertyChanged, ISupportServices and
    /// ISupportParentViewModel where it lacks them.
    /// </summary>
    public static class ViewModelSource
    {
        /// <summary>
        /// Creates the view model through the class's parameterless constructor (protected ones
        /// included).
        /// </summary>
        public static T Create<T>() where T : class
        {
            return (T)Create(typeof(T));
        }

        /// <summary>
        /// Creates the view model through the constructor that the expression calls, with the
        /// arguments it gives: <c>ViewModelSource.Create(() => new MyViewModel(arg))</c>. Member
        /// assignments in the expression (<c>new MyViewModel { Name = "x" }</c>) are made afterwards.
        /// </summary>
        public static T Create<T>(Expression<Func<T>> constructorExpression) where T : class
        {
            if (constructorExpression == null)
            {
                throw new ArgumentNullException(nameof(constructorExpression));
            }
            Expression body = constructorExpression.Body;
            var memberInit = body as MemberInitExpression;
            var newExpression = memberInit != null ? memberInit.NewExpression : body as NewExpression;
            if (newExpression == null || newExpression.Constructor == null)
            {
                throw new ArgumentException("The expression must call a constructor, as in () => new MyViewModel().", nameof(constructorExpression));
            }
            Type proxyType = GetPOCOType(newExpression.Type);
            Type[] parameterTypes = newExpression.Constructor.GetParameters().Select(p => p.ParameterType).ToArray();
            ConstructorInfo constructor = proxyType.GetConstructor(BindingFlags.Instance | BindingFlags.Public, null, parameterTypes, null);
            if (constructor == null)
            {
                throw new MissingMethodException($"{newExpression.Type.FullName} has no constructor that a subclass can call with these parameters.");
            }
            object[] arguments = newExpression.Arguments.Select(Evaluate).ToArray();
            object viewModel = constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, arguments, null);
            if (memberInit != null)
            {
                foreach (MemberBinding binding in memberInit.Bindings)
                {
                    if (!(binding is MemberAssignment assignment))
                    {
                        throw new NotSupportedException("Only member assignments are supported in the expression.");
                    }
                    object value = Evaluate(assignment.Expression);
                    if (assignment.Member is PropertyInfo property)
                    {
                        property.SetValue(viewModel, value);
                    }
                    else
                    {
                        ((FieldInfo)assignment.Member).SetValue(viewModel, value);
                    }
                }
            }
            return (T)viewModel;
        }

        /// <summary>
        /// Creates a view model of the given class through its parameterless constructor.
        /// </summary>
        public static object Create(Type type)
        {
            Type proxyType = GetPOCOType(type);
            ConstructorInfo constructor = proxyType.GetConstructor(Type.EmptyTypes);
            if (constructor == null)
            {
                throw new MissingMethodException($"{type.FullName} has no parameterless constructor that a subclass can call.");
            }
            return constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, Array.Empty<object>(), null);
        }

        /// <summary>
        /// The runtime subclass made for the class (the type itself when it is one already).
        /// </summary>
        public static Type GetPOCOType(Type type)
        {
            return POCOTypeBuilder.GetProxyType(type);
        }

        private static object Evaluate(Expression expression)
        {
            if (expression is ConstantExpression constant)
            {
                return constant.Value;
            }
            return Expression.Lambda<Func<object>>(Expression.Convert(expression, typeof(object))).Compile()();
        }
    }
}
