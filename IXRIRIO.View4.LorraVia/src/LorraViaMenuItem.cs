/*
 * Puts an entry under the host's device menu that opens the standalone export window when clicked.
 * The entry's header is translated again whenever the database language changes. Because
 * OpenAddOnWindow is called without arguments, this path never starts an automatic export.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.LorraVia.Resources;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.View4.LorraVia
{
    internal class LorraViaMenuItem : LorraViaItem, IAddOnMenuItem
    {
        private MenuItem m_menuItem;

        public LorraViaMenuItem(IBaseDatabase a_baseDatabase) : base(a_baseDatabase)
        {
            m_menuItem = new MenuItem
            {
                Header = LorraViaResources.LanguageManager.getString("AddOnTitle"),
                Icon = new Image { Height = 16, Source = LorraViaResources.ExportDataIcon },
                Name = "m_ctrlRenvirexExportMenuItem2"
            };

            m_menuItem.Click += (sender, e) => OpenAddOnWindow();
        }

        /// <summary>
        /// The base class retranslates the export view first, and then the header is refreshed.
        /// </summary>
        internal override void OnLanguageChanged()
        {
            base.OnLanguageChanged();

            m_menuItem.Header = LorraViaResources.LanguageManager.getString("AddOnTitle");
        }

        public string parentMenuItemName => "m_ctrlDeviceMenuItem";

        public string nextName => null;

        public int nextOffset => 0;

        public int order => 5001;

        public object menuItem => m_menuItem;
    }
}
