/*
 * A figure's bounds start as a zero-size rectangle at its start point and are unioned with each
 * segment's bound points. Geometry bounds take the first figure's bounds and union the rest. With
 * no figures, the geometry returns a default rectangle. Bounds are recomputed on every read, so
 * later edits to figures or segments are reflected.
 */
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.GARNOTEC
{
    public class CPathFigure
    {
        public CPathFigure()
        { }

        public CPathFigure(TPoint a_startPoint, IEnumerable<CPathSegment> a_segments, bool a_bIsClosed, bool a_bIsFilled = false)
        {
            this.startPoint = a_startPoint;
            // The sequence is copied into a new list, so later changes to the caller's collection
            // do not reach the figure.
            this.segments = new List<CPathSegment>(a_segments);
            this.isClosed = a_bIsClosed;
            this.isFilled = a_bIsFilled;
        }

        public TPoint startPoint { get; set; }
        public IList<CPathSegment> segments { get; set; } = new List<CPathSegment>();
        public bool isFilled { get; set; }
        public bool isClosed { get; set; }


        public TRectangle bounds
        {
            get
            {
                // Zero size at the start point keeps the start inside the bounds even when the
                // figure has no segments.
                TRectangle bounds = new TRectangle(startPoint, new TSize());

                foreach (var s in segments)
                {
                    foreach (var pt in s.boundsPoints)
                        bounds.union(pt);
                }
                return bounds;
            }
        }
    }

    public class CPathGeometry : CGeometry
    {
        public override TRectangle bounds
        {
            get
            {
                // Returned as is when there are no figures.
                TRectangle bounds = new TRectangle();
                if (figures.Any())
                {
                    bounds = new TRectangle(figures.First().bounds);
                    foreach (CPathFigure f in figures.Skip(1))
                    {
                        bounds.union(f.bounds);
                    }
                }
                return bounds;
            }
        }

        public IList<CPathFigure> figures { get; private set; } = new List<CPathFigure>();
    }
}
