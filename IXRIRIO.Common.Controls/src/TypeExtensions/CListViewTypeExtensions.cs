using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace IXRIRIO.Common.TypeExtensions
{
	/// <summary>
	/// Helpers for ListView.
	/// </summary>
	public static class CListViewTypeExtensions
	{
		/// <summary>
		///     scrolls the first ScrollViewer contained in the list view to the top
		/// </summary>
		public static void ScrollToFirstItem(this ListView a_ctrlListView)
		{
			// Walks down only the first child at each level and stops at the first ScrollViewer
			// found.
			var obj = (DependencyObject)a_ctrlListView;
			while(obj != null)
			{
				if(VisualTreeHelper.GetChildrenCount(obj) == 0)
				{
					// A leaf reached without a ScrollViewer ends the walk and nothing scrolls.
					break;
				}
				obj = VisualTreeHelper.GetChild(obj, 0);
				if(obj is ScrollViewer)
				{
					((ScrollViewer)obj).ScrollToTop();
					break;
				}
			}
		}
	}
}
