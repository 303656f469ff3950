/*
 * Describes a named property key whose values are stored in dependency objects. It records whether
 * a lookup may fall back to ancestors' local values, and it relays value changes to an optional
 * callback.
 */
using System;

namespace IXRIRIO.GARNOTEC
{
   public class CBaseDependencyProperty
   {
       public CBaseDependencyProperty(bool a_bInheritsValue, string a_strName)
       {
            isInheritanceSupported = a_bInheritsValue;
            name = a_strName;
       }

       public string name
       {
            get;
            private set;
       }

       public bool isInheritanceSupported
       {
            get;
            private set;
       }

       /// <summary>
       /// Null unless a subclass assigns it, in which case onValueChanged raises nothing through
       /// it.
       /// </summary>
       protected EventHandler<CDependencyPropertyChangedEventArgs> m_valueChangedCallback;     

       internal virtual void onValueChanged(CDependencyObject a_depObject, Object a_oldValue)
       {
            m_valueChangedCallback?.Invoke(this, new CDependencyPropertyChangedEventArgs(a_depObject, a_oldValue));
       }
   }
}
