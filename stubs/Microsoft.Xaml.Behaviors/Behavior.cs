// Stand-in for Microsoft.Xaml.Behaviors (package Microsoft.Xaml.Behaviors.Wpf, not served here): Behavior, Behavior<T>.
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// A piece of behaviour that is attached to one element. As a Freezable held in the element's
    /// BehaviorCollection it takes the element's DataContext, so its properties can be bound.
    /// </summary>
    public abstract class Behavior : Animatable
    {
        private DependencyObject m_associatedObject;
        private readonly Type m_associatedType;

        internal Behavior(Type a_associatedType)
        {
            m_associatedType = a_associatedType;
        }

        protected DependencyObject AssociatedObject
        {
            get { return m_associatedObject; }
        }

        /// <summary>
        /// Attaches to a_element (of the behaviour's type) and calls OnAttached.
        /// </summary>
        public void Attach(DependencyObject a_element)
        {
            if (a_element == m_associatedObject)
            {
                return;
            }
            if (m_associatedObject != null)
            {
                throw new InvalidOperationException("The behavior is already attached to an element.");
            }
            if (a_element != null && !m_associatedType.IsInstanceOfType(a_element))
            {
                throw new InvalidOperationException(GetType().Name + " cannot be attached to a " + a_element.GetType().Name + ".");
            }
            m_associatedObject = a_element;
            OnAttached();
        }

        /// <summary>
        /// Calls OnDetaching and lets go of the element.
        /// </summary>
        public void Detach()
        {
            OnDetaching();
            m_associatedObject = null;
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

    /// <summary>
    /// A behaviour for elements of type T.
    /// </summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T))
        {
        }

        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }
}
