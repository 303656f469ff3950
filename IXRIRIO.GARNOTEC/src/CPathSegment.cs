/*
 * Segments list the points that figure bounds must contain. A line segment yields only its end
 * point, because its start is the start point or an earlier segment's point, already covered.
 */
using System.Collections.Generic;

namespace IXRIRIO.GARNOTEC
{
    public abstract class CPathSegment
    {
        internal abstract IEnumerable<TPoint> boundsPoints { get; }
        public bool isStroked { get; set; }
    }

    public class CLineSegment : CPathSegment
    {
        public CLineSegment(TPoint a_point, bool a_bIsStroked)
        {
            this.point = a_point;
            this.isStroked = a_bIsStroked;
        }

        public TPoint point { get; }

        internal override IEnumerable<TPoint> boundsPoints
        {
            get
            {
                yield return point;
            }
        }
    }
}
