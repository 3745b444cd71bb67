// Stand-in for the DevExpress MVVM library: the commands that ViewModelSource's subclasses expose for their methods.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace DevExpress.Mvvm.POCO
{
    /// <summary>
    /// Gives the [Name]Command properties of ViewModelSource's subclasses their commands, one per
    /// view model and method, made on first use. Not meant to be called directly.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class POCOCommandHelper
    {
        private static readonly ConditionalWeakTable<object, Dictionary<string, ICommand>> commands = new ConditionalWeakTable<object, Dictionary<string, ICommand>>();

        public static ICommand GetCommand(object owner, string methodName)
        {
            if (owner == null)
            {
                throw new ArgumentNullException(nameof(owner));
            }
            Dictionary<string, ICommand> byName = commands.GetValue(owner, _ => new Dictionary<string, ICommand>());
            lock (byName)
            {
                if (!byName.TryGetValue(methodName, out ICommand command))
                {
                    CommandMethods methods = POCOTypeBuilder.GetCommandMethods(owner.GetType(), methodName);
                    command = new POCOCommand(owner, methods.Method, methods.CanExecuteMethod);
                    byName.Add(methodName, command);
                }
                return command;
            }
        }
    }

    /// <summary>
    /// Calls a view model's method. The command parameter is converted to the method's parameter
    /// type (see ParameterConverter); when it cannot be, Execute does nothing and CanExecute is
    /// false. CanExecute calls the Can method where there is one, else is true. CanExecuteChanged
    /// is WPF's CommandManager.RequerySuggested, so the views query CanExecute again after input.
    /// </summary>
    internal sealed class POCOCommand : ICommand
    {
        private readonly object owner;
        private readonly MethodInfo method;
        private readonly MethodInfo canExecuteMethod;

        public POCOCommand(object owner, MethodInfo method, MethodInfo canExecuteMethod)
        {
            this.owner = owner;
            this.method = method;
            this.canExecuteMethod = canExecuteMethod;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (value != null)
                {
                    AddRequerySuggested(value);
                }
            }
            remove
            {
                if (value != null)
                {
                    RemoveRequerySuggested(value);
                }
            }
        }

        public bool CanExecute(object parameter)
        {
            if (canExecuteMethod == null)
            {
                return true;
            }
            if (!TryGetArguments(canExecuteMethod, parameter, out object[] arguments))
            {
                return false;
            }
            return (bool)canExecuteMethod.Invoke(owner, BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }

        public void Execute(object parameter)
        {
            if (!TryGetArguments(method, parameter, out object[] arguments))
            {
                return;
            }
            method.Invoke(owner, BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }

        private static bool TryGetArguments(MethodInfo target, object parameter, out object[] arguments)
        {
            ParameterInfo[] parameters = target.GetParameters();
            if (parameters.Length == 0)
            {
                arguments = Array.Empty<object>();
                return true;
            }
            if (ParameterConverter.TryConvert(parameter, parameters[0].ParameterType, out object converted))
            {
                arguments = new[] { converted };
                return true;
            }
            arguments = null;
            return false;
        }

        // Kept apart from the event accessors, and not inlined, so that WPF's PresentationCore is
        // loaded only when something subscribes, as WPF's command sources do; code that never
        // subscribes runs without WPF.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AddRequerySuggested(EventHandler handler)
        {
            CommandManager.RequerySuggested += handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RemoveRequerySuggested(EventHandler handler)
        {
            CommandManager.RequerySuggested -= handler;
        }
    }

    /// <summary>
    /// Converts a command parameter to a method's parameter type: null gives null (or the default
    /// of a value type), an instance of the type is taken as it is, a Nullable target converts to
    /// its underlying type, an empty string to a nullable or reference target gives null, strings go
    /// through the type's TypeConverter, other IConvertible values through Convert.ChangeType,
    /// and anything else through the TypeConverters of either type.
    /// </summary>
    internal static class ParameterConverter
    {
        public static bool TryConvert(object value, Type targetType, out object result)
        {
            Type underlying = Nullable.GetUnderlyingType(targetType);
            bool acceptsNull = !targetType.IsValueType || underlying != null;
            Type type = underlying ?? targetType;
            result = null;
            if (value == null)
            {
                if (!acceptsNull)
                {
                    result = Activator.CreateInstance(targetType);
                }
                return true;
            }
            if (targetType.IsInstanceOfType(value) || type.IsInstanceOfType(value))
            {
                result = value;
                return true;
            }
            try
            {
                if (value is string text)
                {
                    if (acceptsNull && string.IsNullOrWhiteSpace(text))
                    {
                        return true;
                    }
                    TypeConverter converter = TypeDescriptor.GetConverter(type);
                    if (converter.CanConvertFrom(typeof(string)))
                    {
                        result = converter.ConvertFromInvariantString(text);
                        return result != null || acceptsNull;
                    }
                }
                if (type.IsEnum)
                {
                    result = Enum.ToObject(type, value);
                    return true;
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                {
                    result = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                    return true;
                }
                TypeConverter targetConverter = TypeDescriptor.GetConverter(type);
                if (targetConverter.CanConvertFrom(value.GetType()))
                {
                    result = targetConverter.ConvertFrom(null, CultureInfo.InvariantCulture, value);
                    return result != null || acceptsNull;
                }
                TypeConverter sourceConverter = TypeDescriptor.GetConverter(value.GetType());
                if (sourceConverter.CanConvertTo(type))
                {
                    result = sourceConverter.ConvertTo(null, CultureInfo.InvariantCulture, value, type);
                    return result != null || acceptsNull;
                }
            }
            catch (Exception)
            {
                // Parse and cast failures (TypeConverters wrap theirs in various exception types)
                // mean the parameter does not fit.
            }
            result = null;
            return false;
        }
    }
}
