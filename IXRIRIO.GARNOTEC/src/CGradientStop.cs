/*
 * Pairs a colour with an offset, both stored exactly as passed and not changeable afterwards.
 */
namespace IXRIRIO.GARNOTEC
{
    public class CGradientStop
    {
        public CGradientStop(TColor a_color, double a_fOffset)
        {
            this.color = a_color;
            this.offset = a_fOffset;
        }

        public double offset { get; private set; }

        public TColor color { get; private set; }
    }
}
