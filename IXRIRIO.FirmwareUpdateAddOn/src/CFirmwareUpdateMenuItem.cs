using System.IO;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CommonWPFControls.Wizard;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.FirmwareUpdateAddOn
{
    /// <summary>
    /// Device menu entry below the separator. It opens the update wizard, which starts with the
    /// page that reads the device's firmware and offers the updates of the module's
    /// FirmwareUpdates.xml; it is enabled only for a module that has that file.
    /// </summary>
    class CFirmwareUpdateMenuItem : IAddOnMenuItem
    {
        private CWPFLanguageResourceManager m_rm;
        private IBaseDatabase m_database;
        private MenuItem m_ctrlMenuItem = new MenuItem() { Name = "m_ctrlFirmwareUpdateMenuItem", Header = "Firmware update..." };

        public CFirmwareUpdateMenuItem(CWPFLanguageResourceManager a_rm)
        {
            m_rm = a_rm;
            m_rm.translateControl(m_ctrlMenuItem);
            m_ctrlMenuItem.Click += m_ctrlMenuItem_Click;
            // the menu is built before a module is open, so the file is looked for when it shows
            m_ctrlMenuItem.IsVisibleChanged += (s, e) => m_ctrlMenuItem.IsEnabled = File.Exists(getFirmwareUpdatesFileName());
        }

        internal void setDatabase(IBaseDatabase a_database)
        {
            m_database = a_database;
        }

        private string getFirmwareUpdatesFileName()
        {
            string strModuleDirectory = m_database == null ? null : m_database.getAdditionalValue("ModuleDirectory") as string;
            return string.IsNullOrEmpty(strModuleDirectory) ? string.Empty : Path.Combine(strModuleDirectory, "FirmwareUpdates.xml");
        }

        private void m_ctrlMenuItem_Click(object sender, RoutedEventArgs e)
        {
            CWizardControl wizardControl = new CWizardControl();
            Window wizardWindow = new Window()
            {
                Name = "m_ctrlFirmwareUpdateWindow",
                Content = wizardControl,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Width = 600,
                Height = 450
            };
            m_rm.translateControl(wizardWindow);
            wizardControl.finishedEvent += (s, a) => wizardWindow.Close();
            wizardControl.cancelEvent += (s, a) => wizardWindow.Close();
            wizardControl.currentPage = new CNormalUpdatePage(m_rm, m_database);
            wizardWindow.ShowDialog();
        }

        public string parentMenuItemName
        {
            get { return "m_ctrlDeviceMenuItem"; }
        }

        public string nextName
        {
            get { return null; }
        }

        public int nextOffset
        {
            get { return 0; }
        }

        public int order
        {
            // Paired with the separator's 4000 under the same parent menu item.
            get { return 4001; }
        }

        public object menuItem
        {
            get { return m_ctrlMenuItem; }
        }
    }
}
