using System;

namespace IXRIRIO.TV4Interfaces
{
	/// <summary>
	/// The whole application as add-ons and device modules see it: every call of the application
	/// and the kernel, and the events that tell of its changes.
	/// </summary>
	public interface IApplicationRemoteControl : IApplicationControlManagerBase
	{
		event EventHandler appStartedEvent;
		event EventHandler fileNameChangedEvent;
		event EventHandler<CAppClosingEventArgs> appClosingEvent;
		event EventHandler appNotClosingEvent;
		event EventHandler isOnlineModeChangedEvent;
		event EventHandler<COnlineProblemEventArgs> onlineModeProblemEvent;
		event EventHandler fatalCommunicationErrorEvent;
		event EventHandler isDeviceConnectionOpenChangedEvent;
		event EventHandler currentDirectoryChangedEvent;
		event EventHandler currentHoverTreeNodeChangedEvent;
		event EventHandler currentSelectedTreeNodesChangedEvent;
		event EventHandler defaultsLoadedEvent;
		event EventHandler versionChangingEvent;
		event EventHandler versionChangedEvent;
		event EventHandler versionNotChangedEvent;
		event EventHandler communicationChangedEvent;
		event EventHandler parametersRebuildAndTreeVisualsEvent;
		event EventHandler<CRebuildAllEventArgs> allChangedEvent;
		event EventHandler rebuildNothingEvent;
		event EventHandler<CFlashItemsEventArgs> flashItemsEvent;
		event EventHandler<CFlashGUIElementsEventArgs> flashGUIElementsEvent;
		event EventHandler resetLayoutEvent;
		event EventHandler<CContextMenuPopupEventArgs> contextMenuPopupEvent;
		event EventHandler<CFileOperationEventArgs> startLoadingFileEvent;
		event EventHandler<CFileOperationEventArgs> finishLoadingFileEvent;
		event EventHandler<CFileOperationEventArgs> saveFileEvent;
		event EventHandler<CTroFileIDEventArgs> saveTroFileIDEvent;
		event EventHandler<CTroFileIDEventArgs> loadTroFileIDEvent;
		event EventHandler<CParameterCommunicationEventArgs> readParametersEvent;
		event EventHandler<CParameterCommunicationEventArgs> readOnlineParametersEvent;
		event EventHandler<CParameterCommunicationEventArgs> writeParametersEvent;
	}
}
