using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace IXRIRIO.Common.TypeExtensions
{
	///	<summary>
	///		Provides type extensions for simple tasks directly related to the <see cref="TreeViewItem" /> type.
	///	</summary>
	public static class CTreeViewItemTypeExtensions
	{
		/// <summary>
		///     Gets the indentation depth of the <see cref="TreeViewItem"/>.
		/// </summary>
		/// <param name="a_treeViewItem"> this <see cref="TreeViewItem"/> </param>
		/// <returns>
		///     The indentation depth of the <see cref="TreeViewItem"/>.
		///     The root starts with 0, the child nodes have an depth of 1, ...
		/// </returns>
		public static int GetIndentationDepth(this TreeViewItem a_treeViewItem)
		{
			// Walks up the visual tree one item at a time, so the depth equals the number of
			// TreeViewItem ancestors below the TreeView.
			TreeViewItem parentOfTreeViewItem = GetParent(a_treeViewItem);

			if(parentOfTreeViewItem != null)
			{
				// Each enclosing item adds one level, so a third-level node returns 0 + 1 + 1 = 2.
				return GetIndentationDepth(parentOfTreeViewItem) + 1;
			}
			else
			{
				// No enclosing item means this item sits directly under the TreeView.
				return 0;
			}
		}

		/// <summary>
		///     Gets the parent <see cref="TreeViewItem"/> of the specified <see cref="TreeViewItem"/>.
		/// </summary>
		/// <param name="a_treeViewItem"> <see cref="TreeViewItem"/> to which the parent is searched </param>
		/// <returns> The parent <see cref="TreeViewItem"/> or null in case of the base of the tree is reached  </returns>
		private static TreeViewItem GetParent(TreeViewItem a_treeViewItem)
		{
			// The visual tree holds template parts between nested items, so these are skipped
			// until an item or the tree itself is reached.
			DependencyObject parent = VisualTreeHelper.GetParent(a_treeViewItem);
			// The loop has no null check, so the item must be inside a TreeView in the visual
			// tree, meaning loaded and templated.
			while(!((parent is TreeViewItem) || (parent is TreeView)))
			{
				parent = VisualTreeHelper.GetParent(parent);
			}
			// Yields null when the TreeView was reached first, which marks a root item.
			return parent as TreeViewItem;
		}
	}
}
