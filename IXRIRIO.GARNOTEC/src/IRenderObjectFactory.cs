using System.Collections.Generic;

namespace IXRIRIO.GARNOTEC
{
	/// <summary>
	/// A factory for making the rendering objects.
	/// </summary>
	public interface IRenderObjectFactory
	{
		/* pens */
		/// <summary>
		/// Creates a pen with given color and thickness.
		/// </summary>
		IPen createPen(TColor a_color, System.Double a_fThickness);
		/// <summary>
		/// Creates a pen with solid color brush with given color and thickness. IsKnown only working on WPF, not yet on IXRIRIO platform.
		/// </summary>
		IPen createPen(IBrush a_brush, System.Double a_fThickness);
		/// <summary>
		/// Creates a pen with given color, thickness and dashing style.
		/// </summary>
		IPen createPen(TColor a_color, System.Double a_fThickness, DashStyle a_dashStyle);
		/// <summary>
		/// Creates a pen with given brush, thickness and dashing style. IsKnown only working on WPF, not yet on IXRIRIO platform.
		/// </summary>
		IPen createPen(IBrush a_brush, System.Double a_fThickness, DashStyle a_dashStyle);

		/* brushes */
		/// <summary>
		/// Creates the solid color brush.
		/// </summary>
		/// <param name="a_color">The color.</param>
		/// <returns></returns>
		IBrush createSolidColorBrush(TColor a_color);

		/// <summary>
		/// Creates a linear gradient color brush. Two or more gradient stops are needed to make brush.
		/// </summary>
		/// <param name="a_gradientStops">The gradient stops.</param>
		/// <param name="a_startPoint">The start point.</param>
		/// <param name="a_endPoint">The end point.</param>
		/// <returns></returns>
		IBrush createLinearGradientColorBrush(IList<CGradientStop> a_gradientStops, TPoint a_startPoint, TPoint a_endPoint);

		/// <summary>
		/// Gets the font that can be used for drawing of texts.
		/// </summary>
		/// <param name="a_strFontFamily">The font family.</param>
		/// <param name="a_fSize">Size of the font in points.</param>
		/// <param name="a_bItalic">Whether to use italic variant of the font.</param>
		/// <param name="a_fontWeight">Font boldness.</param>
		IFont createFont(string a_strFontFamily, double a_fSize, bool a_bItalic, FontWeight a_fontWeight);

		/// <summary>
		/// Gets the background color of a tool bar.
		/// </summary>
		TColor toolBarBackgroundColor { get; }
	}
}
