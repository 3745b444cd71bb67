// Stand-in for the DevExpress MVVM library: EventToCommand, which runs a command when an event of its element is raised.
using System;
using System.Diagnostics;
using System.Linq;
using Expression = System.Linq.Expressions.Expression;
using MethodCallExpression = System.Linq.Expressions.MethodCallExpression;
using ParameterExpression = System.Linq.Expressions.ParameterExpression;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace DevExpress.Mvvm.UI.Interactivity
{
    /// <summary>
    /// Listens to the event named EventName (Loaded unless set) of the element it is attached to, of
    /// any handler type, and on each raise executes Command, if CanExecute allows, with
    /// CommandParameter, or with the event's arguments when PassEventArgsToCommand is true.
    /// </summary>
    public class EventToCommand : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty EventNameProperty = DependencyProperty.Register(
            nameof(EventName), typeof(string), typeof(EventToCommand), new PropertyMetadata("Loaded", OnEventNameChanged));

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            nameof(Command), typeof(ICommand), typeof(EventToCommand), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            nameof(CommandParameter), typeof(object), typeof(EventToCommand), new PropertyMetadata(null));

        public static readonly DependencyProperty PassEventArgsToCommandProperty = DependencyProperty.Register(
            nameof(PassEventArgsToCommand), typeof(bool), typeof(EventToCommand), new PropertyMetadata(false));

        private static readonly MethodInfo onEventMethod = typeof(EventToCommand).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic);

        private EventInfo subscribedEvent;
        private object subscribedSource;
        private Delegate handler;

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public bool PassEventArgsToCommand
        {
            get { return (bool)GetValue(PassEventArgsToCommandProperty); }
            set { SetValue(PassEventArgsToCommandProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            Subscribe();
        }

        protected override void OnDetaching()
        {
            Unsubscribe();
            base.OnDetaching();
        }

        protected override Freezable CreateInstanceCore()
        {
            return new EventToCommand();
        }

        private static void OnEventNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = (EventToCommand)d;
            if (behavior.IsAttached)
            {
                behavior.Unsubscribe();
                behavior.Subscribe();
            }
        }

        private void Subscribe()
        {
            object source = AssociatedObject;
            string eventName = EventName;
            if (source == null || string.IsNullOrEmpty(eventName))
            {
                return;
            }
            EventInfo eventInfo = source.GetType().GetEvent(eventName, BindingFlags.Instance | BindingFlags.Public);
            if (eventInfo == null)
            {
                Trace.TraceWarning($"EventToCommand: {source.GetType().Name} has no event {eventName}.");
                return;
            }
            handler = CreateHandler(eventInfo.EventHandlerType);
            eventInfo.AddEventHandler(source, handler);
            subscribedEvent = eventInfo;
            subscribedSource = source;
        }

        private void Unsubscribe()
        {
            if (subscribedEvent != null)
            {
                subscribedEvent.RemoveEventHandler(subscribedSource, handler);
            }
            subscribedEvent = null;
            subscribedSource = null;
            handler = null;
        }

        /// <summary>
        /// A delegate of the event's handler type whose body calls OnEvent(sender, args), boxing the
        /// arguments where they are a struct (DependencyPropertyChangedEventArgs).
        /// </summary>
        private Delegate CreateHandler(Type handlerType)
        {
            ParameterExpression[] parameters = handlerType.GetMethod("Invoke").GetParameters()
                .Select(p => Expression.Parameter(p.ParameterType, p.Name))
                .ToArray();
            Expression sender = parameters.Length > 0 ? (Expression)Expression.Convert(parameters[0], typeof(object)) : Expression.Constant(null);
            Expression args = parameters.Length > 1 ? (Expression)Expression.Convert(parameters[parameters.Length - 1], typeof(object)) : Expression.Constant(null);
            MethodCallExpression body = Expression.Call(Expression.Constant(this), onEventMethod, sender, args);
            return Expression.Lambda(handlerType, body, parameters).Compile();
        }

        private void OnEvent(object sender, object eventArgs)
        {
            ICommand command = Command;
            // Events raised before the element has loaded (a selector taking its first value from
            // a binding) are not passed on, so commands run against a loaded view.
            if (command == null || !AssociatedObject.IsLoaded)
            {
                return;
            }
            object parameter = PassEventArgsToCommand ? eventArgs : CommandParameter;
            if (command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
