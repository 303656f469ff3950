/*
 * Base for animations: subclasses map progress and a base value to an output value, and
 * createClock builds a clock bound to this timeline.
 */
namespace IXRIRIO.GARNOTEC
{
    public abstract class CAnimationTimeline<T>
    {
        public abstract T getValue(double? a_fProgress, T a_baseValue);

        public CDuration duration { get; set; }
        public FillBehavior fillBehavior { get; set; }

        public CAnimationClock<T> createClock()
        {
            return new CAnimationClock<T>(this);
        }
    }
}
