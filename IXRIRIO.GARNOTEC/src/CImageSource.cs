/*
 * Base for image sources, which report width and height as doubles.
 */
namespace IXRIRIO.GARNOTEC
{
    public abstract class CImageSource
    {
        public abstract double width { get; }
        public abstract double height { get; }
    }
}
