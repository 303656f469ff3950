/*
 * Ellipse geometry whose bounds are the rectangle given at construction.
 */
namespace IXRIRIO.GARNOTEC
{
    public class CEllipseGeometry : CGeometry
    {
        public CEllipseGeometry(TRectangle a_rect)
        {
            bounds = a_rect;
        }

        public override TRectangle bounds { get; }
    }
}
