/*
 * Reads and writes per-user settings in the current user's registry hive under two fixed keys. A
 * Settings key holds the default language and last used module, and a Modules key holds one subkey
 * per module. Each accessor goes through getRegistryKey, which picks the key, switches to a
 * separate nightly key when running as a nightly build, and creates the key if it is missing, then
 * reads or writes one named value. Readers return null when the module subkey or value is absent,
 * so callers can tell unset from set.
 */
using Microsoft.Win32;
using IXRIRIO.PureBaseTools;
using System;
using static IXRIRIO.TrovisView4SettingsManager.CSettingsManager;

namespace IXRIRIO.TrovisView4SettingsManager {
	class CCurrentUserTrovisRegistry {
		private const string CURRENT_USER_TROVIS_SETTINGS_REGISTRY = @"Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Settings";
		private const string CURRENT_USER_TROVIS_MODULES_REGISTRY = @"Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules";

		/// <summary>
		/// Each get and set goes straight to the registry; nothing is cached in the instance.
		/// </summary>
		public string languageDefault {
			get {
				return readLanguageDefault();
			}
			set {
				writeLanguageDefault(value);
			}
		}

		public string lastUsedModule {
			get {
				return readLastUsedModule();
			}
			set {
				writeLastUsedModule(value);
			}
		}

		/// <summary>
		/// A missing key falls back to CreateSubKey, which returns a writable key even when
		/// a_bOpenWriteable is false, so a first read on a fresh profile creates the empty key and
		/// its values then read as null.
		/// </summary>
		private static RegistryKey getRegistryKey(TCurrentUserTrovisRegistryKeys a_RegistryKey, bool a_bOpenWriteable) {
			string strRegistryKeyPath = null;
			if(a_RegistryKey == TCurrentUserTrovisRegistryKeys.Modules) {
				strRegistryKeyPath = CURRENT_USER_TROVIS_MODULES_REGISTRY;
			} 
			if(a_RegistryKey == TCurrentUserTrovisRegistryKeys.Settings) {
				strRegistryKeyPath = CURRENT_USER_TROVIS_SETTINGS_REGISTRY;
			}

			// Nightly-build app domains keep a separate copy of every setting by appending "
			// Nightly" to that part of the key path.
			if(BetaVersionAttribute.isNightlyBuildAppDomain()) {
				strRegistryKeyPath = strRegistryKeyPath.Replace("TROVIS-VIEW 4", "TROVIS-VIEW 4 Nightly");
			}

			RegistryKey localMachine = Registry.CurrentUser;
			RegistryKey myRegistryKey = localMachine.OpenSubKey(strRegistryKeyPath, a_bOpenWriteable);
			if(myRegistryKey == null) {
				myRegistryKey = localMachine.CreateSubKey(strRegistryKeyPath);
			}

			return myRegistryKey;
		}

		private static void writeLanguageDefault(string a_strLanguage) {
			RegistryKey registryKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Settings, true);
			registryKey.SetValue("LanguageDefault", a_strLanguage);
			registryKey.Close();
		}
		private static string readLanguageDefault() {
			RegistryKey registryKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Settings, false);
			// GetValue yields null for a missing value, and the cast passes null through, so an
			// unset language reads as null.
			object languageDefault = registryKey.GetValue("LanguageDefault");
			registryKey.Close();
			return (string)languageDefault;
		}

		private static void writeLastUsedModule(string a_strModule) {
			RegistryKey registryKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Settings, true);
			registryKey.SetValue("lastUsedModule", a_strModule);
			registryKey.Close();
		}

		private static string readLastUsedModule() {
			RegistryKey registryKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Settings, false);
			object lastUsedModule = registryKey.GetValue("lastUsedModule");
			registryKey.Close();
			return (string)lastUsedModule;
		}

		/// <summary>
		/// Stores the password as a string value named "Level" plus the level number, e.g. level 3
		/// goes to "Level3" in the module's subkey, creating that subkey on first write.
		/// </summary>
		internal void writeUserLevelPassword(string a_strModuleRegistryKey, int a_nUserLevel, string a_strPassword) {
			RegistryKey modulesRegistryKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Modules, true);
			RegistryKey moduleRegistryKey = modulesRegistryKey.OpenSubKey(a_strModuleRegistryKey, true);
			if(moduleRegistryKey == null) {
				moduleRegistryKey = modulesRegistryKey.CreateSubKey(a_strModuleRegistryKey);
			}
			moduleRegistryKey.SetValue("Level" + a_nUserLevel.ToString(), a_strPassword);
			modulesRegistryKey.Close();
			moduleRegistryKey.Close();
		}

		internal string readUserLevelPassword(string a_strModuleRegistryKey, int a_nUserLevel) {
			RegistryKey modulesRegistryKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Modules, false);
			RegistryKey moduleRegistryKey = modulesRegistryKey.OpenSubKey(a_strModuleRegistryKey);
			if(moduleRegistryKey == null) {
				modulesRegistryKey.Close();
				return null;
			}
			object password = moduleRegistryKey.GetValue("Level" + a_nUserLevel.ToString());
			if(password == null) {
				modulesRegistryKey.Close();
				moduleRegistryKey.Close();
				return null;
			}
			modulesRegistryKey.Close();
			moduleRegistryKey.Close();
			return password.ToString();
		}

		/// <summary>
		/// Format strings are stored per version as "strFilenameFormat_V" plus the version text, so
		/// version "2.1" reads "strFilenameFormat_V2.1"; null means nothing is stored for that
		/// module or version.
		/// </summary>
		internal string readFilenameFormatString(string a_strModuleRegistryKey, string a_strVersion) {
			RegistryKey modulesRegistryKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Modules, false);
			RegistryKey moduleRegistryKey = modulesRegistryKey.OpenSubKey(a_strModuleRegistryKey);
			if(moduleRegistryKey == null) {
				modulesRegistryKey.Close();
				return null;
			}
			object filenameFormatString = moduleRegistryKey.GetValue("strFilenameFormat_V" + a_strVersion);
			if(filenameFormatString == null) {
				modulesRegistryKey.Close();
				moduleRegistryKey.Close();
				return null;
			}
			modulesRegistryKey.Close();
			moduleRegistryKey.Close();
			return filenameFormatString.ToString();
		}

		internal void writeFilenameFormatString(string a_strModuleRegistryKey, string a_strVersion, string a_strFilenameFormat) {
			RegistryKey modulesRegistryKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Modules, true);
			RegistryKey moduleRegistryKey = modulesRegistryKey.OpenSubKey(a_strModuleRegistryKey, true);
			if(moduleRegistryKey == null) {
				moduleRegistryKey = modulesRegistryKey.CreateSubKey(a_strModuleRegistryKey);
			}
			moduleRegistryKey.SetValue("strFilenameFormat_V" + a_strVersion, a_strFilenameFormat);
			modulesRegistryKey.Close();
			moduleRegistryKey.Close();
		}

		internal bool? readFilenameFormatEnabled(string a_strModuleRegistryKey) {
			RegistryKey modulesRegistryKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Modules, false);
			RegistryKey moduleRegistryKey = modulesRegistryKey.OpenSubKey(a_strModuleRegistryKey);
			if(moduleRegistryKey == null) {
				modulesRegistryKey.Close();
				return null;
			}
			object checkAgainstFilenameFormat = moduleRegistryKey.GetValue("enableFilenameFormat");
			if(checkAgainstFilenameFormat == null) {
				modulesRegistryKey.Close();
				moduleRegistryKey.Close();
				return null;
			}
			modulesRegistryKey.Close();
			moduleRegistryKey.Close();
			// The flag is read back as the int that writeFilenameFormatEnabled stores (1 or 0), so
			// any non-zero value reads as true; the nullable result lets callers tell "never set"
			// from false.
			return ((int)checkAgainstFilenameFormat != 0);
		}

		internal void writeFilenameFormatEnabled(string a_strModuleRegistryKey, bool a_bEnabled) {
			RegistryKey modulesRegistryKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Modules, true);
			RegistryKey moduleRegistryKey = modulesRegistryKey.OpenSubKey(a_strModuleRegistryKey, true);
			if(moduleRegistryKey == null) {
				moduleRegistryKey = modulesRegistryKey.CreateSubKey(a_strModuleRegistryKey);
			}
			int nEnabled = 0;
			if(a_bEnabled) {
				nEnabled = 1;
			}
			// SetValue with an int stores a DWORD, which GetValue returns as an int for the cast
			// in readFilenameFormatEnabled.
			moduleRegistryKey.SetValue("enableFilenameFormat", nEnabled);
			modulesRegistryKey.Close();
			moduleRegistryKey.Close();
		}

		/// <summary>
		/// Same lookup as the local-machine reader, but against the per-user Modules key; a missing
		/// module subkey or Directory value yields null.
		/// </summary>
		internal string readModuleDirectory(string a_strModuleKey) {
			RegistryKey localMachine = getRegistryKey(TCurrentUserTrovisRegistryKeys.Modules, false);
			if(localMachine != null) {
				try {
					RegistryKey registrySubKey = localMachine.OpenSubKey(a_strModuleKey);
					if(registrySubKey == null) {
						return null;
					}
					object moduleDirectory = registrySubKey.GetValue("Directory");
					localMachine.Close();
					registrySubKey.Close();
					return (string)moduleDirectory;
				} catch(NullReferenceException) {
					return null;
				}
			} else {
				return null;
			}
		}

		/// <summary>
		/// Reads the Database value the same way; null when the subkey or value is missing.
		/// </summary>
		internal string readModuleDatabaseName(string a_strModuleKey) {
			RegistryKey localMachine = getRegistryKey(TCurrentUserTrovisRegistryKeys.Modules, false);
			if(localMachine != null) {
				try {
					RegistryKey registrySubKey = localMachine.OpenSubKey(a_strModuleKey);
					if(registrySubKey == null) {
						return null;
					}
					object moduleDatabaseName = registrySubKey.GetValue("Database");
					localMachine.Close();
					registrySubKey.Close();
					return (string)moduleDatabaseName;
				} catch(NullReferenceException) {
					return null;
				}
			} else {
				return null;
			}
		}
	}
}
