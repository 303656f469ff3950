/*
 * Node of the tree of directories, parameters and separators. It gives id, parent links, children
 * and an ancestry check, plus the item type and one accessor per item kind. It reports item and
 * node states, holds settable flags with a change event, loads default flags, and gives help text.
 */
using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
	/// <summary>
	/// Define an abstract interface for an element of a tree.
	/// This interface is used for uniform representation of directories and
	/// parameters.
	/// </summary>
	public interface IBaseTreeNode
	{
		int id { get; }

		IBaseTreeNode parentTreeNode { get; }

		IBaseDirectoryTreeNode parentDirectoryTreeNode { get; }

		bool isChildOf(IBaseTreeNode a_potentialParentTreeNode);

		IList<IBaseTreeNode> childNodes { get; }

		TTreeItemTypes treeItemType { get; }

		IBaseDirectory treeItemDirectory { get; }

		IBaseParameter treeItemParameter { get; }

		IBaseSeparator treeItemSeparator { get; }

		IEnumerable<IBaseParameter> treeItemParameters { get; }

		bool isItemLocked { get; }

		bool isItemReadable { get; }

		bool isItemVisible { get; }

		bool isItemWriteable { get; }

		bool isInvalid { get; }

		bool hasErrorMessage { get; }

		bool isTreeNodeVisible { get; }

		bool isTreeNodeReadable { get; }

		bool isTreeNodeWriteable { get; }

		bool isTreeNodeLocked { get; }

		bool lockedFlag { get; set; }

		bool readFlag { get; set; }

		bool visibleFlag { get; set; }

		bool writeFlag { get; set; }

		TTreeItemFlags treeItemFlags { get; set; }

		event TTreeFlagsChangedDelegate treeFlagsChangedEvent;

		void loadDefaultFlags();

		string help { get; }
	}
}
