// Stand-in for the DevExpress MVVM library: EventToCommand, which runs a command when an event of its element is raised.
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Expression = System.Linq.Expressions.Expression;

namespace DevExpress.Mvvm.UI.Interactivity
{
    // Executes Command (no parameter), if CanExecute allows, when the element raises the event
    // named EventName, of any handler type.
    public class EventToCommand : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(EventToCommand));

        public string EventName { get; set; }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        protected override void OnAttached()
        {
            EventInfo info = AssociatedObject.GetType().GetEvent(EventName);
            IEnumerable<ParameterExpression> parameters = info.EventHandlerType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType));
            info.AddEventHandler(AssociatedObject, Expression.Lambda(info.EventHandlerType, Expression.Call(Expression.Constant(this), nameof(OnEvent), null), parameters).Compile());
        }

        private void OnEvent()
        {
            ICommand command = Command;
            // Events raised before the element has loaded (a selector taking its first value from
            // a binding) are not passed on, so commands run against a loaded view.
            if (command != null && AssociatedObject.IsLoaded && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }
    }
}
