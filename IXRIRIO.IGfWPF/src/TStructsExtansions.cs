/*
 * Rectangles are converted through their top-left corner and size using the point and size
 * methods, so both directions keep the same corner convention.
 */
using System.Windows;
using IXRIRIO.GARNOTEC;

namespace IXRIRIO.IGfWPF
{
  /// <summary>
  /// Conversions between the GARNOTEC geometry structs and the WPF Point, Size and Rect types, field
  /// by field.
  /// </summary>
  public static class TStructsExtansions
  {
    #region GARNOTEC.TPoint
    public static Point toPoint(this TPoint a_point) {
      return new Point(a_point.x, a_point.y);
    }

    public static TPoint toTPoint(this Point a_point) {
      return new TPoint(a_point.X, a_point.Y);
    }
    #endregion GARNOTEC.TPoint

    #region GARNOTEC.TSize
    /// <summary>
    /// WPF's Size constructor throws ArgumentException for a negative width or height, so a TSize
    /// with either value negative fails here and in toRect.
    /// </summary>
    public static Size toSize(this TSize a_size) {
      return new Size(a_size.width, a_size.height);
    }

    public static TSize toTSize(this Size a_size) {
      return new TSize(a_size.Width, a_size.Height);
    }
    #endregion GARNOTEC.TSize

    #region GARNOTEC.TRectangle
    public static Rect toRect(this TRectangle a_rect) {
      return new Rect(toPoint(a_rect.topLeft), toSize(a_rect.size));
    }

    public static TRectangle toTRect(this Rect a_rect) {
      return new TRectangle(toTPoint(a_rect.TopLeft), toTSize(a_rect.Size));
    }
    #endregion GARNOTEC.TRectangle
  }
}
