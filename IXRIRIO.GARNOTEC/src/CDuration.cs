/*
 * Wraps a TimeSpan. Equality and hash use only that span, so forever equals any duration built
 * from TimeSpan.MaxValue, and a default instance holds a zero span.
 */
using System;

namespace IXRIRIO.GARNOTEC
{
    public struct CDuration
    {
        public static CDuration forever { get; } = new CDuration(TimeSpan.MaxValue);

        public CDuration(TimeSpan a_timeSpan)
        {
            this.timeSpan = a_timeSpan;
        }

        public TimeSpan timeSpan { get; set; }

        public static bool operator ==(CDuration d1, CDuration d2)
        {
            return d1.Equals(d2);
        }

        public static bool operator !=(CDuration d1, CDuration d2)
        {
            return !d1.Equals(d2);
        }

        public override int GetHashCode()
        {
            return timeSpan.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (!(obj is CDuration))
                return false;
            return timeSpan.Equals(((CDuration)obj).timeSpan);
        }
    }
}
