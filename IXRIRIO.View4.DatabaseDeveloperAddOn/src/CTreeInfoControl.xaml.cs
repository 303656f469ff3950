/*
 * A WPF add-on panel that shows diagnostic details for the tree node currently open in the
 * application and lets a developer force its visible, readable, writeable and locked results.
 * setDatabase must run first: it takes the application remote control from the database,
 * subscribes to its change events and calls updateInfo, which those events all lead back to.
 * updateInfo makes the current node the DataContext, refreshes the bound checkboxes, fills the ID
 * and name texts, adds buttons for dependency functions the directory's own class declares, and
 * rebuilds two dependency lists. Override choices are kept per node in m_overrideDict; the node's
 * override events read them, and the override comboboxes write them and then make the application
 * invalidate and fire events.
 */
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.GARNOTEC;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Visibility = System.Windows.Visibility;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace IXRIRIO.View4.DatabaseDeveloperAddOn
{
  /// <summary>
  /// Interaction logic for CTreeInfoControl.xaml
  /// </summary>
  public partial class CTreeInfoControl : System.Windows.Controls.UserControl, IAddOnWindow, System.ComponentModel.INotifyPropertyChanged
  {
    /// <summary>
    /// Fixed identity of this add-on window, handed to the host through the guid property.
    /// </summary>
    private static Guid  m_guid = new Guid("9CB268C3-948F-400d-9B6F-BF4778E4D825");
    private IApplicationRemoteControl m_applicationRemoteControl = null;
    /// <summary>
    /// Per-node override codes, indexed 0 visible, 1 read, 2 write, 3 locked; each code is the
    /// matching combobox's SelectedIndex, where 0 means no override, 1 forces true and any other
    /// value forces false. A key also marks that this control's handlers are attached to that
    /// node's events, and this code never removes keys.
    /// </summary>
    private Dictionary<IBaseDirectoryTreeNode, int[]> m_overrideDict = new Dictionary<IBaseDirectoryTreeNode, int[]>();
    private IBaseDatabase m_database;

    #region Constructors
    public CTreeInfoControl()
    {
      this.InitializeComponent();
    }
    #endregion Constructors

    #region EventHandler
    /// <summary>
    /// Each application change event below (all changed, parameter rebuild and tree visuals,
    /// current directory changed) just refreshes the whole panel for the current node.
    /// </summary>
    void viewChangeManager_listViewRebuildAndTreeVisuals(object sender, EventArgs e)
    {
      updateInfo();
    }

    void viewChangeManager_allChanged(object sender, EventArgs e)
    {
      updateInfo();
    }
    #endregion EventHandler

    #region IWindowInterface
    /// <summary>
    /// IAddOnWindow members read by the host: identity, title, default and allowed docking, no
    /// window to merge with, a requested size of 200 by 600, an order value of 1001, and the
    /// control itself as the element to show.
    /// </summary>
    public Guid guid
    {
      get { return (m_guid); }
    }

    public string windowTitle
    {
      get { return ("Baum Info"); }
    }

    public TDockSituations defaultDock
    {
      get { return (TDockSituations.DockLeft); }
    }

    public TDockSituations allowedDocking
    {
      get { return (TDockSituations.DockLeft | TDockSituations.DockBottom); }
    }

    public Guid mergeWithWindow
    {
      get { return (Guid.Empty); }
    }


    public TSize requestedSize
    {
      get { return (new TSize(200, 600)); }
    }

    public int order
    {
      get { return (1001); }
    }

    public object frameworkElement
    {
      get { return (this); }
    }

    public event EventHandler visiblityRequestedEvent;
    #endregion IWindowInterface

    #region INotifyPropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion INotifyPropertyChanged


    #region Methods
    internal void setDatabase(IBaseDatabase a_database)
    {
      // The database must hold an IApplicationRemoteControl under this key; with anything else the
      // `as` cast yields null and the first subscription below throws.
      m_applicationRemoteControl = a_database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
      m_applicationRemoteControl.allChangedEvent             += viewChangeManager_allChanged;
      m_applicationRemoteControl.parametersRebuildAndTreeVisualsEvent  += viewChangeManager_listViewRebuildAndTreeVisuals;
      m_applicationRemoteControl.currentDirectoryChangedEvent += m_applicationRemoteControl_currentDirectoryChangedEvent;
      // Assigned before updateInfo, which reads m_database unconditionally, even before its own
      // null check on the remote control.
      m_database = a_database;

      updateInfo();
    }

    void m_applicationRemoteControl_currentDirectoryChangedEvent(object sender, EventArgs e)
    {
      updateInfo();
    }

    public void updateInfo()
    {
      // True for any database version newer than 4.0: for 4.1 or 5.0 the flag checkboxes are
      // hidden and the override comboboxes stay; for 4.0 or 3.x the override comboboxes are hidden
      // instead.
      if (m_database.databaseVersion.Major > 4 || (m_database.databaseVersion.Major == 4 && m_database.databaseVersion.Minor > 0))
      {
        m_ctrlTreeLockedCheckBox      .Visibility = System.Windows.Visibility.Collapsed;
        m_ctrlTreeReadCheckBox          .Visibility = System.Windows.Visibility.Collapsed;
        m_ctrlTreeWriteCheckBox          .Visibility = System.Windows.Visibility.Collapsed;
        m_ctrlTreeVisibleCheckBox  .Visibility = System.Windows.Visibility.Collapsed;
        m_ctrlFlagsStackPanel        .Visibility = System.Windows.Visibility.Collapsed;
      }
      else
      {
        m_ctrlVisibileOverrideComboboxStackPanel     .Visibility = System.Windows.Visibility.Collapsed;
        m_ctrlReadOverrideComboboxStackPanel           .Visibility = System.Windows.Visibility.Collapsed;
        m_ctrlWriteOverrideComboboxStackPanel           .Visibility = System.Windows.Visibility.Collapsed;
        m_ctrlLockedOverrideComboboxStackPanel   .Visibility = System.Windows.Visibility.Collapsed;
      }
      if (m_applicationRemoteControl == null)
      {
        return;
      }
      // Without an open node nothing below runs, so the panel keeps whatever it last showed.
      IBaseDirectoryTreeNode directory = m_applicationRemoteControl.currentDirectory;

      if (directory == null)
      {
        return;
      }
      // Set before the overrides are restored, so selection handlers raised by the SelectedIndex
      // assignments below write into this node's entry.
      DataContext = directory;

      if (m_database.databaseVersion.Major > 4 || (m_database.databaseVersion.Major == 4 && m_database.databaseVersion.Minor > 0))
      {
        // Subscribing only when the node has no entry yet keeps each handler attached once per
        // node however often it is revisited; the new array of zeros means no override for any of
        // the four results.
        if (!m_overrideDict.ContainsKey(directory))
        {
          ((ITV4TreeNode)directory).isItemVisibleOverrideEvent  += CTreeInfoControl_isItemVisibleOverrideEvent;
          ((ITV4TreeNode)directory).isItemReadableOverrideEvent += CTreeInfoControl_isItemReadableOverrideEvent;
          ((ITV4TreeNode)directory).isItemWriteableOverrideEvent += CTreeInfoControl_isItemWriteableOverrideEvent;
          ((ITV4TreeNode)directory).isItemLockedOverrideEvent += CTreeInfoControl_isItemLockedOverrideEvent;
          m_overrideDict.Add(directory, new int[4]);
        }

        // Restores the stored choices for this node; when an index actually changes, the selection
        // handler runs and stores the same value back.
        m_ctrlVisibileOverrideCombobox.SelectedIndex    = m_overrideDict[directory][0];
        m_ctrlReadOverrideCombobox.SelectedIndex          = m_overrideDict[directory][1];
        m_ctrlWriteOverrideCombobox.SelectedIndex          = m_overrideDict[directory][2];
        m_ctrlLockedOverrideCombobox.SelectedIndex = m_overrideDict[directory][3];
      }


      // Forces every IsChecked binding to re-read its source, since node values can change without
      // a property notification reaching these bindings. Each of these checkboxes must have
      // IsChecked bound in XAML, because GetBindingExpression returns null otherwise.
      BindingOperations.GetBindingExpression(m_ctrlTreeVisibleCheckBox,ToggleButton.IsCheckedProperty).UpdateTarget();
      BindingOperations.GetBindingExpression(m_ctrlTreeReadCheckBox, ToggleButton.IsCheckedProperty).UpdateTarget();
      BindingOperations.GetBindingExpression(m_ctrlTreeWriteCheckBox, ToggleButton.IsCheckedProperty).UpdateTarget();
      BindingOperations.GetBindingExpression(m_ctrlTreeLockedCheckBox, ToggleButton.IsCheckedProperty).UpdateTarget();

      BindingOperations.GetBindingExpression(m_ctrlDirectoryVisibleCheckBox, ToggleButton.IsCheckedProperty).UpdateTarget();
      BindingOperations.GetBindingExpression(m_ctrlDirectoryReadCheckBox, ToggleButton.IsCheckedProperty).UpdateTarget();
      BindingOperations.GetBindingExpression(m_ctrlDirectoryWriteCheckBox, ToggleButton.IsCheckedProperty).UpdateTarget();
      BindingOperations.GetBindingExpression(m_ctrlDirectoryLockedCheckBox, ToggleButton.IsCheckedProperty).UpdateTarget();
      BindingOperations.GetBindingExpression(m_ctrlIndividualCheckBox, ToggleButton.IsCheckedProperty).UpdateTarget();

      BindingOperations.GetBindingExpression(m_ctrlRealVisibleCheckBox, ToggleButton.IsCheckedProperty).UpdateTarget();
      BindingOperations.GetBindingExpression(m_ctrlRealReadCheckBox, ToggleButton.IsCheckedProperty).UpdateTarget();
      BindingOperations.GetBindingExpression(m_ctrlRealWriteCheckBox, ToggleButton.IsCheckedProperty).UpdateTarget();
      BindingOperations.GetBindingExpression(m_ctrlRealLockedCheckBox, ToggleButton.IsCheckedProperty).UpdateTarget();

      BindingOperations.GetBindingExpression(m_ctrlIsInvalidCheckBox, ToggleButton.IsCheckedProperty).UpdateTarget();
      BindingOperations.GetBindingExpression(m_ctrlHasErrorCheckBox, ToggleButton.IsCheckedProperty).UpdateTarget();

      // The directory object behind the node; its name and its declared functions are shown below,
      // and it is used without a null check.
      IBaseDirectory dir = directory.treeItemDirectory;

      m_ctrlItemIDTextBlock.Text = "Item ID: " + directory.directoryID;
      m_ctrlTIDTextBlock.Text = "TID: " + directory.id;
      // The next ID comes from the database's current tree table, not from the node itself.
      m_ctrlNextIDTextBlock.Text = "Next ID: " + m_database.currentTreeTable.getNextIDOfNode(directory);
      if (directory.parentDirectoryTreeNode != null)
      {
        m_ctrlParentIDTextBlock.Text = "Parent ID: " + directory.parentDirectoryTreeNode.id;
      }
      else
      {
        m_ctrlParentIDTextBlock.Text = "Parent ID: ---";
      }

      // The jump button is offered only for virtual linked nodes, whose click handler opens the
      // linked target.
      if (directory is CVirtualLinkedDirectoryTreeNode)
      {
        m_ctrlVirtualLinkedDirectoryButton.Visibility = Visibility.Visible;
      }
      else
      {
        m_ctrlVirtualLinkedDirectoryButton.Visibility = Visibility.Collapsed;
      }

      m_ctrlHelpTextBlock.Text = "Help: \"" + directory.help + "\"";
      m_ctrlNameTextBlock.Text = "Name: \"" + dir.name + "\"";

      // Cleared first so buttons from the previously shown node don't pile up.
      m_ctrlFunctionsStackPanel.Children.Clear();
      string[] _arrayOfAllowedDepFunctions = { "preRead", "postRead", "preWrite", "postWrite", "preEdit", "postEdit" };
      foreach (string _strFunction in _arrayOfAllowedDepFunctions)
      {
        addOverwrittenFunctionButton(_strFunction, dir);
      }

      updateDepList();
      updateTreeDepList();
    }

    /// <summary>
    /// Consulted by the node when its visibility is asked for. Nodes without an entry and code 0
    /// leave e.result as it was; for example, a stored 2 sets e.result to false. The next three
    /// handlers follow the same pattern for indexes 1, 2 and 3.
    /// </summary>
    void CTreeInfoControl_isItemVisibleOverrideEvent(object sender, CIsItemOverrideEventArgs e)
    {
      if (!m_overrideDict.ContainsKey((IBaseDirectoryTreeNode)sender))
      {
        return;
      }

      int _visibible = m_overrideDict[(IBaseDirectoryTreeNode)sender][0];

      if (_visibible == 0)
      {
        return;          // no override
      }

      if (_visibible == 1)
      {
        e.result = true;     // override: visible!
      }
      else
      {
        e.result = false;  // override: not visible!
      }
    }

    void CTreeInfoControl_isItemReadableOverrideEvent(object sender, CIsItemOverrideEventArgs e)
    {
      if (!m_overrideDict.ContainsKey((IBaseDirectoryTreeNode)sender))
      {
        return;
      }

      int _readable = m_overrideDict[(IBaseDirectoryTreeNode)sender][1];

      if (_readable == 0)
      {
        return;          // no override
      }

      if (_readable == 1)
      {
        e.result = true;     // override: readable!
      }
      else
      {
        e.result = false;  // override: not readable!
      }
    }

    void CTreeInfoControl_isItemWriteableOverrideEvent(object sender, CIsItemOverrideEventArgs e)
    {
      if (!m_overrideDict.ContainsKey((IBaseDirectoryTreeNode)sender))
      {
        return;
      }

      int _writeable = m_overrideDict[(IBaseDirectoryTreeNode)sender][2];

      if (_writeable == 0)
      {
        return;          // no override
      }

      if (_writeable == 1)
      {
        e.result = true;     // override: writeable!
      }
      else
      {
        e.result = false;  // override: not writeable!
      }
    }

    void CTreeInfoControl_isItemLockedOverrideEvent(object sender, CIsItemOverrideEventArgs e)
    {
      if (!m_overrideDict.ContainsKey((IBaseDirectoryTreeNode)sender))
      {
        return;
      }

      int visibleOR = m_overrideDict[(IBaseDirectoryTreeNode)sender][3];

      if (visibleOR == 0)
      {
        return;          // no override
      }

      if (visibleOR == 1)
      {
        e.result = true;     // override: locked!
      }
      else
      {
        e.result = false;  // override: not locked!
      }
    }


    /// <summary>
    /// Skipped while no node has been shown yet. Otherwise the DataContext node must already have
    /// an entry, which updateInfo adds on newer versions before these comboboxes are visible; the
    /// new index is stored, then the application is told to invalidate everything and fire its
    /// events.
    /// </summary>
    private void m_ctrlVisibileOverrideCombobox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      if (DataContext == null)
      {
        return;
      }

      m_overrideDict[(IBaseDirectoryTreeNode)DataContext][0] = m_ctrlVisibileOverrideCombobox.SelectedIndex;
      m_applicationRemoteControl.invalidateAll();
      m_applicationRemoteControl.fireEvents();
    }

    private void m_ctrlReadOverrideCombobox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      if (DataContext == null)
      {
        return;
      }

      m_overrideDict[(IBaseDirectoryTreeNode)DataContext][1] = m_ctrlReadOverrideCombobox.SelectedIndex;
      m_applicationRemoteControl.invalidateAll();
      m_applicationRemoteControl.fireEvents();
    }

    private void m_ctrlWriteOverrideCombobox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      if (DataContext == null)
      {
        return;
      }

      m_overrideDict[(IBaseDirectoryTreeNode)DataContext][2] = m_ctrlWriteOverrideCombobox.SelectedIndex;
      m_applicationRemoteControl.invalidateAll();
      m_applicationRemoteControl.fireEvents();
    }

    private void m_ctrlLockedOverrideCombobox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      if (DataContext == null)
      {
        return;
      }

      m_overrideDict[(IBaseDirectoryTreeNode)DataContext][3] = m_ctrlLockedOverrideCombobox.SelectedIndex;
      m_applicationRemoteControl.invalidateAll();
      m_applicationRemoteControl.fireEvents();
    }

    /// <summary>
    /// Adds a button only when the directory's runtime class itself declares the public method of
    /// that name, so methods merely inherited unchanged from a base class are skipped. Every name
    /// passed in must exist as a public method, or info is null and the DeclaringType check throws.
    /// </summary>
    private void addOverwrittenFunctionButton(string a_strFunction, IBaseDirectory a_directory)
    {
      Type type = a_directory.GetType();
      System.Reflection.MethodInfo info = type.GetMethod(a_strFunction);

      if (info.DeclaringType == type)
      {
        Button newBut = new Button();
        newBut.Margin = new Thickness(2.0);
        newBut.Content = a_strFunction + "()";
        newBut.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
        // The MethodInfo travels in Tag so the shared click handler knows which method to call.
        newBut.Tag = info;
        newBut.Click += functionButton_Click;

        m_ctrlFunctionsStackPanel.Children.Add(newBut);
      }
    }

    /// <summary>
    /// Calls the chosen method on the directory of the node current at click time, through the
    /// database's delay method invoker: the invoker's argument d is passed as the method's single
    /// parameter and the return value is cast to IActionResult.
    /// </summary>
    private void functionButton_Click(object sender, RoutedEventArgs e)
    {

      IBaseDirectoryTreeNode _treeNode = m_applicationRemoteControl.currentDirectory;
      IBaseDirectory _baseDirectory = _treeNode.treeItemDirectory;
      System.Reflection.MethodInfo mInfo = (sender as Button).Tag as System.Reflection.MethodInfo;

      object at = ((CBaseDatabase)m_database).delayMethodInvoker.invokeActionMethod( (d) => { return ((IActionResult)mInfo.Invoke(_baseDirectory, new object[] { d })); });

      // Only a non-null result is reported to the user.
      if (at != null)
      {
        CMessageBox.Show("Ergebnis:" + at.ToString());
      }
    }

    /// <summary>
    /// Matches a binding data transfer event: it pushes pending application events and then
    /// refreshes the panel.
    /// </summary>
    void fireEvents(object sender, System.Windows.Data.DataTransferEventArgs e)
    {
      m_applicationRemoteControl.fireEvents();
      updateInfo();
    }

    /// <summary>
    /// Opens the real directory behind a virtual linked node; for any other node, or none, nothing
    /// happens.
    /// </summary>
    private void m_ctrlVirtualLinkedDirectoryButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      IBaseTreeNode _treeNode = m_applicationRemoteControl.currentDirectory;
      if (_treeNode == null)
      {
        return;
      }

      if (_treeNode is CVirtualLinkedDirectoryTreeNode)
      {
        ITV4DirectoryTreeNode _realDir = ((CVirtualLinkedDirectoryTreeNode)_treeNode).linkedTreeNode;

        m_applicationRemoteControl.openDirectory((IBaseDirectoryTreeNode)_realDir);
      }
    }


    /// <summary>
    /// Lists the parameters that depend on the current directory for the chosen source. IsChecked
    /// == true treats an indeterminate (null) state as unchecked, so only a checked box asks for
    /// resolveAll.
    /// </summary>
    void updateDepList()
    {
      IBaseTreeNode directory = this.DataContext as IBaseTreeNode;
      if (directory == null)
      {
        return;
      }

      IBaseDirectory dir = directory.treeItemDirectory;

      CoreObjects.TDependencyResolveFlags _resolveFlags =  CoreObjects.TDependencyResolveFlags.resolveNone;      
      if( m_ctrlResolveAllCheckBox.IsChecked == true )
      {
        _resolveFlags = CoreObjects.TDependencyResolveFlags.resolveAll;      
      }

      // A source must be selected in the combobox. Each entry reads decimal id, eight-digit
      // lowercase hex id, then name; for example id 255 named "x" becomes "255(0x000000ff):x".
      m_ctrlDirectDependentParameters.ItemsSource = dir.getDependentParameters(m_ctrlDepSourceCombobox.SelectedItem.ToString(), _resolveFlags).Select(p => p.id.ToString() + "(0x" + p.id.ToString("x8") + "):" + p.name);
    }

    /// <summary>
    /// Same as updateDepList but asks the current tree table, keyed by the node's id, rather than
    /// the directory object.
    /// </summary>
    void updateTreeDepList()
    {
      CoreObjects.IBaseTreeNode dir = this.DataContext as CoreObjects.IBaseTreeNode;
      if (dir == null)
      {
        return;
      }

      CoreObjects.TDependencyResolveFlags _resolveFlags = CoreObjects.TDependencyResolveFlags.resolveNone;      
      if( m_ctrlTreeResolveAllCheckBox.IsChecked == true )
      {
        _resolveFlags = CoreObjects.TDependencyResolveFlags.resolveAll;      
      }
      m_ctrlTreeDirectDependentParameters.ItemsSource = m_database.currentTreeTable.getDependentParameters(m_ctrlTreeDepSourceCombobox.SelectedItem.ToString(), dir.id, _resolveFlags).Select(p => p.id.ToString() + "(0x" + p.id.ToString("x8") + "):" + p.name);
    }

    /// <summary>
    /// These four handlers rebuild only the list whose source combobox or resolve-all checkbox
    /// changed, without refreshing the rest of the panel.
    /// </summary>
    private void m_ctrlDepSourceCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      updateDepList();
    }

    private void m_ctrlTreeDepSourceCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      updateTreeDepList();
    }

    private void m_ctrlTreeResolveAllCheckBox_CheckChanged(object sender, RoutedEventArgs e)
    {
      updateTreeDepList();
    }

    private void m_ctrlResolveAllCheckBox_CheckChanged(object sender, RoutedEventArgs e)
    {
      updateDepList();
    }


    #endregion Methods
  }
}
