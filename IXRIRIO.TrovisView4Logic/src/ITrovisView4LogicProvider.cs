using System;
using System.Collections.Generic;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
	/// <summary>
	/// What the kernel takes from the platform it runs on: settings, paths, versions, the
	/// communication library and the device modules.
	/// </summary>
	public interface ITrovisView4LogicProvider
	{
		bool showStringIDs { get; }
		int onlineTimerPeriod { get; }
		int onlineReactivationTime { get; }
		string lastUsedModule { get; set; }
		string localFilesPath { get; }
		bool isInGUIMode { get; }

		ISdcBaseGUI createCommunicationInterface(string a_strLibrary);
		CTV4VersionInfo getVersionInfo(CTV4BaseDatabase a_database);
		IfSIF4DataCore createSIFDataCore(string a_strCoreTypeName, string a_strAssemblyName);
		CSIFWrapper createSIFWrapper(IBaseDirectory a_Directory, IApplicationInfo a_appInfo);
		IEnumerable<string> getHelpFileDirectories(CTV4BaseDatabase a_database);
		bool isHelpFileAvailable(string a_strPathOrName);
		void newFile(string a_strModuleKey, int a_nVersionNr, string[] a_strAddCommandLineArgs);
		void setIsFilenameFormatEnabled(CTV4BaseDatabase a_database, bool a_bEnabled);
		bool getIsFilenameFormatEnabled(CTV4BaseDatabase a_database);
		string getFilenameFormatString(CTV4BaseDatabase a_database);
		void setFilenameFormatString(CTV4BaseDatabase a_database, string a_strFileNameFormatString);
		string getLocalFamilyFilesPath(string a_strModuleFullKey);
		string getLocalModuleFilesPath(string a_strModuleFullKey);
		string getScs2InfoPath(CTV4BaseDatabase a_database);
	}
}
