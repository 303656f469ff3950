/*
 * Named colour values, each created once in a static initializer and exposed through a getter-only
 * property. transparent passes a leading zero followed by the same three 255 values as white.
 */
namespace IXRIRIO.GARNOTEC
{
    public static class CColors
    {
        public static TColor red { get; } = new TColor(255, 0, 0);
        public static TColor green { get; } = new TColor(0, 255, 0);
        public static TColor blue { get; } = new TColor(0, 0, 255);
        public static TColor yellow { get; } = new TColor(255, 255, 0);
        public static TColor black { get; } = new TColor(0, 0, 0);
        public static TColor gray { get; } = new TColor(128, 128, 128);
        public static TColor lightGray { get; } = new TColor(211, 211, 211);
        public static TColor white { get; } = new TColor(255, 255, 255);
        public static TColor transparent { get; } = new TColor(0x00, 255, 255, 255);
    }
}
