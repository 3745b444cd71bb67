// Stand-in for the DevExpress MVVM library: behaviors, objects attached to an element through Interaction.Behaviors.
using System.Collections.Specialized;
using System.Windows;

namespace DevExpress.Mvvm.UI.Interactivity
{
    // A Freezable, held in a FreezableCollection that is a property value of the element, so that
    // bindings on it resolve against the element's DataContext and ElementName scope.
    public abstract class Behavior : Freezable
    {
        internal abstract void Attach(DependencyObject obj);

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        public T AssociatedObject { get; private set; }

        internal override void Attach(DependencyObject obj)
        {
            AssociatedObject = (T)obj;
            OnAttached();
        }

        protected virtual void OnAttached()
        {
        }
    }

    // <dxmvvm:Interaction.Behaviors>: each behavior added is attached to the element.
    public static class Interaction
    {
        // Registered under another name than "Behaviors" so that XAML, finding no dependency
        // property of that name, goes through GetBehaviors, which makes the collection on first use.
        public static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(FreezableCollection<Behavior>), typeof(Interaction));

        public static FreezableCollection<Behavior> GetBehaviors(DependencyObject obj)
        {
            var behaviors = (FreezableCollection<Behavior>)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                obj.SetValue(BehaviorsProperty, behaviors = new FreezableCollection<Behavior>());
                ((INotifyCollectionChanged)behaviors).CollectionChanged += (sender, e) =>
                {
                    foreach (Behavior behavior in e.NewItems ?? Array.Empty<Behavior>())
                    {
                        behavior.Attach(obj);
                    }
                };
            }
            return behaviors;
        }
    }
}
