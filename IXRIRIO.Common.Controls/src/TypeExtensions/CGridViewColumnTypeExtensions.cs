/*
 * Sets a grid view column to its rendered width, then to NaN, so the column re-measures itself to
 * fit its content.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace IXRIRIO.Common.TypeExtensions
{
	public static class CGridViewColumnTypeExtensions
	{
		public static void AutoSizeWidth(this GridViewColumn a_ctrlGridViewColumn)
		{
			var	nColumnActualWidth = a_ctrlGridViewColumn.ActualWidth;

			a_ctrlGridViewColumn.Width = nColumnActualWidth;
			a_ctrlGridViewColumn.Width = Double.NaN;
		}
	}
}
