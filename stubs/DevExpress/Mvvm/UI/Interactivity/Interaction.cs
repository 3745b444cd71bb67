// Stand-in for the DevExpress MVVM library: the Interaction.Behaviors attached collection.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace DevExpress.Mvvm.UI.Interactivity
{
    /// <summary>
    /// <c>&lt;dxmvvm:Interaction.Behaviors&gt;</c>: each element's behaviors, attached to the element
    /// as they are added and detached as they are removed.
    /// </summary>
    public static class Interaction
    {
        // Registered under another name than "Behaviors" so that XAML, finding no dependency
        // property of that name, goes through GetBehaviors, which makes the collection on first use.
        public static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors",
            typeof(BehaviorCollection),
            typeof(Interaction),
            new FrameworkPropertyMetadata(null, OnBehaviorsChanged));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        private static void OnBehaviorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A change inside the collection (a behavior's property) is reported with the same
            // collection as old and new value: nothing to attach then.
            if (ReferenceEquals(e.OldValue, e.NewValue))
            {
                return;
            }
            (e.OldValue as BehaviorCollection)?.Detach();
            (e.NewValue as BehaviorCollection)?.Attach(d);
        }
    }

    /// <summary>
    /// The behaviors of one element. Each behavior in it is attached to the element while the
    /// collection is; one added later is attached at once, one removed is detached.
    /// </summary>
    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private readonly List<Behavior> attached = new List<Behavior>();
        private DependencyObject associatedObject;

        public BehaviorCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        public DependencyObject AssociatedObject
        {
            get { return associatedObject; }
        }

        internal void Attach(DependencyObject obj)
        {
            if (ReferenceEquals(obj, associatedObject))
            {
                return;
            }
            Detach();
            associatedObject = obj;
            Synchronize();
        }

        internal void Detach()
        {
            foreach (Behavior behavior in attached)
            {
                behavior.Detach();
            }
            attached.Clear();
            associatedObject = null;
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (associatedObject != null)
            {
                Synchronize();
            }
        }

        /// <summary>
        /// Detaches the behaviors no longer in the collection (a Clear does not list them) and
        /// attaches the new ones.
        /// </summary>
        private void Synchronize()
        {
            foreach (Behavior behavior in attached.Where(b => !Contains(b)).ToList())
            {
                behavior.Detach();
                attached.Remove(behavior);
            }
            foreach (Behavior behavior in this)
            {
                if (!attached.Contains(behavior))
                {
                    behavior.Attach(associatedObject);
                    attached.Add(behavior);
                }
            }
        }
    }
}
