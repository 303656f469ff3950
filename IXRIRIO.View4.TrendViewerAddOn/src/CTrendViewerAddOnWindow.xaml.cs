/*
 * Hosts a tabbed trend viewer add-on window. Each top-level virtual directory of the trend viewer
 * type in the database tree gets a tab whose content is a CTrendViewerControl, and
 * m_tabHeaderItems is kept index-aligned with the tab control items so lookups by tree node find
 * both. setDatabase connects the window to the application remote control, registers remote
 * commands and loads the saved layout; saveTrendViewer and loadTrendViewer store directories,
 * graph styles, freeze states and online settings as dataset tables in a per-version file. Online
 * operation runs either through the main application's online mode, by registering unfrozen
 * directories with it, or individually, with an own device connection and a 100 ms timer that
 * issues asynchronous reads at the chosen sampling interval. Dependency property callbacks and
 * remote-control events switch between these modes, and log files can be imported as frozen tabs
 * of fixed graphs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Input;
using System;
using System.IO;
using System.Windows.Threading;
using System.Collections.Generic;
using Microsoft.Win32;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using System.Windows.Media;
using IXRIRIO.CommonWPFControls;
using System.Globalization;
using IXRIRIO.IGfAllBase;
using IXRIRIO.PureBaseTools;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IXRIRIO.View4.TrendViewerAddOn
{
  public partial class CTrendViewerAddOnWindow : UserControl, IAddOnWindow, INotifyPropertyChanged
  {
    /// <summary>
    /// Signatures used to wrap methods when registering them as remote commands or when running
    /// them in the communication thread.
    /// </summary>
    private delegate void loadLogFileDelegate(string a_strFileName);
    private delegate void setOnlineSamplingTimeDelegate(int a_nSamplingTime);
    private delegate TV4Interfaces.ITV4DirectoryTreeNode addNewTrendViewerDelegate(bool a_bEditName);

    /// <summary>
    /// Directory most recently made by addNewTrendViewer; allChangedEvent selects its tab when it
    /// appears, and tabItem_Loaded clears it.
    /// </summary>
    ITV4DirectoryTreeNode m_lastCreatedDir = null;
    /// <summary>
    /// Whether that new tab opens in rename mode once loaded: true from the add button, false for
    /// imported log files.
    /// </summary>
    bool m_bEditLastCreatedDirNew = false;
    /// <summary>
    /// Text block of the previous header click, compared with the next click to detect a slow
    /// second click that starts renaming.
    /// </summary>
    CEditableTextBlock m_lastClickEditTextBlock = null;
    /// <summary>
    /// Timer of the individual online mode, created anew on each successful connect and stopped
    /// when going offline.
    /// </summary>
    DispatcherTimer m_onlineModeTimer = null;
    /// <summary>
    /// True while an asynchronous individual read is outstanding, so checkNextIndividualRead does
    /// not start another one.
    /// </summary>
    bool m_bOnlineReadWaiting = false;
    /// <summary>
    /// Counted as milliseconds in readIndividualCallback and used as a threshold of 10 in
    /// setOnlineSamplingTime.
    /// </summary>
    const int MIN_SAMPLING_TIME = 10;
    /// <summary>
    /// Online mode actually running now, NONE while offline; checkOnlineModeType compares it with
    /// internalOnlineModeType to detect that a restart is needed.
    /// </summary>
    TTrendViewOnlineModeType m_currentOnlineMode = TTrendViewOnlineModeType.NONE;
    /// <summary>
    /// Cached title; updateWindowTitle raises PropertyChanged only when a newly built title differs
    /// from it.
    /// </summary>
    String m_strWindowTitle = "";
    /// <summary>
    /// Request to start the controls, consumed and reset by startOnlineModeInControls, which in
    /// individual mode runs later from the connect callback.
    /// </summary>
    bool m_bStartOnlineInControls = false;
    /// <summary>
    /// Snapshot taken in the version-changing handler so the version-not-changed handler can
    /// restore the tabs.
    /// </summary>
    CTurboDataSet m_versionChangingBackupDataSet = null;
    /// <summary>
    /// Set while a delete is queued in the communication thread; readIndividualDirectories skips
    /// reads until the queued delegate clears it.
    /// </summary>
    bool m_bInDelete = false;
    /// <summary>
    /// Point style for new graphs; setDefaults can replace it from otherSettings.
    /// </summary>
    internal TDrawPointStyles defaultDrawPointStyle { get; private set; } = TDrawPointStyles.Cross;

    public CTrendViewerAddOnWindow()
    {
      // rm must exist before updateWindowTitle runs, since the title text comes from it;
      // isTrendViewerOnline is still false here, so only the base title is used.
      this.rm = new CWPFLanguageResourceManager("TrendViewerAddOnLanguages.xml");
      InitializeComponent();

      this.updateWindowTitle();
    }

    /// <summary>
    /// Writes the virtual trend viewer tree into a_ds, drops imported (frozen and unchangeable)
    /// directories from it, then adds _GRAPH_SETTINGS, _TAB_ITEM_SETTINGS and _ONLINE_SETTINGS
    /// tables. All values are stored as strings.
    /// </summary>
    private void saveTrendViewer(CTurboDataSet a_ds)
    {
      this.applicationRemoteControl.saveVirtualTreeToDataset(a_ds, CTrendViewerDirectoryType.singelton);
      // Must follow saveVirtualTreeToDataset, since it edits the _TREE table written there.
      this.removeDummyGraphs(a_ds);

      CTurboDataTable graphPropTable = new CTurboDataTable("_GRAPH_SETTINGS");
      CTurboDataTable tabItem = new CTurboDataTable("_TAB_ITEM_SETTINGS");
      graphPropTable.addColumn("TabHeaderIndex");
      graphPropTable.addColumn("Index");
      graphPropTable.addColumn("LineColor");
      graphPropTable.addColumn("PointColor");
      graphPropTable.addColumn("DashStyle");
      graphPropTable.addColumn("DrawPointStyle");
      tabItem.addColumn("TabHeaderIndex");
      tabItem.addColumn("isForzen");

      // Counts only tabs that are written, so skipped imported tabs leave no gaps: tabs A,
      // imported B and C are saved as indices 0 and 1. loadTrendViewer reads this number back as a
      // position in m_ctrlMainTabControl.Items.
      int tabHeaderIndex = 0;
      foreach (IBaseTreeNode treeNode in database.currentTreeTable.rootNode.childNodes)
      {
        if (treeNode.treeItemType == TTreeItemTypes.Directory)
        {
          ITV4DirectoryTreeNode trendViewerDirTreeNode = treeNode as ITV4DirectoryTreeNode;
          if (trendViewerDirTreeNode.directoryType == CTrendViewerDirectoryType.singelton)
          {
            CTabHeaderItem tabHeaderItem = this.getTabHeaderItem(trendViewerDirTreeNode);
            // Same rule as removeDummyGraphs: a tab that is frozen and whose freezing cannot be
            // changed is skipped.
            if ((tabHeaderItem.isFrozen == false) || (tabHeaderItem.isFreezableChangeable == true))
            {
              CTrendViewerControl ctrl = this.getTrendViewerControl(trendViewerDirTreeNode);
              tabItem.addRow(tabHeaderIndex.ToString(), tabHeaderItem.isFrozen.ToString());
              // Position of the graph among the directory's children; loading matches graphs by
              // this position, not by identity.
              int index = 0;
              foreach (IBaseTreeNode childTreeNode in trendViewerDirTreeNode.childNodes)
              {
                CTrendViewerGraphProperties graphProp = ctrl.getGraphSettings(childTreeNode);
                // foreground must be a SolidColorBrush here; loadTrendViewer writes back a
                // SolidColorBrush built from the stored line color.
                Color c = (graphProp.foreground as SolidColorBrush).Color;
                graphPropTable.addRow(tabHeaderIndex.ToString(), index.ToString(), CColorHelper.getStringFromColor(c), CColorHelper.getStringFromColor(graphProp.drawPointColor), graphProp.dashStyle.ToString(), graphProp.drawPointStyle.ToString());
                index++;
              }
              tabHeaderIndex++;
            }
          }
        }
      }

      a_ds.addTable(graphPropTable);
      a_ds.addTable(tabItem);

      CTurboDataTable onlineTable = new CTurboDataTable("_ONLINE_SETTINGS");
      onlineTable.addColumn("onlineModeType");
      onlineTable.addColumn("samplingTime");
      onlineTable.addColumn("isOptimizationEnabled");

      // A single row holds the online mode, sampling time and optimization flag as enum and bool
      // names.
      onlineTable.addRow(onlineModeType.ToString(), samplingTime.ToString(), this.isOptimizationEnabled.ToString());
      a_ds.addTable(onlineTable);
    }

    /// <summary>
    /// Removes from _TREE each directory row whose tab is frozen and not changeable, as made by
    /// loadSingleGraphFileFormat, together with its _DIRECTORY_LANGUAGE row. Each row's ID must map
    /// to a node in nodeDictionary and, for directories, to an open tab, or the lookups throw.
    /// </summary>
    private void removeDummyGraphs(CTurboDataSet a_ds)
    {
      CTurboDataTable treeTable = a_ds.getTable("_TREE");
      for (int i = 0; i < treeTable.rowCount; i++)
      {
        int id = int.Parse(treeTable.getItem("ID", i));
        IBaseTreeNode baseTreeNode = this.database.currentTreeTable.nodeDictionary[id];
        if (baseTreeNode.treeItemType == TTreeItemTypes.Directory)
        {
          CTabHeaderItem tabHeaderItem = this.getTabHeaderItem(baseTreeNode as ITV4DirectoryTreeNode);
          //do not remove devicedirs
          if ((tabHeaderItem.isFreezableChangeable == false) && (tabHeaderItem.isFrozen == true))
          {
            // The LinkedID is read before the row is deleted because it is the key into
            // _DIRECTORY_LANGUAGE.
            String dirGuid = treeTable.getItem("LinkedID", i);
            treeTable.deleteRow(i);

            CTurboDataTable dirLanguageTable = a_ds.getTable("_DIRECTORY_LANGUAGE");
            int row = dirLanguageTable.findRowIndex("ID", dirGuid);
            if (row >= 0)
            {
              dirLanguageTable.deleteRow(row);
            }

            // decrement due to the removed row
            i--;
          }
        }
      }
    }

    private string getUserFolderPath()
    {
      return this.applicationRemoteControl.localModuleFilesPath;
    }

    /// <summary>
    /// Builds the per-version layout file name; module "Pump" at version 3 gives
    /// "Pump_v3_trend.tv4TrendViewer".
    /// </summary>
    internal String getDefaultFileName()
    {
      return this.database.moduleName + "_v" + this.database.versionTable.currentVersionNr.ToString() + "_trend.tv4TrendViewer";
    }

    /// <summary>
    /// Loads the layout for the current version: the user folder file when a_bLoadOwnFile is true
    /// and it exists, otherwise the file of the same name in the module directory. If neither
    /// exists nothing is loaded, but events are still fired and the first tab is selected.
    /// </summary>
    internal void loadDefaultTrendViewerForCurrentVersion(bool a_bLoadOwnFile)
    {
      String defaultFile = "";
      if (a_bLoadOwnFile)
      {
        defaultFile = Path.Combine(this.getUserFolderPath(), this.getDefaultFileName());
      }
      // With a_bLoadOwnFile false the path stays empty, File.Exists returns false for it, and the
      // module directory file is tried.
      if (File.Exists(defaultFile) == false)
      {
        defaultFile = Path.Combine(this.database.getAdditionalValue("ModuleDirectory") as String, this.getDefaultFileName());
      }

      if (File.Exists(defaultFile))
      {
        // Read or parse errors are shown through the message box provider instead of propagating.
        try
        {
          CTurboDataSet ds = new CTurboDataSet();
          ds.readXml(defaultFile, false);
          this.loadTrendViewer(ds);
        }
        catch (System.Exception ex)
        {
          (this.database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider).Show(ex);
        }
      }

      // Runs after the load attempt whether or not a file was found.
      this.applicationRemoteControl.fireEvents();
      m_ctrlMainTabControl.SelectedIndex = 0;
    }

    /// <summary>
    /// Restores a layout written by saveTrendViewer: rebuilds the virtual tree, then applies freeze
    /// states, graph styles and online settings by tab position. The tabs for the loaded
    /// directories must be in m_ctrlMainTabControl.Items after fireEvents(true), because every
    /// later step indexes that collection.
    /// </summary>
    private void loadTrendViewer(CTurboDataSet a_ds)
    {
      this.applicationRemoteControl.loadVirtualTreeFromDataset(a_ds, CTrendViewerDirectoryType.singelton);
      this.applicationRemoteControl.fireEvents(true);

      CTurboDataTable tabItem = a_ds.getTable("_TAB_ITEM_SETTINGS");
      for (int t = 0; t < tabItem.rowCount; t++)
      {
        // TabHeaderIndex is a position in the tab control, matching the counting in
        // saveTrendViewer.
        int tabHeaderIndex = Int32.Parse(tabItem.getItem("TabHeaderIndex", t));
        bool isForzen = Boolean.Parse(tabItem.getItem("isForzen", t));
        TabItem item = m_ctrlMainTabControl.Items[tabHeaderIndex] as TabItem;
        CTabHeaderItem header = item.Header as CTabHeaderItem;
        header.isFrozen = isForzen;
      }

      CTurboDataTable graphPropTable = a_ds.getTable("_GRAPH_SETTINGS");
      for (int i = 0; i < graphPropTable.rowCount; i++)
      {
        int tabHeaderIndex = Int32.Parse(graphPropTable.getItem("TabHeaderIndex", i));
        TabItem item = m_ctrlMainTabControl.Items[tabHeaderIndex] as TabItem;
        CTabHeaderItem header = item.Header as CTabHeaderItem;
        var ctrl = this.getTrendViewerControl(header.treeNode);

        int index = Int32.Parse(graphPropTable.getItem("Index", i));
        // Rows whose graph index lies past the directory's child count are ignored instead of
        // throwing.
        if (index < header.treeNode.childNodes.Count)
        {
          CTrendViewerGraphProperties graphProp = ctrl.getGraphSettings(header.treeNode.childNodes[index]);
          // Skips the first two characters of the stored color and reads the next eight as hex
          // byte pairs in alpha, red, green, blue order; if characters 2 to 9 are FF102030, the
          // color is A=255, R=16, G=32, B=48.
          Color lineColor = Color.FromArgb(
            Convert.ToByte(graphPropTable.getItem("LineColor", i).Substring(2, 2), 16),
            Convert.ToByte(graphPropTable.getItem("LineColor", i).Substring(4, 2), 16),
            Convert.ToByte(graphPropTable.getItem("LineColor", i).Substring(6, 2), 16),
            Convert.ToByte(graphPropTable.getItem("LineColor", i).Substring(8, 2), 16));
          Color pointColor = Color.FromArgb(
            Convert.ToByte(graphPropTable.getItem("PointColor", i).Substring(2, 2), 16),
            Convert.ToByte(graphPropTable.getItem("PointColor", i).Substring(4, 2), 16),
            Convert.ToByte(graphPropTable.getItem("PointColor", i).Substring(6, 2), 16),
            Convert.ToByte(graphPropTable.getItem("PointColor", i).Substring(8, 2), 16));
          graphProp.foreground = new SolidColorBrush(lineColor);
          graphProp.drawPointColor = pointColor;
          graphProp.drawPointStyle = (TDrawPointStyles)TDrawPointStyles.Parse(typeof(TDrawPointStyles), graphPropTable.getItem("DrawPointStyle", i));
          graphProp.dashStyle = (IGfAllBase.DashStyle)IGfAllBase.DashStyle.Parse(typeof(IGfAllBase.DashStyle), graphPropTable.getItem("DashStyle", i));
          // The list is rebuilt after each graph's properties change so the control shows them.
          ctrl.rebuildList();
        }
      }

      CTurboDataTable onlineTable = a_ds.getTable("_ONLINE_SETTINGS");
      // Only row 0 is read; Enum.Parse throws on a name unknown to the enum.
      this.onlineModeType = (TTrendViewOnlineModeType)Enum.Parse(typeof(TTrendViewOnlineModeType), onlineTable.getItem("onlineModeType", 0));
      this.samplingTime = (TTrendViewerSamplingTimes)Enum.Parse(typeof(TTrendViewerSamplingTimes), onlineTable.getItem("samplingTime", 0));
      // Files without the isOptimizationEnabled column keep the current setting.
      if (onlineTable.containsColumn("isOptimizationEnabled"))
      {
        this.isOptimizationEnabled = Boolean.Parse(onlineTable.getItem("isOptimizationEnabled", 0));
      }
      // Called explicitly because setting a dependency property to the value it already holds
      // raises no change callback, yet the online mode still has to be rechecked after a load.
      this.onOnlineModeTypeChanged();
    }

    /// <summary>
    /// Deletes every top-level trend viewer directory through the remote control.
    /// </summary>
    internal void deleteTrendViewerTree()
    {
      for (int i = 0; i < this.database.currentTreeTable.rootNode.childNodes.Count; i++)
      {
        IBaseTreeNode childNode = this.database.currentTreeTable.rootNode.childNodes[i];
        if ((childNode.treeItemType == TTreeItemTypes.Directory) && ((childNode as TV4Interfaces.ITV4DirectoryTreeNode).directoryType == CTrendViewerDirectoryType.singelton))
        {
          this.applicationRemoteControl.deleteVirtualTreeNode(childNode);
          // The decrement keeps i on the node that moves into slot i once the deleted one leaves
          // childNodes.
          i--;
        }
      }
    }

    /// <summary>
    /// Raised by onIsTrendViewerOnlineChangedEvent before the window itself goes online or offline.
    /// </summary>
    public event EventHandler isTrendViewerOnlineChangedEvent;

    //IS_OPTIMIZATION_ENABLED
    public bool isOptimizationEnabled
    {
      get { return (bool)GetValue(isOptimizationEnabledProperty); }
      set { SetValue(isOptimizationEnabledProperty, value); }
    }
    /// <summary>
    /// Default false; each change reaches every trend viewer control through
    /// onIsOptimizationEnabledChanged.
    /// </summary>
    public static readonly DependencyProperty isOptimizationEnabledProperty =
    DependencyProperty.Register("isOptimizationEnabled", typeof(bool), typeof(CTrendViewerAddOnWindow), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, onIsOptimizationEnabledCallback));

    static void onIsOptimizationEnabledCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      CTrendViewerAddOnWindow control = d as CTrendViewerAddOnWindow;
      control.onIsOptimizationEnabledChanged();
    }

    /// <summary>
    /// Visits top-level trend viewer directories and asks each tab's control to apply the new
    /// setting; a directory without a tab makes getTrendViewerControl throw.
    /// </summary>
    void onIsOptimizationEnabledChanged()
    {
      foreach (IBaseTreeNode childNode in this.database.currentTreeTable.rootNode.childNodes)
      {
        if (childNode.treeItemType == TTreeItemTypes.Directory)
        {
          var itv4DirNode = childNode as ITV4DirectoryTreeNode;
          if (itv4DirNode.directoryType == CTrendViewerDirectoryType.singelton)
          {
            this.getTrendViewerControl(itv4DirNode).updateOptimizationSetting();
          }
        }
      }
    }

    #region Variables
    /// <summary>
    /// Header of every trend viewer tab in the same order as the tab control items, so entry i
    /// belongs to Items[i]; the tab control holds one further item after them.
    /// </summary>
    private List<CTabHeaderItem> m_tabHeaderItems = new List<CTabHeaderItem>();
    /// <summary>
    /// Minimum gap between two clicks on the same header text for the second click to start
    /// renaming.
    /// </summary>
    private static readonly System.TimeSpan EDIT_CLICK_TIME = new System.TimeSpan(0, 0, 0, 0, 500);
    /// <summary>
    /// Interval of the individual online timer, which only checks whether the next read is due.
    /// </summary>
    private static readonly TimeSpan ONLINE_TIMER_TIMESPAN = new TimeSpan(0, 0, 0, 0, 100);

    //sychronouse onlinemode
    private List<IBaseDirectoryTreeNode> m_syncOnlineDirTreeNodes = new List<IBaseDirectoryTreeNode>();

    /// <summary>
    /// Time of the last recorded header click; MinValue means no click is pending.
    /// </summary>
    DateTime m_LastClickTime = DateTime.MinValue;
    /// <summary>
    /// Start time of the last individual read, used with the sampling time to schedule the next
    /// one.
    /// </summary>
    DateTime m_lastOnlineReadTime = DateTime.MinValue;
    #endregion

    #region Properties

    #region OnlineStuff
    //isSomeoneOnline
    public bool isSomeoneOnline
    {
      get { return (bool)GetValue(isSomeoneOnlineProperty); }
      set { SetValue(isSomeoneOnlineProperty, value); }
    }
    /// <summary>
    /// Mirrors applicationRemoteControl.isDeviceConnectionOpen, updated in the connection-open
    /// handler.
    /// </summary>
    public static readonly DependencyProperty isSomeoneOnlineProperty =
    DependencyProperty.Register("isSomeoneOnline", typeof(bool), typeof(CTrendViewerAddOnWindow), 
    new FrameworkPropertyMetadata(false));

    //ONLINE_MODE_TYPE
    public TTrendViewOnlineModeType onlineModeType
    {
      get { return (TTrendViewOnlineModeType)GetValue(onlineModeTypeProperty); }
      set { SetValue(onlineModeTypeProperty, value); }
    }
    /// <summary>
    /// Default ONLINE_WITH_MAINAPP; every change runs onOnlineModeTypeChanged, which adjusts the
    /// sampling time and may restart online operation.
    /// </summary>
    public static readonly DependencyProperty onlineModeTypeProperty =
    DependencyProperty.Register("onlineModeType", typeof(TTrendViewOnlineModeType), typeof(CTrendViewerAddOnWindow),
    new FrameworkPropertyMetadata(TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP, FrameworkPropertyMetadataOptions.None, onlineModeTypeChanged));
    static void onlineModeTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      CTrendViewerAddOnWindow control = d as CTrendViewerAddOnWindow;
      control.onOnlineModeTypeChanged();
    }

    //SAMPLING_TIME
    public TTrendViewerSamplingTimes samplingTime
    {
      get { return (TTrendViewerSamplingTimes)GetValue(samplingTimeProperty); }
      set { SetValue(samplingTimeProperty, value); }
    }
    /// <summary>
    /// Default INVALID, meaning no individual sampling interval; changes recheck the online mode
    /// and refresh the title.
    /// </summary>
    public static readonly DependencyProperty samplingTimeProperty =
    DependencyProperty.Register("samplingTime", typeof(TTrendViewerSamplingTimes), typeof(CTrendViewerAddOnWindow),
    new FrameworkPropertyMetadata(TTrendViewerSamplingTimes.INVALID, FrameworkPropertyMetadataOptions.None, samplingTimeChanged));
    static void samplingTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      CTrendViewerAddOnWindow control = d as CTrendViewerAddOnWindow;
      control.onSamplingTimeChanged();
    }

    //HAS_TREND_VIEWER_ONLINE_ERROR
    public bool hasTrendViewerOnlineError
    {
      get { return (bool)GetValue(hasTrendViewerOnlineErrorProperty); }
      set { SetValue(hasTrendViewerOnlineErrorProperty, value);  }
    }
    /// <summary>
    /// Set by the online problem handler while online, cleared whenever the window goes online or
    /// offline internally.
    /// </summary>
    public static readonly DependencyProperty hasTrendViewerOnlineErrorProperty =
    DependencyProperty.Register("hasTrendViewerOnlineError", typeof(bool), typeof(CTrendViewerAddOnWindow),
    new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

    //IS_TREND_VIEWER_ONLINE
    public bool isTrendViewerOnline
    {
      get { return (bool)GetValue(isTrendViewerOnlineProperty); }
      set { SetValue(isTrendViewerOnlineProperty, value); }
    }
    /// <summary>
    /// Main on/off switch; its change callback raises isTrendViewerOnlineChangedEvent and then
    /// connects or disconnects.
    /// </summary>
    public static readonly DependencyProperty isTrendViewerOnlineProperty =
    DependencyProperty.Register("isTrendViewerOnline", typeof(bool), typeof(CTrendViewerAddOnWindow),
    new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, isTrendViewerOnlineChanged));
    static void isTrendViewerOnlineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      CTrendViewerAddOnWindow control = d as CTrendViewerAddOnWindow;
      control.onIsTrendViewerOnlineChangedEvent();
    }


    #endregion

    public CWPFLanguageResourceManager rm { get; internal set; } = null;
    /// <summary>
    /// database and applicationRemoteControl stay null until setDatabase; most methods dereference
    /// them, so they need setDatabase first.
    /// </summary>
    internal IBaseDatabase database { get; private set; } = null;
    internal IApplicationRemoteControl applicationRemoteControl { get; private set; } = null;

    /// <summary>
    /// Builds the title from the base string plus, when online, the mode and, in individual mode,
    /// the sampling interval text inside parentheses. A sampling time of INVALID in individual mode
    /// reaches the default branch and throws; onOnlineModeTypeChanged replaces INVALID with MAX
    /// when individual mode is chosen.
    /// </summary>
    private void updateWindowTitle()
    {
      String strWindowTitle = this.rm.getString("strTrendViewerWindowTitle");
      if (this.isTrendViewerOnline == true)
      {
        if (this.onlineModeType == TTrendViewOnlineModeType.INDIVIDUAL_ONLINE_MODE)
        {
          strWindowTitle += " (" + this.rm.getString("strIndividualOnline") + ", " + this.rm.getString("strSamplingTime") + " ";
          switch (this.samplingTime)
          {
            case TTrendViewerSamplingTimes.MAX:
              strWindowTitle += this.rm.getString("strMax");
              break;
            case TTrendViewerSamplingTimes.EVERY_5_SEC:
              strWindowTitle += this.rm.getString("str5Sec");
              break;
            case TTrendViewerSamplingTimes.EVERY_10_SEC:
              strWindowTitle += this.rm.getString("str10Sec");
              break;
            case TTrendViewerSamplingTimes.EVERY_30_SEC:
              strWindowTitle += this.rm.getString("str30Sec");
              break;
            case TTrendViewerSamplingTimes.EVERY_1_MIN:
              strWindowTitle += this.rm.getString("str1Min");
              break;
            case TTrendViewerSamplingTimes.EVERY_5_MIN:
              strWindowTitle += this.rm.getString("str5Min");
              break;
            default:
              throw new System.Exception("Unknown Sampling time:" + this.samplingTime.ToString());
          }
          strWindowTitle += ")";
        }
        else
        {
          strWindowTitle += " (" + this.rm.getString("strOnlineWithMainApp") + ")";
        }
      }

      // Observers learn of the change through the windowTitle property name, and only when the
      // text differs.
      if (m_strWindowTitle != strWindowTitle)
      {
        m_strWindowTitle = strWindowTitle;
        if (this.PropertyChanged != null)
        {
          this.PropertyChanged(this, new PropertyChangedEventArgs("windowTitle"));
        }
      }
    }

    /// <summary>
    /// Fixed identifier of this add-on window, returned by guid.
    /// </summary>
    private static readonly Guid m_guid = new Guid("ADD2DACC-DEC7-4b6c-998C-34C138BDA980");
    public Guid guid
    {
      get { return m_guid; }
    }

    /// <summary>
    /// Docking and placement values reported to the host through IAddOnWindow.
    /// </summary>
    public TDockSituations defaultDock
    {
      get { return TDockSituations.RightAutomatic; }
    }

    public TDockSituations allowedDocking
    {
      get { return TDockSituations.AllDock; }
    }

    /// <summary>
    /// A new Guid with the same fixed value is built on each read.
    /// </summary>
    public Guid mergeWithWindow
    {
      get { return new Guid("7F15F2EE-D2A6-47f9-A65E-11C3E4139314"); }
    }

    public int order
    {
      get { return 2000; }
    }

    /// <summary>
    /// The control itself is what the host embeds.
    /// </summary>
    public Object frameworkElement
    {
      get { return this; }
    }

    public event EventHandler visiblityRequestedEvent;




    /// <summary>
    /// Backed by m_strWindowTitle, which only updateWindowTitle changes.
    /// </summary>
    public String windowTitle
    {
      get { return m_strWindowTitle; }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Preferred size of 800 by 330 handed to the host.
    /// </summary>
    public IXRIRIO.GARNOTEC.TSize requestedSize
    {
      get { return new IXRIRIO.GARNOTEC.TSize(800, 330); }
    }

    #endregion

    #region Events

    /// <summary>
    /// A new sampling time can change internalOnlineModeType, since MAX with the application online
    /// runs as main-app mode, so online operation is rechecked before the title is updated.
    /// </summary>
    private void onSamplingTimeChanged()
    {
      this.checkOnlineModeType();
      this.updateWindowTitle();
    }

    /// <summary>
    /// Main-app mode forces the sampling time to INVALID, and individual mode replaces INVALID with
    /// MAX; each such assignment runs onSamplingTimeChanged first. It reads
    /// applicationRemoteControl, so it must not run before setDatabase.
    /// </summary>
    private void onOnlineModeTypeChanged()
    {
      if (this.onlineModeType == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP)
      {
        this.samplingTime = TTrendViewerSamplingTimes.INVALID;
      }
      else if ((this.onlineModeType == TTrendViewOnlineModeType.INDIVIDUAL_ONLINE_MODE) &&
        (this.samplingTime == TTrendViewerSamplingTimes.INVALID))
      {
        this.samplingTime = TTrendViewerSamplingTimes.MAX;
      }
      // When the effective mode is main-app and the application is already online, the window goes
      // online too.
      if ((this.internalOnlineModeType == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP) &&
        (this.applicationRemoteControl.isOnlineMode == true))
      {
        this.isTrendViewerOnline = true;
      }
      this.checkOnlineModeType();
      this.updateWindowTitle();
    }

    /// <summary>
    /// The mode actually run: online individual mode with MAX sampling while the application is
    /// online runs as main-app mode. Individual, MAX, application online gives ONLINE_WITH_MAINAPP;
    /// the same with EVERY_5_SEC gives INDIVIDUAL_ONLINE_MODE.
    /// </summary>
    internal TTrendViewOnlineModeType internalOnlineModeType
    {
      get
      {
        //Check if only sampling time is max in online with app mode, than switch to individual (Effizienzsteigerung)
        if (this.isTrendViewerOnline == true && this.onlineModeType == TTrendViewOnlineModeType.INDIVIDUAL_ONLINE_MODE &&
          this.applicationRemoteControl.isOnlineMode == true && this.samplingTime == TTrendViewerSamplingTimes.MAX)
        {
          return TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP;
        }

        return this.onlineModeType;
      }
    }
    /// <summary>
    /// The event is raised first, then the window goes online or offline with the controls started
    /// or stopped, then the title is rebuilt.
    /// </summary>
    protected virtual void onIsTrendViewerOnlineChangedEvent()
    {
      if (this.isTrendViewerOnlineChangedEvent != null)
      {
        this.isTrendViewerOnlineChangedEvent(this, EventArgs.Empty);
      }
      if (this.isTrendViewerOnline == true)
      {
        this.goOnlineInternal(true);
      }
      else
      {
        this.goOfflineInternal(true);
      }
      this.updateWindowTitle();
    }

    /// <summary>
    /// Identifies this window's own device connection in individual mode; Guid.Empty when none is
    /// open.
    /// </summary>
    Guid m_connectionGuid = Guid.Empty;
    /// <summary>
    /// Starts online operation in the effective mode. Individual mode opens a device connection
    /// with a fresh GUID and leaves starting the controls to connectCallback; main-app mode starts
    /// the controls and registers unfrozen directories with the application at once.
    /// a_bStartOnlineOnControls decides whether the controls are started at all.
    /// </summary>
    private void goOnlineInternal(bool a_bStartOnlineOnControls)
    {
      m_bStartOnlineInControls = a_bStartOnlineOnControls;
      this.hasTrendViewerOnlineError = false;
      m_bOnlineReadWaiting = false;
      if (this.internalOnlineModeType == TTrendViewOnlineModeType.INDIVIDUAL_ONLINE_MODE)
      {
        // The mode is recorded before the connect completes, so checkOnlineModeType already treats
        // it as running.
        m_currentOnlineMode = internalOnlineModeType;
        m_connectionGuid = Guid.NewGuid();
        this.applicationRemoteControl.beginConnectToDevice(m_connectionGuid, connectCallback, true, null);
      }
      else
      {
        m_currentOnlineMode = internalOnlineModeType;
        this.startOnlineModeInControls();
        this.updateSyncOnlineDirectories();
      }
    }

    /// <summary>
    /// Starts every unfrozen trend viewer tab and marks frozen ones as locked-and-online, but only
    /// when the request flag is set; the flag is cleared afterwards in every case, so a later call
    /// does nothing until goOnlineInternal sets it again.
    /// </summary>
    private void startOnlineModeInControls()
    {
      if (m_bStartOnlineInControls == true)
      {
        //start online
        foreach (IBaseTreeNode childNode in this.database.currentTreeTable.rootNode.childNodes)
        {
          if (childNode.treeItemType == TTreeItemTypes.Directory)
          {
            var itv4DirNode = childNode as ITV4DirectoryTreeNode;
            if (itv4DirNode.directoryType == CTrendViewerDirectoryType.singelton)
            {
              CTrendViewerControl trendViewerCtrl = this.getTrendViewerControl(itv4DirNode);
              if (this.getTabHeaderItem(itv4DirNode).isFrozen == false)
              {
                trendViewerCtrl.startOnline();
                trendViewerCtrl.isLockedAndOnline = false;
              }
              else
              {
                trendViewerCtrl.isLockedAndOnline = true;
              }
            }
          }
        }
      }
      m_bStartOnlineInControls = false;
    }

    /// <summary>
    /// Stops the unfrozen tabs and clears the locked flag on every trend viewer tab, frozen ones
    /// included.
    /// </summary>
    private void stopOnlineModeInControls()
    {
      //stop online
      foreach (IBaseTreeNode childNode in this.database.currentTreeTable.rootNode.childNodes)
      {
        if (childNode.treeItemType == TTreeItemTypes.Directory)
        {
          var itv4DirNode = childNode as ITV4DirectoryTreeNode;
          if (itv4DirNode.directoryType == CTrendViewerDirectoryType.singelton)
          {
            CTrendViewerControl trendViewerCtrl = this.getTrendViewerControl(itv4DirNode);
            if (this.getTabHeaderItem(itv4DirNode).isFrozen == false)
            {
              trendViewerCtrl.stopOnline();
            }
            trendViewerCtrl.isLockedAndOnline = false;
          }
        }
      }
    }

    /// <summary>
    /// Restarts online operation when the effective mode no longer matches the running one. The
    /// error flag is captured first because goOfflineInternal clears it; the controls are not
    /// stopped and are restarted only if an error had been flagged. Changing from EVERY_5_SEC to
    /// MAX while the application is online turns individual into main-app mode and triggers this
    /// restart.
    /// </summary>
    private void checkOnlineModeType()
    {
      if (this.isTrendViewerOnline == true && this.internalOnlineModeType != m_currentOnlineMode)
      {
        var hasError = this.hasTrendViewerOnlineError;
        this.goOfflineInternal(false);
        this.goOnlineInternal(hasError);
      }
    }

    /// <summary>
    /// Removing first means repeated calls never register a directory twice.
    /// </summary>
    private void updateSyncOnlineDirectories()
    {
      this.removeSyncDirectories();
      this.addSyncDirectories();
    }

    /// <summary>
    /// Registers each unfrozen trend viewer directory with the application's online mode and
    /// records it so removeSyncDirectories can unregister it.
    /// </summary>
    private void addSyncDirectories()
    {
      foreach (IBaseTreeNode childNode in this.database.currentTreeTable.rootNode.childNodes)
      {
        if (childNode.treeItemType == TTreeItemTypes.Directory)
        {
          var itv4DirNode = childNode as ITV4DirectoryTreeNode;
          if (itv4DirNode.directoryType == CTrendViewerDirectoryType.singelton)
          {
            if (this.getTabHeaderItem(itv4DirNode).isFrozen == false)
            {
              m_syncOnlineDirTreeNodes.Add(itv4DirNode);
              this.applicationRemoteControl.addDirectoryToOnlineMode(itv4DirNode);
            }
          }
        }
      }
    }

    private void removeSyncDirectories()
    {
      foreach (IBaseDirectoryTreeNode dir in m_syncOnlineDirTreeNodes)
      {
        this.applicationRemoteControl.removeDirectoryFromOnlineMode(dir);
      }
      m_syncOnlineDirTreeNodes.Clear();
    }

    /// <summary>
    /// Handles the connect result on the UI thread through CWPFInvokeWrapper. A version-converted
    /// result is ignored; a failed connect sets isTrendViewerOnline to false, whose callback runs
    /// goOfflineInternal; success starts the controls if requested and starts the polling timer.
    /// </summary>
    private void connectCallback(AsyncCommResult a_result, Boolean a_bVersionConverted, Object a_tag)
    {
      MethodInvoker method = delegate
      {
        if (a_bVersionConverted == true)
        {
          return;
        }

        if (a_result != AsyncCommResult.Ok)
        {
          this.isTrendViewerOnline = false;
          // do not show error because the software will show it!
        }
        else
        {
          this.startOnlineModeInControls();
          // A new timer is created on every successful connect; goOfflineInternal stops the
          // current one.
          m_onlineModeTimer = new DispatcherTimer(ONLINE_TIMER_TIMESPAN, DispatcherPriority.Normal, onlineTimerCallback, this.Dispatcher);
          m_onlineModeTimer.Start();
        }
      };

      CWPFInvokeWrapper invoker = new CWPFInvokeWrapper(this);
      invoker.invoke(method);
    }

    private void onlineTimerCallback(object sender, System.EventArgs args)
    {
      this.checkNextIndividualRead();
    }

    /// <summary>
    /// Starts one asynchronous read of all unfrozen trend viewer directories. It does nothing while
    /// offline, during a queued delete, or when those directories hold no graphs; in that last case
    /// m_bOnlineReadWaiting stays false and the timer retries on its next tick.
    /// </summary>
    private void readIndividualDirectories()
    {
      if (this.isTrendViewerOnline == false)
      {
        return;
      }
      if (m_bInDelete == true)
      {
        return;
      }

      List<IBaseTreeNode> directories = new List<IBaseTreeNode>();
      int graphsOnDirectory = 0;
      foreach (IBaseTreeNode childNode in this.database.currentTreeTable.rootNode.childNodes)
      {
        if (childNode.treeItemType == TTreeItemTypes.Directory)
        {
          var itv4DirNode = childNode as ITV4DirectoryTreeNode;
          if (itv4DirNode.directoryType == CTrendViewerDirectoryType.singelton)
          {
            if (this.getTabHeaderItem(itv4DirNode).isFrozen == false)
            {
              directories.Add(itv4DirNode);
              graphsOnDirectory += itv4DirNode.childNodes.Count;
            }
          }
        }
      }

      if(graphsOnDirectory == 0)
      {
        return;
      }
      // async read
      m_lastOnlineReadTime = DateTime.Now;
      m_bOnlineReadWaiting = true;
      this.applicationRemoteControl.beginReadTreeNodes(directories, true, false, false, true, readIndividualCallback, null);
    }

    /// <summary>
    /// Completion of an individual read, which may arrive off the UI thread.
    /// </summary>
    private void readIndividualCallback(AsyncCommResult a_result, Boolean a_bVersionConverted, Object a_tag)
    {
      // Here MIN_SAMPLING_TIME counts milliseconds: a reply within 10 ms of the request makes this
      // thread sleep 10 ms before handing over.
      if ((DateTime.Now - m_lastOnlineReadTime).TotalMilliseconds < MIN_SAMPLING_TIME)
      {
        // sleep to give the driver some time to send the read request
        System.Threading.Thread.Sleep(MIN_SAMPLING_TIME);
      }

      MethodInvoker action = delegate
      {
        m_bOnlineReadWaiting = false;
        // A partial result still counts as success and immediately checks for the next read; any
        // other result takes the window offline.
        if (a_result == AsyncCommResult.Ok || a_result == AsyncCommResult.NotAllRequestReceived)
        {
          this.checkNextIndividualRead();
        }
        else // Error or NotAnswered not allowed
        {
          this.isTrendViewerOnline = false;
          // do not show error because the software will show it!
        }
      };

      CWPFInvokeWrapper invoker = new CWPFInvokeWrapper(this);

      // Runs inline when already on the UI thread, otherwise marshals the action there.
      if (invoker.isInvokeRequired)
      {
        invoker.invoke(action);
      }
      else
      {
        action();
      }
    }

    /// <summary>
    /// Called by the timer and after each read, and only acts in individual mode. The sampling
    /// enum's numeric value is taken as seconds; a read starts when none is pending and that many
    /// seconds have passed since the last read began, so a value of 5 with the last read at t=0 s
    /// lets the first check after t=5 s start the next one.
    /// </summary>
    private void checkNextIndividualRead()
    {
      if (m_currentOnlineMode != TTrendViewOnlineModeType.INDIVIDUAL_ONLINE_MODE)
      {
        return;
      }
      TimeSpan sampling = new TimeSpan((long)this.samplingTime * TimeSpan.TicksPerSecond);

      if (m_bOnlineReadWaiting == false &&
        DateTime.Now > m_lastOnlineReadTime + sampling)
      {
        this.readIndividualDirectories();
      }
      // Runs on every check, so a mode change from the sampling time or the application's online
      // state is picked up between reads.
      this.checkOnlineModeType();
    }

    /// <summary>
    /// Ends the running mode: individual mode stops the timer and disconnects its own connection,
    /// main-app mode unregisters the sync directories. The error flag and m_currentOnlineMode are
    /// reset either way, and the controls are stopped only when a_bStopOnlineInControls is true.
    /// </summary>
    private void goOfflineInternal(bool a_bStopOnlineInControls)
    {
      this.hasTrendViewerOnlineError = false;
      if (m_currentOnlineMode == TTrendViewOnlineModeType.INDIVIDUAL_ONLINE_MODE)
      {
        if(m_onlineModeTimer != null)
        {
          m_onlineModeTimer.Stop();
        }
        this.applicationRemoteControl.beginDisconnectFromDevice(m_connectionGuid, null, null);
        m_connectionGuid = Guid.Empty;
      }
      else
      {
        this.removeSyncDirectories();
      }
      m_currentOnlineMode = TTrendViewOnlineModeType.NONE;
      if(a_bStopOnlineInControls == true)
      {
        this.stopOnlineModeInControls();
      }
    }

    /// <summary>
    /// In effective main-app mode the window's online state follows the application's; the mode is
    /// rechecked afterwards because the application's state feeds internalOnlineModeType.
    /// </summary>
    private void applicationRemoteControl_isOnlineModeChangedEvent(object sender, EventArgs e)
    {
      if (this.internalOnlineModeType == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP)
      {
        this.isTrendViewerOnline = this.applicationRemoteControl.isOnlineMode;
      }
      this.checkOnlineModeType();
    }

    /// <summary>
    /// Connects the window to a database: the remote control is taken from the database's
    /// additional values, events are subscribed and commands registered, then the language is
    /// applied, the layout for the current version loaded and defaults read. otherSettings must be
    /// assigned before this call because setDefaults reads it.
    /// </summary>
    internal void setDatabase(IBaseDatabase a_database)
    {
      this.database = a_database;
      this.database.languageChangedEvent += new EventHandler(database_languageChangedEvent);
      this.applicationRemoteControl = this.database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
      this.applicationRemoteControl.allChangedEvent += applicationRemoteControl_allChangedEvent;
      this.applicationRemoteControl.isOnlineModeChangedEvent += applicationRemoteControl_isOnlineModeChangedEvent;
      this.applicationRemoteControl.versionChangedEvent += applicationRemoteControl_versionChangedEvent;
      this.applicationRemoteControl.versionChangingEvent += applicationRemoteControl_versionChangingEvent;
      this.applicationRemoteControl.versionNotChangedEvent += applicationRemoteControl_versionNotChangedEvent;
      this.applicationRemoteControl.onlineModeProblemEvent += applicationRemoteControl_onlineModeProblemEvent;
      this.applicationRemoteControl.defaultsLoadedEvent += applicationRemoteControl_defaultsLoadedEvent;
      this.applicationRemoteControl.isDeviceConnectionOpenChangedEvent += applicationRemoteControl_isDeviceConnectionOpenChangedEvent;
      // loadLogFile and setOnlineSamplingTime take an argument and use their own delegate types;
      // the other commands take none.
      this.applicationRemoteControl.registerCommand("TrendViewer.loadLogFile", new loadLogFileDelegate(this.loadSingleGraphFileFormat));
      this.applicationRemoteControl.registerCommand("TrendViewer.goOnline", new MethodInvoker(this.goOnline));
      this.applicationRemoteControl.registerCommand("TrendViewer.goOffline", new MethodInvoker(this.goOffline));
      this.applicationRemoteControl.registerCommand("TrendViewer.switchToIndividualOnlineMode", new MethodInvoker(this.switchToIndividualOnlineMode));
      this.applicationRemoteControl.registerCommand("TrendViewer.switchToOnlineWithMainAppMode", new MethodInvoker(this.switchToOnlineWithMainAppMode));
      this.applicationRemoteControl.registerCommand("TrendViewer.setOnlineSamplingTime", new setOnlineSamplingTimeDelegate(this.setOnlineSamplingTime));
      this.applicationRemoteControl.registerCommand("TrendViewer.enableOptimization", new MethodInvoker(this.enableOptimization));
      this.applicationRemoteControl.registerCommand("TrendViewer.disableOptimization", new MethodInvoker(this.disableOptimization));
      this.applicationRemoteControl.appClosingEvent += this.applicationRemoteControl_appClosingEvent;
      this.applicationRemoteControl.appNotClosingEvent += this.applicationRemoteControl_appNotClosingEvent;

      this.updateLanguage();
      this.loadDefaultTrendViewerForCurrentVersion(true);

      this.setDefaults();
    }

    internal Dictionary<String, string> otherSettings { get; set; } = null;
    /// <summary>
    /// Reads "defaultDrawPointStyle" from otherSettings; a missing or empty entry keeps Cross, and
    /// a name unknown to TDrawPointStyles throws.
    /// </summary>
    private void setDefaults()
    {
      String strDefaultValue;
      this.otherSettings.TryGetValue("defaultDrawPointStyle", out strDefaultValue);
      if (String.IsNullOrEmpty(strDefaultValue) == false)
      {
        defaultDrawPointStyle = (TDrawPointStyles)TDrawPointStyles.Parse(typeof(TDrawPointStyles), strDefaultValue); 
      }
    }

    /// <summary>
    /// The command targets only set properties; the dependency property callbacks do the switching.
    /// </summary>
    private void goOnline()
    {
      this.isTrendViewerOnline = true;
    }

    private void goOffline()
    {
      this.isTrendViewerOnline = false;
    }

    private void switchToIndividualOnlineMode()
    {
      this.onlineModeType = TTrendViewOnlineModeType.INDIVIDUAL_ONLINE_MODE;
    }

    private void switchToOnlineWithMainAppMode()
    {
      this.onlineModeType = TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP;
    }

    private void enableOptimization()
    {
      this.isOptimizationEnabled = true;
    }

    private void disableOptimization()
    {
      this.isOptimizationEnabled = false;
    }

    /// <summary>
    /// Maps seconds to the nearest lower sampling step, each later test overriding the earlier
    /// ones: 45 ends at EVERY_30_SEC and 3 at MAX. Values of 5 and above pass through every lower
    /// step on the way, and each change there runs onSamplingTimeChanged.
    /// </summary>
    private void setOnlineSamplingTime(int a_nSamplingTime)
    {
      //Rounded to the SamplingTimeTypes
      if (a_nSamplingTime < 5)
      {
        this.samplingTime = TTrendViewerSamplingTimes.MAX;
      }
      if (a_nSamplingTime >= 5)
      {
        this.samplingTime = TTrendViewerSamplingTimes.EVERY_5_SEC;
      }
      if (a_nSamplingTime >= MIN_SAMPLING_TIME)
      {
        this.samplingTime = TTrendViewerSamplingTimes.EVERY_10_SEC;
      }
      if (a_nSamplingTime >= 30)
      {
        this.samplingTime = TTrendViewerSamplingTimes.EVERY_30_SEC;
      }
      if (a_nSamplingTime >= 60)
      {
        this.samplingTime = TTrendViewerSamplingTimes.EVERY_1_MIN;
      }
      if (a_nSamplingTime >= 300)
      {
        this.samplingTime = TTrendViewerSamplingTimes.EVERY_5_MIN;
      }
    }

    /// <summary>
    /// Unless closing was cancelled, stops online operation without stopping the controls and saves
    /// the layout to the user folder file of the current version; an IOException on writing is
    /// ignored so closing goes on.
    /// </summary>
    private void applicationRemoteControl_appClosingEvent(object sender, CAppClosingEventArgs e)
    {
      if (e.cancelClosing)
      {
        return;
      }
      if (this.isTrendViewerOnline == true)
      {
        this.goOfflineInternal(false);
      }

      var ds = new CTurboDataSet();
      this.saveTrendViewer(ds);

      string defaultFile = Path.Combine(this.getUserFolderPath(), this.getDefaultFileName());
      try
      {
        ds.saveXml(defaultFile);
      }
      catch(IOException){ }
    }
	
		/// <summary>
		/// Closing was aborted, so online operation resumes; the controls were left running by the
		/// closing handler and are not restarted.
		/// </summary>
		private void applicationRemoteControl_appNotClosingEvent(object sender, EventArgs e)
    {
      if (this.isTrendViewerOnline == true)
      {
        this.goOnlineInternal(false);
      }
    }

    /// <summary>
    /// Frozen tabs, imported log files among them, keep their data.
    /// </summary>
    private void applicationRemoteControl_defaultsLoadedEvent(Object sender, EventArgs e)
    {
      //clear graphs of online directoryies
      foreach (IBaseTreeNode childNode in this.database.currentTreeTable.rootNode.childNodes)
      {
        if (childNode.treeItemType == TTreeItemTypes.Directory)
        {
          var itv4dirNode = childNode as ITV4DirectoryTreeNode;
          if (itv4dirNode.directoryType == CTrendViewerDirectoryType.singelton)
          {
            CTrendViewerControl trendViewerCtrl = this.getTrendViewerControl(itv4dirNode);
            if (this.getTabHeaderItem(itv4dirNode).isFrozen == false)
            {
              trendViewerCtrl.clearData();
            }
          }
        }
      }
    }

    /// <summary>
    /// The error is only marked while online; checkOnlineModeType later uses the flag to decide
    /// whether to restart the controls.
    /// </summary>
    private void applicationRemoteControl_onlineModeProblemEvent(object sender, COnlineProblemEventArgs e)
    {
      if (this.isTrendViewerOnline != false)
      {
        this.hasTrendViewerOnlineError = true;
      }
    }

    /// <summary>
    /// Re-invokes itself on the UI thread when called from another thread. When a device connection
    /// is open, the window is in main-app mode, the application is not online and this window still
    /// holds its own connection GUID, that connection is closed.
    /// </summary>
    private void applicationRemoteControl_isDeviceConnectionOpenChangedEvent(object sender, EventArgs e)
    {
      CWPFInvokeWrapper invoker = new CWPFInvokeWrapper(this);
      if (invoker.isInvokeRequired)
      {
        invoker.invoke(new EventHandler(this.applicationRemoteControl_isDeviceConnectionOpenChangedEvent), new Object[] { sender, e });
        return;
      }

      this.isSomeoneOnline = this.applicationRemoteControl.isDeviceConnectionOpen;
      if ((this.isSomeoneOnline == true) &&
        (this.onlineModeType == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP) &&
        (this.applicationRemoteControl.isOnlineMode == false) &&
        (m_connectionGuid != Guid.Empty))
      {
        this.applicationRemoteControl.beginDisconnectFromDevice(m_connectionGuid, null, null);
        m_connectionGuid = Guid.Empty;
      }
    }

    /// <summary>
    /// Restores the tabs saved by the version-changing handler because the version stayed the same,
    /// then releases the backup.
    /// </summary>
    private void applicationRemoteControl_versionNotChangedEvent(object sender, EventArgs e)
    {
      this.loadTrendViewer(m_versionChangingBackupDataSet);
      m_versionChangingBackupDataSet = null;
    }

    /// <summary>
    /// Snapshots the layout, writes it to the file of the version still current, then removes all
    /// trend viewer directories; unlike the closing handler, a write failure here propagates.
    /// </summary>
    private void applicationRemoteControl_versionChangingEvent(object sender, EventArgs e)
    {
      m_versionChangingBackupDataSet = new CTurboDataSet();
      this.saveTrendViewer(m_versionChangingBackupDataSet);
      string defaultFile = Path.Combine(this.getUserFolderPath(), this.getDefaultFileName());
      m_versionChangingBackupDataSet.saveXml(defaultFile);
      this.deleteTrendViewerTree();
    }

    /// <summary>
    /// The backup is no longer needed; the layout of the new version is loaded, and in main-app
    /// mode the online state is taken from the application.
    /// </summary>
    private void applicationRemoteControl_versionChangedEvent(object sender, EventArgs e)
    {
      m_versionChangingBackupDataSet = null;
      this.loadDefaultTrendViewerForCurrentVersion(true);
      if (this.onlineModeType == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP)
      {
        this.isTrendViewerOnline = this.applicationRemoteControl.isOnlineMode;
      }
    }

    /// <summary>
    /// Acts only on rebuilds caused by a database change. Tabs are created for new top-level trend
    /// viewer directories and removed for vanished ones, keeping m_tabHeaderItems and the tab items
    /// index-aligned; the main-app registrations are then refreshed when online in that mode.
    /// </summary>
    void applicationRemoteControl_allChangedEvent(object sender, CRebuildAllEventArgs e)
    {
      if (e.rebuildAllByDatabaseChange)
      {
        foreach (IBaseTreeNode childNode in this.database.currentTreeTable.rootNode.childNodes)
        {
          if (childNode.treeItemType == TTreeItemTypes.Directory)
          {
            var itv4dirNode = childNode as ITV4DirectoryTreeNode;
            if (itv4dirNode.directoryType == CTrendViewerDirectoryType.singelton)
            {
              bool nodeExists = false;
              foreach (CTabHeaderItem tabHeaderItem in m_tabHeaderItems)
              {
                if (tabHeaderItem.treeNode == itv4dirNode)
                {
                  nodeExists = true;
                  break;
                }
              }
              if(nodeExists == false)
              {
                TabItem newTab = new TabItem();

                CTabHeaderItem header = new CTabHeaderItem(this.rm);
                header.treeNode = itv4dirNode;
                m_tabHeaderItems.Add(header);
                newTab.Header = header;
                CTrendViewerControl trendViewerContent = new CTrendViewerControl();
                trendViewerContent.trendViewerAddOnWindow = this;
                trendViewerContent.tabHeaderItem = header;
                newTab.Content = trendViewerContent;
                // Inserted before the last item while the header is appended, which keeps entry i
                // of m_tabHeaderItems at Items[i] as long as the tab control holds exactly one
                // item beyond the trend viewer tabs.
                m_ctrlMainTabControl.Items.Insert(m_ctrlMainTabControl.Items.Count - 1, newTab);

                //goto new tab after adding
                if (m_lastCreatedDir == childNode)
                {
                  m_ctrlMainTabControl.SelectedItem = newTab;
                  // Edit mode is set only once the tab has loaded; tabItem_Loaded then unhooks
                  // itself.
                  newTab.Loaded += tabItem_Loaded;
                }

                // A tab appearing while online starts at once; it joins the application's online
                // mode only in the registration update below.
                if (this.isTrendViewerOnline == true)
                {
                  trendViewerContent.startOnline();
                }
              }
            }
          }
        }//for-each new/changed directories

        //for-each deleted TrendViewDirectories
        for (int i = 0; i < m_tabHeaderItems.Count; i++)
        {
          CTabHeaderItem tabHeader = m_tabHeaderItems[i];
          bool bNodeExists = false;
          foreach (IBaseTreeNode node in this.database.currentTreeTable.rootNode.childNodes)
          {
            if (node == tabHeader.treeNode)
            {
              bNodeExists = true;
              break;
            }
          }
          if (bNodeExists == false)
          {
            // The control is detached from the window before both lists drop entry i together.
            this.getTrendViewerControl(m_tabHeaderItems[i].treeNode).trendViewerAddOnWindow = null;
            m_ctrlMainTabControl.Items.RemoveAt(i);
            m_tabHeaderItems.RemoveAt(i);
            //decrement to get the next element
            i--;
          }
        }


        // Rebuilding the registrations lets added directories join and removed ones leave the
        // application's online mode.
        if (this.isTrendViewerOnline == true && m_currentOnlineMode == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP)
        {
          this.updateSyncOnlineDirectories();
        }

      }
    }

    /// <summary>
    /// One-shot handler for the new tab: clears m_lastCreatedDir, unsubscribes and puts the header
    /// in edit mode if requested.
    /// </summary>
    private void tabItem_Loaded(object sender, RoutedEventArgs e)
    {
      m_lastCreatedDir = null;
      (sender as TabItem).Loaded -= this.tabItem_Loaded;
      ((sender as TabItem).Header as CTabHeaderItem).isInEditMode = m_bEditLastCreatedDirNew;
    }

    private void database_languageChangedEvent(object sender, EventArgs e)
    {
      this.updateLanguage();
    }

    /// <summary>
    /// Sets the language on rm, notifies every header and every tab content that is a trend viewer
    /// control, translates the window and rebuilds the title.
    /// </summary>
    private void updateLanguage()
    {
      this.rm.setLanguage(this.database.language);
      foreach (CTabHeaderItem header in m_tabHeaderItems)
      {
        header.signalChangedLanguage();
      }
      foreach (TabItem item in m_ctrlMainTabControl.Items)
      {
        CTrendViewerControl trendViewerControl = item.Content as CTrendViewerControl;
        if (trendViewerControl != null)
        {
          trendViewerControl.signalChangedLanguage();
        }
      }
      this.rm.translateControl(this);
      updateWindowTitle();
    }

    /// <summary>
    /// Creates a trend viewer directory under the tree root and fires events so allChangedEvent
    /// creates its tab; remembers it so that tab is selected and, with a_bEditName, opened for
    /// renaming.
    /// </summary>
    private TV4Interfaces.ITV4DirectoryTreeNode addNewTrendViewer(bool a_bEditName)
    {
      TV4Interfaces.ITV4DirectoryTreeNode newDir = null;
      newDir = this.applicationRemoteControl.createVirtualDirectory(this.database.currentTreeTable.rootNode, CTrendViewerDirectoryType.singelton);
      m_lastCreatedDir = newDir;
      m_bEditLastCreatedDirNew = a_bEditName;
      // Erstelle eine neue CTrendViewerControl
      this.applicationRemoteControl.fireEvents(true);
      return newDir;
    }

    private void m_ctrlAddButton_Click(object sender, RoutedEventArgs e)
    {
      // The add button runs addNewTrendViewer in the communication thread with renaming enabled.
      this.applicationRemoteControl.beginExecuteDelegateInCommunicationThread(new addNewTrendViewerDelegate(this.addNewTrendViewer), true);
    }
    
    private void m_ctrlDeleteFolderButton_Click(object sender, RoutedEventArgs e)
    {
      this.deleteTrendViewer((sender as Button).DataContext as CTabHeaderItem);
    }

    /// <summary>
    /// Queues deletion of the tab's directory in the communication thread; in main-app online mode
    /// the directory is first unregistered from the application's online mode. m_bInDelete is set
    /// before queuing and cleared by the delegate, pausing individual reads meanwhile.
    /// </summary>
    internal void deleteTrendViewer(CTabHeaderItem a_TabHeaderItem)
    {
      MethodInvoker method = delegate
      {
        if (this.isTrendViewerOnline == true && m_currentOnlineMode == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP &&
          m_syncOnlineDirTreeNodes.Contains(a_TabHeaderItem.treeNode))
        {
          m_syncOnlineDirTreeNodes.Remove(a_TabHeaderItem.treeNode);
          this.applicationRemoteControl.removeDirectoryFromOnlineMode(a_TabHeaderItem.treeNode);
        }
        this.applicationRemoteControl.deleteVirtualTreeNode(a_TabHeaderItem.treeNode);
        this.applicationRemoteControl.fireEvents();
        m_bInDelete = false;
      };
      m_bInDelete = true;
      this.applicationRemoteControl.beginExecuteDelegateInCommunicationThread(method);
    }

    private void RenameCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }

    /// <summary>
    /// The cast assumes the selected item is a trend viewer tab with a CTabHeaderItem header.
    /// </summary>
    private void RenameCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      ((m_ctrlMainTabControl.SelectedItem as TabItem).Header as CTabHeaderItem).isInEditMode = true;
    }

    /// <summary>
    /// Starts renaming on a slow second click on the same text block: a click at 0 ms is recorded,
    /// one at 300 ms is too quick and restarts the clock, one at 900 ms comes 600 ms later and
    /// turns on edit mode. A click on another text block resets the state without being recorded.
    /// </summary>
    private void CEditableTextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      if (m_LastClickTime != DateTime.MinValue)
      {
        if (m_lastClickEditTextBlock != sender as CEditableTextBlock)
        {
          m_LastClickTime = DateTime.MinValue;
          m_lastClickEditTextBlock = null;
        }
        else if (DateTime.Now - m_LastClickTime > EDIT_CLICK_TIME)
        {
          ((sender as CEditableTextBlock).DataContext as CTabHeaderItem).isInEditMode = true;
          m_LastClickTime = DateTime.MinValue;
          m_lastClickEditTextBlock = null;
        }
        else
        {
          m_LastClickTime = DateTime.Now;
          m_lastClickEditTextBlock = sender as CEditableTextBlock;
        }
      }
      else
      {
        m_LastClickTime = DateTime.Now;
        m_lastClickEditTextBlock = sender as CEditableTextBlock;
      }
    }

    /// <summary>
    /// Lets the user pick a .log file and imports it as a new tab.
    /// </summary>
    internal void loadGraph()
    {
      OpenFileDialog ofd = new OpenFileDialog();
      ofd.Title = this.rm.getString("strOpenFileDialogTitle");
      ofd.Filter = "*.log|*.log";
      if (ofd.ShowDialog() == true)
      {
        this.loadSingleGraphFileFormat(ofd.FileName);
      }
    }

    /// <summary>
    /// Imports a log dataset as a new frozen tab of fixed graphs. _INFO needs a COMMENT row, _MAIN
    /// lists one graph per row with required ID, Name, Unit, Color and DrawState columns, and each
    /// graph's points come from the table named by its ID. Any error is shown in a message box, and
    /// events are fired afterwards in both cases.
    /// </summary>
    private void loadSingleGraphFileFormat(String a_strFilename)
    {
      try
      {
        CTurboDataSet ds = new CTurboDataSet();
        ds.readXml(a_strFilename, false);

        //--------------- get DataSet Info ---------------
        //get Info folder
        CTurboDataTable infoTable = ds.getTable("_INFO");
        if (infoTable == null)
        {
          throw new FileFormatException("Missing _INFO Table");
        }
        if (infoTable.containsColumn("Name") == false)
        {
          throw new FileFormatException("Missing Name column in _INFO Table");
        }
        if (infoTable.containsColumn("Value") == false)
        {
          throw new FileFormatException("Missing Value column in _INFO Table");
        }
        int i = infoTable.findRowIndex("Name", "COMMENT");
        if (i < 0)
        {
          throw new FileFormatException("Missing COMMENT in _INFO Table");
        }
        String comment = infoTable.getItem("Value", i);


        //Read main table
        CTurboDataTable main = ds.getTable("_MAIN");
        if (main == null)
        {
          throw new FileFormatException("Missing _MAIN Table");
        }
        if (main.containsColumn("ID") == false)
        {
          throw new FileFormatException("Missing ID column in _MAIN Table");
        }
        if (main.containsColumn("Name") == false)
        {
          throw new FileFormatException("Missing Name column in _MAIN Table");
        }
        if (main.containsColumn("Unit") == false)
        {
          throw new FileFormatException("Missing Unit column in _MAIN Table");
        }
        if (main.containsColumn("Color") == false)
        {
          throw new FileFormatException("Missing Color column in _MAIN Table");
        }
        if (main.containsColumn("DrawState") == false)
        {
          throw new FileFormatException("Missing DrawState column in _MAIN Table");
        }

        //Read axes table
        CTurboDataTable axes = ds.getTable("_AXES");
        // Without an _AXES table all axis values stay NaN.
        double absoluteMin = double.NaN;
        double absoluteRange = double.NaN;
        double currentMin = double.NaN;
        double currentRange = double.NaN;
        if (axes != null)
        {
          // Row 0 of _AXES supplies the first four axis values passed to every graph.
          absoluteMin = double.Parse(axes.getItem("absoluteMin", 0), CultureInfo.InvariantCulture);
          absoluteRange = double.Parse(axes.getItem("absoluteRange", 0), CultureInfo.InvariantCulture);
          currentMin = double.Parse(axes.getItem("currentMin", 0), CultureInfo.InvariantCulture);
          currentRange = double.Parse(axes.getItem("currentRange", 0), CultureInfo.InvariantCulture);
        }

        //Add Parameters
        TV4Interfaces.ITV4DirectoryTreeNode dirNode = this.addNewTrendViewer(false);
        (dirNode.treeItemDirectory as ITV4Directory).currentLanguageName = Path.GetFileName(a_strFilename);
        this.applicationRemoteControl.fireEvents(true);
        CTrendViewerControl trendViewerCtrl = this.getTrendViewerControl(dirNode);
        trendViewerCtrl.comment = comment;

        for (int j = 0; j < main.rowCount; j++)
        {
          // Color holds red in the low byte, then green, then blue: 255 gives pure red and 65280
          // pure green.
          int colorRgBinteger = int.Parse(main.getItem("Color", j));
          Color color = Color.FromRgb((byte)(colorRgBinteger & 0xFF), (byte)((colorRgBinteger >> 8) & 0xFF), (byte)((colorRgBinteger >> 16) & 0xFF));
          TDrawPointStyles drawPointStyle = TDrawPointStyles.None;
          // DrawState codes 0 to 3 map to None, Cross, Point and PointAndCross; any other code
          // leaves None.
          switch (main.getItem("DrawState", j))
          {
            case "0":
              drawPointStyle = TDrawPointStyles.None;
              break;
            case "1":
              drawPointStyle = TDrawPointStyles.Cross;
              break;
            case "2":
              drawPointStyle = TDrawPointStyles.Point;
              break;
            case "3":
              drawPointStyle = TDrawPointStyles.PointAndCross;
              break;
          }
          // Optional columns override the values above: DrawPointStyle and DashStyle by name,
          // LineColor in the same hex layout as loadTrendViewer reads.
          if (main.containsColumn("DrawPointStyle") == true)
          {
            drawPointStyle = (TDrawPointStyles)TDrawPointStyles.Parse(typeof(TDrawPointStyles), main.getItem("DrawPointStyle", j));
          }
          IGfAllBase.DashStyle dashStyle = IGfAllBase.DashStyle.solid;
          if (main.containsColumn("DashStyle") == true)
          {
            dashStyle = (IGfAllBase.DashStyle)IGfAllBase.DashStyle.Parse(typeof(IGfAllBase.DashStyle), main.getItem("DashStyle", j));
          }
          if (main.containsColumn("LineColor") == true)
          {
            var value = main.getItem("LineColor", j);
            color = Color.FromArgb(
              Convert.ToByte(value.Substring(2, 2), 16),
              Convert.ToByte(value.Substring(4, 2), 16),
              Convert.ToByte(value.Substring(6, 2), 16),
              Convert.ToByte(value.Substring(8, 2), 16));
          }
          // Without a PointColor column the points use the line color.
          Color pointColor = color;
          if (main.containsColumn("PointColor") == true)
          {
            var value = main.getItem("PointColor", j);
            pointColor = Color.FromArgb(
              Convert.ToByte(value.Substring(2, 2), 16),
              Convert.ToByte(value.Substring(4, 2), 16),
              Convert.ToByte(value.Substring(6, 2), 16),
              Convert.ToByte(value.Substring(8, 2), 16));
          }
          // ComboboxTable names another table whose Value column becomes this graph's list of
          // texts; an empty name leaves it null.
          String[] comboboxTable = null;
          if (main.containsColumn("ComboboxTable") == true)
          {
            String comboboxTableName = main.getItem("ComboboxTable", j);
            if (String.IsNullOrEmpty(comboboxTableName) == false)
            {
              CTurboDataTable tableCombo = ds.getTable(comboboxTableName);
              comboboxTable = new String[tableCombo.rowCount];
              for (int k = 0; k < tableCombo.rowCount; k++)
              {
                comboboxTable[k] = tableCombo.getItem("Value", k);
              }
            }
          }

          double yAxisAbsMin = double.NaN;
          double yAxisAbsRange = double.NaN;
          double yAxisCurrentMin = double.NaN;
          double yAxisCurrentRange = double.NaN;

          if (axes != null)
          {
            // Each graph's own axis values come from the _AXES row whose ID equals its YAxeID.
            int axesRow = axes.findRowIndex("ID", main.getItem("YAxeID", j));
            yAxisAbsMin = double.Parse(axes.getItem("absoluteMin", axesRow), CultureInfo.InvariantCulture);
            yAxisAbsRange = double.Parse(axes.getItem("absoluteRange", axesRow), CultureInfo.InvariantCulture);
            yAxisCurrentMin = double.Parse(axes.getItem("currentMin", axesRow), CultureInfo.InvariantCulture);
            yAxisCurrentRange = double.Parse(axes.getItem("currentRange", axesRow), CultureInfo.InvariantCulture);
          }

          String strFixedFormatString = "";
          if (main.containsColumn("FixedYFormatString") == true)
          {
            strFixedFormatString = main.getItem("FixedYFormatString", j);
          }

          CLoggingDataCore loggingData = new CLoggingDataCore();
          List<TGraphPoint> parameterGraphPoints = (List<TGraphPoint>)loggingData.graphPoints;
          // A missing or empty point table gives a graph without points; otherwise X and Y columns
          // are required.
          CTurboDataTable parameterTable = ds.getTable(main.getItem("ID", j));
          if (parameterTable != null && parameterTable.rowCount != 0)
          {
            if (parameterTable.containsColumn("X") == false)
            {
              throw new FileFormatException("Missing Column X in '" + main.getItem("ID", j) + "' Table");
            }
            if (parameterTable.containsColumn("Y") == false)
            {
              throw new FileFormatException("Missing Column Y in '" + main.getItem("ID", j) + "' Table");
            }
            parameterGraphPoints.Capacity = parameterTable.rowCount;
            for (int k = 0; k < parameterTable.rowCount; k++)
            {
              String strYValue = parameterTable.getItem("Y", k);
              // A Y of "---" marks a hidden point stored with y 0.
              bool isVisible = strYValue != "---";
              double yDouble = 0;
              // With no fixed format given, the decimals of the first Y value set it: "12.345" has
              // 3 digits after the point and gives "0.000".
              if ((k == 0) && (strFixedFormatString == "") && (strYValue.IndexOf('.') >= 0))
              {
                int afterPoint = strYValue.Length - strYValue.IndexOf('.') - 1;
                strFixedFormatString = "0." + new String('0', afterPoint);
              }

              if (isVisible)
              {
                yDouble = Double.Parse(strYValue, CultureInfo.InvariantCulture);
              }
              // X is divided by 1000, so 2500 becomes 2.5.
              var v = new TGraphPoint
              {
                x = double.Parse(parameterTable.getItem("X", k), CultureInfo.InvariantCulture) / 1000,
                y = yDouble,
                isVisible = isVisible
              };
              parameterGraphPoints.Add(v);
            }
            // Signalled once after all points of this graph are added.
            loggingData.dataUpdated();
          }

          ///remove unit
          String name = main.getItem("Name", j);
          String unit = String.Empty;
          // A unit is taken only from a name ending in " [ unit ]": in "Pressure [ bar ]" the " [
          // " starts at 8 and " ]" at 14, 14 plus 2 equals the length 16, so the unit is "bar";
          // the name itself is passed on unchanged.
          int unitStart = name.IndexOf(" [ ");
          if (unitStart > 0)
          {
            int unitEnd = name.IndexOf(" ]");
            if (unitEnd > unitStart)
            {
              if (unitEnd + 2 == name.Length)
              {
                unit = name.Substring(unitStart + 3, unitEnd - unitStart - 3);
              }
            }
          }

          // The Unit column is passed next to the extracted unit, followed by the shared and the
          // per-graph axis values.
          trendViewerCtrl.addDummyParameter(name, unit,
            main.getItem("Unit", j), color, pointColor, drawPointStyle, dashStyle, loggingData, comboboxTable, strFixedFormatString,
            absoluteMin, absoluteRange, currentMin, currentRange,
            yAxisAbsMin, yAxisAbsRange, yAxisCurrentMin, yAxisCurrentRange);
        }
        // Frozen and not changeable marks the tab as imported: online start skips it, and saving
        // drops it from the layout.
        var header = this.getTabHeaderItem(dirNode);
        header.isFrozen = true;
        header.isFreezableChangeable = false;
      }
      catch (Exception e)
      {
        (this.database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider).Show(this.rm.getString("strErrorLoadFile"), e.Message, this.rm.getString("strError"),
          ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
      }
      this.applicationRemoteControl.fireEvents();
    }

    /// <summary>
    /// Linear search by tree node through m_tabHeaderItems, returning the header of the tab at the
    /// same index; throws InvalidOperationException when the node has no tab.
    /// </summary>
    private CTabHeaderItem getTabHeaderItem(TV4Interfaces.ITV4DirectoryTreeNode a_TrendViewerDirTreeNode)
    {
      for (int i = 0; i < m_tabHeaderItems.Count; i++)
      {
        if (m_tabHeaderItems[i].treeNode == a_TrendViewerDirTreeNode)
        {
          return (m_ctrlMainTabControl.Items[i] as TabItem).Header as CTabHeaderItem;
        }
      }
      throw new InvalidOperationException();
    }
    
    /// <summary>
    /// Same search as getTabHeaderItem, returning the tab's content control instead.
    /// </summary>
    private CTrendViewerControl getTrendViewerControl(TV4Interfaces.ITV4DirectoryTreeNode a_TrendViewerDirTreeNode)
    {
      for (int i = 0; i < m_tabHeaderItems.Count; i++)
      {
        if (m_tabHeaderItems[i].treeNode == a_TrendViewerDirTreeNode)
        {
          return (m_ctrlMainTabControl.Items[i] as TabItem).Content as CTrendViewerControl;
        }
      }
      throw new InvalidOperationException();
    }

    /// <summary>
    /// Unfreezing while online starts that tab and, in main-app mode, re-registers the directories
    /// so it joins the application's online mode; in individual mode the next read includes it.
    /// </summary>
    private void m_ctrlFreezeToggleButton_Unchecked(object sender, RoutedEventArgs e)
    {
      if (this.isTrendViewerOnline == true)
      {
        CTabHeaderItem header = (sender as FrameworkElement).DataContext as CTabHeaderItem;
        CTrendViewerControl trendViewerControl = this.getTrendViewerControl(header.treeNode);
        trendViewerControl.startOnline();
        trendViewerControl.isLockedAndOnline = false;
        if (m_currentOnlineMode == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP)
        {
          this.updateSyncOnlineDirectories();
        }
      }
    }
    
    /// <summary>
    /// Freezing while online stops that tab and locks it; in main-app mode it is left out of the
    /// re-registration.
    /// </summary>
    private void m_ctrlFreezeToggleButton_Checked(object sender, RoutedEventArgs e)
    {
      if (this.isTrendViewerOnline == true)
      {
        CTabHeaderItem header = (sender as FrameworkElement).DataContext as CTabHeaderItem;
        CTrendViewerControl trendViewerControl = this.getTrendViewerControl(header.treeNode);
        trendViewerControl.stopOnline();
        trendViewerControl.isLockedAndOnline = true;
        if (m_currentOnlineMode == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP)
        {
          this.updateSyncOnlineDirectories();
        }
      }
    }

    /// <summary>
    /// Menu entry that opens the log file import.
    /// </summary>
    private void m_ctrlLoadMenuItem_Click(object sender, RoutedEventArgs e)
    {
      this.loadGraph();
    }
    #endregion
  }
}
