using System;

using IXRIRIO.CoreObjects;

namespace IXRIRIO.TV4Interfaces
{
	/// <summary>
	/// A node of the application's trees: its full path of names, and the events through which an
	/// add-on may override whether it is visible, readable, writeable or locked.
	/// </summary>
	public interface ITV4TreeNode : IBaseTreeNode
	{
		string fullName { get; }
		int realTreeID { get; }
		bool isItemInvalidAndWriteable { get; }
		event EventHandler<CIsItemOverrideEventArgs> isItemVisibleOverrideEvent;
		event EventHandler<CIsItemOverrideEventArgs> isItemReadableOverrideEvent;
		event EventHandler<CIsItemOverrideEventArgs> isItemWriteableOverrideEvent;
		event EventHandler<CIsItemOverrideEventArgs> isItemLockedOverrideEvent;
	}

	public interface ITV4DirectoryTreeNode : ITV4TreeNode, IBaseDirectoryTreeNode
	{
		IDirectoryType directoryType { get; }
		void updateDataBinding();
	}

	/// <summary>
	/// A parameter as the application keeps it: where its value came from and when the device
	/// last gave it.
	/// </summary>
	public interface ITV4Parameter : IBaseParameter, IParameterLayout
	{
		DateTime lastDeviceTime { get; set; }
		void setValueAndParameterSource(string a_strValue, TParameterDataSource a_parameterSource);
	}

	/// <summary>
	/// How the views show a parameter: its colour and the range that they offer by default; the
	/// settings database sets them per module.
	/// </summary>
	public interface IParameterLayout
	{
		bool parameterHasValueRange { get; }
		int defaultColor { get; set; }
		double defaultRangeMin { get; set; }
		double defaultRangeMax { get; set; }
	}

	public interface ITV4Directory
	{
		string currentLanguageName { get; set; }
	}

	/// <summary>
	/// The kind of a directory (normal, user tree, trend viewer, ...): what the views may do with it.
	/// </summary>
	public interface IDirectoryType
	{
		bool isPrintable { get; }
		bool isVisibleInNormalTree { get; }
		bool isSearchable { get; }
		object closedFolderImage { get; set; }
		object openFolderImage { get; set; }
		bool isInNavigation { get; }
		bool isDragAndDropMoveAllowed { get; }
		bool isCutable { get; }
		bool isPasteable { get; }
		bool isDeleteable { get; }
	}

	public interface IDirectoryLayout
	{
		int[] columnWidth { get; set; }
	}

	public interface IOperatingMode
	{
		int getUserLevel();
	}
}
