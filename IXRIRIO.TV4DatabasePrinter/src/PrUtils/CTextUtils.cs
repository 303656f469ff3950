using System.Windows.Controls;

namespace IXRIRIO.PrUtils
{
	public static class CTextUtils
	{
		/// <summary>
		/// A new text block with the font and text settings of the given one, to be placed on its
		/// own.
		/// </summary>
		public static TextBlock Clone(TextBlock a_source)
		{
			return new TextBlock()
			{
				FontFamily = a_source.FontFamily,
				FontSize = a_source.FontSize,
				FontWeight = a_source.FontWeight,
				FontStyle = a_source.FontStyle,
				TextWrapping = a_source.TextWrapping,
				Foreground = a_source.Foreground,
				Text = a_source.Text,
			};
		}
	}
}
