using System;

namespace IXRIRIO.TV4Interfaces
{
	// Where the callers name one value in several ways, the names stand side by side for the same value.

	/// <summary>
	/// How an asynchronous communication call ended; handed to its asyncCommunicationDelegate.
	/// </summary>
	public enum AsyncCommResult
	{
		Succeeded = 0,
		Ok = Succeeded,
		Okay = Succeeded,
		Finished = Succeeded,
		Error = 1,
		TerminatedByUser = 2,
		Abort = TerminatedByUser,
		NotStartedByUser = 3,
		ClearedDueError = 4,
		NotAllRequestReceived = 5,
		COPY_ACTION = 6,
	}

	/// <summary>
	/// The command that the communication manager is working on.
	/// </summary>
	public enum TCommunicationCommand
	{
		none = 0,
		connect,
		disconnect,
		readDevice,
		writeDevice,
		readCurrentDirectory,
		writeCurrentDirectory,
		readSelectedListViewNodes,
		writeSelectedListViewNodes,
		readTreeNodes,
		writeTreeNodes,
		goOnline,
		goOffline,
		goOfflineAndOnline,
		onlineWrite,
		onlineWaitForDeviceReconnect,
		executeDelegate,
		showConnectionDlg,
		showAddressingDlg,
		showServerDlg,
	}

	/// <summary>
	/// What the application is doing while the database runs its functions; the database reads it
	/// as a set of flags.
	/// </summary>
	[Flags]
	public enum TTV4Action
	{
		noAction = 0,
		READ = 0x1,
		eDownloadFromTrovis = READ,
		WRITE = 0x2,
		eUploadToTrovis = WRITE,
		taWrite = WRITE,
		MEMORYMODULE = 0x4,
		MEMORYMODULE_WRITE = 0x8,
		Online = 0x10,
		OnlineRead = 0x20,
		Terminated = 0x40,
		taActionTerminateByUser = Terminated,
		taActionAfterActionID = 0x80,
		actionFlagChange = 0x100,
		communicationProtocolChanged = 0x200,
		partlyInitialize = 0x400,
		recalculateEdit = 0x800,
		fileLoadingAction = 0x1000,
		tTV4A_VersionChange = 0x2000,
		eViewAccess = 0x4000,
		eConfigurationMode = 0x8000,
	}

	/// <summary>
	/// Where an add-on window may dock (flags) and where it docks first.
	/// </summary>
	[Flags]
	public enum TDockSituations
	{
		LEFT = 0x1,
		Left = LEFT,
		DockLeft = LEFT,
		RIGHT = 0x2,
		TOP = 0x4,
		Top = TOP,
		BOTTOM = 0x8,
		Bottom = BOTTOM,
		DockBottom = BOTTOM,
		TopLeft = 0x10,
		BottomLeft = 0x20,
		RightAutomatic = 0x40,
		FREE_FLOATING = 0x80,
		WindowDocking = FREE_FLOATING,
		DSSNEW = FREE_FLOATING,
		START_PAGE_PLACEMENT = 0x100,
		All = LEFT | RIGHT | TOP | BOTTOM | TopLeft | BottomLeft | RightAutomatic | FREE_FLOATING | START_PAGE_PLACEMENT,
		AllDock = All,
		DSS_ALL = All,
	}

	/// <summary>
	/// What a drag and drop of tree nodes does.
	/// </summary>
	public enum TDragOperation
	{
		TDragOperationMove = 0,
	}

	/// <summary>
	/// How much of the views must be rebuilt after the database changed.
	/// </summary>
	public enum TRebuildView
	{
		RebuildNothing = 0,
		RebuildParametersAndTreeVisuals,
		RebuildAll,
	}

	/// <summary>
	/// Where a context menu pops up.
	/// </summary>
	public enum TContextMenuPopupSource
	{
		TREE_VIEW_POPULATE = 0,
		TContextMenuPopupSourceTreeview = TREE_VIEW_POPULATE,
		standardTree = TREE_VIEW_POPULATE,
		LIST_VIEW_ITEM = 1,
	}

	public enum ProviderMessageBoxButtons
	{
		[Obsolete]
		OK = 0,
		Ok = 0,
		okayButton = 0,
		MBBUTTON_OK = 0,
		OKCancel = 1,
		MBBUTTON_OKCANCEL = OKCancel,
		YesNoCancel = 3,
		YesNo = 4,
	}

	public enum ProviderMessageBoxIcon
	{
		None = 0,
		Error = 16,
		Stop = Error,
		Question = 32,
		Warning = 48,
		exclamationMark = Warning,
		Information = 64,
		MBICON_INFORMATION = Information,
	}

	public enum ProviderMessageBoxDefaultButton
	{
		Button1 = 0,
		button1 = Button1,
		MBDEFBUTTON_BUTTON1 = Button1,
		Button2 = 256,
	}

	/// <summary>
	/// The answer of a message box; Button1 to Button3 for the boxes with texts of their own.
	/// </summary>
	public enum ProviderMessageBoxResultEx
	{
		None = 0,
		OK = 1,
		MBRESULTEX_OK = OK,
		Yes = 6,
		No = 7,
		Continue = 11,
		Button1 = 100,
		Button2 = 101,
		Button3 = 102,
	}

	/// <summary>
	/// In which program the database and its device modules run; the kernel hands it on as the
	/// additional value "ClientServerContext".
	/// </summary>
	public enum EClientServerContexts
	{
		cscView,
	}
}
