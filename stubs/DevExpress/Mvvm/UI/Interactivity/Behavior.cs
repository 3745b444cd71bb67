// Stand-in for the DevExpress MVVM library: behaviors, objects attached to an element through Interaction.Behaviors.
using System;
using System.Windows;

namespace DevExpress.Mvvm.UI.Interactivity
{
    /// <summary>
    /// A behavior is a Freezable: held in the element's BehaviorCollection (a FreezableCollection
    /// set as a dependency property value on the element), it gets the element as its inheritance
    /// context, so bindings on its properties resolve against the element's DataContext and
    /// ElementName scope, as they would on the element itself.
    /// </summary>
    public abstract class Behavior : Freezable
    {
        private readonly Type associatedType;
        private DependencyObject associatedObject;

        protected Behavior(Type associatedType)
        {
            this.associatedType = associatedType ?? typeof(DependencyObject);
        }

        /// <summary>
        /// The element the behavior is attached to; null while detached.
        /// </summary>
        public DependencyObject AssociatedObject
        {
            get { return associatedObject; }
        }

        public bool IsAttached
        {
            get { return associatedObject != null; }
        }

        public void Attach(DependencyObject obj)
        {
            if (ReferenceEquals(obj, associatedObject))
            {
                return;
            }
            if (associatedObject != null)
            {
                throw new InvalidOperationException($"{GetType().Name} is attached to another element already.");
            }
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }
            if (!associatedType.IsInstanceOfType(obj))
            {
                throw new InvalidOperationException($"{GetType().Name} can be attached to a {associatedType.Name} only, not to a {obj.GetType().Name}.");
            }
            associatedObject = obj;
            OnAttached();
        }

        public void Detach()
        {
            if (associatedObject == null)
            {
                return;
            }
            OnDetaching();
            associatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior()
            : base(typeof(T))
        {
        }

        public new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }
}
