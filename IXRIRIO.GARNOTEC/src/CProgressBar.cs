/*
 * Progress bar drawn as a 2-pixel outline with a fill inset by 2 pixels, whose width follows the
 * scaled current value; its desired size is a fixed 7 by 7.
 */
namespace IXRIRIO.GARNOTEC
{
    /// <summary>
    /// Stellt ein Progressbar Steuerelement dar, welches Ansicht, Füllung und Status von Prozessen anzeigt.
    /// </summary>
    /// <seealso cref="CProgressUIElement" />
    public class CProgressBar : CProgressUIElement
    {
        public override TSize measureOverride(TSize a_availableSize)
        {
           return new TSize(7, 7);
        }

        protected override void renderOverride(IRenderContext a_renderContext)
        {
            IBrush brush = getRenderingForeground();
            if (brush == null)
                return;

            a_renderContext.drawRectangle(a_renderContext.factory.createPen(brush, 2), new TRectangle(renderRect.size));

            // Width 104 with a range of 0 to 100 and current 25 fills 25 * 100 / 100 = 25 pixels.
            // When the height is below 4, the outline is still drawn but the fill is skipped.
            double fPixel = getScaledValue(renderRect.width - 4);
            if (renderRect.height < 4)
                return;
            a_renderContext.fillRectangle(brush, new TRectangle(2, 2, fPixel, renderRect.height - 4));
        }
    }
}
