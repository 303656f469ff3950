/*
 * Reports changes of binding properties up and down the element tree. subDepPropertyChanged lets
 * the base class react first, then passes on any CBindingProperty that is either not a UI property
 * or carries the flags UIDPF_NONE. onBindingProperyValueChanged raises bindingPropertyValueChanged
 * on the direct parent, with this object as the source, and then calls itself on every child, so
 * each descendant in turn raises the event on its own parent.
 */
using System;

namespace IXRIRIO.GARNOTEC
{
    public delegate void ClockEventHandler<T>(CAnimationClock<T> a_clock, EventArgs e);

    public class CAnimatable : CDependencyObject
    {
        public IAnimationClock visualState
        {
            get;
            set;
        }

        public bool parentHasBindingProperty(CBindingProperty a_property)
        {
            var _parent = directParent;
            if (_parent == null) return false;
            return _parent.bindingProperties.Contains(a_property);
        }

        public event EventHandler<CBindingPropertyValueChangedEventArgs> bindingPropertyValueChanged;

        public void onBindingProperyValueChanged(CBaseDependencyProperty a_property)
        {
            var _parent = directParent;
            if (_parent != null)
            {
                // The parent's event is raised, not this object's, with the parent as sender; a
                // parent without subscribers is skipped.
                _parent.bindingPropertyValueChanged?.Invoke(
                    _parent,
                    new CBindingPropertyValueChangedEventArgs(a_property, this));
            }

            foreach (var child in children)
            {
                child.onBindingProperyValueChanged(a_property);
            }
        }

        protected override void subDepPropertyChanged(
            object sender,
            CDependencyObjectPropertyChangedEventArgs e)
        {
            base.subDepPropertyChanged(sender, e);

            if (!(e.dependencyProperty is CBindingProperty))
            {
                return;
            }

            if (e.dependencyProperty is IUIDependencyProperty)
            {
                var uiFlags = ((IUIDependencyProperty)e.dependencyProperty).uiFlags;
                if (uiFlags == UIDependencyPropertyFlags.UIDPF_NONE)
                {
                    onBindingProperyValueChanged(e.dependencyProperty);
                }
            }
            else
            {
                onBindingProperyValueChanged(e.dependencyProperty);
            }
        }
    }
}
