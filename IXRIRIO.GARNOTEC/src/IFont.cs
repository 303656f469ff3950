namespace IXRIRIO.GARNOTEC
{
	/// <summary>
	/// A font with certain name, size parameters.
	/// </summary>
	public interface IFont
	{
		/// <summary>
		/// Gets the baseline of given font.
		/// </summary>
		double baseline { get; }
		/// <summary>
		/// Gets the height of given font.
		/// </summary>
		double height { get; }
		/// <summary>
		/// Returns width of specified string of text in points. Whether to use kerning information of font is specified by second argument.
		/// </summary>
		/// <param name="a_strText">Text to be measured.</param>
		/// <param name="a_bUseKerning">Whether to use kerning information.</param>
		double getTextWidth(string a_strText, bool a_bUseKerning = true);
		/// <summary>
		/// Returns width of specified string of text in points. Whether to use kerning information of font is specified by second argument.
		/// </summary>
		/// <param name="a_strText">Text to be measured.</param>
		/// <param name="a_bUseKerning">Whether to use kerning information.</param>
		/// <param name="a_fMaxWidth">Maximum width of measurement.</param>
		/// <param name="a_nLastCharIndex">Last character index where a_fMaxWidth was overflowed, or negative value when not overflow.</param>
		double getTextWidth(string a_strText, bool a_bUseKerning, double a_fMaxWidth, out int a_nLastCharIndex);
		/// <summary>
		/// Gets the height of numbers.
		/// </summary>
		/// <value>The height of numbers.</value>
		double numberHeight { get; }
	}
}
