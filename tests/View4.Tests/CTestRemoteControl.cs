using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;

namespace View4.Tests
{
	/// <summary>
	/// The application as an add-on test sees it: a file name that can be read and set, and the
	/// events that add-ons subscribe to; every other call is not supported.
	/// </summary>
	internal class CTestRemoteControl : IApplicationRemoteControl
	{
		public event EventHandler appStartedEvent;
		public event EventHandler fileNameChangedEvent;
		public event EventHandler<CAppClosingEventArgs> appClosingEvent;
		public event EventHandler appNotClosingEvent;
		public event EventHandler isOnlineModeChangedEvent;
		public event EventHandler<COnlineProblemEventArgs> onlineModeProblemEvent;
		public event EventHandler fatalCommunicationErrorEvent;
		public event EventHandler isDeviceConnectionOpenChangedEvent;
		public event EventHandler currentDirectoryChangedEvent;
		public event EventHandler currentHoverTreeNodeChangedEvent;
		public event EventHandler currentSelectedTreeNodesChangedEvent;
		public event EventHandler defaultsLoadedEvent;
		public event EventHandler versionChangingEvent;
		public event EventHandler versionChangedEvent;
		public event EventHandler versionNotChangedEvent;
		public event EventHandler communicationChangedEvent;
		public event EventHandler parametersRebuildAndTreeVisualsEvent;
		public event EventHandler<CRebuildAllEventArgs> allChangedEvent;
		public event EventHandler rebuildNothingEvent;
		public event EventHandler<CFlashItemsEventArgs> flashItemsEvent;
		public event EventHandler<CFlashGUIElementsEventArgs> flashGUIElementsEvent;
		public event EventHandler resetLayoutEvent;
		public event EventHandler<CContextMenuPopupEventArgs> contextMenuPopupEvent;
		public event EventHandler<CFileOperationEventArgs> startLoadingFileEvent;
		public event EventHandler<CFileOperationEventArgs> finishLoadingFileEvent;
		public event EventHandler<CFileOperationEventArgs> saveFileEvent;
		public event EventHandler<CTroFileIDEventArgs> saveTroFileIDEvent;
		public event EventHandler<CTroFileIDEventArgs> loadTroFileIDEvent;
		public event EventHandler<CParameterCommunicationEventArgs> readParametersEvent;
		public event EventHandler<CParameterCommunicationEventArgs> readOnlineParametersEvent;
		public event EventHandler<CParameterCommunicationEventArgs> writeParametersEvent;
		public ITV4DirectoryTreeNode currentDirectory { get { throw new NotSupportedException(); } }
		public IBaseTreeNode currentHoverTreeNode { get { throw new NotSupportedException(); } }
		public IList<IBaseTreeNode> currentSelectedTreeNodes { get { throw new NotSupportedException(); } }
		public List<IBaseTreeNode> clipboardData { get { throw new NotSupportedException(); } }
		public IList<CTV4ContextMenuItem> treeViewContextMenuItems { get { throw new NotSupportedException(); } }
		public string localFilesPath { get { throw new NotSupportedException(); } }
		public string localFamilyFilesPath { get { throw new NotSupportedException(); } }
		public string localModuleFilesPath { get { throw new NotSupportedException(); } }
		public bool isGoBackPossible { get { throw new NotSupportedException(); } }
		public bool isGoForwardPossible { get { throw new NotSupportedException(); } }
		public void goOnline() { throw new NotSupportedException(); }
		public void goOffline() { throw new NotSupportedException(); }
		public void pauseDatabaseProcessing() { throw new NotSupportedException(); }
		public void resumeDatabaseProcessing() { throw new NotSupportedException(); }
		public void addDirectoryToOnlineMode(IBaseDirectoryTreeNode a_directoryTreeNode) { throw new NotSupportedException(); }
		public void removeDirectoryFromOnlineMode(IBaseDirectoryTreeNode a_directoryTreeNode) { throw new NotSupportedException(); }
		public void beginExecuteDelegateInCommunicationThread(Delegate a_method, params object[] a_args) { throw new NotSupportedException(); }
		public void beginShowConnectionDialog(asyncCommunicationDelegate a_callback, object a_tag) { throw new NotSupportedException(); }
		public void beginShowAddressingDialog(asyncCommunicationDelegate a_callback, object a_tag) { throw new NotSupportedException(); }
		public void beginShowServerDialog(asyncCommunicationDelegate a_callback, object a_tag) { throw new NotSupportedException(); }
		public bool openDirectory(IBaseDirectoryTreeNode a_directory) { throw new NotSupportedException(); }
		public void previewOpenDirectory(ITV4DirectoryTreeNode a_directory) { throw new NotSupportedException(); }
		public void goBack() { throw new NotSupportedException(); }
		public void goForeward() { throw new NotSupportedException(); }
		public void editCurrentSelectedTreeNodes() { throw new NotSupportedException(); }
		public void setCurrentSelectedTreeNodesToDefault() { throw new NotSupportedException(); }
		public void setCurrentSelectedTreeNodesToMin() { throw new NotSupportedException(); }
		public void setCurrentSelectedTreeNodesToMax() { throw new NotSupportedException(); }
		public void setCurrentDirectoryToDefault() { throw new NotSupportedException(); }
		public void setTreeNodesToMin(IList<IBaseTreeNode> a_treeNodes) { throw new NotSupportedException(); }
		public void setTreeNodesToMax(IList<IBaseTreeNode> a_treeNodes) { throw new NotSupportedException(); }
		public void setTreeNodesToDefault(IList<IBaseTreeNode> a_treeNodes) { throw new NotSupportedException(); }
		public bool convertVersion(int a_nVersionNr, out bool a_bCurrentDirectoryConverted, out bool a_bSelectedTreeNodesConverted, out bool a_bCurrentCommTreeNodesConverted) { throw new NotSupportedException(); }
		public void loadDefaults() { throw new NotSupportedException(); }
		public CTV4VersionInfo getVersionInfo() { throw new NotSupportedException(); }
		public void printDirectory(IBaseDirectoryTreeNode a_directoryTreeNode) { throw new NotSupportedException(); }
		public void printViewContent(IBaseDirectoryTreeNode a_directoryTreeNode) { throw new NotSupportedException(); }
		public void printFrameworkElement(object a_frameworkElement) { throw new NotSupportedException(); }
		public void exportFileDialog(IBaseDirectoryTreeNode a_directoryTreeNode) { throw new NotSupportedException(); }
		public void exportFile(string a_strFilename, IBaseDirectoryTreeNode a_directoryTreeNode) { throw new NotSupportedException(); }
		public ITV4DirectoryTreeNode createVirtualDirectory(IBaseDirectoryTreeNode a_ParentDirectoryTreeNode, IDirectoryType a_directoryType) { throw new NotSupportedException(); }
		public ITV4TreeNode createVirtualSeparator(IBaseDirectoryTreeNode a_ParentDirectoryTreeNode) { throw new NotSupportedException(); }
		public ITV4TreeNode createVirtualValueParameter(string a_strName, IBaseTreeNode a_ParentTreeNode, TTreeItemFlags a_treeItemFlags, string a_strShortName, string a_strComment, string a_strEdit, string a_strUnit, double a_fMinValue, double a_fMaxValue, double a_fDefaultValue, string a_strCommunicationID, int a_nDesiredParameterID = 0) { throw new NotSupportedException(); }
		public ITV4TreeNode addVirtualTreeNode(IBaseTreeNode a_NewParentTreeNode, IBaseTreeNode a_OriginalTreeNode, IDirectoryType a_directoryType, bool a_bCommit) { throw new NotSupportedException(); }
		public IList<ITV4TreeNode> addVirtualTreeNodesWithSubParameters(ITV4DirectoryTreeNode a_ParentDirectoryTreeNode, IList<IBaseTreeNode> a_OriginalTreeNodes, IDirectoryType a_directoryType) { throw new NotSupportedException(); }
		public void deleteVirtualTreeNode(IBaseTreeNode a_TreeNodeToDelete) { throw new NotSupportedException(); }
		public void reorderVirtualTreeNodes(IList<IBaseTreeNode> a_VirtualTreeNodes, IBaseTreeNode a_InsertAtVirtualTreeNode) { throw new NotSupportedException(); }
		public void saveVirtualTreeToDataset(CTurboDataSet a_dataset, IDirectoryType a_dirType) { throw new NotSupportedException(); }
		public void loadVirtualTreeFromDataset(CTurboDataSet a_dataset, IDirectoryType a_dirType) { throw new NotSupportedException(); }
		public void doDragNDrop(object a_source, IList<IBaseTreeNode> a_nodes, TDragOperation a_operation) { throw new NotSupportedException(); }
		public void fireEvents() { throw new NotSupportedException(); }
		public void fireEvents(bool a_bForce) { throw new NotSupportedException(); }
		public void suspendEventSystem() { throw new NotSupportedException(); }
		public void resumeEventSystem() { throw new NotSupportedException(); }
		public void invalidateAll() { throw new NotSupportedException(); }
		public void createTreeViewContextMenuItems(ITV4DirectoryTreeNode a_Node, bool a_bOnline) { throw new NotSupportedException(); }
		public void flashTreeNodes(IEnumerable<CFlashInfo> a_ItemsToFlash, Guid a_callerGUID) { throw new NotSupportedException(); }
		public void flashGUIElements(IList<string> a_GUIElementsToFlash) { throw new NotSupportedException(); }
		public object getGUIElementRect(string a_strGUIElementName) { throw new NotSupportedException(); }
		public object getTreeNodeRect(IBaseTreeNode a_treeNode) { throw new NotSupportedException(); }
		public void resetLayout() { throw new NotSupportedException(); }
		public void ensureVisibilityOfTreeNode(IBaseTreeNode a_treeNode) { throw new NotSupportedException(); }
		public void focusTreeNode(IBaseTreeNode a_treeNode) { throw new NotSupportedException(); }
		public void onContextMenuPopup(object a_sender, CContextMenuPopupEventArgs a_args) { throw new NotSupportedException(); }
		public IInvokeObject invokeObject { get { throw new NotSupportedException(); } }
		public string fileName { get; set; }
		public bool isOnlineMode { get { throw new NotSupportedException(); } }
		public bool isDeviceConnectionOpen { get { throw new NotSupportedException(); } }
		public bool isUserInterfaceKernel { get { throw new NotSupportedException(); } }
		public CTroProjectData projectData { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public void newFile() { throw new NotSupportedException(); }
		public void newFile(string a_strModuleKey, int a_nVersionNr, params string[] a_strAddCommandLineArgs) { throw new NotSupportedException(); }
		public bool loadFile() { throw new NotSupportedException(); }
		public bool loadFile(string a_strPath) { throw new NotSupportedException(); }
		public bool saveFile(IBaseDirectoryTreeNode a_directoryTreeNode) { throw new NotSupportedException(); }
		public bool saveFileAs(IBaseDirectoryTreeNode a_directoryTreeNode) { throw new NotSupportedException(); }
		public void saveFileAs(string a_strPath, IBaseDirectoryTreeNode a_directoryTreeNode) { throw new NotSupportedException(); }
		public bool checkSaveRequired() { throw new NotSupportedException(); }
		public bool appClosing() { throw new NotSupportedException(); }
		public bool isModified() { throw new NotSupportedException(); }
		public void clearModified() { throw new NotSupportedException(); }
		public void setModified() { throw new NotSupportedException(); }
		public void setInconsistentDeviceDataset() { throw new NotSupportedException(); }
		public void setCommunicationParams(SortedList<string, string> a_communicationParameters) { throw new NotSupportedException(); }
		public string getCommunicationParamameter(string a_strParameterName) { throw new NotSupportedException(); }
		public IList<string> getCommunicationParameterNames() { throw new NotSupportedException(); }
		public void beginConnectToDevice(Guid a_guid, asyncCommunicationDelegate a_callback, bool a_bCheckVersionAndStatus, object a_tag) { throw new NotSupportedException(); }
		public void beginDisconnectFromDevice(Guid a_guid, asyncCommunicationDelegate a_callback, object a_tag) { throw new NotSupportedException(); }
		public void beginReadCompleteDevice(asyncCommunicationDelegate a_callback, object a_tag) { throw new NotSupportedException(); }
		public void beginWriteCompleteDevice(asyncCommunicationDelegate a_callback, object a_tag, bool a_bAlwaysConfirmCompleteWrite) { throw new NotSupportedException(); }
		public void beginReadCurrentDirectory(asyncCommunicationDelegate a_callback, object a_tag) { throw new NotSupportedException(); }
		public void beginWriteCurrentDirectory(asyncCommunicationDelegate a_callback, object a_tag) { throw new NotSupportedException(); }
		public void beginReadCurrentSelectedTreeNodes(asyncCommunicationDelegate a_callback, object a_tag) { throw new NotSupportedException(); }
		public void beginWriteCurrentSelectedTreeNodes(asyncCommunicationDelegate a_callback, object a_tag) { throw new NotSupportedException(); }
		public void beginReadTreeNodes(IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren, bool a_bShowProgress, bool a_bCheckStatus, bool a_bIgnoreCommExceptions, asyncCommunicationDelegate a_callback, object a_tag) { throw new NotSupportedException(); }
		public void beginWriteTreeNodes(IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren, bool a_bShowProgress, bool a_bCheckStatus, bool a_bIgnoreCommExceptions, asyncCommunicationDelegate a_callback, bool a_bCheckInvalidValues, object a_tag) { throw new NotSupportedException(); }
		public void registerCommand(string a_strCommandName, Delegate a_ExecuteCallback) { throw new NotSupportedException(); }
		public void executeCommand(string a_strCommandName, params object[] a_args) { throw new NotSupportedException(); }	}
}
