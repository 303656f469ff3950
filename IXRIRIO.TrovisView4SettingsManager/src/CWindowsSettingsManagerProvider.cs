/*
 * Resolves TROVIS-VIEW 4 settings by layering several sources. Per-user registry values are
 * checked first, then the family and module data in CFamilyConfig, and, outside nightly builds,
 * the local-machine registry as a last fallback. The two registry wrappers are static, so instance
 * interface methods and static helpers all read and write the same state. Module full keys are
 * split on '\\'; the first part selects the family in CFamilyConfig.families. In nightly builds
 * the machine registry is never consulted, and lookups for an unknown family throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

using IXRIRIO.PureBaseTools;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TrovisView4SettingsManager
{
    enum TLocalMachineTrovisRegistryKeys
    {
        /// <summary>
        /// Numbering starts at 1 here, while TCurrentUserTrovisRegistryKeys starts at 0, so equal
        /// names do not share numeric values across the two enums.
        /// </summary>
        Modules = 1,
    }

    enum TCurrentUserTrovisRegistryKeys
    {
        Settings,
        Modules,
    }

    public class CWindowsSettingsManagerProvider : ITV4SettingsProvider
    {
        /// <summary>
        /// Created once when the type is first used and shared by every instance and static member;
        /// holds the user's overrides.
        /// </summary>
        private static CCurrentUserTrovisRegistry   m_CurrentUserTrovisRegistry = new CCurrentUserTrovisRegistry();
        /// <summary>
        /// Machine-wide registry data, read only as a fallback and skipped entirely in nightly
        /// builds.
        /// </summary>
        private static CLocalMachineTrovisRegistry  m_LocalMachineTrovisRegistry = new CLocalMachineTrovisRegistry();

        public static string languageDefault
        {
            get
            {
                return m_CurrentUserTrovisRegistry.languageDefault;
            }

            set
            {
                m_CurrentUserTrovisRegistry.languageDefault = value;
            }
        }

        public static string lastUsedModule
        {
            get
            {
                return m_CurrentUserTrovisRegistry.lastUsedModule;
            }

            set
            {
                m_CurrentUserTrovisRegistry.lastUsedModule = value;
            }
        }

        /// <summary>
        /// Recomputed from the running process on every read; nothing is cached.
        /// </summary>
        public static string trovisViewInstallPath
        {
            get
            {
                return getTrovisViewInstallPath();
            }
        }

        public static string trovisViewLocalFilesPath
        {
            get
            {
                // Rooted in the current user's local application data folder, so each Windows user
                // gets a separate folder.
                string strPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"IXRIRIO AG\" + "TROVIS-VIEW 4");
                // Nightly builds get their own local folder, e.g. "...\IXRIRIO AG\TROVIS-VIEW 4
                // Nightly", so their data stays apart from the release data.
                if (BetaVersionAttribute.isNightlyBuildAppDomain()) strPath += " Nightly";
                return strPath;
            }
        }

        public static string[] installedModulesKeys
        {
            get
            {
                return getInstalledModulesFullKeysInternal();
            }
        }

        public static string[] installedFamilies
        {
            get
            {
                return getInstalledFamilies();
            }
        }

        /// <summary>
        /// Pure delegation; the add-on list comes from the application configuration, not from
        /// either registry.
        /// </summary>
        public IList<CAddOnDesc> getInstalledAddOns( string a_strModuleFullKey )
        {
            return CApplicationConfig.getInstalledAddOns( a_strModuleFullKey );
        }

        #region ITV4SettingsProvider Members

        public static bool isFamilyConfigInLocalPath( string a_strModuleFullKey )
        {
            // Unlike getModuleDirectory, there is no ContainsKey check, so the family named before
            // the first '\\' must already exist in CFamilyConfig.families.
            return CFamilyConfig.families[ a_strModuleFullKey.Split( '\\' )[ 0 ] ].usesLocalPathConfig;
        }

        public static bool isModuleConfigInLocalPath( string a_strModuleFullKey )
        {
            string[] strModuleFullKeyParts = a_strModuleFullKey.Split( '\\' );
            // The modules collection is indexed by the whole full key, not by the part after the
            // separator.
            CModuleConfig moduleConfig = CFamilyConfig.families[ strModuleFullKeyParts[ 0 ] ].modules[ a_strModuleFullKey ];
            
            return moduleConfig.usesLocalPathConfig;
        }

        private static string getTrovisViewInstallPath()
        {
            // Starts from the folder of the process's main executable.
            string strInstallPath = Path.GetDirectoryName( Process.GetCurrentProcess().MainModule.FileName );
            // Under Mono the process is the runtime itself; the program lies in the application's
            // base folder.
            if( Type.GetType( "Mono.Runtime" ) != null )
            {
                strInstallPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd( Path.DirectorySeparatorChar );
            }

            // The search is case-insensitive through ToLowerInvariant, so "\Bin\Debug" also
            // matches. For example, "C:\src\TV4\bin\Debug\x86" is cut back to "C:\src\TV4".
            int nIndex = strInstallPath.ToLowerInvariant().IndexOf( @"\bin\debug" );
            
            // A match at index 0 is not stripped, because the test is greater than zero.
            if( nIndex > 0 )
            {
                strInstallPath = strInstallPath.Substring( 0, nIndex );
            }

            // Runs after the debug check on the possibly shortened path, so at most one suffix of
            // each kind is removed.
            nIndex = strInstallPath.ToLowerInvariant().IndexOf( @"\bin\release" );
            
            if( nIndex > 0 )
            {
                strInstallPath = strInstallPath.Substring( 0, nIndex );
            }

            return strInstallPath;
        }

        public string[] getInstalledModulesFullKeys()
        {
            return getInstalledModulesFullKeysInternal();
        }

        private static string[] getInstalledModulesFullKeysInternal()
        {
            // Starts from an empty sequence so that Concat can be chained lazily; nothing is
            // enumerated until ToArray.
            IEnumerable<string> strInstalledModulesKeys = new string[ 0 ];

            foreach( CFamilyConfig familyConfig in CFamilyConfig.families.Values )
            {
                strInstalledModulesKeys = strInstalledModulesKeys.Concat( familyConfig.moduleFullKeys );
            }

            // Configuration keys are returned as they are, without Distinct, so a key listed by
            // two families would appear twice.
            if( BetaVersionAttribute.isNightlyBuildAppDomain() || m_LocalMachineTrovisRegistry.installedModulesKeys == null )
            {
                return strInstalledModulesKeys.ToArray();
            }
            else
            {
                // Configuration keys come first. Distinct keeps the first occurrence, so registry
                // keys only add entries that are not already present.
                return strInstalledModulesKeys.Concat( m_LocalMachineTrovisRegistry.installedModulesKeys ).Distinct().ToArray();
            }
        }

        private static string[] getInstalledFamilies()
        {
            if( BetaVersionAttribute.isNightlyBuildAppDomain() || m_LocalMachineTrovisRegistry.installedFamilies == null )
            {
                return CFamilyConfig.families.Keys.ToArray();
            }
            else
            {
                // Here the registry families come first and configuration families are appended,
                // the reverse of the module-key order above.
                return m_LocalMachineTrovisRegistry.installedFamilies.Concat( CFamilyConfig.families.Keys ).Distinct().ToArray();
            }
        }

        public static void setUserLevelPassword( string a_strModuleFullKey, int a_nUserLevel, string a_strPassword )
        {
            m_CurrentUserTrovisRegistry.writeUserLevelPassword( a_strModuleFullKey, a_nUserLevel, a_strPassword );
        }

        public static string getUserLevelPassword( string a_strModuleFullKey, int a_nUserLevel )
        {
            // Only null counts as "no override"; an empty string stored for the user is returned
            // as the password.
            string strPassword = m_CurrentUserTrovisRegistry.readUserLevelPassword( a_strModuleFullKey, a_nUserLevel );

            if( strPassword != null )
            {
                return strPassword;
            }

            return CFamilyConfig.families[ a_strModuleFullKey.Split( '\\' )[ 0 ] ].modules[ a_strModuleFullKey ].getUserLevelPassword( a_nUserLevel );
        }

        public string getModuleDirectory( string a_strModuleFullKey, bool a_bSearchCurrentUserAlso )
        {
            // The user registry is consulted only on request; an empty or missing value falls
            // through to the shared configuration.
            if( a_bSearchCurrentUserAlso )
            {
                string strModuleDirectory = m_CurrentUserTrovisRegistry.readModuleDirectory( a_strModuleFullKey );

                if( !string.IsNullOrEmpty( strModuleDirectory ) )
                {
                    return strModuleDirectory;
                }
            }

            string strFamily = a_strModuleFullKey.Split( '\\' )[ 0 ];

            if( CFamilyConfig.families.ContainsKey( strFamily ) )
            {
                // Only the part after the first separator is passed on. For "FamA\Mod1", family
                // "FamA" receives "Mod1".
                return CFamilyConfig.families[ strFamily ].getDirectory( a_strModuleFullKey.Split( '\\' )[ 1 ] );
            }

            if( !BetaVersionAttribute.isNightlyBuildAppDomain() )
            {
                return m_LocalMachineTrovisRegistry.readModuleDirectory( a_strModuleFullKey );
            }

            // Reached only in nightly builds when the family is unknown, because the machine
            // registry is not used there.
            throw new NotSupportedException();
        }

        public string getModuleDatabaseName( string a_strModuleFullKey )
        {
            // Unlike getModuleDirectory, the user override is always checked; empty counts as
            // missing.
            string strModuleDatabaseName = m_CurrentUserTrovisRegistry.readModuleDatabaseName( a_strModuleFullKey );

            if( !string.IsNullOrEmpty( strModuleDatabaseName ) )
            {
                return strModuleDatabaseName;
            }

            string strFamily = a_strModuleFullKey.Split( '\\' )[ 0 ];

            if( CFamilyConfig.families.ContainsKey( strFamily ) )
            {
                return CFamilyConfig.families[ strFamily ].getDatabaseName( a_strModuleFullKey.Split( '\\' )[ 1 ] );
            }

            if(!BetaVersionAttribute.isNightlyBuildAppDomain())
            {
                return m_LocalMachineTrovisRegistry.readModuleDatabaseName( a_strModuleFullKey );
            }

            throw new NotSupportedException();
        }

        public static string getTranslatedFamilyName( string a_strFamily, string a_strLanguage )
        {
            if( CFamilyConfig.families.ContainsKey( a_strFamily ) )
            {
                // Known families answer from configuration; the machine registry is only a
                // fallback for families missing there.
                return CFamilyConfig.families[ a_strFamily ].getTranslatedFamilyName( a_strLanguage );
            }

            if( !BetaVersionAttribute.isNightlyBuildAppDomain() )
            {
                return m_LocalMachineTrovisRegistry.readTranslatedFamilyName( a_strFamily, a_strLanguage );
            }

            throw new NotSupportedException();
        }

        public static string getFilenameFormatString( string a_strModuleFullKey, string a_strVersion )
        {
            string strFilenameFormatString = m_CurrentUserTrovisRegistry.readFilenameFormatString( a_strModuleFullKey, a_strVersion );

            // Only null falls through, so an empty user value overrides the module's configured
            // format.
            if( strFilenameFormatString != null )
            {
                return strFilenameFormatString;
            }

            // No fallback to the machine registry here; the family and module must exist in
            // configuration.
            return CFamilyConfig.families[ a_strModuleFullKey.Split( '\\' )[ 0 ] ].modules[ a_strModuleFullKey ].getFilenameFormatString( a_strVersion );
        }

        public static void setFilenameFormatString( string a_strModuleFullKey, string a_strVersion, string a_strFilenameFormat )
        {
            m_CurrentUserTrovisRegistry.writeFilenameFormatString( a_strModuleFullKey, a_strVersion, a_strFilenameFormat );
        }

        public static bool isFilenameFormatEnabled( string a_strModuleFullKey )
        {
            // A null nullable means the user has never set the flag, so the module's configured
            // default is used; any stored true or false wins.
            bool? bIsFilenameFormatEnabled = m_CurrentUserTrovisRegistry.readFilenameFormatEnabled( a_strModuleFullKey );

            if( bIsFilenameFormatEnabled == null )
            {
                return CFamilyConfig.families[ a_strModuleFullKey.Split( '\\' )[ 0 ] ].modules[ a_strModuleFullKey ].isFilenameFormatEnabled;
            }

            return ( bool )bIsFilenameFormatEnabled;
        }

        public static void setFilenameFormatEnabled( string a_strModuleFullKey, bool a_bEnabled )
        {
            // Writes only the per-user value, which isFilenameFormatEnabled then prefers over the
            // configuration default.
            m_CurrentUserTrovisRegistry.writeFilenameFormatEnabled( a_strModuleFullKey, a_bEnabled );
        }

        #endregion
    }
}
