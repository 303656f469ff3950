/*
 * Routed event data for a mouse action, holding position, click count and button states, plus
 * translate, which makes a copy shifted by an offset.
 */
namespace IXRIRIO.GARNOTEC
{
   public class CMouseEventArgs : CRoutedEventArgs
   {
      public CMouseEventArgs(TPoint a_location, int a_nClickCount, bool a_bIsLeftMouseButtonPressed, bool a_bIsRightMouseButtonPressed, CUIElement a_originalSource) :
         base(a_originalSource)
      {
         location = a_location;
         isLeftMouseButtonPressed = a_bIsLeftMouseButtonPressed;
         isRightMouseButtonPressed = a_bIsRightMouseButtonPressed;
         clickCount = a_nClickCount;
      }

      public TPoint location
      {
         get;
         private set;
      }

      public int clickCount
      {
         get;
         private set;
      }

      public bool isLeftMouseButtonPressed
      {
         get;
         private set;
      }

      public bool isRightMouseButtonPressed
      {
         get;
         private set;
      }
      /// <summary>
      /// The base text is originalSource.ToString().
      /// </summary>
      public override string ToString()
      {
         return "(" + base.ToString() + ") " + location + " L:" + isLeftMouseButtonPressed.ToString()  + " R:" + isRightMouseButtonPressed.ToString();
      }

      /// <summary>
      /// Adds a_topLeft to location and copies everything else, including originalSource. For
      /// example, (5,3) with offset (100,20) gives (105,23). isHandled is not copied, so the copy
      /// starts unhandled.
      /// </summary>
      internal CMouseEventArgs translate(TPoint a_topLeft)
      {
         return new CMouseEventArgs(new TPoint(location.x + a_topLeft.x, location.y + a_topLeft.y), clickCount, isLeftMouseButtonPressed, isRightMouseButtonPressed, originalSource);
      }
   }
}
