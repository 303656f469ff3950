/*
 * Reads module installation data from the local machine registry hive under one fixed Modules key.
 * The subkeys of that key are families, and each family holds one subkey per installed module. All
 * access here is read-only and nothing is created, so the readers return null when the Modules key
 * is absent.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using static IXRIRIO.TrovisView4SettingsManager.CSettingsManager;

namespace IXRIRIO.TrovisView4SettingsManager {
	class CLocalMachineTrovisRegistry {
		private const string LOCAL_MACHINE_TROVIS_MODULES_REGISTRY = @"Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules";

		public string[] installedModulesKeys {
			get {
				return readInstalledModulesKeys();
			}
		}
		public string[] installedFamilies {
			get {
				return readInstalledFamilies();
			}
		}

		/// <summary>
		/// Returns null when the Modules key does not exist, which each caller checks before use.
		/// </summary>
		private static RegistryKey getRegistryKey(TLocalMachineTrovisRegistryKeys a_RegistryKeyPath, bool a_bOpenWriteable) {
			string strRegistryKeyPath = null;
			if(a_RegistryKeyPath == TLocalMachineTrovisRegistryKeys.Modules) {
				strRegistryKeyPath = LOCAL_MACHINE_TROVIS_MODULES_REGISTRY;
			}
			RegistryKey localMachine = Registry.LocalMachine;
			return localMachine.OpenSubKey(strRegistryKeyPath, a_bOpenWriteable);
		}

		private string[] readInstalledFamilies() {
			RegistryKey localMachine = getRegistryKey(TLocalMachineTrovisRegistryKeys.Modules, false);
			if(localMachine != null) {
				// The subkey names directly under Modules are the family names.
				string[] installedFamilies = localMachine.GetSubKeyNames();
				localMachine.Close();
				return installedFamilies;
			} else {
				return null;
			}
		}

		private string[] readInstalledModulesKeys() {
			RegistryKey localMachine = getRegistryKey(TLocalMachineTrovisRegistryKeys.Modules, false);
			if(localMachine != null) {
				// Flattens the two-level layout into full keys, e.g. family "Fam" with module
				// subkey "Mod" gives "Fam\Mod"; a family whose subkey cannot be opened is skipped.
				string[] installedModulesKeys = localMachine.GetSubKeyNames();
				List<string> moduleSoftwareKeys = new List<string>();
				foreach(string family in installedModulesKeys) {
					RegistryKey familyKey = localMachine.OpenSubKey(family);
					if(familyKey != null) {
						foreach(string software in familyKey.GetSubKeyNames()) {
							moduleSoftwareKeys.Add(family + "\\" + software);
						}
						familyKey.Close();
					}
				}
				localMachine.Close();
				return moduleSoftwareKeys.ToArray();
			} else {
				return null;
			}
		}

		internal string readModuleDirectory(string a_strModuleKey) {
			RegistryKey localMachine = getRegistryKey(TLocalMachineTrovisRegistryKeys.Modules, false);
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

		internal string readModuleDatabaseName(string a_strModuleKey) {
			RegistryKey localMachine = getRegistryKey(TLocalMachineTrovisRegistryKeys.Modules, false);
			if(localMachine != null) {
				try {
					// A missing module subkey leaves registrySubKey null, so GetValue throws
					// NullReferenceException, which the catch turns into null.
					RegistryKey registrySubKey = localMachine.OpenSubKey(a_strModuleKey);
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

		/// <summary>
		/// Looks up "Family_" plus the language code under the family subkey, e.g. "fra" reads
		/// "Family_fra", then falls back to "Family_eng", and returns null if neither exists.
		/// </summary>
		internal string readTranslatedFamilyName(string a_strFamily, string a_strLanguage) {
			RegistryKey localMachine = getRegistryKey(TLocalMachineTrovisRegistryKeys.Modules, false);
			if(localMachine != null) {
				try {
					RegistryKey familyRegistryKey = localMachine.OpenSubKey(a_strFamily);
					if(familyRegistryKey != null) {
						object translatedFamilyName = familyRegistryKey.GetValue("Family_" + a_strLanguage);
						if(translatedFamilyName != null) {
							return translatedFamilyName.ToString();
						}
						translatedFamilyName = familyRegistryKey.GetValue("Family_eng");
						if(translatedFamilyName != null) {
							return translatedFamilyName.ToString();
						}
						familyRegistryKey.Close();
					}
					localMachine.Close();
				} catch(NullReferenceException) {
					return null;
				}
			}
			return null;
		}
	}
}
