/*
 * Point with settable double coordinates and value equality on x and y. The hash adds the two
 * component hashes, so equal points hash the same.
 */
using System.Diagnostics;

namespace IXRIRIO.GARNOTEC
{
    [DebuggerDisplay("{x};{y}")]
    public struct TPoint
    {
        public TPoint(double a_fX, double a_fY)
        {
            x = a_fX;
            y = a_fY;
        }

        public override string ToString()
        {
            // "000" rounds each coordinate to a whole number of at least three digits: (5.6, 12)
            // gives "(006/012)".
            return "(" + x.ToString("000") + "/" + y.ToString("000") + ")";
        }

        public double x { get; set; }
        public double y { get; set; }

        public static bool operator ==(TPoint a, TPoint b)
        {
            return a.x == b.x && a.y == b.y;
        }
		
        public static bool operator !=(TPoint a, TPoint b)
        {
            return !(a == b);
        }

        public override bool Equals(object a_obj)
        {
            if (a_obj == null)
                return false;
            if (!(a_obj is TPoint))
                return false;
            return this == (TPoint)a_obj;
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() + y.GetHashCode();
        }
    }
}
