/*
 * Loads application-wide settings once, in the static constructor, from View4Config.xml in the
 * install folder. processView4Config turns rows of the _View4Config table into the read-only flags
 * below, and the same data set supplies the application-level add-on list. getInstalledAddOns then
 * layers family and module add-ons from CFamilyConfig on top of those to give the effective
 * add-ons for one module. Because loading runs in a static constructor, the first access to any
 * member triggers it, and a failure there surfaces as a TypeInitializationException.
 */
using IXRIRIO.PureBaseTools;
using IXRIRIO.TurboDataSet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IXRIRIO.TrovisView4SettingsManager {
	public static class CApplicationConfig {
		static CApplicationConfig() {
			CTurboDataSet turboDataSet = new CTurboDataSet();
			// Defaults apply whenever the config omits a setting or has no usable _View4Config
			// table.
			noMaximize = false;
			isAlphaFamily = false;
			debug = false;
			hideBETAinInfoBar = false;
			stopOnlineModeOnError = false;
			string applicationConfigPath = Path.Combine(CWindowsSettingsManagerProvider.trovisViewInstallPath, "View4Config.xml");
			if(File.Exists(applicationConfigPath)) {
				turboDataSet.readXml(applicationConfigPath);
				processView4Config(turboDataSet);
				applicationAddOns = CAddOnDesc.loadAddOnConfigs(turboDataSet);
			} else {
				throw new Exception("Missing View4Config.xml. Path:" + applicationConfigPath);
			}
		}

		private static void processView4Config(CTurboDataSet a_ds) {
			IXRIRIO.TurboDataSet.CTurboDataTable table = a_ds.getTable("_View4Config");
			if(table != null && table.containsColumn("ID") && table.containsColumn("Value")) {
				for(int row = 0;row < table.rowCount;row++) {
					// IDs are matched after lower-casing and trimming, so " NoMaximize " hits the
					// nomaximize case, but values are only lower-cased, so "true " with a trailing
					// space reads as false. Unknown IDs are ignored.
					string id = table.getItem("ID", row).ToLowerInvariant().Trim();
					switch(id) {
						case "family":
							family = table.getItem("Value", row);
							if(family.ToLowerInvariant() == "alpha") {
								isAlphaFamily = true;
							}
							if(family.ToLowerInvariant() == "xxxx") {
								isXXXXFamily = true;
							}
							break;
						case "debug":
							debug = table.getItem("Value", row).ToLowerInvariant() == "true";
							break;
						case "hidebetaininfobar":
							hideBETAinInfoBar = table.getItem("Value", row).ToLowerInvariant() == "true";
							break;
						case "nomaximize":
							noMaximize = table.getItem("Value", row).ToLowerInvariant() == "true";
							break;
						case "stoponlinemodeonerror":
							stopOnlineModeOnError = table.getItem("Value", row).ToLowerInvariant() == "true";
							break;
					}
				}
			}
			// Nightly-build app domains always hide the beta marker, overriding whatever the
			// config set.
			if(BetaVersionAttribute.isNightlyBuildAppDomain()) {
				hideBETAinInfoBar = true;
			}
		}

		internal static IEnumerable<CAddOnDesc> applicationAddOns { get; private set; }

		/// <summary>
		/// Merges add-ons by name in the order application, family, then module. A later entry
		/// overrides only the fields it sets (non-null, or isDisabled with a value) on the earlier
		/// entry of the same name. A full key like "Fam\Mod" selects family "Fam" and module entry
		/// "Fam\Mod". Duplicate names among the application add-ons make Dictionary.Add throw.
		/// </summary>
		internal static IList<CAddOnDesc> getInstalledAddOns(string a_strModuleFullKey) {
			Dictionary<string, CAddOnDesc> combinedAddOns = new Dictionary<string, CAddOnDesc>();
			foreach(CAddOnDesc addOn in applicationAddOns) {
				combinedAddOns.Add(addOn.name, addOn);
			}
			IEnumerable<CAddOnDesc> familyAndModuleAddOns = CFamilyConfig.families[a_strModuleFullKey.Split('\\')[0]].familyAddOns.Concat(CFamilyConfig.families[a_strModuleFullKey.Split('\\')[0]].modules[a_strModuleFullKey].moduleAddOns);
			foreach(CAddOnDesc addOn in familyAndModuleAddOns) {
				if(combinedAddOns.ContainsKey(addOn.name)) {
					if(addOn.assembly != null) {
						combinedAddOns[addOn.name].assembly = addOn.assembly;
					}
					if(addOn.type != null) {
						combinedAddOns[addOn.name].type = addOn.type;
					}
					if(addOn.versionFilter != null) {
						combinedAddOns[addOn.name].versionFilter = addOn.versionFilter;
					}
					if(addOn.userLevelFilter != null) {
						combinedAddOns[addOn.name].userLevelFilter = addOn.userLevelFilter;
					}
					if(addOn.isDisabled.HasValue) {
						combinedAddOns[addOn.name].isDisabled = addOn.isDisabled;
					}
					if(addOn.otherSettings != null) {
						// In otherSettings a null value deletes an inherited key, and any other
						// value replaces or adds it.
						foreach(KeyValuePair<string, string> otherKeyValuePair in addOn.otherSettings) {
							if(combinedAddOns[addOn.name].otherSettings.ContainsKey(otherKeyValuePair.Key)) {
								if(otherKeyValuePair.Value == null) {
									combinedAddOns[addOn.name].otherSettings.Remove(otherKeyValuePair.Key);
								} else {
									combinedAddOns[addOn.name].otherSettings[otherKeyValuePair.Key] = otherKeyValuePair.Value;
								}
							} else {
								combinedAddOns[addOn.name].otherSettings.Add(otherKeyValuePair.Key, otherKeyValuePair.Value);
							}
						}
					}
				} else {
					combinedAddOns.Add(addOn.name, addOn);
				}
			}
			// An add-on is dropped only when isDisabled is explicitly true; null counts as
			// enabled.
			return combinedAddOns.Values.Where(addOn => addOn.isDisabled != true).ToList();
		}

		public static string family { get; private set; }
		public static bool debug { get; private set; }
		public static bool hideBETAinInfoBar { get; private set; }
		public static bool isAlphaFamily { get; private set; }
		public static bool isXXXXFamily { get; private set; }
		public static bool noMaximize { get; private set; }
		public static bool stopOnlineModeOnError { get; private set; }
	}
}
