/*
 * Lays all children over each other in one cell. Measure offers each child the full available size
 * and returns the largest desired width and the largest desired height, each taken on its own.
 * Arrange gives every child the whole final size at the origin.
 */
namespace IXRIRIO.GARNOTEC
{
    /// <summary>
    /// Klasse implementiert das Control Grid bzw. <see cref="CGridPanel"/>.
    /// </summary>
    public class CGridPanel : CPanel
    {
        public override TSize measureOverride(TSize a_availableSize)
        {
            var maxElementSize = new TSize();
            foreach (var element in children)
            {
                element.measure(a_availableSize);
                if (maxElementSize.width < element.desiredSize.width)
                {
                    maxElementSize.width = element.desiredSize.width;
                }

                if (maxElementSize.height < element.desiredSize.height)
                {
                    maxElementSize.height = element.desiredSize.height;
                }
            }
            return maxElementSize;
        }

        public override void arrangeOverride(TSize a_finalSize)
        {
            foreach (var element in children)
            {
                element.arrange(new TRectangle(new TPoint(), a_finalSize));
            }
        }
    }
}
