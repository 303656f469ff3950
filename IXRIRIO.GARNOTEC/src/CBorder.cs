namespace IXRIRIO.GARNOTEC
{
    /// <summary>
    /// Stellt eine Klasse zur Verfügung, die einen Rahmen zeichnet und den Hintergrund einer Borderkomponente oder einer verwandten Komponente enthält.
    /// </summary>
    public class CBorder : CContentControl
    {
        /// <summary>
        /// The frame thickness on each side, so each axis loses twice this value.
        /// </summary>
        private const double BORDER_SIZE = 2.0;

        /// <summary>
        /// Bestimmt die gewünschte Größe des <see cref="CBorder" />.
        /// </summary>
        /// <param name="a_availableSize">Die verfügbare Größe, welche das Objekt seinem übergeordneten Element mitteilt. Ein untergeordnetes Element kann bis zur verfügbaren Größe einschließlich des übergeordneten Elements zurückkehren.</param>
        /// <returns>Die gewünschte Größe des <see cref="CBorder" />.</returns>
        public override TSize measureOverride(TSize a_availableSize)
        {
            // Without content only the padding is requested; the frame is not added here.
            if (content == null)
                return new TSize(padding.width, padding.height);

            // Space left for the content, e.g. width 100 with padding 10 gives 100 - 10 - 4 = 86.
            // It can go negative.
            double availableWidth = a_availableSize.width - padding.width - 2 * BORDER_SIZE;
            double availableHeight = a_availableSize.height - padding.height - 2 * BORDER_SIZE;
            content.measure(new TSize(availableWidth, availableHeight));
            return new TSize(content.desiredSize.width + padding.width + 2 * BORDER_SIZE, content.desiredSize.height + padding.height + 2 * BORDER_SIZE);

        }

        public override void arrangeOverride(TSize a_finalSize)
        {
            TThickness thickness = getEffectiveThickness(padding);

            // Content starts inside both padding and frame. Its size is reduced the same way and
            // can be negative when finalSize is small.
            content?.arrange(new TRectangle(new TPoint(thickness.left + BORDER_SIZE, thickness.top + BORDER_SIZE), new TSize(a_finalSize.width - thickness.width - 2 * BORDER_SIZE, a_finalSize.height - thickness.height - 2 * BORDER_SIZE)));
        }

        protected override void renderOverride(IRenderContext a_renderContext)
        {
            IBrush brush = getRenderingForeground();
            if (brush == null)
                return;

            IPen pen = a_renderContext.factory.createPen(brush, BORDER_SIZE);
            // The frame covers the full local render area starting at the origin.
            a_renderContext.drawRectangle(pen, new TRectangle(renderRect.size));
        }
    }
}
