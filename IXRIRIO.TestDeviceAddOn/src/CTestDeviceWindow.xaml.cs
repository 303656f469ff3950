/*
 * Provides a dockable panel that gathers parameter nodes from the host application's tree into a
 * test list, runs tests on that list, and keeps a count of entries whose result reports an error.
 * Nodes arrive through a menu item that the panel adds to the host's list-view and tree popups.
 * Each added node is walked recursively, so only parameter nodes become entries. The panel listens
 * to each entry's change notifications to keep errorCount in step, and it flags entries whose
 * parameter id already appears earlier in the list. The list can be saved to and loaded from a
 * dataset file with an IDs table and a VERSION table. It is also written to a per-device,
 * per-version file when the control unloads, and read back without results when the control loads
 * with an empty list. setDatabase must run before the menu, tests or file actions are used.
 */
using Microsoft.Win32;
using IXRIRIO.CoreObjects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IXRIRIO.GARNOTEC;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TestDeviceAddOn
{
    /// <summary>
    /// Wraps one tree node for display in the test list; the error and OK flags are derived from
    /// the result text and announced to bindings when they change.
    /// </summary>
    public class CTreeNodeTestEntry : INotifyPropertyChanged
    {
        string m_strTestResult;
        /// <summary>
        /// Starts true, so a new entry counts as repeated until updateRepeatedParameters recomputes
        /// the flag over the whole list.
        /// </summary>
        bool m_bIsRepeatedParameter = true;

        internal CTreeNodeTestEntry(IBaseTreeNode a_node)
        {
            treeNode = a_node;
        }

        public IBaseTreeNode treeNode { get; private set; }
        public bool isError { get; private set; }
        public bool isOK { get; private set; }

        /// <summary>
        /// Raises PropertyChanged only on a real change, so recomputing every entry notifies just
        /// those whose status flips.
        /// </summary>
        public bool isRepeatedParameter
        {
            get
            {
                return m_bIsRepeatedParameter;
            }
            set
            {
                if (value != m_bIsRepeatedParameter)
                {
                    m_bIsRepeatedParameter = value;
                    if(PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs(nameof(isRepeatedParameter)));
                    }
                }
            }
        }

        /// <summary>
        /// Joins the ids returned by getDirectCommunicationDependetParameters as "&amp;id" tokens
        /// separated by commas; for example, ids 12 and 40 give "&amp;12,&amp;40". A null result or
        /// an empty sequence gives an empty string. The value is recomputed on each read and never
        /// announced through PropertyChanged.
        /// </summary>
        public string directLinks
        {
            get
            {
                string links = "";
                IEnumerable<IBaseParameter> parameters = treeNode.treeItemParameter.getDirectCommunicationDependetParameters();
                if(parameters == null)
                {
                    return links;
                }
                foreach(IBaseParameter param in parameters)
                {
                    if (links != "")
                    {
                        links += ",";
                    }
                    links += "&" + param.id.ToString();
                }
                return links;
            }
        }

        public string testResult {
            get
            {
                return m_strTestResult;
            }
            set
            {
                // Flags are snapshotted before checkText, so after announcing testResult the
                // setter announces isError or isOK only if that flag actually flipped; errorCount
                // relies on isError being raised once per real change.
                if (m_strTestResult != value)
                {
                    m_strTestResult = value;
                    bool wasError = isError;
                    bool wasOK = isOK;
                    checkText();
                    if(PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs(nameof(testResult)));
                        if(wasError != isError)
                        {
                            PropertyChanged(this, new PropertyChangedEventArgs(nameof(isError)));
                        }
                        if (wasOK != isOK)
                        {
                            PropertyChanged(this, new PropertyChangedEventArgs(nameof(isOK)));
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Both flags come from a case-sensitive substring search, so a text containing both
        /// "Fehler" and "OK" sets both flags to true.
        /// </summary>
        private void checkText()
        {
            isError = m_strTestResult.Contains("Fehler");
            isOK = m_strTestResult.Contains("OK");
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
    /// <summary>
    /// Interaction logic for CTestDeviceWindow.xaml
    /// </summary>
    public partial class CTestDeviceWindow : UserControl, IAddOnWindow, INotifyPropertyChanged
    {
        IBaseDatabase m_database;
        /// <summary>
        /// Taken from the database's additional values; used to hook the host's context menus, read
        /// the selected nodes and navigate the tree.
        /// </summary>
        IApplicationRemoteControl m_applicationRemoteControl;

        /// <summary>
        /// Stores the database and subscribes to the host's popup event. The menu, test and file
        /// actions all dereference these fields, so this must run first. Each call adds one more
        /// subscription.
        /// </summary>
        internal void setDatabase(IBaseDatabase a_database)
        {
            m_database = a_database;
            m_applicationRemoteControl = m_database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            m_applicationRemoteControl.contextMenuPopupEvent += m_applicationRemoteControl_contextMenuPopupEvent;

        }

        /// <summary>
        /// Adds the menu item for every list-view item popup, and for tree popups only when the
        /// add-on name is "CommonTreeAddOn". A separator goes first only if the menu already has
        /// items. Setting cancelPopup to false lets the menu open even when it would otherwise be
        /// suppressed.
        /// </summary>
        private void m_applicationRemoteControl_contextMenuPopupEvent(object sender, CContextMenuPopupEventArgs e)
        {
            ContextMenu menu = e.contextMenu as ContextMenu;
            if(e.contextMenuPopupSource == TContextMenuPopupSource.LIST_VIEW_ITEM)
            {
                MenuItem item = new MenuItem() { Header = "Hinzufügen zu TestDeviceAddOn" };
                item.Click += ctrlAddListViewMenuItem_Click;

                if (menu.Items.Count > 0)
                {
                    menu.Items.Add(new Separator());
                }

                menu.Items.Add(item);
                e.cancelPopup = false;
            }
            if (e.contextMenuPopupSource == TContextMenuPopupSource.TREE_VIEW_POPULATE)
            {
                if (e.addOnName == "CommonTreeAddOn")
                {
                    MenuItem item = new MenuItem() { Header = "Hinzufügen zu TestDeviceAddOn" };
                    item.Click += ctrlAddTreeMenuItem_Click;
                    // The popup situation is kept on the item, so the click handler can read it
                    // back from Tag as the node to add.
                    item.Tag = e.popupSituation;

                    if (menu.Items.Count > 0)
                    {
                        menu.Items.Add(new Separator());
                    }

                    menu.Items.Add(item);
                    e.cancelPopup = false;
                }
            }
        }
        /// <summary>
        /// Adds the node from the item's Tag together with all parameter nodes below it, then
        /// recomputes the repeated flags.
        /// </summary>
        void ctrlAddTreeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            addTreeNodeToList((sender as MenuItem).Tag as IBaseTreeNode);
            updateRepeatedParameters();
        }
        /// <summary>
        /// Adds every node currently selected in the host, with their parameter descendants, and
        /// recomputes the repeated flags once after all of them are in.
        /// </summary>
        void ctrlAddListViewMenuItem_Click(object sender, RoutedEventArgs e)
        {
            foreach (IBaseTreeNode node in m_applicationRemoteControl.currentSelectedTreeNodes)
            {
                addTreeNodeToList(node);
            }
            updateRepeatedParameters();
        }

        /// <summary>
        /// The constructor's CollectionChanged subscription keeps errorCount and the per-entry
        /// subscriptions in step with this list. It is exposed as IList, so tests receive the same
        /// live collection.
        /// </summary>
        private ObservableCollection<CTreeNodeTestEntry> m_treeNodeList = new ObservableCollection<CTreeNodeTestEntry>();
        public IList<CTreeNodeTestEntry> treeNodeList { get { return m_treeNodeList; } }

        /// <summary>
        /// Seed passed to the random write tests; it is advanced after each such run.
        /// </summary>
        public static DependencyProperty randomSeedProperty = DependencyProperty.Register("randomSeed", typeof(int), typeof(CTestDeviceWindow), new FrameworkPropertyMetadata(0));
        public int randomSeed { get { return (int)GetValue(randomSeedProperty); } set { SetValue(randomSeedProperty, value); } }

        /// <summary>
        /// Number of entries whose isError is true. It is kept up to date incrementally from
        /// collection and entry notifications, never recounted.
        /// </summary>
        public static DependencyProperty errorCountProperty = DependencyProperty.Register("errorCount", typeof(int), typeof(CTestDeviceWindow), new FrameworkPropertyMetadata(0));
        public int errorCount { get { return (int)GetValue(errorCountProperty); } set { SetValue(errorCountProperty, value); } }

        public static DependencyProperty progressTextProperty = DependencyProperty.Register("progressText", typeof(string), typeof(CTestDeviceWindow), new FrameworkPropertyMetadata());
        public string progressText { get { return (string)GetValue(progressTextProperty); } set { SetValue(progressTextProperty, value); } }

        public CTestDeviceWindow()
        {
            InitializeComponent();

            // DataContext for binding
            this.DataContext = this;
            // Subscribing here sends every Add and Remove through
            // m_treeNodeList_CollectionChanged.
            m_treeNodeList.CollectionChanged += m_treeNodeList_CollectionChanged;
        }

        /// <summary>
        /// Lowers the count for removed entries that were errors and raises it for added ones,
        /// moving the entry subscription with them. A freshly created entry has isError false, so
        /// adding it leaves the count unchanged until its result is set.
        /// </summary>
        private void m_treeNodeList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (CTreeNodeTestEntry entry in e.OldItems)
                {
                    if (entry.isError)
                    {
                        errorCount--;
                    }
                    entry.PropertyChanged -= entry_PropertyChanged;
                }
            }
            if (e.NewItems != null)
            {
                foreach (CTreeNodeTestEntry entry in e.NewItems)
                {
                    if (entry.isError)
                    {
                        errorCount++;
                    }
                    entry.PropertyChanged += entry_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Adjusts errorCount by one for each isError notification; this matches the entry setter,
        /// which raises isError only when the flag flips.
        /// </summary>
        private void entry_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CTreeNodeTestEntry.isError))
            {
                if ((sender as CTreeNodeTestEntry).isError)
                {
                    errorCount++;
                }
                else
                {
                    errorCount--;
                }
            }
        }

        #region IAddOnWindow Interface Implementation

        /// <summary>
        /// Fixed identity and layout values the host reads through IAddOnWindow; the panel docks at
        /// the bottom by default and may be placed at any of the listed positions.
        /// </summary>
        public Guid guid { get { return (Guid.Parse("BDAB10E8-6E64-4256-94B0-2762EEDA4302")); } }
        public TDockSituations defaultDock { get { return (TDockSituations.BOTTOM); } }
        public TDockSituations allowedDocking { get { return (TDockSituations.BOTTOM | TDockSituations.FREE_FLOATING | TDockSituations.LEFT | TDockSituations.RIGHT | TDockSituations.TOP | TDockSituations.START_PAGE_PLACEMENT); } }
        public event EventHandler visiblityRequestedEvent;
        public Guid mergeWithWindow { get { return (Guid.Parse("DF5086E0-0CA8-44B6-94EE-6A36D1D20A57")); } }
        public int order { get { return (0); } }
        public object frameworkElement { get { return (this); } }
        public string windowTitle { get { return ("Geräte-Test"); } }
        public TSize requestedSize { get { return (new TSize(400, 400)); } }

        #endregion IAddOnWindow Interface Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Depth-first walk that adds the node itself if it is a parameter, then recurses into each
        /// child. Adding a folder node therefore adds every parameter beneath it, in tree order.
        /// Duplicates are not filtered out; updateRepeatedParameters only flags them.
        /// </summary>
        private void addTreeNodeToList(IBaseTreeNode a_node)
        {
            if(a_node.treeItemType == TTreeItemTypes.PARAMETER)
            {
                m_treeNodeList.Add(new CTreeNodeTestEntry(a_node));
            }
            foreach (IBaseTreeNode childNode in a_node.childNodes)
            {
                addTreeNodeToList(childNode);
            }
        }

        private void m_ctrlDefaultValueTestButton_Click(object sender, RoutedEventArgs e)
        {
            CDefaultValuesTest test = new CDefaultValuesTest(treeNodeList, m_database);
            executeTest(test);
        }

        /// <summary>
        /// Routes the test's progress messages into progressText, then runs the test. Each click
        /// creates a new test object, so subscriptions do not pile up on a single instance.
        /// </summary>
        private void executeTest(CBaseTest a_test)
        {
            a_test.progressEvent += a_test_progressEvent;
            a_test.execute();
        }

        private void a_test_progressEvent(object sender, CProgressEventArgs e)
        {
            progressText = e.progressText;
        }

        private void m_ctrlRangeTestButton_Click(object sender, RoutedEventArgs e)
        {
            CRangesTest test = new CRangesTest(treeNodeList, m_database);
            executeTest(test);
        }

        private void m_ctrlRandomValuesTestButton_Click(object sender, RoutedEventArgs e)
        {
            // Runs with the current seed and then increments it; for example, a seed of 5 is used
            // for this run and the next run uses 6.
            CRandomWriteTest test = new CRandomWriteTest(randomSeed, treeNodeList, m_database, false);
            executeTest(test);
            randomSeed++;
        }

        private void m_ctrlPersistentTestButton_Click(object sender, RoutedEventArgs e)
        {
            // Same as the random values test except that true is passed as the last constructor
            // argument; it also advances the seed.
            CRandomWriteTest test = new CRandomWriteTest(randomSeed, treeNodeList, m_database, true);
            executeTest(test);
            randomSeed++;
        }

        /// <summary>
        /// Shows the entry's parameter in the application's tree.
        /// </summary>
        private void m_ctrlListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The list item's content is the bound entry. The host first makes that node visible,
            // then focuses it.
            CTreeNodeTestEntry entry = (sender as ListViewItem).Content as CTreeNodeTestEntry;
            m_applicationRemoteControl.ensureVisibilityOfTreeNode(entry.treeNode);
            m_applicationRemoteControl.focusTreeNode(entry.treeNode);
        }

        private void DeleteCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Removes the last selected entry on each pass. Removing an entry from the list also
            // drops it from SelectedItems, so the loop ends. Each Remove reports OldItems, so
            // errorCount and the subscriptions are updated.
            while (m_ctrlListView.SelectedItems.Count > 0)
            {
                treeNodeList.Remove((CTreeNodeTestEntry)m_ctrlListView.SelectedItems[m_ctrlListView.SelectedItems.Count - 1]);
            }
            updateRepeatedParameters();
        }

        private void LoadMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Any exception from reading or validating the file is shown through the host's
            // message box provider. A mismatch found before the list is cleared leaves the current
            // list as it was.
            OpenFileDialog openFileDialog = new OpenFileDialog { Filter = "*.troTestCollection|*.troTestCollection" };
            bool? result = openFileDialog.ShowDialog(Application.Current.MainWindow);
            if (result == true)
            {
                CTurboDataSet ds = new CTurboDataSet();
                try
                {
                    ds.readXml(openFileDialog.FileName);

                    loadFromDataset(ds, true);
                }
                catch (Exception err)
                {
                    (m_database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider).Show(err);
                }
            }
        }

        /// <summary>
        /// Checks the VERSION table's first row against the open database's module key and version
        /// number, throwing on any missing table or column or on a mismatch, all before the list is
        /// touched. An IDs table with no rows returns early, keeping the current list and skipping
        /// the repeated-flag update.
        /// </summary>
        private void loadFromDataset(CTurboDataSet a_ds, bool a_bLoadResults)
        {
            CTurboDataTable versionTable = a_ds.getTable("VERSION");
            if(versionTable == null)
            {
                throw new FileFormatException("VERSION Tabelle konnte nicht gefunden werden.");
            }
            if (!versionTable.containsColumn("Device"))
            {
                throw new FileFormatException("Device Spalte konnte in VERSION Tabelle nicht gefunden werden.");
            }
            if (!versionTable.containsColumn("VER"))
            {
                throw new FileFormatException("VER Spalte konnte in VERSION Tabelle nicht gefunden werden.");
            }
            string device = versionTable.getItem("Device", 0);
            int version = int.Parse(versionTable.getItem("VER", 0));
            
            if(device != m_database.getAdditionalValue("ModuleKey").ToString())
            {
                throw new Exception("Die Datei ist für ein anderes Gerät (" + device + ").");
            }
            if (version != m_database.versionTable.currentVersionNr)
            {
                throw new Exception("Die Datei ist für eine andere Version des Gerätes (" + version.ToString() + ").");
            }


            string msg = "";
            int parametersNotImportet = 0;
            
            CTurboDataTable idTable = a_ds.getTable("IDs");
            if (idTable == null)
            {
                throw new FileFormatException("IDs Tabelle konnte nicht gefunden werden.");
            }
            if (idTable.rowCount == 0)
            {
                return;
            }
            if (!idTable.containsColumn("TID"))
            {
                throw new FileFormatException("TID Spalte konnte in IDs Tabelle nicht gefunden werden.");
            }
            if (!idTable.containsColumn("PID"))
            {
                throw new FileFormatException("PID Spalte konnte in IDs Tabelle nicht gefunden werden.");
            }
            if (!idTable.containsColumn("Name"))
            {
                throw new FileFormatException("Name Spalte konnte in IDs Tabelle nicht gefunden werden.");
            }
            if (!idTable.containsColumn("Result"))
            {
                throw new FileFormatException("Result Spalte konnte in IDs Tabelle nicht gefunden werden.");
            }
            // ObservableCollection.Clear raises a Reset notification with no OldItems, so the
            // collection handler could neither unsubscribe these entries nor lower errorCount;
            // both are done by hand here before clearing.
            foreach (CTreeNodeTestEntry entry in m_treeNodeList)
            {
                entry.PropertyChanged -= entry_PropertyChanged;
            }
            errorCount = 0;
            treeNodeList.Clear();
            // A row is kept only if its tree id still exists in the current tree and that node is
            // a parameter with the saved parameter id. Otherwise the row's name is appended to the
            // message and counted. For example, three rows with one stale node load two entries
            // and report one name.
            for (int i = 0; i < idTable.rowCount; i++)
            {
                int treeId = int.Parse(idTable.getItem("TID", i));
                int paramId = int.Parse(idTable.getItem("PID", i));
                if (m_database.currentTreeTable.nodeDictionary.ContainsKey(treeId))
                {
                    IBaseTreeNode node = m_database.currentTreeTable.nodeDictionary[treeId];
                    if (node.treeItemType == TTreeItemTypes.PARAMETER && node.treeItemParameter.id == paramId)
                    {
                        if (a_bLoadResults)
                        {
                            // The entry is added before its result is set, so the resulting
                            // isError notification reaches entry_PropertyChanged and is counted.
                            CTreeNodeTestEntry entry = new CTreeNodeTestEntry(node);
                            treeNodeList.Add(entry);
                            entry.testResult = idTable.getItem("Result", i);
                        }
                        else
                        {
                            treeNodeList.Add(new CTreeNodeTestEntry(node));
                        }

                        continue;
                    }
                }
                parametersNotImportet++;
                msg += "Parameter" + " '" + idTable.getItem("Name", i) + "'" + Environment.NewLine;
            }
            // The information box appears only when at least one row could not be matched; the
            // rows that did match stay loaded.
            if (parametersNotImportet > 0)
            {
                msg = parametersNotImportet.ToString() + " Parameter konnten zugeordnet werden (TROVIS-VIEW Datenbank wurde umgebaut):" + Environment.NewLine + msg;
                (m_database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider).Show("Es wurden nicht alle Parameter geladen.", msg, "TestDeviceAddOn", ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information, ProviderMessageBoxDefaultButton.Button1);
            }
            updateRepeatedParameters();
        }

        /// <summary>
        /// Marks the first entry for each parameter id as not repeated and every later entry with
        /// the same id as repeated, in list order; for example, ids 7, 9, 7 give false, false,
        /// true. It has to run again after every change to the list.
        /// </summary>
        private void updateRepeatedParameters()
        {
            HashSet<int> paramIdsAlreadyListed = new HashSet<int>();
            foreach(CTreeNodeTestEntry entry in m_treeNodeList)
            { 
                if (!paramIdsAlreadyListed.Contains(entry.treeNode.treeItemParameter.id))
                {
                    paramIdsAlreadyListed.Add(entry.treeNode.treeItemParameter.id);
                    entry.isRepeatedParameter = false;
                }
                else
                {
                    entry.isRepeatedParameter = true;
                }
            }
        }

        private void SaveAsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Builds the dataset from the current list and writes it to the chosen file; write
            // errors go to the message box provider.
            SaveFileDialog saveFileDialog = new SaveFileDialog { Filter = "*.troTestCollection|*.troTestCollection" };
            bool? result = saveFileDialog.ShowDialog(Application.Current.MainWindow);
            if (result == true)
            {
                CTurboDataSet ds = generateDataSet();
                try
                {
                    ds.saveXml(saveFileDialog.FileName);
                }
                catch(Exception err) 
                {
                    (m_database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider).Show(err);
                }
            }
        }

        /// <summary>
        /// Builds an IDs table with one row per entry (tree node id, parameter id, parameter name,
        /// result text) and a VERSION table with one row holding the module key and version number.
        /// These are exactly the tables and columns that loadFromDataset checks.
        /// </summary>
        private CTurboDataSet generateDataSet()
        {
            CTurboDataSet ds = new CTurboDataSet();
            CTurboDataTable idTable = new CTurboDataTable("IDs");
            idTable.addColumn("TID");
            idTable.addColumn("PID");
            idTable.addColumn("Name");
            idTable.addColumn("Result");

            foreach (CTreeNodeTestEntry item in treeNodeList)
            {
                idTable.addRow(new string[] { item.treeNode.id.ToString(), item.treeNode.treeItemParameter.id.ToString(), (item.treeNode.treeItemParameter as ITreeItem).name, item.testResult });
            }
            ds.addTable(idTable);

            CTurboDataTable versionTable = new CTurboDataTable("VERSION");
            versionTable.addColumn("Device");
            versionTable.addColumn("VER");
            versionTable.addRow(new string[] { m_database.getAdditionalValue("ModuleKey").ToString(), m_database.versionTable.currentVersionNr.ToString() });
            ds.addTable(versionTable);
            return ds;
        }

        /// <summary>
        /// Uses one file per device module key and version number under local application data, so
        /// each device version keeps its own list.
        /// </summary>
        private string getDefaultPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), 
                "TestDevice_" + m_database.getAdditionalValue("ModuleKey").ToString() + "_" + m_database.versionTable.currentVersionNr.ToString() + ".troTestCollection");
        }

        /// <summary>
        /// Saves the list, including results, to the default path whenever the control unloads;
        /// errors are shown rather than thrown.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            string path = getDefaultPath();
            try
            {
                CTurboDataSet ds = generateDataSet();
                ds.saveXml(path);
            }
            catch (Exception err)
            {
                (m_database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider).Show(err);
            }
        }

        /// <summary>
        /// Restores the saved list only when the list is empty, so reloading the control never
        /// replaces existing entries. Results are not restored, because false is passed. A missing
        /// file is skipped silently.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (treeNodeList.Count > 0)
            {
                return;
            }
            string path = getDefaultPath();
            if (!File.Exists(path))
            {
                return;
            }
            try
            {
                CTurboDataSet ds = new CTurboDataSet();
                ds.readXml(path);

                loadFromDataset(ds, false);
            }
            catch (Exception err)
            {
                (m_database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider).Show(err);
            }
        }
    }
}
