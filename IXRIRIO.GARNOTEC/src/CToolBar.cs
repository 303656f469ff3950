/*
 * Panel that lays its children out left to right in one row within fixed margins and paints its
 * area in the factory's toolbar background colour.
 */
namespace IXRIRIO.GARNOTEC
{
   public class CToolBar : CPanel
   {
      private const double MARGIN_X   = 3.0;
      private const double MARGIN_TOP = 2.0;
      private const double MARGIN_BOTTOM = 3.0;

      /// <summary>
      /// Children are measured with unlimited width so each reports its natural width. For example,
      /// widths 20 and 30 with heights 16 and 18 give 56 by 23: the widths plus two side margins,
      /// and the tallest child plus top and bottom margins.
      /// </summary>
      public override TSize measureOverride(TSize a_availableSize)
      {
         double calcedX = 0.0;
         double maxY    = 0.0;
         foreach(CUIElement child in children)
         {
            child.measure(new TSize(double.PositiveInfinity, a_availableSize.height));
            TSize desiredSize = child.desiredSize;
            if(desiredSize.height > maxY)
               maxY = desiredSize.height;

            calcedX += desiredSize.width;
         }

         return new TSize(calcedX + 2 * MARGIN_X, maxY + MARGIN_TOP + MARGIN_BOTTOM);
      }

      public override void arrangeOverride(TSize a_finalSize)
      {
         double calcedX = MARGIN_X;
         foreach(CUIElement child in children)
         {
            TSize desiredSize = child.desiredSize;

            // Uses the final height, or the child's desired height when that is larger.
            double calcedY = a_finalSize.height;
            if(calcedY < desiredSize.height)
               calcedY = desiredSize.height;

            child.arrange(new TRectangle(new TPoint(calcedX, MARGIN_TOP), new TSize(desiredSize.width, calcedY - 4)));
            // Children sit side by side starting at MARGIN_X, with no gap between them.
            calcedX += desiredSize.width;
         }
      }

      protected override void renderOverride(IRenderContext a_renderContext)
      {    
         a_renderContext.fillRectangle(a_renderContext.factory.createSolidColorBrush(a_renderContext.factory.toolBarBackgroundColor), new TRectangle(renderRect.size));
      }
   }
}
