/*
 * Discovers every FamilyConfig_<name>.xml in a set of candidate folders and builds one
 * CFamilyConfig per family, held in the static families dictionary keyed by family name. Each
 * instance reads its file's _Modules and _Languages tables for per-module database names,
 * directories and translated family names, plus the family add-ons. init then builds a
 * CModuleConfig for each listed module whose config file exists, keyed by the full key
 * "family\moduleKey".
 */
using IXRIRIO.PureBaseTools;
using IXRIRIO.TurboDataSet;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace IXRIRIO.TrovisView4SettingsManager {
	class CFamilyConfig {
		internal static Dictionary<string, CFamilyConfig> families { get; private set; }

		static CFamilyConfig() {
			processFamilies();
		}

		private static void processFamilies() {
			Dictionary<string, string> tempFamilies = new Dictionary<string, string>();
			// The per-user local files folder is searched first, and since the first folder to
			// supply a family wins, a family config there overrides one from an install folder.
			List<string> possibleFamilyConfigLocations = new List<string> {
					CWindowsSettingsManagerProvider.trovisViewLocalFilesPath
				};
			string strTrovisViewInstallPath = CWindowsSettingsManagerProvider.trovisViewInstallPath;
			// Under the startup executable, sibling folders of the install path are scanned. A
			// nightly build started from View4\View4Startup uses the sibling View4 folder, and any
			// other nightly build uses siblings whose paths contain Nightly. A regular build scans
			// every sibling without Nightly in its path.
			if(Process.GetCurrentProcess().MainModule.FileName.Contains(@"View4Startup.exe")) {
				if(BetaVersionAttribute.isNightlyBuildAppDomain()) {
					if(strTrovisViewInstallPath.EndsWith(@"View4\View4Startup")) {
						possibleFamilyConfigLocations.Add(Path.Combine(Directory.GetParent(strTrovisViewInstallPath).FullName, @"View4"));
					} else {
						possibleFamilyConfigLocations.AddRange(Directory.GetParent(strTrovisViewInstallPath).GetDirectories().Select(d => d.FullName).Where(d => d.Contains("Nightly")));
					}
				} else {
					possibleFamilyConfigLocations.AddRange(Directory.GetParent(strTrovisViewInstallPath).GetDirectories().Select(d => d.FullName).Where(d => !d.Contains("Nightly")));
				}
			} else {
				possibleFamilyConfigLocations.Add(strTrovisViewInstallPath);
			}
			foreach(string possibleFamilyLocation in possibleFamilyConfigLocations.Where(s => { return Directory.Exists(s); })) {
				foreach(string fileName in Directory.GetFiles(possibleFamilyLocation, "FamilyConfig_*.xml").Select(s => { return Path.GetFileNameWithoutExtension(s); })) {
					// Drops the 13-character "FamilyConfig_" prefix, so FamilyConfig_Abc.xml gives
					// family "Abc".
					string familyName = fileName.Substring(13);
					if(!tempFamilies.ContainsKey(familyName)) {
						tempFamilies.Add(familyName, possibleFamilyLocation);
					}
				}
			}
			// Modules load in a second pass after families is assigned, so any lookup of
			// CFamilyConfig.families reached while a module config loads sees every family.
			families = tempFamilies.ToDictionary(kvp => kvp.Key, kvp => new CFamilyConfig(kvp.Key, kvp.Value));
			foreach(CFamilyConfig family in families.Values) {
				family.init();
			}
		}
		IXRIRIO.TurboDataSet.CTurboDataTable modulesTable;
		private string m_strPath;
		Dictionary<string, string> m_databaseDict;
		Dictionary<string, string> m_directoryDict;
		Dictionary<string, string> m_translatedFamilyNames;

		private CFamilyConfig(string a_strName, string a_strPath) {
			name = a_strName;
			m_strPath = a_strPath;
			string familyConfigPath = Path.Combine(a_strPath, "FamilyConfig_" + name + ".xml");
			usesLocalPathConfig = a_strPath.StartsWith(CWindowsSettingsManagerProvider.trovisViewLocalFilesPath);
			CTurboDataSet turboDataSet = new CTurboDataSet();
			turboDataSet.readXml(familyConfigPath);
			modulesTable = turboDataSet.getTable("_Modules");
			m_databaseDict = modulesTable.rows.ToDictionary(row => row["ModuleKey"], row => row["Database"]);
			m_directoryDict = modulesTable.rows.ToDictionary(row => row["ModuleKey"], row => row["Directory"]);
			CTurboDataTable languagesTable = turboDataSet.getTable("_Languages");
			m_translatedFamilyNames = new Dictionary<string, string>();
			foreach(string column in languagesTable.columns) {
				if(column == "ID") {
					continue;
				}
				// Each language column's family name comes from the row whose ID is "ModuleKey";
				// First throws if that row is missing.
				m_translatedFamilyNames.Add(column, languagesTable.rows.First(r => r["ID"] == "ModuleKey")[column]);
			}
			familyAddOns = CAddOnDesc.loadAddOnConfigs(turboDataSet);
		}

		internal void init() {
			// Without a _Modules table, modules stays null while moduleKeys keeps its empty
			// default.
			if(modulesTable == null) {
				return;
			}
			modules = modulesTable.rows.
						Where(row => { bool isLocalPath; return File.Exists(CModuleConfig.getModuleConfigPath(name + "\\" + row["ModuleKey"], out isLocalPath)); }).
						ToDictionary(row => name + "\\" + row["ModuleKey"], row => new CModuleConfig(name + "\\" + row["ModuleKey"]));
			// Removing the family prefix from the full key gives the module key for every entry.
			moduleKeys = modules.Select(m => m.Key.Substring(name.Length + 1));
		}

		public IEnumerable<string> moduleKeys { get; private set; } = new string[0];
		public Dictionary<string, CModuleConfig> modules { get; private set; }
		public bool usesLocalPathConfig { get; }
		public string name { get; }
		public IEnumerable<string> moduleFullKeys {
			get {
				return modules.Select(m => m.Key);
			}
		}

		public string getDatabaseName(string a_strModuleKey) {
			return m_databaseDict[a_strModuleKey];
		}

		public string getDirectory(string a_strModuleKey) {
			// Relative directories resolve against the folder the family config came from, e.g.
			// "Mod" with folder C:\Cfg gives C:\Cfg\Mod.
			if(Path.IsPathRooted(m_directoryDict[a_strModuleKey])) {
				return m_directoryDict[a_strModuleKey];
			}
			return Path.Combine(m_strPath, m_directoryDict[a_strModuleKey]);
		}

		public string getTranslatedFamilyName(string a_strLanguage) {
			if(m_translatedFamilyNames.ContainsKey(a_strLanguage)) {
				return m_translatedFamilyNames[a_strLanguage];
			}
			// Unknown languages fall back to the "eng" column, which must exist or the lookup
			// throws.
			return m_translatedFamilyNames["eng"];
		}

		internal IEnumerable<CAddOnDesc> familyAddOns { get; private set; }
	}
}
