/*
 * Vertical scroll bar drawn as a centred track line with a filled thumb rectangle across the full
 * width.
 */
namespace IXRIRIO.GARNOTEC
{
   public class CVerticalScrollBar : CScrollBar
   {
      public override TSize measureOverride(TSize a_availableSize)
      {
         // Fixed at 8 wide by 7 tall, whatever space is available.
         return new TSize(8, 7);
      }

      protected override void renderOverride(IRenderContext a_renderContext)
      {
         IBrush brush = getRenderingForeground();
         // Nothing is drawn without a foreground brush.
         if(brush == null)
            return;

         double heigthAvailable = renderRect.height;
         double widthAvailable  = renderRect.width;

         double thumbHeigth = getThumbPixelSize();
         double thumbStart = getThumbStartPixelPos(heigthAvailable);

         // The track runs at half width from the top to one unit above the bottom, drawn with a
         // pen of width 2.
         a_renderContext.drawLine(a_renderContext.factory.createPen(brush, 2), new TPoint(widthAvailable / 2, 0), new TPoint(widthAvailable / 2, heigthAvailable - 1));
         a_renderContext.fillRectangle(brush, new TRectangle(new TPoint(0, thumbStart), new TSize(widthAvailable, thumbHeigth)));
      }
   }
}
