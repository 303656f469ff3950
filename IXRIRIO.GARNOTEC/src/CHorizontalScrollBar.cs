/*
 * Horizontal scroll bar drawn as a 2-pixel track line across the middle with a filled thumb of
 * full height. Thumb size and position come from the base class helpers, with the render width as
 * the track length.
 */
namespace IXRIRIO.GARNOTEC
{
    public class CHorizontalScrollBar : CScrollBar
    {
        public override TSize measureOverride(TSize a_availableSize)
        {
            // Fixed desired size of 7 by 8, independent of the available size.
            return new TSize(7, 8);
        }

        protected override void renderOverride(IRenderContext a_renderContext)
        {
            IBrush brush = getRenderingForeground();
            if (brush == null)
                return;

            double fHeight = renderRect.height;
            double fWidth = renderRect.width;

            double fThumbSize = getThumbPixelSize();
            double fThumbPos = getThumbStartPixelPos(fWidth);

            a_renderContext.drawLine(a_renderContext.factory.createPen(brush, 2), new TPoint(0, fHeight / 2), new TPoint(fWidth - 1, fHeight / 2));
            a_renderContext.fillRectangle(brush, new TRectangle(new TPoint(fThumbPos, 0), new TSize(fThumbSize, fHeight)));
        }
    }
}
