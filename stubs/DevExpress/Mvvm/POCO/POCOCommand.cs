// Stand-in for the DevExpress MVVM library: the commands that ViewModelSource's subclasses expose for their methods.
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace DevExpress.Mvvm.POCO
{
    // Calls the method, and Can<Method> where there is one, with the parameter converted to the
    // method's parameter type; a parameter that does not convert is not executed. CanExecuteChanged
    // is WPF's CommandManager.RequerySuggested.
    internal sealed class POCOCommand : ICommand
    {
        private readonly object owner;
        private readonly MethodInfo method;
        private readonly MethodInfo canExecuteMethod;

        public POCOCommand(object owner, MethodInfo method)
        {
            this.owner = owner;
            this.method = method;
            canExecuteMethod = owner.GetType().GetMethods().FirstOrDefault(m => m.Name == "Can" + method.Name && m.ReturnType == typeof(bool) && m.GetParameters().Length <= 1);
        }

        public event EventHandler CanExecuteChanged
        {
            add { Hook(value, true); }
            remove { Hook(value, false); }
        }

        public bool CanExecute(object parameter)
        {
            return canExecuteMethod == null || TryGetArguments(canExecuteMethod, parameter, out object[] arguments) && (bool)Invoke(canExecuteMethod, arguments);
        }

        public void Execute(object parameter)
        {
            if (TryGetArguments(method, parameter, out object[] arguments))
            {
                Invoke(method, arguments);
            }
        }

        private object Invoke(MethodInfo target, object[] arguments)
        {
            return target.Invoke(owner, BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }

        // Null gives null (a value type's default), an instance of the type or of a Nullable's
        // underlying type is taken as it is, other values go through Convert.ChangeType.
        private static bool TryGetArguments(MethodInfo target, object parameter, out object[] arguments)
        {
            ParameterInfo[] parameters = target.GetParameters();
            arguments = new object[parameters.Length];
            if (parameters.Length == 0)
            {
                return true;
            }
            Type type = parameters[0].ParameterType;
            Type underlying = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                arguments[0] = parameter == null ? (underlying == type && type.IsValueType ? Activator.CreateInstance(type) : null)
                    : underlying.IsInstanceOfType(parameter) ? parameter
                    : Convert.ChangeType(parameter, underlying, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // Apart from the event accessors and not inlined, so that code that never subscribes (tests
        // on Linux) does not load WPF.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Hook(EventHandler handler, bool add)
        {
            if (add)
            {
                CommandManager.RequerySuggested += handler;
            }
            else
            {
                CommandManager.RequerySuggested -= handler;
            }
        }
    }
}
