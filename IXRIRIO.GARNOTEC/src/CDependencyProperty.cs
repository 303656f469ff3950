/*
 * Typed property descriptor that adds a default value, which getValue returns when neither a local
 * nor an inherited value exists, and an optional per-property change callback.
 */
using System;

namespace IXRIRIO.GARNOTEC
{
    public class CDependencyProperty<T>: CBaseDependencyProperty
   {
      public CDependencyProperty(string a_strName, 
                                 T a_defaultValue, 
                                 bool a_bInheritsValue) :
         base(a_bInheritsValue, a_strName)
      {
			// A dependency object as default would be the same instance handed to every object
			// through getValue. A null default of such a type still passes, because null fails the
			// is test.
			if(a_defaultValue is CDependencyObject)
				throw new NotSupportedException("Es ist nicht erlaubt, bei einer DependencyProperty mit dem Typ von CDependencyObject einen Defaultwert !=null anzugeben. Bitte erst im Konstruktor einen Wert mittels setValue() setzten.");
			
			defaultValue = a_defaultValue;
      }

      public CDependencyProperty(string a_strName,
                         T a_defaultValue,
                         bool a_bInheritsValue,
                         EventHandler<CDependencyPropertyChangedEventArgs> a_valueChangedCallback) :
          base(a_bInheritsValue, a_strName)
      {

			if(a_defaultValue is CDependencyObject)
				throw new NotSupportedException("Es ist nicht erlaubt, bei einer DependencyProperty mit dem Typ von CDependencyObject einen Defaultwert !=null anzugeben. Bitte erst im Konstruktor einen Wert mittels setValue() setzten.");
			
			defaultValue = a_defaultValue;
          // Stored in the base field, so onValueChanged invokes it for each object whose effective
          // value of this property changes.
          m_valueChangedCallback = a_valueChangedCallback;
      }

      public T defaultValue
      {
         get;
         private set;
      }
   }
}
