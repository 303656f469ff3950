using System.Drawing.Printing;

namespace IXRIRIO.PrUtils
{
	public static class CPrintUtils
	{
		/// <summary>
		/// Equal when paper, orientation and margins are the same.
		/// </summary>
		public static bool EqualPageSettings(PageSettings a_first, PageSettings a_second)
		{
			return a_first.Landscape == a_second.Landscape
				&& a_first.PaperSize.Width == a_second.PaperSize.Width
				&& a_first.PaperSize.Height == a_second.PaperSize.Height
				&& a_first.Margins.Equals(a_second.Margins);
		}

		/// <summary>
		/// Equal when the same printer prints the same copies.
		/// </summary>
		public static bool EqualPrinterSettings(PrinterSettings a_first, PrinterSettings a_second)
		{
			return a_first.PrinterName == a_second.PrinterName && a_first.Copies == a_second.Copies && a_first.Duplex == a_second.Duplex;
		}
	}
}
