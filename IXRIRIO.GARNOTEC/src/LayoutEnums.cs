/*
 * Enumerations for line dashes, alignment, text alignment, docking and flow direction; in arrange,
 * the Stretch and Center alignments both centre the element.
 */
namespace IXRIRIO.GARNOTEC
{
    public enum DashStyle
    {
        Solid,
        Dot,
        Dash,
        DashDot
    }

    public enum HorizontalAlignment
    {
        Stretch,
        Center,
        Left,
        Right
    }

    public enum VerticalAlignment
    {
        Stretch,
        Center,
        Top,
        Bottom
    }

    public enum HorizontalTextAlignment
    {
        Left,
        Center,
        Right
    }

    public enum Dock
    {
        Left,
        Top,
        Right,
        Bottom
    }

    public enum FlowDirection
    {
        LeftToRight,
        RightToLeft
    }
}
