/*
 * Builds add-on descriptions from a CTurboDataSet, where table "_AddOns" lists the add-on names
 * and each name points to its own table of Name/Value rows. loadAddOnConfigs walks the names and
 * hands each matching table to loadAddOnConfig, which copies known keys into typed properties and
 * keeps every other key in otherSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TrovisView4SettingsManager
{
    public class CAddOnDesc
    {
        public string name { get; set; }
        public string assembly { get; set; }
        public string type { get; set; }
        public string versionFilter { get; set; }
        public string userLevelFilter { get; set; }
        public bool? isDisabled { get; set; }

        public Dictionary<string, string> otherSettings { get; } = new Dictionary<string, string>();

        /// <summary>
        /// The query is deferred, so each add-on table is only read when the result is enumerated,
        /// and again on every further enumeration; a data set without an "_AddOns" table yields an
        /// empty sequence.
        /// </summary>
        public static IEnumerable<CAddOnDesc> loadAddOnConfigs(CTurboDataSet a_ds)
        {
            var list_AddOns = a_ds.getTable("_AddOns");
            if (list_AddOns == null) return new CAddOnDesc[] { };
            return from row in list_AddOns.rows
                   select loadAddOnConfig(row["Name"], a_ds.getTable(row["Name"]));
        }

        static CAddOnDesc loadAddOnConfig(string a_strAddOnName, CTurboDataTable a_AddOnTable)
        {
            var addOnDesc = new CAddOnDesc() { name = a_strAddOnName };

            // For a key that appears twice, a known key keeps its last value, while a repeated
            // unknown key makes Dictionary.Add throw; "Disabled" must parse as true or false or
            // bool.Parse throws.
            foreach (var row in a_AddOnTable.rows) switch (row["Name"])
                {
                    case "Assembly":
                        addOnDesc.assembly = row["Value"]; break;
                    case "Type":
                        addOnDesc.type = row["Value"]; break;
                    case "UserLevelFilter":
                        addOnDesc.userLevelFilter = row["Value"]; break;
                    case "VersionFilter":
                        addOnDesc.versionFilter = row["Value"]; break;
                    case "Disabled":
                        addOnDesc.isDisabled = bool.Parse(row["Value"]); break;
                    default:
                        addOnDesc.otherSettings.Add(row["Name"], row["Value"]); break;
                }

            return addOnDesc;

        }
    }

}
