/*
 * A FormattedText whose text formatting mode and pixels-per-dip come from the given element, so
 * text is measured and drawn for that element's DPI and settings; number substitution is left
 * null.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.IGfWPF
{
  public class CFormattedTextEx : FormattedText
  {
    public CFormattedTextEx(
        FrameworkElement a_frameworkElement,
        string a_strText,
        CultureInfo a_culture,
        FlowDirection a_flowDirection,
        Typeface a_typeFace,
        double a_fFontSize,
        Brush a_brush)
        : base(
            a_strText,
            a_culture,
            a_flowDirection,
            a_typeFace,
            a_fFontSize,
            a_brush,
            null,
            TextOptions.GetTextFormattingMode(a_frameworkElement),
            VisualTreeHelper.GetDpi(a_frameworkElement).PixelsPerDip) { }
  }

}
