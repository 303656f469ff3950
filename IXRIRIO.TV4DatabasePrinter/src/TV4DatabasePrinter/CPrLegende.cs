using System.Windows.Controls;

namespace IXRIRIO.TroDatabasePrinter
{
	/// <summary>
	/// The caption at the foot of a page: what the marks before the printed values mean.
	/// </summary>
	public class CPrLegende : TextBlock
	{
		public CPrLegende(string a_strText)
		{
			Text = a_strText;
			FontSize = 10;
			TextWrapping = System.Windows.TextWrapping.Wrap;
			Height = 16;
		}
	}
}
