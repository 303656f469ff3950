/*
 * Drawings report bounds. CDrawingImage takes its width and height from its drawing's bounds, read
 * again on each access. CGeometryDrawing takes its bounds from its geometry and also carries a
 * brush and a pen.
 */
namespace IXRIRIO.GARNOTEC
{
    public abstract class CDrawing
    {
        public abstract TRectangle bounds { get; }
    }

    public sealed class CDrawingImage : CImageSource
    {
        public CDrawingImage(CDrawing a_drawing)
        {
            this.drawing = a_drawing;
        }

        public CDrawing drawing { get; }

        public override double width => drawing.bounds.width;

        public override double height => drawing.bounds.height;
    }

    public class CGeometryDrawing : CDrawing
    {
        public CGeometryDrawing(IBrush a_brush, IPen a_pen, CGeometry a_geometry)
        {
            this.brush = a_brush;
            this.pen = a_pen;
            this.geometry = a_geometry;
        }

        public IBrush brush { get; private set; }
        public IPen pen { get; private set; }

        public CGeometry geometry { get; private set; }

        public override TRectangle bounds => geometry.bounds;
    }
}
