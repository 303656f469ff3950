using System;
using System.Collections.Generic;

using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TV4Interfaces
{
	/// <summary>
	/// The application's calls on top of the kernel: online mode, navigation, editing, versions,
	/// printing, export, the virtual trees and the views.
	/// </summary>
	public interface IApplicationControlManagerBase : IKernelControlManagerBase
	{
		ITV4DirectoryTreeNode currentDirectory { get; }
		IBaseTreeNode currentHoverTreeNode { get; }
		IList<IBaseTreeNode> currentSelectedTreeNodes { get; }
		List<IBaseTreeNode> clipboardData { get; }
		IList<CTV4ContextMenuItem> treeViewContextMenuItems { get; }
		string localFilesPath { get; }
		string localFamilyFilesPath { get; }
		string localModuleFilesPath { get; }
		bool isGoBackPossible { get; }
		bool isGoForwardPossible { get; }

		void goOnline();
		void goOffline();
		void pauseDatabaseProcessing();
		void resumeDatabaseProcessing();
		void addDirectoryToOnlineMode(IBaseDirectoryTreeNode a_directoryTreeNode);
		void removeDirectoryFromOnlineMode(IBaseDirectoryTreeNode a_directoryTreeNode);
		void beginExecuteDelegateInCommunicationThread(Delegate a_method, params object[] a_args);
		void beginShowConnectionDialog(asyncCommunicationDelegate a_callback, object a_tag);
		void beginShowAddressingDialog(asyncCommunicationDelegate a_callback, object a_tag);
		void beginShowServerDialog(asyncCommunicationDelegate a_callback, object a_tag);

		bool openDirectory(IBaseDirectoryTreeNode a_directory);
		void previewOpenDirectory(ITV4DirectoryTreeNode a_directory);
		void goBack();
		void goForeward();

		void editCurrentSelectedTreeNodes();
		void setCurrentSelectedTreeNodesToDefault();
		void setCurrentSelectedTreeNodesToMin();
		void setCurrentSelectedTreeNodesToMax();
		void setCurrentDirectoryToDefault();
		void setTreeNodesToMin(IList<IBaseTreeNode> a_treeNodes);
		void setTreeNodesToMax(IList<IBaseTreeNode> a_treeNodes);
		void setTreeNodesToDefault(IList<IBaseTreeNode> a_treeNodes);

		bool convertVersion(int a_nVersionNr, out bool a_bCurrentDirectoryConverted, out bool a_bSelectedTreeNodesConverted, out bool a_bCurrentCommTreeNodesConverted);
		void loadDefaults();
		CTV4VersionInfo getVersionInfo();

		void printDirectory(IBaseDirectoryTreeNode a_directoryTreeNode);
		void printViewContent(IBaseDirectoryTreeNode a_directoryTreeNode);
		void printFrameworkElement(object a_frameworkElement);
		void exportFileDialog(IBaseDirectoryTreeNode a_directoryTreeNode);
		void exportFile(string a_strFilename, IBaseDirectoryTreeNode a_directoryTreeNode);

		ITV4DirectoryTreeNode createVirtualDirectory(IBaseDirectoryTreeNode a_ParentDirectoryTreeNode, IDirectoryType a_directoryType);
		ITV4TreeNode createVirtualSeparator(IBaseDirectoryTreeNode a_ParentDirectoryTreeNode);
		ITV4TreeNode createVirtualValueParameter(string a_strName, IBaseTreeNode a_ParentTreeNode, TTreeItemFlags a_treeItemFlags, string a_strShortName, string a_strComment, string a_strEdit, string a_strUnit, double a_fMinValue, double a_fMaxValue, double a_fDefaultValue, string a_strCommunicationID, int a_nDesiredParameterID = 0);
		ITV4TreeNode addVirtualTreeNode(IBaseTreeNode a_NewParentTreeNode, IBaseTreeNode a_OriginalTreeNode, IDirectoryType a_directoryType, bool a_bCommit);
		IList<ITV4TreeNode> addVirtualTreeNodesWithSubParameters(ITV4DirectoryTreeNode a_ParentDirectoryTreeNode, IList<IBaseTreeNode> a_OriginalTreeNodes, IDirectoryType a_directoryType);
		void deleteVirtualTreeNode(IBaseTreeNode a_TreeNodeToDelete);
		void reorderVirtualTreeNodes(IList<IBaseTreeNode> a_VirtualTreeNodes, IBaseTreeNode a_InsertAtVirtualTreeNode);
		void saveVirtualTreeToDataset(CTurboDataSet a_dataset, IDirectoryType a_dirType);
		void loadVirtualTreeFromDataset(CTurboDataSet a_dataset, IDirectoryType a_dirType);
		void doDragNDrop(object a_source, IList<IBaseTreeNode> a_nodes, TDragOperation a_operation);

		void fireEvents();
		void fireEvents(bool a_bForce);
		void suspendEventSystem();
		void resumeEventSystem();
		void invalidateAll();

		void createTreeViewContextMenuItems(ITV4DirectoryTreeNode a_Node, bool a_bOnline);
		void flashTreeNodes(IEnumerable<CFlashInfo> a_ItemsToFlash, Guid a_callerGUID);
		void flashGUIElements(IList<string> a_GUIElementsToFlash);
		object getGUIElementRect(string a_strGUIElementName);
		object getTreeNodeRect(IBaseTreeNode a_treeNode);
		void resetLayout();
		void ensureVisibilityOfTreeNode(IBaseTreeNode a_treeNode);
		void focusTreeNode(IBaseTreeNode a_treeNode);
		void onContextMenuPopup(object a_sender, CContextMenuPopupEventArgs a_args);
	}
}
