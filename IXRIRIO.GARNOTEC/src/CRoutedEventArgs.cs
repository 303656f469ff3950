/*
 * Base event data naming the element an event started on, with a settable isHandled flag for
 * handlers.
 */
using System;
namespace IXRIRIO.GARNOTEC
{
   public class CRoutedEventArgs : EventArgs
   {
      public CRoutedEventArgs(CUIElement a_originalSource)
      {
         originalSource = a_originalSource;
      }

      public CUIElement originalSource
      {
         get;
         private set;
      }

      public bool isHandled
      {
         get;
         set;
      }

      /// <summary>
      /// Throws a NullReferenceException when originalSource is null.
      /// </summary>
      public override string ToString()
      {
         return originalSource.ToString();
      }
   }
}
