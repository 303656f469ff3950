/*
 * Adds a fixed set of UI flags and a category string to a typed dependency property, both set once
 * when it is built. When a value changes, the override first tells the affected UI element which
 * property changed, then hands on to the base class's change handling.
 */
using System;

namespace IXRIRIO.GARNOTEC
{
   /// <summary>
   /// Adds UI flags and a category string to a typed property.
   /// </summary>
   public class CUIDependencyProperty<T> : CDependencyProperty<T>, IUIDependencyProperty
   {
      /// <summary>
      /// This overload passes no change callback to the base, so a change only reaches the element
      /// hook and the base handling; the category is stored as given, even when null.
      /// </summary>
      public CUIDependencyProperty(string a_strName,
                                   string a_strCategory,
                                   T a_defaultValue,
                                   UIDependencyPropertyFlags a_uiFlags, bool a_bInheritsValue = false) :
         base(a_strName, a_defaultValue, a_bInheritsValue)
      {
         uiFlags = a_uiFlags;
         category = a_strCategory;
      }

      public CUIDependencyProperty(string a_strName,
                                   string a_strCategory,
                                   T a_defaultValue,
                                   UIDependencyPropertyFlags a_uiFlags,
                                   bool a_bInheritsValue,
                                   EventHandler<CDependencyPropertyChangedEventArgs> a_valueChangedCallback) :
          base(a_strName, a_defaultValue, a_bInheritsValue, a_valueChangedCallback)
      {
          uiFlags = a_uiFlags;
          category = a_strCategory;
      }

      internal override void onValueChanged(CDependencyObject a_depObject, object a_oldValue)
      {
         // The as cast yields null for objects that are not a CUIElement, so they skip the hook
         // instead of throwing.
         CUIElement uiElement = a_depObject as CUIElement;
         // The element hook runs only for UI elements, and always before the property's own
         // callback.
         if(uiElement != null)
            uiElement.onUIDependencyPropertyChanged(this);
         base.onValueChanged(a_depObject, a_oldValue);
      }

      /// <summary>
      /// Both constructors set this, and the private setter means only code inside this class can
      /// change it afterwards.
      /// </summary>
      public UIDependencyPropertyFlags uiFlags
      {
         get;
         private set;
      }

      public string category
      {
         get;
         private set;
      }
    }
}
