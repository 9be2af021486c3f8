// Stand-in for the Blend SDK's System.Windows.Interactivity (not served by NuGet), written from
// this project's callers only: a behaviour base class attached to an element through
// Interaction.Behaviors, calling OnAttached/OnDetaching.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Base of all behaviours: holds the element it is attached to.
    /// </summary>
    public abstract class Behavior : DependencyObject
    {
        /// <summary>
        /// The element this behaviour is attached to, or null.
        /// </summary>
        protected DependencyObject AssociatedObject { get; private set; }

        internal void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            OnAttached();
        }

        internal void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }

    /// <summary>
    /// Behaviour for elements of type T.
    /// </summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>
    /// The behaviours of one element: added ones are attached to it, removed ones detached.
    /// </summary>
    public sealed class BehaviorCollection : ObservableCollection<Behavior>
    {
        private readonly DependencyObject _owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            _owner = owner;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (Behavior behavior in e.OldItems)
                    behavior.Detach();
            if (e.NewItems != null)
                foreach (Behavior behavior in e.NewItems)
                    behavior.Attach(_owner);
            base.OnCollectionChanged(e);
        }
    }

    /// <summary>
    /// Holds the attached property Behaviors, written in XAML as Interaction.Behaviors.
    /// </summary>
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        /// <summary>
        /// The element's behaviours, created on first use.
        /// </summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }
}
