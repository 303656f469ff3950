using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4
{
	/// <summary>
	/// A row of the main window's parameter list: a shown node of the current directory with the
	/// name of its tree item and, for a parameter, its value and unit, and each add-on column's
	/// value for the node under the column's bindingIndexerName (the add-ons' cells bind
	/// addOnColumns[bindingIndexerName]).
	/// </summary>
	public class CParameterListRow : INotifyPropertyChanged
	{
		private readonly IList<IAddOnListViewColumn> m_addOnColumns;

		public CParameterListRow(IBaseTreeNode a_treeNode, IList<IAddOnListViewColumn> a_addOnColumns)
		{
			treeNode = a_treeNode;
			m_addOnColumns = a_addOnColumns;
			addOnColumns = getAddOnColumnValues();
		}

		/// <summary>
		/// The rows of the directory's shown nodes, in the tree's order.
		/// </summary>
		public static List<CParameterListRow> createRows(IBaseDirectoryTreeNode a_directory, IList<IAddOnListViewColumn> a_addOnColumns)
		{
			return a_directory.childNodes.Where(node => node.isItemVisible).Select(node => new CParameterListRow(node, a_addOnColumns)).ToList();
		}

		/// <summary>
		/// The add-ons' columns, in the order in which the list inserts them: by insertIndex, then
		/// by order.
		/// </summary>
		public static List<IAddOnListViewColumn> getAddOnColumns(IEnumerable<ITV4AddOn> a_addOns)
		{
			return a_addOns.Where(addOn => addOn.addOnListViewColumns != null).SelectMany(addOn => addOn.addOnListViewColumns)
				.OrderBy(column => column.insertIndex).ThenBy(column => column.order).ToList();
		}

		public IBaseTreeNode treeNode { get; private set; }

		public string name
		{
			get
			{
				switch (treeNode.treeItemType)
				{
					case TTreeItemTypes.Directory:
						return treeNode.treeItemDirectory.name;
					case TTreeItemTypes.Separator:
						return treeNode.treeItemSeparator.name;
					default:
						return treeNode.treeItemParameter.name;
				}
			}
		}

		public string value
		{
			get { return treeNode.treeItemType == TTreeItemTypes.Parameter ? treeNode.treeItemParameter.getProcessed() : ""; }
		}

		public string unit
		{
			get { return treeNode.treeItemType == TTreeItemTypes.Parameter ? treeNode.treeItemParameter.unit : ""; }
		}

		public IDictionary<string, object> addOnColumns { get; private set; }

		/// <summary>
		/// Reads the node's values and the add-on columns' values anew and tells the list.
		/// </summary>
		public void refresh()
		{
			addOnColumns = getAddOnColumnValues();
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private Dictionary<string, object> getAddOnColumnValues()
		{
			return m_addOnColumns.ToDictionary(column => column.bindingIndexerName, column => column.getColumnValue((ITV4TreeNode)treeNode));
		}
	}
}
