namespace IXRIRIO.TrovisCommonSIF.EventLogging {
  using System;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Controls.Primitives;
  using System.Windows.Data;
  using System.Windows.Media;
  using IXRIRIO.StandardControls.GUIF;
  using IXRIRIO.StandardTrovisCommonSIF;
  using IXRIRIO.StandardTrovisCommonSIF.EventLogging;
  using IXRIRIO.TV4Interfaces;

  /// <summary>
  /// The view of the event log: the number of entries to read, the entries newest first (one
  /// column per field of the log, as the SIF translates them) and the status bar with the read's
  /// progress and message, bound to the SIF's view model. It is the SIF's gui from the moment it
  /// is handed its data core.
  /// </summary>
  public class CEventLoggingSif_WPFGUI : CBaseSifWPFGui<CEventLoggingSif>, IEventLoggingGUI, IfSIF4GUI { // %%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%
    // ══════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════
    // attributes & properties ════════════════════════════════════════════════════════════════════════════════════════════════════════════════════
    ComboBox m_ctrlItemsCount = null;
    GridView m_ctrlGridView = null;
    TextBlock m_ctrlMessage = null;
    readonly ObservableCollection<string[]> m_rows = new ObservableCollection<string[]>();

    /// <summary>Kept apart from the combo box, as the SIF asks for it on its reading thread.</summary>
    volatile int m_nItemsCountSelection;

    IfSIF4DataCore IfSIF4GUI.IfSIF4DataCore {
      get { return IfSIF4DataCore; }
      set {
        IfSIF4DataCore = value;
        dataCore.gui = this;
        m_nItemsCountSelection = dataCore.eventLoggingConfiguration.parameterCount;
      }
    }

    public int itemsCountSelection {
      get { return m_nItemsCountSelection; }
    }
    //  ════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════
    // overrides ═══════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════
    protected override FrameworkElement createGuiObject() {
      // any number of entries up to the device's ring, the whole ring first
      m_ctrlItemsCount = new ComboBox() { Margin = new Thickness(5), HorizontalAlignment = HorizontalAlignment.Left, MinWidth = 60 };
      for(int v_nCount = dataCore.eventLoggingConfiguration.parameterCount; v_nCount > 0; --v_nCount)
        m_ctrlItemsCount.Items.Add(v_nCount);
      m_ctrlItemsCount.SelectedItem = m_nItemsCountSelection;
      m_ctrlItemsCount.SelectionChanged += (s, e) => m_nItemsCountSelection = (int)m_ctrlItemsCount.SelectedItem;

      m_ctrlGridView = new GridView();
      for(int v_j = 0; v_j < dataCore.eventLoggingConfiguration.eventLoggingFields.Count; ++v_j)
        m_ctrlGridView.Columns.Add(new GridViewColumn() { DisplayMemberBinding = new Binding("[" + v_j + "]") });
      ListView v_ctrlList = new ListView() { View = m_ctrlGridView, ItemsSource = m_rows };

      ProgressBar v_ctrlProgress = new ProgressBar() { Width = 100, Height = 14, Minimum = 0, Maximum = 100 };
      v_ctrlProgress.SetBinding(ProgressBar.ValueProperty, new Binding("statusBarViewModel.progressBarValue"));
      v_ctrlProgress.SetBinding(UIElement.VisibilityProperty, new Binding("isReading") { Converter = new BooleanToVisibilityConverter() });
      m_ctrlMessage = new TextBlock();
      CEventLoggingStatusBar v_ctrlStatusBar = new CEventLoggingStatusBar();
      v_ctrlStatusBar.Items.Add(new StatusBarItem() { Content = v_ctrlProgress });
      v_ctrlStatusBar.Items.Add(new StatusBarItem() { Content = m_ctrlMessage });

      DockPanel v_panel = new DockPanel() { DataContext = dataCore.viewModel };
      DockPanel.SetDock(m_ctrlItemsCount, Dock.Top);
      DockPanel.SetDock(v_ctrlStatusBar, Dock.Bottom);
      v_panel.Children.Add(m_ctrlItemsCount);
      v_panel.Children.Add(v_ctrlStatusBar);
      v_panel.Children.Add(v_ctrlList);

      dataCore.viewModel.statusBarViewModel.PropertyChanged += statusBarViewModel_PropertyChanged;
      updateLanguage();
      updateData();
      return v_panel;
    }
    //  ───────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────
    public override void Dispose() {
      dataCore.viewModel.statusBarViewModel.PropertyChanged -= statusBarViewModel_PropertyChanged;
      if(dataCore.gui == this)
        dataCore.gui = null;
      base.Dispose();
    }
    //  ════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════


    //  ════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════
    // IEventLoggingGUI ════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════
    public void clearData() {
      invokeObject.invoke(new Action(() => m_rows.Clear()));
    }
    //  ───────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────
    /// <summary>The SIF's entries (those the user level may see), each field as the SIF translates it.</summary>
    public void updateData() {
      invokeObject.invoke(new Action(() => {
        m_rows.Clear();
        var v_fields = dataCore.eventLoggingConfiguration.eventLoggingFields;
        foreach(var v_entry in dataCore.createEventLoggingItemsList())
          m_rows.Add(v_fields.Select((v_field, v_j) => dataCore.translateEventLoggingItem(v_entry[v_j], v_field.name)).ToArray());
      }));
    }
    //  ───────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────
    public void updateLanguage() {
      if(m_ctrlGridView == null)
        return;
      for(int v_j = 0; v_j < m_ctrlGridView.Columns.Count; ++v_j)
        m_ctrlGridView.Columns[v_j].Header = dataCore.eventLoggingConfiguration.eventLoggingFields[v_j].name;
      updateMessage();
    }
    //  ───────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────
    public void enableControls(bool a_bEnable) {
      if(m_ctrlItemsCount != null)
        m_ctrlItemsCount.IsEnabled = a_bEnable;
    }
    //  ════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════


    //  ════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════
    // methods ═════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════
    private void statusBarViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e) {
      updateMessage();
    }
    //  ───────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────
    /// <summary>The status bar's message in the SIF's language, red after a failed read.</summary>
    private void updateMessage() {
      CEventLoggingStatusBarViewModel v_statusBar = dataCore.viewModel.statusBarViewModel;
      m_ctrlMessage.Text = v_statusBar.arbitraryEnum == EventLoggingStatusBarArbitraryMessages.None ? "" : CStaticLanguage.rm.getString("strEventLogging" + v_statusBar.arbitraryEnum);
      m_ctrlMessage.Foreground = v_statusBar.progressBarError ? Brushes.Red : Brushes.Black;
    }
    //  ════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════
  } // %%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%
} // namespace
