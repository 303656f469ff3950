/*
 * Keeps a user database's medium and tank records in memory and implements the load and save hooks
 * of the data set file base class. Load reads the version from the "_Main" table, maps it to the
 * older or newer layout, and fills the two lists through the matching loader. Save always writes
 * the newer layout, followed by a main table carrying the loaded version. Adding records skips any
 * that compare equal to one already held.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IXRIRIO.Common;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.StandardTrovis5007_TV4.Media;
using IXRIRIO.TurboDataSet;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.StandardTrovis5007_TV4.UserDatabase
{
    public class CUserDatabaseFile : TurboDataSetFileBase<CUserDatabaseFile>
    {
        #region fields

        internal const String MEDIA6_TURBO_DATASET_NAME = "_Media_5006_Data";
        public const String MEDIA7_TURBO_DATASET_NAME = "_Media_5007_Data";

        /// <summary>
        /// Insertion order is kept and equal records are held only once; Save writes the records in
        /// this order.
        /// </summary>
        private List<CUserDatabaseMediumInfo> m_mediaInfo = new();
        private List<CUserDatabaseTankInfo> m_tanksInfo = new();
        /// <summary>
        /// Set at the start of Load and passed unchanged to saveMainTable; it stays null if Load
        /// never ran, in which case Save writes version 2.0.
        /// </summary>
        private Version m_version;
        #endregion fields

        #region properties

        /// <summary>
        /// Returns the live list rather than a copy, so callers see records added later.
        /// </summary>
        public IEnumerable<CUserDatabaseMediumInfo> mediaInfo
        {
            get 
            { 
                return m_mediaInfo; 
            }
        }

        public IEnumerable<CUserDatabaseTankInfo> tanksInfo
        {
            get 
            { 
                return m_tanksInfo; 
            }
        }
        #endregion properties

        #region methods

        protected override void Load(CTurboDataSet a_turboDataSet)
        {
            // The version must be known before the type can be chosen; a null version maps to
            // Unknown and ends in the exception below.
            m_version = determineUserDatabaseVersion(a_turboDataSet);
            EMediaDeviceTypes userDatabaseType = determineUserDatabaseType(m_version);
            if (userDatabaseType == EMediaDeviceTypes.Media6)
            {
                // The loaders are lazy and are enumerated here. A parse failure partway through
                // leaves the rows read so far in the lists.
                addMediaInfo(CUserDatabaseContentLoaderForMedia6.loadMediumInfo(a_turboDataSet));
                addTanksInfo(CUserDatabaseContentLoaderForMedia6.loadTankInfo(a_turboDataSet));
            }
            else if (userDatabaseType == EMediaDeviceTypes.Media7)
            {
                addMediaInfo(CUserDatabaseContentLoaderForMedia7.loadMediumInfo(a_turboDataSet));
                addTanksInfo(CUserDatabaseContentLoaderForMedia7.loadTankInfo(a_turboDataSet));
            }
            else
            {
                throw new NotSupportedException(CMediaResources.languageStrings["LoadingFailedDueToUnknownUserDatabaseType"]);
            }
        }

        protected override void Save(CTurboDataSet a_newTurboDataSet)
        {
            // Always uses the Media7 writer, so a file loaded in the Media6 layout is saved in the
            // newer layout.
            CUserDatabaseContentLoaderForMedia7.saveMediumInfo(a_newTurboDataSet, mediaInfo);
            CUserDatabaseContentLoaderForMedia7.saveTankInfo(a_newTurboDataSet, tanksInfo);
            CUserDatabaseContentLoaderForMedia7.saveMainTable(a_newTurboDataSet, m_version);
        }

        internal static Double convertStringToDouble(String a_stringValue)
        {
            // Commas become dots before an invariant-culture parse, so "3,5" gives 3.5.
            // NumberStyles.Float allows no group separators, so "1.234,5" becomes "1.234.5" and
            // throws FormatException; a null argument throws when Replace is called.
            return Double.Parse(a_stringValue.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Examples: null gives Unknown, 1.0 gives Media6, and 2.0 or 3.1 give Media7.
        /// </summary>
        internal static EMediaDeviceTypes determineUserDatabaseType(Version a_version)
        {
            if (a_version == null)
            {
                return EMediaDeviceTypes.Unknown;
            }

            if (a_version < new Version(CUserDatabaseContentLoaderForMedia7.MEDIA7_DEFAULT_VERSION))
            {
                return EMediaDeviceTypes.Media6;
            }
            return EMediaDeviceTypes.Media7;
        }

        /// <summary>
        /// Determines the version of userDataBase file
        /// </summary>
        /// <param name="a_turboDataSet">TurboDataSet to process</param>
        internal static Version determineUserDatabaseVersion(CTurboDataSet a_turboDataSet)
        {
            // Match MAIN_TABLE__ID_COLUMN_NAME and MAIN_TABLE__VALUE_COLUMN_NAME in the Media7
            // loader, which saveMainTable writes.
            String idColumnName = "ID";
            String valueColumnName = "Value";

            CTurboDataTable mainTable = a_turboDataSet.getTable(CUserDatabaseContentLoaderForMedia7.MAIN_TABLE_NAME);
            // A data set with no "_Main" table skips to the final return, which reports version
            // 1.0 and so selects the Media6 layout.
            if (mainTable != null)
            {
                if(!mainTable.containsColumn(idColumnName))
                {
                    throw new ArgumentException("Could not find Column 'ID' in _Main-table?");
                }
                int idColumnIndex = mainTable.indexOfColumn(idColumnName);

                if (!mainTable.containsColumn(valueColumnName))
                {
                    throw new ArgumentException("Could not find Column 'Value' in _Main-table?");
                }
                int valueColumnIndex = mainTable.indexOfColumn(valueColumnName);

                int supportedDevicesNameRowIndex = mainTable.findRowIndex(idColumnIndex, CUserDatabaseContentLoaderForMedia7.MAIN_TABLE__SUPPORTED_DEVICES_NAME);
                // A main table without a SupportedDevices row, or whose value is not exactly
                // "Media", yields null, which Load turns into an unsupported-type exception.
                if (supportedDevicesNameRowIndex < 0 || mainTable.getItem(valueColumnIndex, supportedDevicesNameRowIndex) != CUserDatabaseContentLoaderForMedia7.SUPPORTED_DEVICE_MEDIA_NAME)
                {
                    return null;
                }

                int devicesVersionNameRowIndex = mainTable.findRowIndex(idColumnIndex, CUserDatabaseContentLoaderForMedia7.MAIN_TABLE__FILE_VERSION_NAME);
                if (devicesVersionNameRowIndex < 0)
                {
                    return null;
                }

                // Version.Parse throws on a malformed value instead of returning null.
                return Version.Parse(mainTable.getItem(valueColumnIndex, devicesVersionNameRowIndex));
            }

            /* We need to return a version older than "2.0". */
            return new Version("1.0");
        }

        public void addMediaInfo(IEnumerable<CUserDatabaseMediumInfo> a_UserDatabaseMediumInfo)
        {
            foreach (CUserDatabaseMediumInfo container in a_UserDatabaseMediumInfo)
            {
                addMediumInfo(container);
            }
        }

        /// <summary>
        /// Compares against every held record with the record class's Equals, so adding n records
        /// costs on the order of n squared comparisons.
        /// </summary>
        public void addMediumInfo(CUserDatabaseMediumInfo a_UserDatabaseMediumInfo)
        {
            if (!m_mediaInfo.Any(mediumInfo => mediumInfo.Equals(a_UserDatabaseMediumInfo)))
            {
                m_mediaInfo.Add(a_UserDatabaseMediumInfo);
            }
        }

        public void addTankInfo(CUserDatabaseTankInfo a_UserDatabaseTankInfo)
        {
            // Same duplicate check as addMediumInfo, applied to tank records with their own
            // Equals.
            if (!m_tanksInfo.Any(tankInfo => tankInfo.Equals(a_UserDatabaseTankInfo)))
            {
                m_tanksInfo.Add(a_UserDatabaseTankInfo);
            }
        }

        public void addTanksInfo(IEnumerable<CUserDatabaseTankInfo> a_UserDatabaseTankInfo)
        {
            foreach (CUserDatabaseTankInfo container in a_UserDatabaseTankInfo)
            {
                addTankInfo(container);
            }
        }

        #endregion methods
    }
}
