/*
 * Lays out and draws a content control framed by a 2-pixel rectangle. The border is reserved on
 * each side during measuring and arranging, and drawn along the edges of the render rectangle.
 */
namespace IXRIRIO.GARNOTEC
{
    public partial class CButton : CButtonBase
    {
        private const double BORDER_SIZE = 2.0;

        /// <summary>
        /// Example: padding totalling 8 in width with an available width of 100 gives the content
        /// 100 - 8 - 4 = 88; a content width of 50 then yields 50 + 8 + 4 = 62. Without content
        /// only the padding is returned, with no border.
        /// </summary>
        public override TSize measureOverride(TSize a_availableSize)
        {
            if (content == null)
                return new TSize(padding.width, padding.height);

            double availableWidth = a_availableSize.width - padding.width - 2 * BORDER_SIZE;
            double availableHeight = a_availableSize.height - padding.height - 2 * BORDER_SIZE;
            content.measure(new TSize(availableWidth, availableHeight));
            return new TSize(content.desiredSize.width + padding.width + 2 * BORDER_SIZE, content.desiredSize.height + padding.height + 2 * BORDER_SIZE);
        }

        public override void arrangeOverride(TSize a_finalSize)
        {
            TThickness thickness = getEffectiveThickness(padding);

            content?.arrange(new TRectangle(new TPoint(thickness.left + BORDER_SIZE, thickness.top + BORDER_SIZE), new TSize(a_finalSize.width - thickness.width - 2 * BORDER_SIZE, a_finalSize.height - thickness.height - 2 * BORDER_SIZE)));
        }

        /// <summary>
        /// Nothing is drawn when getRenderingForeground returns null; otherwise the border outline
        /// uses that brush.
        /// </summary>
        protected override void renderOverride(IRenderContext a_renderContext)
        {
            IBrush brush = getRenderingForeground();
            if (brush == null)
                return;

            IPen pen = a_renderContext.factory.createPen(brush, BORDER_SIZE);
            a_renderContext.drawRectangle(pen, new TRectangle(renderRect.size));
        }
    }
}
