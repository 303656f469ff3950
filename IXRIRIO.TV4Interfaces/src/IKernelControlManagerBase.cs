using System;
using System.Collections.Generic;

using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TroFileManager;

namespace IXRIRIO.TV4Interfaces
{
	/// <summary>
	/// The kernel's file, database and communication calls, usable without a user interface.
	/// </summary>
	public interface IKernelControlManagerBase
	{
		IInvokeObject invokeObject { get; }
		string fileName { get; set; }
		bool isOnlineMode { get; }
		bool isDeviceConnectionOpen { get; }
		bool isUserInterfaceKernel { get; }
		CTroProjectData projectData { get; set; }

		void newFile();
		void newFile(string a_strModuleKey, int a_nVersionNr, params string[] a_strAddCommandLineArgs);
		bool loadFile();
		bool loadFile(string a_strPath);
		bool saveFile(IBaseDirectoryTreeNode a_directoryTreeNode);
		bool saveFileAs(IBaseDirectoryTreeNode a_directoryTreeNode);
		void saveFileAs(string a_strPath, IBaseDirectoryTreeNode a_directoryTreeNode);
		bool checkSaveRequired();
		bool appClosing();

		bool isModified();
		void clearModified();
		void setModified();
		void setInconsistentDeviceDataset();

		void setCommunicationParams(SortedList<string, string> a_communicationParameters);
		string getCommunicationParamameter(string a_strParameterName);
		IList<string> getCommunicationParameterNames();
		void beginConnectToDevice(Guid a_guid, asyncCommunicationDelegate a_callback, bool a_bCheckVersionAndStatus, object a_tag);
		void beginDisconnectFromDevice(Guid a_guid, asyncCommunicationDelegate a_callback, object a_tag);
		void beginReadCompleteDevice(asyncCommunicationDelegate a_callback, object a_tag);
		void beginWriteCompleteDevice(asyncCommunicationDelegate a_callback, object a_tag, bool a_bAlwaysConfirmCompleteWrite);
		void beginReadCurrentDirectory(asyncCommunicationDelegate a_callback, object a_tag);
		void beginWriteCurrentDirectory(asyncCommunicationDelegate a_callback, object a_tag);
		void beginReadCurrentSelectedTreeNodes(asyncCommunicationDelegate a_callback, object a_tag);
		void beginWriteCurrentSelectedTreeNodes(asyncCommunicationDelegate a_callback, object a_tag);
		void beginReadTreeNodes(IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren, bool a_bShowProgress, bool a_bCheckStatus, bool a_bIgnoreCommExceptions, asyncCommunicationDelegate a_callback, object a_tag);
		void beginWriteTreeNodes(IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren, bool a_bShowProgress, bool a_bCheckStatus, bool a_bIgnoreCommExceptions, asyncCommunicationDelegate a_callback, bool a_bCheckInvalidValues, object a_tag);

		void registerCommand(string a_strCommandName, Delegate a_ExecuteCallback);
		void executeCommand(string a_strCommandName, params object[] a_args);
	}
}
