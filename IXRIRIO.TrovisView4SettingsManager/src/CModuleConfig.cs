/*
 * Holds one module's settings read from its ModuleConfig_<module>.xml: filename format strings by
 * version, the enableFilenameFormat flag, user level passwords by level, and module add-ons.
 * getModuleConfigPath picks the file, preferring the local files folder over the module's
 * directory. The constructor throws FileNotFoundException when the chosen file does not exist.
 */
using IXRIRIO.TurboDataSet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IXRIRIO.TrovisView4SettingsManager {
	class CModuleConfig {
		Dictionary<string, string> m_filenameFormatStringsDict = new Dictionary<string, string>();
		Dictionary<int, string> m_userLevelPasswordDict = new Dictionary<int, string>();

		internal static string getModuleConfigPath(string a_strModuleFullKey, out bool a_bIsLocalPath) {
			// Only the module part of the full key names the file, e.g. "Fam\Mod" gives
			// ModuleConfig_Mod.xml.
			string moduleDefaultConfigLocation = Path.Combine(CSettingsManager.getModuleDirectory(a_strModuleFullKey, false), "ModuleConfig_" + a_strModuleFullKey.Split('\\')[1] + ".xml");
			string moduleLocalFilesConfigLocation = Path.Combine(CWindowsSettingsManagerProvider.trovisViewLocalFilesPath, "ModuleConfig_" + a_strModuleFullKey.Split('\\')[1] + ".xml");
			string resultConfigLocation = moduleDefaultConfigLocation;
			if(File.Exists(moduleLocalFilesConfigLocation)) {
				resultConfigLocation = moduleLocalFilesConfigLocation;
				a_bIsLocalPath = true;
			} else {
				a_bIsLocalPath = false;
			}
			return resultConfigLocation;
		}

		public CModuleConfig(string a_strModuleFullKey) {
			moduleFullKey = a_strModuleFullKey;
			string moduleConfigPath;
			bool isLocalPath;
			moduleConfigPath = getModuleConfigPath(a_strModuleFullKey, out isLocalPath);
			usesLocalPathConfig = isLocalPath;
			if(File.Exists(moduleConfigPath)) {
				CTurboDataSet turboDataSet = new CTurboDataSet();
				turboDataSet.readXml(moduleConfigPath);
				CTurboDataTable filenameFormatStringsTable = turboDataSet.getTable("_FilenameFormatStrings");
				if(filenameFormatStringsTable != null) {
					m_filenameFormatStringsDict = filenameFormatStringsTable.rows.ToDictionary(row => row["Version"], row => row["FilenameFormatString"]);
				}
				CTurboDataTable settingsTable = turboDataSet.getTable("_Settings");
				// Finds the row whose Value column is "enableFilenameFormat" and parses its Name
				// column with Boolean.Parse, which accepts true or false in any letter case and
				// throws on anything else.
				isFilenameFormatEnabled = Boolean.Parse(settingsTable.rows.FirstOrDefault(row => row["Value"] == "enableFilenameFormat")["Name"]);
				CTurboDataTable levelsTable = turboDataSet.getTable("_Levels");
				// Level IDs are parsed as ints, so a non-numeric ID or a duplicate level throws.
				m_userLevelPasswordDict = levelsTable.rows.ToDictionary(row => Int32.Parse(row["ID"]), row => row["Password"]);
				moduleAddOns = CAddOnDesc.loadAddOnConfigs(turboDataSet);
			} else {
				throw new FileNotFoundException(moduleConfigPath);
			}
		}

		public string moduleFullKey { get; }
		public bool usesLocalPathConfig { get; }
		public bool isFilenameFormatEnabled { get; }
		/// <summary>
		/// Both getters return null for a version or level that the file does not list.
		/// </summary>
		public string getFilenameFormatString(string a_strVersion) {
			if(m_filenameFormatStringsDict.ContainsKey(a_strVersion)) {
				return m_filenameFormatStringsDict[a_strVersion];
			}
			return null;
		}
		public string getUserLevelPassword(int a_nUserLevel) {
			if(m_userLevelPasswordDict.ContainsKey(a_nUserLevel)) {
				return m_userLevelPasswordDict[a_nUserLevel];
			}
			return null;
		}

		internal IEnumerable<CAddOnDesc> moduleAddOns { get; private set; }
	}
}
