// Stand-in for Microsoft.Xaml.Behaviors (package Microsoft.Xaml.Behaviors.Wpf, not served here): Interaction.Behaviors and its collection.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// The behaviours of one element: each one added is attached to the element, each one removed
    /// is detached.
    /// </summary>
    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private DependencyObject m_associatedObject;
        private readonly List<Behavior> m_attached = new List<Behavior>();

        internal BehaviorCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += onCollectionChanged;
        }

        public DependencyObject AssociatedObject
        {
            get { return m_associatedObject; }
        }

        public void Attach(DependencyObject a_element)
        {
            if (a_element == m_associatedObject)
            {
                return;
            }
            if (m_associatedObject != null)
            {
                throw new InvalidOperationException("The behavior collection is already attached to an element.");
            }
            m_associatedObject = a_element;
            sync();
        }

        public void Detach()
        {
            foreach (Behavior behavior in m_attached)
            {
                behavior.Detach();
            }
            m_attached.Clear();
            m_associatedObject = null;
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }

        private void onCollectionChanged(object a_sender, NotifyCollectionChangedEventArgs a_args)
        {
            sync();
        }

        /// <summary>
        /// Detaches the behaviours that left the collection and attaches those that came.
        /// </summary>
        private void sync()
        {
            foreach (Behavior behavior in m_attached.ToArray())
            {
                if (!Contains(behavior))
                {
                    behavior.Detach();
                    m_attached.Remove(behavior);
                }
            }
            if (m_associatedObject == null)
            {
                return;
            }
            foreach (Behavior behavior in this)
            {
                if (!m_attached.Contains(behavior))
                {
                    behavior.Attach(m_associatedObject);
                    m_attached.Add(behavior);
                }
            }
        }
    }

    /// <summary>
    /// The attached property Interaction.Behaviors.
    /// </summary>
    public static class Interaction
    {
        // Registered under another name than "Behaviors", so that XAML goes through GetBehaviors.
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The element's behaviours, made and attached to it on first use.
        /// </summary>
        public static BehaviorCollection GetBehaviors(DependencyObject a_element)
        {
            BehaviorCollection behaviors = (BehaviorCollection)a_element.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                a_element.SetValue(BehaviorsProperty, behaviors);
                behaviors.Attach(a_element);
            }
            return behaviors;
        }
    }
}
