/*
 * Turns mouse button changes into a click event; the event is marked handled before the base
 * handler runs.
 */
using System;

namespace IXRIRIO.GARNOTEC
{
    public abstract class CButtonBase : CContentControl
    {
        public event EventHandler click;

        protected virtual void onClick()
        {
            click?.Invoke(this, EventArgs.Empty);
        }

        public override void onMouseButtonChanged(CMouseEventArgs a_args)
        {
            a_args.isHandled = true;

            base.onMouseButtonChanged(a_args);

            // Only a single click with the left button pressed raises click; a double click
            // reports clickCount 2 and raises nothing.
            if (a_args.clickCount == 1 && a_args.isLeftMouseButtonPressed)
                onClick();
        }
    }
}
