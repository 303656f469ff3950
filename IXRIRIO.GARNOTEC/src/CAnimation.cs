/*
 * Clock states and the fill behavior applied when an animation ends.
 */
namespace IXRIRIO.GARNOTEC
{
    public enum ClockState
    {
        Active,
        Filling,
        Stopped
    }

    public enum FillBehavior
    {
        HoldEnd,
        Stop
    }
}
