/*
 * Provides a developer diagnostics panel that the host shows as an add-on window. One checkbox
 * captures Trace output into an in-memory buffer and, when unchecked, parses it into list entries,
 * with lines carrying a marker prefix gathered into groups. A second checkbox timestamps and lists
 * application and database events while it is checked. Buttons exercise the remote-control
 * interface: creating, saving, reloading and deleting virtual tree nodes, simulating device reads
 * and writes, exporting and printing a directory, shifting tro-file IDs and sending datalogger
 * commands. setDatabase must run before any of these handlers, because m_database and
 * m_applicationRemoteControl are only assigned there.
 */
using Microsoft.Win32;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.GARNOTEC;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Visibility = System.Windows.Visibility;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace IXRIRIO.View4.DatabaseDeveloperAddOn
{
    public partial class CDevInfoControl : UserControl, IAddOnWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Directory type for the virtual directories this control creates. It reports printable,
        /// visible in the normal tree, searchable and shown in navigation, and it disallows
        /// drag-and-drop moves, cut, paste and delete. The same instance is handed to create, save
        /// and load, so those calls all see one type.
        /// </summary>
        class CMyDirType : IDirectoryType
        {
            /// <summary>
            /// The constructor is private, so the static constructor is the only place an instance
            /// is made.
            /// </summary>
            private CMyDirType()
            { }

            static CMyDirType()
            {
                singelton = new CMyDirType();
            }

            /// <summary>
            /// The one shared instance, set once by the static constructor before first use.
            /// </summary>
            public static CMyDirType singelton { get; set; }
            public bool isPrintable { get => true; }
            public bool isVisibleInNormalTree { get => true; }
            public bool isSearchable { get => true; }
            public bool isInNavigation { get => true; }
            public bool isDragAndDropMoveAllowed { get => false; }
            /// <summary>
            /// Both folder images stay null until m_ctrlAddParameters_Click assigns them from
            /// resources.
            /// </summary>
            public object closedFolderImage { get; set; }
            public object openFolderImage { get; set; }
            public bool isCutable { get => false; }
            public bool isPasteable { get => false; }
            public bool isDeleteable { get => false; }
        }

        /// <summary>
        /// Fixed identifier that the guid property reports for this add-on window.
        /// </summary>
        private static readonly Guid m_guid = new Guid("7F15F2EE-D2A6-47f9-A65E-11C3E4139314");
        /// <summary>
        /// Used by handlers that may be raised on another thread to re-invoke themselves on the
        /// control's thread before touching the list box.
        /// </summary>
        private CWPFInvokeWrapper m_invokeObject;

        /// <summary>
        /// The trace listener, writer and memory stream form one chain: the listener writes to the
        /// writer, which writes into the stream. They are created when logging is checked and read
        /// back and closed when it is unchecked.
        /// </summary>
        private TextWriterTraceListener m_textListener;
        private TextWriter m_textWriter;
        private MemoryStream m_memStream;

        public CDevInfoControl()
        {
            InitializeComponent();
            m_invokeObject = new CWPFInvokeWrapper(this);
        }

        /// <summary>
        /// Window metadata for the host: top dock by default, left/top/bottom allowed, no merge
        /// target (Guid.Empty), sort order 1003, a fixed title and a requested size of 600 by 200.
        /// </summary>
        public Guid guid => m_guid;
        public TDockSituations defaultDock => TDockSituations.TOP;
        public TDockSituations allowedDocking => TDockSituations.LEFT | TDockSituations.TOP | TDockSituations.BOTTOM;
        public Guid mergeWithWindow => Guid.Empty;
        public int order => 1003;
        public object frameworkElement => this;
        public string windowTitle => "Entwickler-Fenster";
        public TSize requestedSize => new TSize(600, 200);
        public event EventHandler visiblityRequestedEvent;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Starts a new capture by clearing the old list and adding a listener to Trace.Listeners,
        /// so later Trace output lands in the memory stream. 0x100000 is only the initial capacity,
        /// and the stream grows beyond it if needed.
        /// </summary>
        private void m_ctrlLoggingCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            m_ctrlLoggingListBox.Items.Clear();
            m_memStream = new MemoryStream(0x100000);
            m_textWriter = new StreamWriter(m_memStream);
            m_textListener = new TextWriterTraceListener(m_textWriter);
            Trace.Listeners.Add(m_textListener);
        }

        /// <summary>
        /// Ends the capture and turns the buffered text into list items. A line starting with the
        /// marker opens a group, and every following marker line becomes one of its sub-lines. The
        /// first unmarked line closes the group and is then added as a plain string. For example,
        /// lines "A", marker+"B", marker+"C", "D" give the items "A", group(B; C), "D". Replace
        /// strips every occurrence of the marker, not only the prefix.
        /// </summary>
        private void m_ctrlLoggingCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            Debug.Listeners.Remove(m_textListener);
            // Flush the listener and then the writer so that text still held in their buffers
            // reaches the stream before it is rewound; otherwise the last lines would be missing.
            m_textListener.Flush();
            m_textWriter.Flush();
            // Rewind so the reader starts at the first captured byte rather than at the end of the
            // writing position.
            m_memStream.Seek(0, SeekOrigin.Begin);

            TextReader textReader = new StreamReader(m_memStream);

            CLoggingGroup loggingGroup = null;

            while (true)
            {
                string line = textReader.ReadLine();
                if (line == null)
                    break;

                // A group is open, so a marker line extends it and any other line closes it.
                if (loggingGroup != null)
                {
                    if (line.StartsWith("$$@@"))
                    {
                        loggingGroup.subText.Add(line.Replace("$$@@", ""));
                    }
                    else
                    {
                        m_ctrlLoggingListBox.Items.Add(loggingGroup);
                        loggingGroup = null;
                        m_ctrlLoggingListBox.Items.Add(line);
                    }
                }
                else
                {
                    if (line.StartsWith("$$@@"))
                    {
                        loggingGroup = new CLoggingGroup() { mainText = line.Replace("$$@@", ""), subText = new List<string>() };
                    }
                    else
                    {
                        m_ctrlLoggingListBox.Items.Add(line);
                    }
                }
            }
            // A group still open when the input ends would otherwise never be added to the list.
            if (loggingGroup != null)
            {
                m_ctrlLoggingListBox.Items.Add(loggingGroup);
                loggingGroup = null;
            }

            // The reader, writer and listener all sit on the same stream, which is closed here and
            // its field cleared so the next Checked creates a fresh one.
            m_textListener.Close();
            m_textWriter.Close();
            m_memStream.Close();
            textReader.Close();
            m_memStream = null;
        }

        /// <summary>
        /// Subscribes every event logger and then clears the event list. The Unchecked handler must
        /// remove exactly this set. The casts require m_database to actually be a CTV4BaseDatabase,
        /// or they throw InvalidCastException.
        /// </summary>
        private void m_ctrlEventLoggingCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            m_applicationRemoteControl.currentHoverTreeNodeChangedEvent += m_applicationRemoteControl_currentHoverTreeNodeChangedEvent;
            m_applicationRemoteControl.currentDirectoryChangedEvent += m_applicationRemoteControl_currentDirectoryChangedEvent;
            m_applicationRemoteControl.currentSelectedTreeNodesChangedEvent += m_applicationRemoteControl_currentSelectedTreeNodesChangedEvent;
            m_applicationRemoteControl.allChangedEvent += m_applicationRemoteControl_allChangedEvent;
            m_applicationRemoteControl.fileNameChangedEvent += m_applicationRemoteControl_fileNameChanged;
            m_applicationRemoteControl.isOnlineModeChangedEvent += m_applicationRemoteControl_isOnlineModeChangedEvent;
            m_applicationRemoteControl.parametersRebuildAndTreeVisualsEvent += m_applicationRemoteControl_listViewRebuildAndTreeVisualsEvent;
            m_applicationRemoteControl.rebuildNothingEvent += m_applicationRemoteControl_rebuildNothingEvent;
            m_applicationRemoteControl.versionChangedEvent += m_applicationRemoteControl_versionChangedEvent;
            m_applicationRemoteControl.versionChangingEvent += m_applicationRemoteControl_versionChangingEvent;
            m_applicationRemoteControl.versionNotChangedEvent += m_applicationRemoteControl_versionNotChangedEvent;
            m_applicationRemoteControl.isDeviceConnectionOpenChangedEvent += m_applicationRemoteControl_isDeviceConnectionOpenChangedEvent;
            m_applicationRemoteControl.defaultsLoadedEvent += m_applicationRemoteControl_defaultsLoadedEvent;
            m_applicationRemoteControl.onlineModeProblemEvent += communicationThread_onlineModeProblemEvent;
            m_database.languageChangedEvent += m_database_languageChangedEvent;
            m_database.userLevelChangedEvent += m_database_userLevelChangedEvent;
            ((CTV4BaseDatabase)m_database).moduleLoadedInDefaultLanguageEvent += CDevInfoControl_moduleLoadedInDefaultLanguageEvent;
            ((CTV4BaseDatabase)m_database).tv4ActionChangedEvent += CDevInfoControl_tv4ActionChangedEvent;
            ((CTV4BaseDatabase)m_database).xmlFileChangedEvent += CDevInfoControl_xmlFileChangedEvent;

            m_ctrlEventLoggingListBox.Items.Clear();
        }

        /// <summary>
        /// Each event logger adds one line prefixed with the current time of day, followed by the
        /// event name and, where relevant, the value it changed.
        /// </summary>
        private void m_applicationRemoteControl_defaultsLoadedEvent(object sender, EventArgs e)
        {
            m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay.ToString() + ": defaultsLoadedEvent");
        }

        /// <summary>
        /// A null hover node is logged as "( null )" instead of reading its id.
        /// </summary>
        private void m_applicationRemoteControl_currentHoverTreeNodeChangedEvent(object sender, EventArgs e)
        {
            if (m_applicationRemoteControl.currentHoverTreeNode != null)
                m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay.ToString() + ": currentHoverTreeNodeChangedEvent (id=" + m_applicationRemoteControl.currentHoverTreeNode.id + ")");
            else
                m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay.ToString() + ": currentHoverTreeNodeChangedEvent ( null )");
        }

        /// <summary>
        /// If raised off the control's thread, this handler re-invokes itself through the wrapper
        /// with the same arguments and returns. Only the UI-thread call adds the entry.
        /// </summary>
        private void m_applicationRemoteControl_isDeviceConnectionOpenChangedEvent(object sender, EventArgs e)
        {
            if (m_invokeObject.isInvokeRequired)
            {
                m_invokeObject.invoke(new EventHandler(m_applicationRemoteControl_isDeviceConnectionOpenChangedEvent), sender, e);
            }
            else
            {
                m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay.ToString() + ": isDeviceConnectionOpenChangedEvent (isDeviceConnectionOpen=" + m_applicationRemoteControl.isDeviceConnectionOpen.ToString() + ")");
            }
        }

        private void CDevInfoControl_xmlFileChangedEvent(object sender, EventArgs e)
        {
            m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay.ToString() + ": xmlFileChangedEvent");
        }

        /// <summary>
        /// Uses the same self re-invocation through the wrapper as the device-connection handler
        /// before reading tv4Action.
        /// </summary>
        private void CDevInfoControl_tv4ActionChangedEvent(object sender, EventArgs e)
        {
            if (m_invokeObject.isInvokeRequired)
            {
                m_invokeObject.invoke(new EventHandler(CDevInfoControl_tv4ActionChangedEvent), sender, e);
            }
            else
                m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay.ToString() + ": tv4ActionChangedEvent (tv4Action=" + ((CTV4BaseDatabase)m_database).tv4Action.ToString() + ")");
        }

        private void CDevInfoControl_moduleLoadedInDefaultLanguageEvent(object sender, EventArgs e)
        {
            m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay.ToString() + ": moduleLoadedInDefaultLanguageEvent");
        }

        private void communicationThread_onlineModeProblemEvent(object a_sender, COnlineProblemEventArgs a_args)
        {
            m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay.ToString() + ": onlineModeProblemEvent (args=" + a_args + ")");
        }

        private void m_database_userLevelChangedEvent(object sender, EventArgs e)
        {
            m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay.ToString() + ": userLevelChangedEvent (userLevel=" + m_database.userLevel.ToString() + ")");
        }

        private void m_database_languageChangedEvent(object sender, EventArgs e)
        {
            m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay.ToString() + ": languageChangedEvent (language=" + m_database.language + ")");
        }

        private void m_applicationRemoteControl_versionNotChangedEvent(object sender, EventArgs e)
        {
            // The three version handlers all log the version number read from versionTable at the
            // moment the event arrives.
            m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay.ToString() + ": versionNotChangedEvent (currentVersionNr=" + m_database.versionTable.currentVersionNr.ToString() + ")");
        }

        private void m_applicationRemoteControl_versionChangingEvent(object sender, EventArgs e)
        {
            m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay.ToString() + ": versionChangingEvent (currentVersionNr=" + m_database.versionTable.currentVersionNr.ToString() + ")");
        }

        private void m_applicationRemoteControl_versionChangedEvent(object sender, EventArgs e)
        {
            m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay.ToString() + ": versionChangedEvent (currentVersionNr=" + m_database.versionTable.currentVersionNr.ToString() + ")");
        }

        private void m_applicationRemoteControl_rebuildNothingEvent(object sender, EventArgs e)
        {
            m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay.ToString() + ": rebuildNothingEvent");
        }

        private void m_applicationRemoteControl_listViewRebuildAndTreeVisualsEvent(object sender, EventArgs e)
        {
            m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay.ToString() + ": listViewRebuildAndTreeVisualsEvent");
        }

        private void m_applicationRemoteControl_isOnlineModeChangedEvent(object sender, EventArgs e)
        {
            m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay.ToString() + ": isOnlineModeChangedEvent (isOnlineMode=" + m_applicationRemoteControl.isOnlineMode.ToString() + ")");
        }

        private void m_applicationRemoteControl_fileNameChanged(object sender, EventArgs e)
        {
            m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay.ToString() + ": fileNameChangedEvent (fileName=" + m_applicationRemoteControl.fileName + ")");
        }

        /// <summary>
        /// Reads the flag from the event arguments rather than from the remote control.
        /// </summary>
        private void m_applicationRemoteControl_allChangedEvent(object sender, CRebuildAllEventArgs e)
        {
            m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay.ToString() + ": allChangedEvent (rebuildAllByDatabaseChange=" + e.rebuildAllByDatabaseChange.ToString() + ")");
        }

        private void m_applicationRemoteControl_currentSelectedTreeNodesChangedEvent(object sender, EventArgs e)
        {
            m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay.ToString() + ": currentSelectedTreeNodesChangedEvent (Count=" + m_applicationRemoteControl.currentSelectedTreeNodes.Count.ToString() + ")");
        }

        private void m_applicationRemoteControl_currentDirectoryChangedEvent(object sender, EventArgs e)
        {
            m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay.ToString() + ": currentDirectoryChangedEvent (fullName=" + m_applicationRemoteControl.currentDirectory.fullName + ")");
        }

        /// <summary>
        /// Removes the same handlers that m_ctrlEventLoggingCheckBox_Checked added, so each logger
        /// is attached only while the checkbox is checked.
        /// </summary>
        private void m_ctrlEventLoggingCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            m_applicationRemoteControl.currentHoverTreeNodeChangedEvent -= m_applicationRemoteControl_currentHoverTreeNodeChangedEvent;
            m_applicationRemoteControl.currentDirectoryChangedEvent -= m_applicationRemoteControl_currentDirectoryChangedEvent;
            m_applicationRemoteControl.currentSelectedTreeNodesChangedEvent -= m_applicationRemoteControl_currentSelectedTreeNodesChangedEvent;
            m_applicationRemoteControl.allChangedEvent -= m_applicationRemoteControl_allChangedEvent;
            m_applicationRemoteControl.fileNameChangedEvent -= m_applicationRemoteControl_fileNameChanged;
            m_applicationRemoteControl.isOnlineModeChangedEvent -= m_applicationRemoteControl_isOnlineModeChangedEvent;
            m_applicationRemoteControl.parametersRebuildAndTreeVisualsEvent -= m_applicationRemoteControl_listViewRebuildAndTreeVisualsEvent;
            m_applicationRemoteControl.rebuildNothingEvent -= m_applicationRemoteControl_rebuildNothingEvent;
            m_applicationRemoteControl.versionChangedEvent -= m_applicationRemoteControl_versionChangedEvent;
            m_applicationRemoteControl.versionChangingEvent -= m_applicationRemoteControl_versionChangingEvent;
            m_applicationRemoteControl.versionNotChangedEvent -= m_applicationRemoteControl_versionNotChangedEvent;
            m_applicationRemoteControl.isDeviceConnectionOpenChangedEvent -= m_applicationRemoteControl_isDeviceConnectionOpenChangedEvent;
            m_applicationRemoteControl.defaultsLoadedEvent -= m_applicationRemoteControl_defaultsLoadedEvent;
            m_applicationRemoteControl.onlineModeProblemEvent -= communicationThread_onlineModeProblemEvent;
            m_database.languageChangedEvent -= m_database_languageChangedEvent;
            m_database.userLevelChangedEvent -= m_database_userLevelChangedEvent;
            ((CTV4BaseDatabase)m_database).moduleLoadedInDefaultLanguageEvent -= CDevInfoControl_moduleLoadedInDefaultLanguageEvent;
            ((CTV4BaseDatabase)m_database).tv4ActionChangedEvent -= CDevInfoControl_tv4ActionChangedEvent;
            ((CTV4BaseDatabase)m_database).xmlFileChangedEvent -= CDevInfoControl_xmlFileChangedEvent;
        }

        /// <summary>
        /// Stores the database and looks up the remote-control object under the key
        /// "ApplicationRemoteControl". The as-cast leaves the field null if that value is missing
        /// or has another type.
        /// </summary>
        internal void setDatabase(IBaseDatabase a_database)
        {
            this.m_database = a_database;
            this.m_applicationRemoteControl = a_database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
        }

        private IBaseDatabase m_database;
        private IApplicationRemoteControl m_applicationRemoteControl;
        /// <summary>
        /// The timer and parameter list are shared by the read-online handler, which fills the list
        /// and starts the timer, and by the tick handler, which updates the parameters in that
        /// list.
        /// </summary>
        private DispatcherTimer m_onlineTimer = new DispatcherTimer();
        private List<IBaseParameter> m_onlineParameters = new List<IBaseParameter>();

        /// <summary>
        /// Reads memory without collecting, forces a full blocking collection, waits for finalizers
        /// and then reads again with a collection. Both values are shown in kilobytes using integer
        /// division, so 2,560,000 bytes shows as 2500kb.
        /// </summary>
        private void m_ctrlGCCollect_Click(object sender, RoutedEventArgs e)
        {
            long memBefore = GC.GetTotalMemory(false);
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            GC.WaitForPendingFinalizers();
            long memAfter = GC.GetTotalMemory(true);
            CMessageBox.Show("Vorher:" + (memBefore / 1024).ToString() + "kb, Nachher:" + (memAfter / 1024).ToString() + "kb");
        }

        private void m_ctrlExecuteCommandButton_Click(object sender, RoutedEventArgs e)
        {
            // Passes the text box contents to executeCommand unchanged.
            m_applicationRemoteControl.executeCommand(m_ctrlCommandTextBox.Text);
        }

        /// <summary>
        /// Writes the logging list to the chosen file. Strings become single lines, and a group
        /// becomes its main text followed by each sub-line indented with a tab. Items of any other
        /// type are skipped.
        /// </summary>
        private void m_ctrlSaveLogButton_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "*.log|*.log";
            if (dlg.ShowDialog() == true)
            {
                StreamWriter writer = new StreamWriter(dlg.FileName);
                foreach (var item in m_ctrlLoggingListBox.Items)
                {
                    if (item is string)
                        writer.WriteLine(item as string);
                    if (item is CLoggingGroup)
                    {
                        CLoggingGroup loggingGroup = (CLoggingGroup)item;
                        writer.WriteLine(loggingGroup.mainText);
                        foreach (var subItem in loggingGroup.subText)
                        {
                            writer.WriteLine("\t" + subItem);
                        }
                    }
                }
                writer.Close();
            }
        }
        /// <summary>
        /// Asks the remote control to raise its pending change events.
        /// </summary>
        private void m_ctrlFireEventsButton_Click(object sender, RoutedEventArgs e)
        {
            m_applicationRemoteControl.fireEvents(true);
        }
        /// <summary>
        /// Nodes created by m_ctrlAddParameters_Click. The directory node is the handle that the
        /// delete and save buttons act on.
        /// </summary>
        ITV4DirectoryTreeNode m_newDirTreeNode;
        ITV4TreeNode m_newParameterTreeNode1;
        ITV4TreeNode m_newParameterTreeNode2;
        ITV4TreeNode m_newParameterTreeNode3;
        /// <summary>
        /// Creates a virtual directory under the root node of the current tree table, gives it a
        /// display name and adds three value parameters. Parameters 1 and 2 hang under the
        /// directory, while parameter 3 hangs under parameter 2. fireEvents then makes the changes
        /// visible.
        /// </summary>
        private void m_ctrlAddParameters_Click(object sender, RoutedEventArgs e)
        {
            // Festlegung des Verzeichnisses
            CMyDirType.singelton.closedFolderImage = FindResource("closedBlueUserFolderImage") as ImageSource;
            // FindResource throws if a key is missing, and the as-cast yields null if the resource
            // is not an ImageSource.
            CMyDirType.singelton.openFolderImage = FindResource("openBlueUserFolderImage") as ImageSource;
            m_newDirTreeNode = m_applicationRemoteControl.createVirtualDirectory(m_database.currentTreeTable.rootNode, CMyDirType.singelton);
            ((ITV4Directory)m_newDirTreeNode.treeItemDirectory).currentLanguageName = "Testparameter";
            m_newParameterTreeNode1 = m_applicationRemoteControl.createVirtualValueParameter("Parameter 1", m_newDirTreeNode, TTreeItemFlags.NONVITAL | TTreeItemFlags.COMMUNICATION | TTreeItemFlags.IS_NOT_DISPLAYED_IN_PICTURE,
                "t1", "Kein Kommentar", "%4.1lf", "%", 0, 100, 0, "CommID1");
            m_newParameterTreeNode2 = m_applicationRemoteControl.createVirtualValueParameter("Parameter 2", m_newDirTreeNode, TTreeItemFlags.NONVITAL | TTreeItemFlags.COMMUNICATION | TTreeItemFlags.IS_NOT_DISPLAYED_IN_PICTURE,
                "t2", "", "%4.2lf", "s", 0, 20000, 0, "CommID2");
            m_newParameterTreeNode3 = m_applicationRemoteControl.createVirtualValueParameter("Parameter 3", m_newParameterTreeNode2, TTreeItemFlags.NONVITAL | TTreeItemFlags.COMMUNICATION | TTreeItemFlags.IS_DISPLAYED_IN_PICTURE,
                "", "", "%4.0lf", "digits", 0, 65535, 1000, "CommID3", (1 << 29));
            m_applicationRemoteControl.fireEvents(true);
        }

        private void m_ctrlDeleteParameter_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing if no directory was created or it was already deleted. Clearing the
            // field makes a second click a no-op.
            if (m_newDirTreeNode != null)
            {
                m_applicationRemoteControl.deleteVirtualTreeNode(m_newDirTreeNode);
                m_newDirTreeNode = null;
                m_applicationRemoteControl.fireEvents(true);
            }
        }

        /// <summary>
        /// Round-trips the virtual tree: saves it into a dataset using this directory type and
        /// writes that dataset as XML to a fixed desktop path. It then deletes the directory,
        /// clears all four node fields, rebuilds the tree from the dataset and raises events.
        /// </summary>
        private void m_ctrlSaveParameter_Click(object sender, RoutedEventArgs e)
        {
            // Speichern einer Verzeichnisstruktur auf die Festplatte
            CTurboDataSet turboDataSet = new CTurboDataSet();
            m_applicationRemoteControl.saveVirtualTreeToDataset(turboDataSet, CMyDirType.singelton);
            turboDataSet.saveXml(@"C:\Users\devuser\Desktop\TestSaveTree.xml");

            // Löschen der aktuellen Verzeichnisstruktur und neu Einlesen von Festplatte
            m_applicationRemoteControl.deleteVirtualTreeNode(m_newDirTreeNode);
            m_newDirTreeNode = null;
            m_newParameterTreeNode1 = null;
            m_newParameterTreeNode2 = null;
            m_newParameterTreeNode3 = null;

            // Rebuilds from the same in-memory dataset object that was just saved, not from the
            // XML file.
            m_applicationRemoteControl.loadVirtualTreeFromDataset(turboDataSet, CMyDirType.singelton);
            m_applicationRemoteControl.fireEvents(true);
        }

        /// <summary>
        /// Hooks up the simulated device communication and configures a 1-second timer that stays
        /// off until online parameters are requested. The button is disabled afterwards, so the
        /// handlers and the Tick subscription are added only once.
        /// </summary>
        private void m_ctrlReadParametersTest_Click(object sender, RoutedEventArgs e)
        {
            m_applicationRemoteControl.readParametersEvent += m_applicationRemoteControl_readParametersEvent;
            m_applicationRemoteControl.writeParametersEvent += m_applicationRemoteControl_writeParametersEvent;
            m_applicationRemoteControl.readOnlineParametersEvent += m_applicationRemoteControl_readOnlineParametersEvent;
            m_applicationRemoteControl.isOnlineModeChangedEvent += m_applicationRemoteControl_OnlineModeEvent; ;
            m_onlineTimer.Interval = TimeSpan.FromSeconds(1);
            m_onlineTimer.IsEnabled = false;
            m_onlineTimer.Tick += m_onlineTimer_Tick;
            m_ctrlReadParametersTest.IsEnabled = false;  // -> wird nur beim ersten Mal gemacht, da er NIe zurücksetzen verwendet werden muss!
        }

        /// <summary>
        /// Leaving online mode stops the timer. m_onlineParameters keeps its contents until the
        /// next read-online request replaces them.
        /// </summary>
        private void m_applicationRemoteControl_OnlineModeEvent(object sender, EventArgs e)
        {
            if (!m_applicationRemoteControl.isOnlineMode)
                m_onlineTimer.Stop();
        }

        /// <summary>
        /// On every tick, each captured parameter receives the current second as its value string
        /// (at 12:00:37 that is "37"), with the source set to DEVICE, the error cleared and the
        /// device time stamped.
        /// </summary>
        private void m_onlineTimer_Tick(object sender, EventArgs e)
        {
            foreach (ITV4Parameter item in m_onlineParameters)
            {
                item.errorMessage = null;
                item.setValueAndParameterSource(DateTime.Now.Second.ToString(), TParameterDataSource.DEVICE);
                item.lastDeviceTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Moves the odd-id parameters out of the request into m_onlineParameters and then starts
        /// the timer that feeds them. i is stepped back after each RemoveAt so the element shifted
        /// into slot i is not skipped. For ids [3, 4, 5], 3 is removed with i back to 0, 4 stays,
        /// and then 5 is removed, leaving [4] in the request and [3, 5] online.
        /// </summary>
        private void m_applicationRemoteControl_readOnlineParametersEvent(object sender, CParameterCommunicationEventArgs e)
        {
            m_onlineParameters.Clear();
            for (int i = 0; i < e.communicationParameters.Count; i++)
            {
                if (e.communicationParameters[i].id % 2 != 0) // the even id-values should not be read but the odd ones
                {
                    m_onlineParameters.Add(e.communicationParameters[i]);
                    e.communicationParameters.RemoveAt(i);
                    i--;
                }
            }
            m_onlineTimer.Start();
        }

        /// <summary>
        /// Odd-id parameters are marked as coming from the device and timestamped without changing
        /// their value, then removed from the request. Even ids remain in the list.
        /// </summary>
        private void m_applicationRemoteControl_writeParametersEvent(object sender, CParameterCommunicationEventArgs e)
        {
            for (int i = 0; i < e.communicationParameters.Count; i++)
            {
                if (e.communicationParameters[i].id % 2 != 0) // the even id-values should not be read but the odd ones
                {
                    ((ITV4Parameter)e.communicationParameters[i]).errorMessage = null;
                    ((ITV4Parameter)e.communicationParameters[i]).parameterSource = TParameterDataSource.DEVICE;
                    ((ITV4Parameter)e.communicationParameters[i]).lastDeviceTime = DateTime.Now;
                    e.communicationParameters.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Odd-id parameters get the current second as their value, like the timer tick does, and
        /// are removed from the request using the same index step-back.
        /// </summary>
        private void m_applicationRemoteControl_readParametersEvent(object sender, CParameterCommunicationEventArgs e)
        {
            for (int i = 0; i < e.communicationParameters.Count; i++)
            {
                if (e.communicationParameters[i].id % 2 != 0) // the even id-values should not be read but the odd ones
                {
                    ((ITV4Parameter)e.communicationParameters[i]).errorMessage = null;
                    ((ITV4Parameter)e.communicationParameters[i]).setValueAndParameterSource(DateTime.Now.Second.ToString(), TParameterDataSource.DEVICE);
                    ((ITV4Parameter)e.communicationParameters[i]).lastDeviceTime = DateTime.Now;
                    e.communicationParameters.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Exports the directory of the node with key 601 to XML, then renders that directory's GUI
        /// at its minimum print size into a PNG at 96 DPI. The width and height are truncated to
        /// int for the bitmap.
        /// </summary>
        private void m_ctrlTestExportAndPrintBotton_Click(object sender, RoutedEventArgs e)
        {
            CTV4Directory stf = (CTV4Directory)m_database.currentTreeTable.nodeDictionary[601].treeItemDirectory;
            CTurboDataSet dataSet = new CTurboDataSet();
            stf.sif.exportToDataSet(dataSet);
            dataSet.saveXml(@"c:\users\devuser\Desktop\Exporttest.xml");

            // print to Picture-File
            DrawingVisual drawingVisual = new DrawingVisual();
            // The drawing context must be closed before Render, because only then are the recorded
            // drawing commands committed to the visual.
            DrawingContext context = drawingVisual.RenderOpen();
            Rect renderRect = new Rect(new Point(0, 0), ((CWPF_SIFWrapper)stf.sifGUI).getMinPrintSize());
            ((CWPF_SIFWrapper)stf.sifGUI).print(context, renderRect);
            context.Close();

            RenderTargetBitmap bmp = new RenderTargetBitmap((int)renderRect.Width, (int)renderRect.Height, 96d, 96d, PixelFormats.Pbgra32);
            bmp.Render(drawingVisual);
            PngBitmapEncoder png = new PngBitmapEncoder();
            png.Frames.Add(BitmapFrame.Create(bmp));
            using (Stream stream = File.Create(@"c:\users\devuser\Desktop\Exporttest.png"))
            {
                png.Save(stream);
            }
        }

        /// <summary>
        /// Attaches an override to every node in the current tree table that forces its visibility
        /// result to true, then raises events so the tree is rebuilt.
        /// </summary>
        private void m_ctrlMakeAllTreeNodeVisible_Click(object sender, RoutedEventArgs e)
        {
            foreach (ITV4TreeNode item in m_database.currentTreeTable.nodeList)
            {
                item.isItemVisibleOverrideEvent += node_isItemVisibleOverrideEvent;
            }
            m_applicationRemoteControl.fireEvents(true);
        }

        private void node_isItemVisibleOverrideEvent(object sender, CIsItemOverrideEventArgs e)
        {
            e.result = true;
        }

        /// <summary>
        /// IDs are shifted up by 1000 on save and down by 1000 on load. For example, 5 is written
        /// as 1005 and read back as 5, but only if the checkbox is still checked when the file is
        /// loaded.
        /// </summary>
        private void m_ctrlModifyTroIDs_Checked(object sender, RoutedEventArgs e)
        {
            // all IDs in tro-files are modified by 1000
            m_applicationRemoteControl.saveTroFileIDEvent += applicationRemoteControl_saveTroFileIDEvent;
            m_applicationRemoteControl.loadTroFileIDEvent += applicationRemoteControl_loadTroFileIDEvent;
        }

        private void m_ctrlModifyTroIDs_Unchecked(object sender, RoutedEventArgs e)
        {
            m_applicationRemoteControl.saveTroFileIDEvent -= applicationRemoteControl_saveTroFileIDEvent;
            m_applicationRemoteControl.loadTroFileIDEvent -= applicationRemoteControl_loadTroFileIDEvent;
        }

        private void applicationRemoteControl_saveTroFileIDEvent(object sender, CTroFileIDEventArgs e)
        {
            e.id += 1000;
        }

        private void applicationRemoteControl_loadTroFileIDEvent(object sender, CTroFileIDEventArgs e)
        {
            e.id -= 1000;
        }

        /// <summary>
        /// Sends four range commands to the datalogger through executeCommand. Each call passes a
        /// flag, an index and two bounds in the order the command receiver expects.
        /// </summary>
        private void m_ctrlZoomDataLoggerButton_Click(object sender, RoutedEventArgs e)
        {
            m_applicationRemoteControl.executeCommand("Datalogger.SetAxeCurrentRange", false, 0, 0, 5);
            m_applicationRemoteControl.executeCommand("Datalogger.SetAxeCurrentRange", true, 0, 20, 40);
            m_applicationRemoteControl.executeCommand("Datalogger.SetAxeCurrentRange", true, 1, -2, 2);
            m_applicationRemoteControl.executeCommand("Datalogger.SetAxeCurrentRange", true, 2, 0, 3);
        }

        private void startNewFile_Click(object sender, RoutedEventArgs e)
        {
            // Starts a new file through the remote control, passing a name string, a number and an
            // argument array unchanged.
            m_applicationRemoteControl.newFile("3730_3", 301500001, new string[] { "/nosplash" });
        }
    }
}
