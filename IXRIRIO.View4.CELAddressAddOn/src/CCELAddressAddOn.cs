/*
 * Provides the address column to the host and fills it from a per-version XML file in the module
 * directory. setDatabase must run first: it stores the path, database and remote control and
 * subscribes to version changes. loadFile runs when all add-ons have started and again on each
 * version change. It reads the "_TREE" table into an id-to-address dictionary, hands it to the
 * column and registers it with a search command.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TurboDataSet;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4.CELAddressAddOn
{
    public class CCELAddressAddOn : ITV4AddOn
    {
        #region Private member
        private string m_strPath = null;
        private IBaseDatabase m_database = null;
        private IApplicationRemoteControl m_appRemote = null;
        /// <summary>
        /// Single column instance; each read of addOnListViewColumns wraps it in a new one-element
        /// array.
        /// </summary>
        private CAddressListViewColumn m_addressColumn = new CAddressListViewColumn();

        #endregion
        #region Properties
        public IList<IAddOnListViewColumn> addOnListViewColumns
        {
            get
            {
                return new IAddOnListViewColumn[] { m_addressColumn };
            }
        }

        public IList<IAddOnMenuItem> addOnMenuItems
        {
            get { return null; }
        }

        public IList<IAddOnToolBarItem> addOnToolBarItems
        {
            get { return null; }
        }

        public IList<IAddOnWindow> addOnWindows
        {
            get { return null; }
        }

        #endregion
        #region Functions

        public void setDatabase(IBaseDatabase a_database)
        {
            m_strPath = a_database.getAdditionalValue("ModuleDirectory").ToString();
            m_database = a_database;
            m_appRemote = (IApplicationRemoteControl)a_database.getAdditionalValue("ApplicationRemoteControl");
            // Each call adds another handler, so every version change reloads the file.
            m_appRemote.versionChangedEvent += (x, y) => { loadFile(); };

        }

        private void loadFile()
        {
            CTurboDataSet tableSet = new CTurboDataSet();
            // For version 3 this is "TreeAddresses_3.xml" inside the module directory.
            string strFileName = System.IO.Path.Combine(m_strPath, "TreeAddresses_" + m_database.versionTable.currentVersionNr.ToString() + ".xml");

            if (!System.IO.File.Exists(strFileName))
            {
                // No file clears the dictionary, which hides the column and skips search
                // registration.
                m_addressColumn.treeDict = null;
                return;
            }
            tableSet.readXml(strFileName);

            CTurboDataTable treeTable = tableSet.getTable("_TREE");
            Dictionary<int, string> treeDict = new Dictionary<int, string>();
            for (int i = 0; i < treeTable.getRowCount(); i++)
            {
                // IDs are parsed as hexadecimal, e.g. "1A" becomes 26; a repeated ID makes
                // Dictionary.Add throw before the column is updated.
                treeDict.Add(Convert.ToInt32(treeTable.getItem("ID", i),16), treeTable.getItem("Address", i));
            }
            // The property setter refreshes the column; the same dictionary is then passed to the
            // search command.
            m_addressColumn.treeDict = treeDict;

            ((IKernelControlManagerBase)m_appRemote).executeCommand("SearchAddOn.RegisterSearchDict", new object[] { treeDict });
        }

        public void setOtherSettings(Dictionary<string, string> a_otherSettings)
        {
        }

        public void startAddOn()
        {
        }

        public void startAddOnsCompleted()
        {
            // First load, run once the host reports that all add-ons have started.
            loadFile();
        }

        #endregion

    }
}
