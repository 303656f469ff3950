/*
 * Reads a module's version and language XML files through CSettingsManager, which forwards every
 * path and name lookup to a replaceable ITV4SettingsProvider. The CVersionXMLParser constructor
 * resolves the files, then fills the translated module name, the mismatch-loading flag and
 * message, and one CVersionInfo per version row. Text whose value starts with "$" is an ID looked
 * up in the language table's "ID" column, with the translated text taken from its "Name" column.
 * CSimpleTV4SettingsProvider is a fixed provider that returns the keys it was given, uses each key
 * as the database name and reports no add-ons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TrovisView4SettingsManager
{
    /// <summary>
    /// This class provides the version info
    /// </summary>
    public class CVersionXMLParser
    {
        public bool loadFileWithMissmatchVersion { get; private set; }
        public string loadFileMissmatchVersionMessage { get; private set; }
        public bool languageSupported { get; private set; }
        public string translatedModuleName { get; private set; }
        public IList<CVersionInfo> versionInfos { get; private set; }

        /// <summary>
        /// Both files sit in the module directory, with names built from the database name, e.g.
        /// "Mod_version.xml" and "Mod_deu.xml" for database "Mod" and language "deu"; when the
        /// language file is missing, "Mod_eng.xml" is read instead and languageSupported is false.
        /// </summary>
        public CVersionXMLParser(string a_strModuleFullKey, string a_strLanguage)
        {
            string strVersionFilePath = Path.Combine(CSettingsManager.getModuleDirectory(a_strModuleFullKey, true), CSettingsManager.getModuleDatabaseName(a_strModuleFullKey) + "_version.xml");
            string strLanguageFilePath = Path.Combine(CSettingsManager.getModuleDirectory(a_strModuleFullKey, true), CSettingsManager.getModuleDatabaseName(a_strModuleFullKey) + "_" + a_strLanguage + ".xml");

            var language = new CTurboDataSet(); var version = new CTurboDataSet();
            language.readXml(strVersionFilePath);
            if (File.Exists(strLanguageFilePath))
            {
                this.languageSupported = true;
                version.readXml(strLanguageFilePath);
            }
            else
            {
                this.languageSupported = false;
                string strEnglishVersionFilePath = Path.Combine(CSettingsManager.getModuleDirectory(a_strModuleFullKey, true), CSettingsManager.getModuleDatabaseName(a_strModuleFullKey) + "_eng.xml");
                version.readXml(strEnglishVersionFilePath);
            }
            // _STATIC and _VERSION come from the _version.xml data, held in the dataset named
            // language, while _LANGUAGE comes from the translation file, held in the dataset named
            // version.
            var tbStatic = language.getTable("_STATIC"); var tbVersion = language.getTable("_VERSION"); var tbLanguage = version.getTable("_LANGUAGE");

            this.translatedModuleName = getDeviceName(tbStatic, tbLanguage);
            this.loadFileWithMissmatchVersion = getLoadFileWithMissmatchVersion(tbStatic);
            this.loadFileMissmatchVersionMessage = getLoadFileWithMissmatchVersionMessage(tbStatic, tbLanguage);
            this.versionInfos = getVersionInfos(tbVersion, tbLanguage);
        }

        /// <summary>
        /// A missing LOAD_FILE_WITH_MISSMATCH_VERSION row defaults to true; otherwise the flag is
        /// parsed from that row's "Name" column.
        /// </summary>
        private bool getLoadFileWithMissmatchVersion(CTurboDataTable a_StaticTable)
        {
            int rowIndex = a_StaticTable.findRowIndex("Type", "LOAD_FILE_WITH_MISSMATCH_VERSION");

            if (rowIndex < 0) return true;
            
            return bool.Parse(a_StaticTable.getItem("Name", rowIndex));
        }

        /// <summary>
        /// Returns an empty string without the row; a "$"-prefixed value such as "$MSG1" is
        /// replaced by the _LANGUAGE "Name" whose ID is "MSG1".
        /// </summary>
        private string getLoadFileWithMissmatchVersionMessage(CTurboDataTable a_StaticTable, CTurboDataTable a_LanguageTable)
        {
            int rowIndex = a_StaticTable.findRowIndex("Type", "LOAD_FILE_WITH_MISSMATCH_VERSION_MESSAGE");
            if (rowIndex < 0) return String.Empty;
            string result = a_StaticTable.getItem("Name", rowIndex);
            if (result.StartsWith("$"))
            {
                result = result.Remove(0, 1);
                rowIndex = a_LanguageTable.findRowIndex("ID", result);
                result = a_LanguageTable.getItem("Name", rowIndex);
                return result;
            }
            return result;
        }

        /// <summary>
        /// Unlike the version names below, this lookup has no fallback when the NAME row or the
        /// referenced language ID is not found.
        /// </summary>
        private string getDeviceName(CTurboDataTable a_StaticTable, CTurboDataTable a_LanguageTable)
        {
            int nameIndex = a_StaticTable.findRowIndex("Type", "NAME");
            string result = a_StaticTable.getItem("Name", nameIndex);
            if (result.StartsWith("$"))
            {
                result = result.Remove(0, 1);
                nameIndex = a_LanguageTable.findRowIndex("ID", result);
                result = a_LanguageTable.getItem("Name", nameIndex);
                return result;
            }
            return result;
        }

        private List<CVersionInfo> getVersionInfos(CTurboDataTable a_VersionTable, CTurboDataTable a_LanguageTable)
        {
            var list = new List<CVersionInfo>();
            for (int i = 0, count = a_VersionTable.rowCount; i < count; ++i)
            {
                int version = 0;
                CMathHelper.tryParseInt(a_VersionTable.getItem("VER", i), out version);
                var translatedVersionName = a_VersionTable.getItem("Name", i);
                // An ID that is not in the language table keeps its "$" prefix, so "$V2" stays
                // "$V2" rather than losing its marker.
                if (translatedVersionName.StartsWith("$"))
                {
                    translatedVersionName = translatedVersionName.Remove(0, 1);
                    int index = a_LanguageTable.findRowIndex("ID", translatedVersionName);
                    if (index >= 0)
                    {
                        translatedVersionName = a_LanguageTable.getItem("Name", index);
                    }
                    else
                    {
                        translatedVersionName = "$" + translatedVersionName;
                    }
                }
                // Range must contain "..": "100 .. 199" gives minRange 100 and maxRange 199, each
                // trimmed and parsed with int.Parse.
                string range = a_VersionTable.getItem("Range", i);
                string minRange = range.Substring(0, range.IndexOf("..")).Trim();
                string maxRange = range.Substring(range.IndexOf("..") + 2).Trim();
                bool isReleased = true;
                // Without a "Released" column every version counts as released; with it, only the
                // text "false" in any letter case marks a version unreleased.
                if (a_VersionTable.containsColumn("Released")) isReleased = a_VersionTable.getItem("Released", i).ToLower() != "false";
                // Unreleased names get " (Not Released)" appended, except in a nightly-build app
                // domain, where nothing is appended.
                string notReleasedNote = " (Not Released)"; if (BetaVersionAttribute.isNightlyBuildAppDomain()) notReleasedNote = "";
                list.Add(new CVersionInfo() { translatedVersionName = translatedVersionName + (isReleased ? "" : notReleasedNote), version = version, minRange = int.Parse(minRange), maxRange = int.Parse(maxRange), isReleased = isReleased });
            }
            return list;
        }
    }

    /// <summary>
    /// This class provides the needed version info
    /// </summary>
    public class CVersionInfo
    {
        public string translatedVersionName { get; set; }
        public int version { get; set; }
        public int minRange { get; set; }
        public int maxRange { get; set; }
        public bool isReleased { get; set; }
    }

    /// <summary>
    /// Holds a fixed list of module keys; an empty directory makes Path.Combine return just the
    /// file name, so the version files are resolved relative to the current working directory.
    /// </summary>
    public class CSimpleTV4SettingsProvider : ITV4SettingsProvider
    {
        string[] m_strFullModuleKeys;

        public CSimpleTV4SettingsProvider(string[] a_strModuleFullKeys)
        {
            m_strFullModuleKeys = a_strModuleFullKeys;
        }

        public IList<CAddOnDesc> getInstalledAddOns(string a_strModuleFullKey)
        {
            return new CAddOnDesc[] { };
        }

        public string[] getInstalledModulesFullKeys()
        {
            return m_strFullModuleKeys;
        }

        public string getModuleDatabaseName(string a_strModuleFullKey)
        {
            return a_strModuleFullKey;
        }

        public string getModuleDirectory(string a_strModuleFullKey, bool a_bSearchCurrentUserAlso)
        {
            return "";
        }
    }

    /// <summary>
    /// Interface for a settings provider for trovis-view modules
    /// </summary>
    public interface ITV4SettingsProvider
    {
        string[] getInstalledModulesFullKeys();

        IList<CAddOnDesc> getInstalledAddOns(string a_strModuleFullKey);

        // a_bSearchCurrentUserAlso is only relevant if a provider implementation has the concept of user-local and global installtions
        string getModuleDirectory(string a_strModuleFullKey, bool a_bSearchCurrentUserAlso);

        /// <summary>
        /// this might differ from full key, when different modules share the same database
        /// </summary>
        string getModuleDatabaseName(string a_strModuleFullKey);
    }

    /// <summary>
    /// This class provides functions for handling trovis-view settings
    /// </summary>
    public class CSettingsManager
    {
        /// <summary>
        /// Settings come from the installed configuration files and the registry unless another
        /// provider is set.
        /// </summary>
        public static ITV4SettingsProvider provider { get; set; } = new CWindowsSettingsManagerProvider();

        /// <summary>
        /// List of installed modules
        /// </summary>
        public static string[] installedModulesKeys { get { return provider.getInstalledModulesFullKeys(); } }

        /// <summary>
        /// Like every member of this class, this only forwards to the current provider, so
        /// replacing provider changes where all module data comes from.
        /// </summary>
        public static IList<CAddOnDesc> getInstalledAddOns(String a_strModuleFullKey)
        {
            return provider.getInstalledAddOns(a_strModuleFullKey);
        }


        public static String getModuleDirectory(String a_strModuleFullKey, bool a_bSearchCurrentUserAlso)
        {
            return provider.getModuleDirectory(a_strModuleFullKey, a_bSearchCurrentUserAlso);
        }

        public static String getModuleDatabaseName(String a_strModuleFullKey)
        {
            return provider.getModuleDatabaseName(a_strModuleFullKey);
        }
    }
}
