using System;
using System.Collections.Generic;
using System.Reflection;

using IXRIRIO.CoreObjects;
using IXRIRIO.TroFileManager;

namespace IXRIRIO.TV4Interfaces
{
	public class CFileOperationEventArgs : EventArgs
	{
		public CFileOperationEventArgs(CTroFile a_troFile)
		{
			troFile = a_troFile;
		}

		public CTroFile troFile { get; private set; }
		public bool cancel { get; set; }
	}

	public class CIsItemOverrideEventArgs : EventArgs
	{
		public CIsItemOverrideEventArgs(bool a_bResult)
		{
			result = a_bResult;
		}

		public bool result { get; set; }
	}

	public class CParameterCommunicationEventArgs : EventArgs
	{
		public CParameterCommunicationEventArgs(IList<IBaseParameter> a_parameters)
		{
			communicationParameters = a_parameters;
		}

		/// <summary>
		/// Handlers may take parameters out of the list; the communication then leaves those out.
		/// </summary>
		public IList<IBaseParameter> communicationParameters { get; private set; }
	}

	public class CRebuildAllEventArgs : EventArgs
	{
		public CRebuildAllEventArgs(bool a_bRebuildAllByDatabaseChange)
		{
			rebuildAllByDatabaseChange = a_bRebuildAllByDatabaseChange;
		}

		public bool rebuildAllByDatabaseChange { get; private set; }
	}

	public class CContextMenuPopupEventArgs : EventArgs
	{
		public CContextMenuPopupEventArgs(object a_contextMenu, TContextMenuPopupSource a_contextMenuPopupSource)
		{
			contextMenu = a_contextMenu;
			contextMenuPopupSource = a_contextMenuPopupSource;
		}

		public object contextMenu { get; private set; }
		public TContextMenuPopupSource contextMenuPopupSource { get; private set; }
		public bool cancelPopup { get; set; }
		public string addOnName { get; set; }
		public object popupSituation { get; set; }
	}

	public class CAppClosingEventArgs : EventArgs
	{
		public bool cancelClosing { get; set; }
	}

	public class COnlineProblemEventArgs : EventArgs
	{
		public enum OnlineModeProblemType
		{
			NO_SERVER_CONNECTION,
			NO_COMM_DEVICE,
			DEVICE_NOT_CONNECTED,
			ModuleNotRecognized,
			ConnectionLost,
			AbnormalCondition,
		}

		public COnlineProblemEventArgs(OnlineModeProblemType a_onlineModeProblem)
		{
			onlineModeProblem = a_onlineModeProblem;
		}

		public OnlineModeProblemType onlineModeProblem { get; private set; }
	}

	public class CFlashItemsEventArgs : EventArgs
	{
		public IEnumerable<CFlashInfo> flashTreeNodes { get; set; }
		public Guid callerGUID { get; set; }
	}

	public class CFlashGUIElementsEventArgs : EventArgs
	{
		public IList<string> flashGUIElements { get; set; }
	}

	public class CFlashInfo
	{
		public CFlashInfo(IBaseTreeNode a_node)
		{
			node = a_node;
		}

		public IBaseTreeNode node { get; private set; }
		/// <summary>
		/// The flash colour as text; null or empty takes the view's own colour.
		/// </summary>
		public string color { get; set; }
		public string toolTip { get; set; }
	}

	public class CTV4ContextMenuItem
	{
		/// <summary>
		/// What a context menu entry does; the views name some entries in their own way, these
		/// names stand side by side for the same value.
		/// </summary>
		public enum TContextMenuEntryType
		{
			ReadMenu,
			TContextMenuEntryTypeRead = ReadMenu,
			WriteMenu,
			TContextMenuEntryTypeWrite = WriteMenu,
			ReadAllMenu,
			WriteAllMenu,
			SaveEditMenu,
			TContextMenuEntryTypeSave = SaveEditMenu,
			SaveEditAllMenu,
			ReloadMemOpenMenu,
			SetDefaultValueMenu,
			TContextMenuEntryTypeDefault = SetDefaultValueMenu,
			SetDefaultMinimum,
			SetDefaultMaximum,
			CopySubdirectoryMenu,
			PasteSubdirectoryMenu,
			ZoomMenu,
			ZoomExecMenu,
			SeparatorMenu,
			TContextMenuEntryTypeSeparator = SeparatorMenu,
			TContextMenuEntryTypeFilterSeparator,
			TContextMenuEntryTypeDDCSeparator,
			TContextMenuEntryTypeLinkingSeparator,
			TContextMenuEntryTypeLabelSeparator,
			TContextMenuEntryTypePrint,
			TContextMenuEntryTypeExport,
		}

		public CTV4ContextMenuItem(bool a_bEnabled, TContextMenuEntryType a_contextMenuType)
		{
			enabled = a_bEnabled;
			contextMenuType = a_contextMenuType;
		}

		public bool enabled { get; set; }
		public TContextMenuEntryType contextMenuType { get; set; }
	}

	/// <summary>
	/// The versions of the application, the module's database and its device module (SIF).
	/// </summary>
	public class CTV4VersionInfo
	{
		public CTV4VersionInfo(string a_strDatabaseVersion, Version a_databaseVersion, bool a_bIsDatabaseVersionBeta,
							   string a_strSIFVersion, Version a_SIFVersion, bool a_bIsSIFVersionBeta, bool a_bIsLoadedFromLocalPath)
		{
			databaseVersionText = a_strDatabaseVersion;
			databaseVersion = a_databaseVersion;
			isDatabaseVersionBeta = a_bIsDatabaseVersionBeta;
			sifVersionText = a_strSIFVersion;
			sifVersion = a_SIFVersion;
			isSIFVersionBeta = a_bIsSIFVersionBeta;
			isLoadedFromLocalPath = a_bIsLoadedFromLocalPath;
			Version tv4Version = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
			tv4VersionText = String.Format("v{0}.{1:00}.{2:00000}", tv4Version.Major, tv4Version.Minor, tv4Version.Build);
		}

		/// <summary>
		/// The program's own version, as the files that it saves name their creator.
		/// </summary>
		public string tv4VersionText { get; private set; }
		public string databaseVersionText { get; private set; }
		public Version databaseVersion { get; private set; }
		public bool isDatabaseVersionBeta { get; private set; }
		public string sifVersionText { get; private set; }
		public Version sifVersion { get; private set; }
		public bool isSIFVersionBeta { get; private set; }
		public bool isLoadedFromLocalPath { get; private set; }
	}
}
