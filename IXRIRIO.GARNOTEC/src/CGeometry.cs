/*
 * Geometries report bounds; the rectangle geometry returns the rectangle it was built with, which
 * cannot change afterwards.
 */
namespace IXRIRIO.GARNOTEC
{
    public abstract class CGeometry
    {
        public abstract TRectangle bounds { get; }
    }

    public class CRectangleGeometry : CGeometry
    {
        public CRectangleGeometry(TRectangle a_rect)
        {
            this.bounds = a_rect;
        }

        public override TRectangle bounds { get; }
    }
}
