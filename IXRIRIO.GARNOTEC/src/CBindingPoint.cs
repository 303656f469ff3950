/*
 * Base for one end of a binding: subclasses expose the value through currentValue and call
 * onBindingPointValueChanged when it changes, which raises the event bindings subscribe to.
 */
using System;

namespace IXRIRIO.GARNOTEC
{
    public abstract class CBindingPoint<PropertyType>
    {
        internal abstract PropertyType currentValue
        {
            get;
            set;
        }

        internal event EventHandler bindingPointValueChanged;

        protected void onBindingPointValueChanged()
        {
            bindingPointValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }

}
