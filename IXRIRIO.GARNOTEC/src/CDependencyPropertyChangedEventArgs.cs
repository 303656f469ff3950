/*
 * Passed to a property descriptor's change callback, naming the dependency object that changed and
 * its effective value before the change; the new value is read from that object.
 */
using System;

namespace IXRIRIO.GARNOTEC
{
   public class CDependencyPropertyChangedEventArgs : EventArgs
   {
        public CDependencyPropertyChangedEventArgs(CDependencyObject a_dependencyObject, Object a_oldValue)
        {
            oldValue = a_oldValue;
            dependencyObject = a_dependencyObject;         
        }

        public Object oldValue
        {
            get;
            private set;
        }

        public CDependencyObject dependencyObject
        {
            get;
            private set;
        }
   }
}
