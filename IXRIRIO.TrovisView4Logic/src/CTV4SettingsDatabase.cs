/*
 * Settings database that, once initialized, listens to the version table and calls
 * applyValuesToCurrentVersion on each version change.
 */
using System;
using IXRIRIO.TrovisLogic.Database;

namespace IXRIRIO.TrovisView4Logic
{
    class CTV4SettingsDatabase : CSettingsDatabase
    {
        public CTV4SettingsDatabase(string a_strDBFileName, CTV4BaseDatabase a_Database) : base(a_strDBFileName, a_Database)
        {
        }

        /// <summary>
        /// Subscribes only after base initialization; database.versionTableInternal must be a
        /// CTV4VersionTable or the cast throws.
        /// </summary>
        protected override void onInitialized()
        {
            base.onInitialized();

            ((CTV4VersionTable) database.versionTableInternal).versionChangedEvent += CTV4SettingsDatabase_versionChangedEvent;
        }

        private void CTV4SettingsDatabase_versionChangedEvent(object sender, EventArgs e)
        {
            applyValuesToCurrentVersion();
        }
    }
}
