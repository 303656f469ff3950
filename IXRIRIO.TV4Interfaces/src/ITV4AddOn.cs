using System;
using System.Collections.Generic;

using IXRIRIO.CoreObjects;

namespace IXRIRIO.TV4Interfaces
{
	/// <summary>
	/// An add-on that the application loads by the assembly and type rows of its settings.
	/// </summary>
	public interface ITV4AddOn
	{
		IList<IAddOnWindow> addOnWindows { get; }
		IList<IAddOnMenuItem> addOnMenuItems { get; }
		IList<IAddOnToolBarItem> addOnToolBarItems { get; }
		IList<IAddOnListViewColumn> addOnListViewColumns { get; }
		void setDatabase(IBaseDatabase a_database);
		void setOtherSettings(Dictionary<string, string> a_otherSettings);
		void startAddOn();
		void startAddOnsCompleted();
	}

	/// <summary>
	/// A window that an add-on gives the application to dock.
	/// </summary>
	public interface IAddOnWindow
	{
		Guid guid { get; }
		TDockSituations defaultDock { get; }
		TDockSituations allowedDocking { get; }
		Guid mergeWithWindow { get; }
		int order { get; }
		object frameworkElement { get; }
		string windowTitle { get; }
		event EventHandler visiblityRequestedEvent;
	}

	/// <summary>
	/// A menu entry that an add-on puts under the named menu item, before the item nextName.
	/// </summary>
	public interface IAddOnMenuItem
	{
		string parentMenuItemName { get; }
		string nextName { get; }
		int nextOffset { get; }
		int order { get; }
		object menuItem { get; }
	}

	/// <summary>
	/// A tool bar item that an add-on puts on the named tool bar.
	/// </summary>
	public interface IAddOnToolBarItem
	{
		string toolBarName { get; }
		string toolBarTitle { get; }
		string nextName { get; }
		int nextOffset { get; }
		int order { get; }
		object toolBarItem { get; }
	}

	/// <summary>
	/// A column that an add-on adds to the parameter list; the export of a directory takes it over
	/// when it asks for it. The list puts the column (a GridViewColumn) before its fixed column
	/// insertIndex, columns of one index in their order; each row answers
	/// addOnColumns[bindingIndexerName] with getColumnValue of its node, anew on
	/// refreshColumnContentEvent.
	/// </summary>
	public interface IAddOnListViewColumn
	{
		bool includeInExport { get; }
		string columnExportName { get; }
		string getColumnExportValue(ITV4TreeNode a_treeNode);
		object column { get; }
		string bindingIndexerName { get; }
		int insertIndex { get; }
		int order { get; }
		object getColumnValue(ITV4TreeNode a_treeNode);
		event EventHandler refreshColumnContentEvent;
	}
}
