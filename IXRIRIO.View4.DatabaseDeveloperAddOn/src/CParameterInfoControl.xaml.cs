/*
 * A WPF add-on panel that shows diagnostic detail for one tree node of the database view and lets
 * a developer act on it. setDatabase fetches the application's remote control from the database
 * and subscribes to its selection, hover and change events, and each of those leads into
 * updateInfo. updateInfo picks a node through getNode, binds it as DataContext, and fills text
 * blocks, flag check boxes, dependency lists, array elements and buttons for the parameter's
 * overridden methods. For databases from version 4.1 on, per-node combo box choices are kept in
 * m_overrideDict and fed back through the node's override events, forcing visible, readable,
 * writeable or locked results. Further handlers jump to an entered ID, write a raw value, watch a
 * node for changes with a call-stack message box, and copy the node's IDs to the clipboard as
 * data-set XML.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Text;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.GARNOTEC;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Visibility = System.Windows.Visibility;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TrovisView4Logic;
using System.Globalization;
using System.Windows.Controls.Primitives;

namespace IXRIRIO.View4.DatabaseDeveloperAddOn
{
    // ReSharper disable once PartialTypeWithSinglePart
    /// <summary>
    /// Interaktionslogik für CParameterInfoControl.xaml
    /// </summary>
    public partial class CParameterInfoControl : UserControl, IAddOnWindow, INotifyPropertyChanged
    {

        /// <summary>
        /// One row of the array element list built by updateArrayInfo; all three members are
        /// display strings.
        /// </summary>
        public class CArrayInfoEntry
        {
            public string ID { get; set; }
            public string Value { get; set; }
            public string ParameterSource { get; set; }
        }

        /// <summary>
        /// Fixed identity returned by guid; because it is static, it is the same for every instance
        /// of the panel.
        /// </summary>
        private static Guid m_guid = new Guid("7743654E-4097-46dc-A5AB-F633EC80CBA4");

        /// <summary>
        /// Set only in setDatabase. updateInfo returns early while it is null, but most handlers
        /// use it directly, so they need setDatabase to have run first.
        /// </summary>
        private IApplicationRemoteControl m_applicationRemoteControl;
        private IBaseDatabase m_database;
        /// <summary>
        /// Per-node override choices, one int per aspect: index 0 is visible, 1 readable, 2
        /// writeable and 3 locked. Each value is the selected index of the matching combo box: 0
        /// leaves the node's own result, 1 forces true and any other value forces false. A node
        /// gets its entry, together with its four event subscriptions, the first time updateInfo
        /// shows it on a 4.1+ database, so the keys also record which nodes are already subscribed.
        /// Entries are never removed.
        /// </summary>
        private readonly Dictionary<IBaseTreeNode, int[]> m_overrideDict = new Dictionary<IBaseTreeNode, int[]>();
        /// <summary>
        /// Nodes whose change events are hooked through the monitor check box; updateInfo reads
        /// this list to show the box's state for the current node.
        /// </summary>
        private readonly List<IBaseTreeNode> m_monitoredTreeNodes = new List<IBaseTreeNode>();
        /// <summary>
        /// True while updateInfo sets the monitor check box, so the Checked and Unchecked handlers
        /// ignore that programmatic change instead of subscribing or unsubscribing again.
        /// </summary>
        private bool m_bInUpdateInfo;

        /// <summary>
        /// Last non-null hover node seen by getNode. It is the fallback when nothing is hovered and
        /// the selection is not exactly one node. The tree-change handlers reset it because the
        /// remembered node may no longer belong to the shown tree.
        /// </summary>
        private IBaseTreeNode m_lastHoverTreeNode;
        /// <summary>
        /// Per-instance key passed with every flashTreeNodes call made from this panel.
        /// </summary>
        private readonly Guid m_flashGUID = Guid.NewGuid();

        public CParameterInfoControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// On a directory change, forget the remembered hover node before refreshing, so getNode
        /// does not fall back to a node from the previous directory.
        /// </summary>
        private void applicationControlManager_currentDirectoryChangedEvent(object sender, EventArgs e)
        {
            m_lastHoverTreeNode = null;
            updateInfo();
        }

        /// <summary>
        /// Same reset-and-refresh as the directory handler, raised when everything has changed.
        /// </summary>
        private void allChanged(object sender, EventArgs e)
        {
            m_lastHoverTreeNode = null;
            updateInfo();
        }

        /// <summary>
        /// Same reset-and-refresh, raised when the parameter list and tree visuals are rebuilt.
        /// </summary>
        private void listViewRebuildAndTreeVisuals(object sender, EventArgs e)
        {
            m_lastHoverTreeNode = null;
            updateInfo();
        }

        /// <summary>
        /// The unique ID of the add-on window.
        /// </summary>
        public Guid guid => m_guid;

        /// <summary>
        /// The dock situation in which the window shall be opened by default.
        /// </summary>
        public TDockSituations defaultDock
        {
            get
            {
                return TDockSituations.BOTTOM;
            }
        }

        /// <summary>
        /// The sides of the database window on which the window can be docked.
        /// </summary>
        public TDockSituations allowedDocking
        {
            get
            {
                return TDockSituations.BOTTOM | TDockSituations.RIGHT;
            }
        }

        /// <summary>
        /// The unique ID of the database window to which this window should be merged (as a tab at the bottom) by default.
        /// Merging just happens if the window is not restored using a custom user layout.
        /// Set one of following values:
        /// \li \c Guid.Empty : don't merge with an existing window (default behavior)
        /// \li ::IXRIRIOAddOnProvider_TrovisView4Logic_CTrovisView4_GUID : merge with main database window
        /// </summary>
        public Guid mergeWithWindow
        {
            get
            {
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Determines the order of the add-on windows within the view. The higher the number, the closer to the \c mergeWithWindow. Addon::CProvider::m_windows contains the \c order values of all windows.
        /// </summary>
        public int order
        {
            get
            {
                return 1002;
            }
        }

        /// <summary>
        /// The framework element which is shown as content of the window in the database view.
        /// </summary>
        public object frameworkElement => this;

        /// <summary>
        /// The title of the window displayed in the header of the database view window.
        /// </summary>
        public string windowTitle
        {
            get
            {
                return "Parameter Info";
            }
        }

        /// <summary>
        /// The requested size of the window.
        /// </summary>
        public TSize requestedSize
        {
            get
            {
                return new TSize(200, 600);
            }
        }

        /// <summary>
        /// This event needs to be fired if the window want to open itself in the database explorer window.
        /// Since there can be more than one database windows, you need to specify the requested \em mergeWithWindow ID.
        /// </summary>
        public event EventHandler visiblityRequestedEvent;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Connects the panel to a database. The remote control is looked up under the key
        /// "ApplicationRemoteControl" among the database's additional values. Five of its events
        /// are subscribed; three of them clear the remembered hover node first, and all of them end
        /// in updateInfo. m_database is assigned before the final updateInfo because that method
        /// reads the database version, the tree table and the parameter table.
        /// </summary>
        internal void setDatabase(IBaseDatabase a_database)
        {
            m_applicationRemoteControl = a_database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            m_applicationRemoteControl.parametersRebuildAndTreeVisualsEvent += listViewRebuildAndTreeVisuals;
            m_applicationRemoteControl.allChangedEvent += allChanged;
            m_applicationRemoteControl.currentDirectoryChangedEvent += applicationControlManager_currentDirectoryChangedEvent;
            m_applicationRemoteControl.currentHoverTreeNodeChangedEvent += m_applicationRemoteControl_currentHoverTreeNodeChangedEvent;
            m_applicationRemoteControl.currentSelectedTreeNodesChangedEvent += m_applicationRemoteControl_currentSelectedTreeNodesChangedEvent;

            m_database = a_database;
            updateInfo();
        }

        /// <summary>
        /// Selection and hover changes refresh without resetting m_lastHoverTreeNode, so getNode
        /// can still fall back to it.
        /// </summary>
        private void m_applicationRemoteControl_currentSelectedTreeNodesChangedEvent(object sender, EventArgs e)
        {
            updateInfo();
        }

        private void m_applicationRemoteControl_currentHoverTreeNodeChangedEvent(object sender, EventArgs e)
        {
            updateInfo();
        }

        /// <summary>
        /// Central refresh, called by every application event and after each edit. It first adjusts
        /// which flag controls exist for the database version, then chooses among three outcomes.
        /// More than one selected node shows a multi-selection notice, and no usable node clears
        /// the panel. Otherwise the node becomes DataContext and its tree data are shown, with the
        /// parameter section filled only for parameter nodes.
        /// </summary>
        internal void updateInfo()
        {
            checkNewDatabaseVersion();
            if (m_applicationRemoteControl == null)
            {
                return;
            }

            IBaseTreeNode node = null;
            // For a multiple selection, clear the panel, then hide the override panels that
            // checkNewDatabaseVersion may just have shown, along with the array display, since all
            // of these relate to a single node.
            if (m_applicationRemoteControl.currentSelectedTreeNodes.Count > 1)
            {
                updateEmptyInfo();
                // German for "multiple selection", shown as the info text of the tree ID box while
                // its editable text is emptied.
                m_ctrlTIDTextBlock.textBoxInfo = "Mehrfachauswahl";
                ((TextBox)m_ctrlTIDTextBlock).Text = "";
                m_ctrlVisibileOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;
                m_ctrlReadOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;
                m_ctrlWriteOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;
                m_ctrlLockedOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;
                m_ctrlCopyTreeItemButton.Visibility = Visibility.Collapsed;
                m_ctrlArrayInfoTextBlock.Text = "";
                m_ctrlArrayContentListView.ItemsSource = null;
                return;
            }
            node = getNode();

            if (node == null)
            {
                updateEmptyInfo();
                return;
            }
            // A non-parameter node clears the parameter fields but does not return here.
            // Tree-level data such as IDs and flags are still filled below, and the second type
            // check further down stops before the parameter section.
            if (node.treeItemType != TTreeItemTypes.PARAMETER)
            {
                updateEmptyInfo();
            }

            m_ctrlCopyTreeItemButton.Visibility = Visibility.Visible;

            // The flag stops the monitor handlers from reacting to this programmatic IsChecked
            // change.
            m_bInUpdateInfo = true;
            m_ctrlMonitorParameterChangesCheckBox.IsEnabled = true;
            m_ctrlMonitorParameterChangesCheckBox.IsChecked = m_monitoredTreeNodes.Contains(node);
            m_bInUpdateInfo = false;

            // DataContext must hold the node before the combo boxes are set below, because their
            // SelectionChanged handlers index m_overrideDict by DataContext.
            DataContext = node;
            // Version gate that is true from 4.1 upward: 4.0 gives false, while 4.1 and 5.0 give
            // true. checkNewDatabaseVersion uses the same test. Nodes must implement ITV4TreeNode
            // here, or the casts below throw.
            if (m_database.databaseVersion.Major > 4 || (m_database.databaseVersion.Major == 4 && m_database.databaseVersion.Minor > 0))
            {
                // The first time a node is shown, hook its four override events and give it
                // all-zero choices, meaning no override. The key check prevents a second
                // subscription when the node is shown again.
                if (!m_overrideDict.ContainsKey(node))
                {
                    ((ITV4TreeNode)node).isItemVisibleOverrideEvent += CParameterInfoControl_isItemVisibleOverrideEvent;
                    ((ITV4TreeNode)node).isItemReadableOverrideEvent += CParameterInfoControl_isItemReadableOverrideEvent;
                    ((ITV4TreeNode)node).isItemWriteableOverrideEvent += CParameterInfoControl_isItemWriteableOverrideEvent;
                    ((ITV4TreeNode)node).isItemLockedOverrideEvent += CParameterInfoControl_isItemLockedOverrideEvent;
                    m_overrideDict.Add(node, new int[4]);
                }

                // Show the stored choices for this node. Assigning an index that differs from the
                // current one raises the SelectionChanged handlers, which write the same value
                // back and call invalidateAll and fireEvents.
                m_ctrlVisibileOverrideCombobox.SelectedIndex = m_overrideDict[node][0];
                m_ctrlReadOverrideCombobox.SelectedIndex = m_overrideDict[node][1];
                m_ctrlWriteOverrideCombobox.SelectedIndex = m_overrideDict[node][2];
                m_ctrlLockedOverrideCombobox.SelectedIndex = m_overrideDict[node][3];
            }

            // Forces each IsChecked binding to re-read the node. Setting DataContext to the object
            // it already holds does not refresh bindings, so without these calls a flag changed on
            // the same node would stay stale. Each of these controls must have IsChecked bound, or
            // GetBindingExpression returns null and UpdateTarget throws.
            BindingExpression b1 = BindingOperations.GetBindingExpression(m_ctrlTreeVisibleCheckBox, ToggleButton.IsCheckedProperty);
            b1.UpdateTarget();
            BindingExpression b2 = BindingOperations.GetBindingExpression(m_ctrlTreeReadCheckBox, ToggleButton.IsCheckedProperty);
            b2.UpdateTarget();

            BindingExpression b3 = BindingOperations.GetBindingExpression(m_ctrlTreeWriteCheckBox, ToggleButton.IsCheckedProperty);
            b3.UpdateTarget();
            BindingExpression b4 = BindingOperations.GetBindingExpression(m_ctrlTreeLockedCheckBox, ToggleButton.IsCheckedProperty);
            b4.UpdateTarget();

            BindingExpression b5 = BindingOperations.GetBindingExpression(m_ctrlParameterVisibleCheckBox, ToggleButton.IsCheckedProperty);
            b5.UpdateTarget();
            BindingExpression b6 = BindingOperations.GetBindingExpression(m_ctrlParameterReadCheckBox, ToggleButton.IsCheckedProperty);
            b6.UpdateTarget();

            BindingExpression b7 = BindingOperations.GetBindingExpression(m_ctrlParameterWriteCheckBox, ToggleButton.IsCheckedProperty);
            b7.UpdateTarget();
            BindingExpression b8 = BindingOperations.GetBindingExpression(m_ctrlParameterLockedCheckBox, ToggleButton.IsCheckedProperty);
            b8.UpdateTarget();

            BindingExpression b9 = BindingOperations.GetBindingExpression(m_ctrlActionCheckBox, ToggleButton.IsCheckedProperty);
            b9.UpdateTarget();
            BindingExpression b10 = BindingOperations.GetBindingExpression(m_ctrlCommunicationCheckBox, ToggleButton.IsCheckedProperty);
            b10.UpdateTarget();

            BindingExpression b11 = BindingOperations.GetBindingExpression(m_ctrlExecuteCheckBox, ToggleButton.IsCheckedProperty);
            b11.UpdateTarget();
            BindingExpression b12 = BindingOperations.GetBindingExpression(m_ctrlKeepUnchangedByLoadingDefaultCheckBox, ToggleButton.IsCheckedProperty);
            b12.UpdateTarget();

            BindingExpression b13 = BindingOperations.GetBindingExpression(m_ctrlInvalidCheckBox, ToggleButton.IsCheckedProperty);
            b13.UpdateTarget();
            BindingExpression b14 = BindingOperations.GetBindingExpression(m_ctrlLowerLimitCheckBox, ToggleButton.IsCheckedProperty);
            b14.UpdateTarget();

            BindingExpression b15 = BindingOperations.GetBindingExpression(m_ctrlUpperLimitTextBlock, ToggleButton.IsCheckedProperty);
            b15.UpdateTarget();
            BindingExpression b16 = BindingOperations.GetBindingExpression(m_ctrlModifiedCheckBox, ToggleButton.IsCheckedProperty);
            b16.UpdateTarget();

            BindingExpression b17 = BindingOperations.GetBindingExpression(m_ctrlInfoCheckBox, ToggleButton.IsCheckedProperty);
            b17.UpdateTarget();
            BindingExpression b18 = BindingOperations.GetBindingExpression(m_ctrlDirectCheckBox, ToggleButton.IsCheckedProperty);
            b18.UpdateTarget();

            BindingExpression b19 = BindingOperations.GetBindingExpression(m_ctrlRealVisibleCheckBox, ToggleButton.IsCheckedProperty);
            b19.UpdateTarget();
            BindingExpression b20 = BindingOperations.GetBindingExpression(m_ctrlRealReadCheckBox, ToggleButton.IsCheckedProperty);
            b20.UpdateTarget();

            BindingExpression b21 = BindingOperations.GetBindingExpression(m_ctrlRealWriteCheckBox, ToggleButton.IsCheckedProperty);
            b21.UpdateTarget();
            BindingExpression b22 = BindingOperations.GetBindingExpression(m_ctrlRealLockedCheckBox, ToggleButton.IsCheckedProperty);
            b22.UpdateTarget();

            m_ctrlParameterExpander.Visibility = Visibility.Visible;
            m_ctrlEffetiveExpander.Visibility = Visibility.Visible;

            // textBoxInfo carries the shown ID while Text is emptied, which leaves the box free
            // for typing a tree ID to jump to with Return. The next lines need non-null
            // parentTreeNode and parentDirectoryTreeNode.
            m_ctrlTIDTextBlock.textBoxInfo = node.id.ToString();
            ((TextBox)m_ctrlTIDTextBlock).Text = "";
            m_ctrlParentIDTextBlock.Text = "Parent ID: " + node.parentTreeNode.id;
            m_ctrlNextIDTextBlock.Text = "Next ID:" + m_database.currentTreeTable.getNextIDOfNode(node);
            m_ctrlParentDirectroyIDTextBlock.Text = "ParentDirID: " + node.parentDirectoryTreeNode.id;
            // The jump button is offered only for virtual linked parameter nodes; its click
            // handler selects the linked node.
            if (node is CVirtualLinkedParameterTreeNode)
            {
                m_ctrlVirtualLinkedParameterButton.Visibility = Visibility.Visible;
            }
            else
            {
                m_ctrlVirtualLinkedParameterButton.Visibility = Visibility.Collapsed;
            }
            // Second type check: non-parameter nodes end here, after their tree data have been
            // filled.
            if (node.treeItemType != TTreeItemTypes.PARAMETER)
            {
                m_ctrlParameterExpander.Visibility = Visibility.Collapsed;
                return;
            }

            m_ctrlParameterExpander.Visibility = Visibility.Visible;

            m_ctrlFullNameTextBlock.Text = "FullName:" + ((ITV4TreeNode)node).fullName;

            IBaseParameter parameter = node.treeItemParameter;

            // Shows the ID in decimal and as eight lowercase hex digits; for example, ID 255 shows
            // as "255(0x000000ff)". Text is emptied so an ID can be typed to jump to.
            m_ctrlItemIDTextBlock.textBoxInfo = parameter.id + "(0x" + parameter.id.ToString("x8") + ")";
            ((TextBox)m_ctrlItemIDTextBlock).Text = "";
            m_ctrlHelpTextBlock.Text = "Help: \"" + node.help + "\"";
            m_ctrlNameTextBlock.Text = "Name: \"" + parameter.name + "\"";
            m_ctrlShortNameTextBlock.Text = "ShortName: \"" + parameter.shortName + "\"";
            m_ctrlUnitTextBlock.Text = "Unit: \"" + parameter.unit + "\"";
            m_ctrlCommentTextBlock.Text = "Comment: \"" + parameter.comment + "\"";
            // Skipped while the user is typing in the raw value box, so a refresh caused by its
            // own TextChanged handler does not overwrite the text being edited. A null value shows
            // "{null}" and disables the box, so it cannot be edited.
            if (!m_ctrlRawValueTextBox.IsFocused)
            {
                if (parameter.Value == null)
                {
                    m_ctrlRawValueTextBox.Text = "{null}";
                    m_ctrlRawValueTextBox.IsEnabled = false;
                }
                else
                {
                    m_ctrlRawValueTextBox.Text = parameter.Value;
                    m_ctrlRawValueTextBox.IsEnabled = true;
                }
            }
            m_ctrlProcValueTextBlock.Text = "ProcValue: \"" + parameter.getProcessed() + "\"";
            m_ctrlRangeTextBlock.Text = "Range:" + parameter.rangeString;
            m_ctrlIconIndexTextBlock.Text = "IconIndex: " + parameter.iconIndex;
            m_ctrlStatusTextBlock.Text = "Status: " + parameter.statusFlag;
            m_ctrlHasCommEntriesTextBlock.Text = "hasComm.Entries: " + parameter.hasCommunicationEntries;
            m_ctrlIsDefaultConstTextBlock.Text = "isDefaultConst: " + parameter.isDefaultValueConst;
            // The parameter must implement ITV4Parameter for this line and for the colour below.
            m_ctrlDatasourceTextBlock.Text = "Datasource: " + ((ITV4Parameter)parameter).parameterSource;
            if (string.IsNullOrEmpty(parameter.errorMessage))
            {
                m_ctrlErrorMessageTextBlock.Text = "ErrorMessage: {Empty}";
            }
            else
            {
                m_ctrlErrorMessageTextBlock.Text = "ErrorMessage: \"" + parameter.errorMessage + "\"";
            }

            if (parameter.communicationItem == null)
            {
                m_ctrlCommunicationItemTextBox.Text = "{null}";
            }
            else
            {
                m_ctrlCommunicationItemTextBox.Text = parameter.communicationItem;
            }

            // The default colour is read as a packed ARGB integer with alpha in the top byte. For
            // example, 0xFF336699 gives A 255, R 51, G 102 and B 153.
            uint c = (uint)((ITV4Parameter)parameter).defaultColor;
            m_ctrlColorRectangle.Fill = new SolidColorBrush(Color.FromArgb((byte)((c & 0xff000000) >> 24), (byte)((c & 0xff0000) >> 16), (byte)((c & 0xff00) >> 8), (byte)(c & 0xff)));

            // Rebuilds the method buttons for this parameter. There is one button for each
            // pre/post read, write and edit hook that the parameter's concrete type declares
            // itself, plus a doEdit button that is always added.
            m_ctrlFunctionsStackPanel.Children.Clear();
            string[] methodsToCall = new[] {"preRead", "postRead", "preWrite", "postWrite", "preEdit", "postEdit"};
            foreach (string methodToCall in methodsToCall)
            {
                addOverwrittenFunctionButton(methodToCall, parameter);
            }
            MethodInfo doEditMethodInfo = parameter.GetType().GetMethod("doEdit");
            addFunctionButton("doEdit", doEditMethodInfo);

            // These three methods read the node back from DataContext, so they rely on the
            // assignment above.
            updateDepList();
            updateTreeDepList();
            updateArrayInfo();
        }

        /// <summary>
        /// Shows the parameter's dimension and ID step and, for arrays, one row per element.
        /// Element i has parameter ID id + i * dimensionIDInc. With id 1000, step 16 and dimension
        /// 3, the rows read IDs 1000, 1016 and 1032 from the current parameter table. A dimension
        /// of 1 clears the list. The tree item parameter must be a CBaseParameter, since the
        /// as-cast result is used directly.
        /// </summary>
        private void updateArrayInfo()
        {
            IBaseTreeNode node = DataContext as IBaseTreeNode;
            if (node == null)
            {
                return;
            }
            CBaseParameter currentParameter = node.treeItemParameter as CBaseParameter;
            m_ctrlArrayInfoTextBlock.Text = "Array:[" + currentParameter.dimension + "," + currentParameter.dimensionIDInc + "]";
            if (currentParameter.dimension == 1)
            {
                m_ctrlArrayContentListView.ItemsSource = null;
                return;
            }
            List<CArrayInfoEntry> dummy = new List<CArrayInfoEntry>();
            for (int i = 0; i < currentParameter.dimension; i++)
            {
                IBaseParameter curElementParameter = m_database.currentParameterTable.parameters[currentParameter.id + i * currentParameter.dimensionIDInc];
                dummy.Add(new CArrayInfoEntry { ID = curElementParameter.id + "(0x" + curElementParameter.id.ToString("x8") + ")", Value = curElementParameter.Value, ParameterSource = ((ITV4Parameter)curElementParameter).parameterSource.ToString() });
            }
            m_ctrlArrayContentListView.ItemsSource = dummy;
        }

        /// <summary>
        /// Fills the list of the parameter's dependent parameters for the source chosen in the
        /// combo box. The resolve-all box switches the flags from NONE to REFERENCED. Each entry is
        /// formatted as "id(0xhex):name". The Select is lazy and is enumerated when the list
        /// displays it. The source combo box needs a selected item, because its ToString result is
        /// passed on.
        /// </summary>
        private void updateDepList()
        {
            IBaseTreeNode node = DataContext as IBaseTreeNode;
            if (node == null)
            {
                return;
            }
            IBaseParameter parameter = node.treeItemParameter;

            TDependencyResolveFlags flags = TDependencyResolveFlags.NONE;
            if (m_ctrlResolveAllCheckBox.IsChecked == true)
            {
                flags = TDependencyResolveFlags.REFERENCED;
            }

            m_ctrlDirectDependentParameters.ItemsSource = parameter.getDependentParameters(m_ctrlDepSourceCombobox.SelectedItem.ToString(), flags).Select(p => p.id + "(0x" + p.id.ToString("x8") + "):" + p.name);
        }

        /// <summary>
        /// Works like updateDepList, but asks the current tree table for the dependents of the
        /// node's tree ID instead of asking the parameter. It uses its own source combo box and
        /// resolve-all box.
        /// </summary>
        private void updateTreeDepList()
        {
            IBaseTreeNode node = DataContext as IBaseTreeNode;
            if (node == null)
            {
                return;
            }
            TDependencyResolveFlags flags = TDependencyResolveFlags.NONE;
            if (m_ctrlTreeResolveAllCheckBox.IsChecked == true)
            {
                flags = TDependencyResolveFlags.REFERENCED;
            }
            IEnumerable<IBaseParameter> dpList = m_database.currentTreeTable.getDependentParameters(m_ctrlTreeDepSourceCombobox.SelectedItem.ToString(), node.id, flags);
            m_ctrlTreeDirectDependentParameters.ItemsSource = dpList.Select(p => p.id + "(0x" + p.id.ToString("x8") + "):" + p.name);
        }

        /// <summary>
        /// Answers the node's visible query from slot 0 of m_overrideDict. Choice 0 returns without
        /// touching e.result, so the node keeps its own answer. Choice 1 sets true, and any other
        /// value, such as 2, sets false. Nodes without an entry are left alone.
        /// </summary>
        private void CParameterInfoControl_isItemVisibleOverrideEvent(object sender, CIsItemOverrideEventArgs e)
        {
            if (!m_overrideDict.ContainsKey((IBaseTreeNode)sender))
            {
                return;
            }
            int overrideProzess = m_overrideDict[(IBaseTreeNode)sender][0];
            if (overrideProzess == 0)
            {
                return;
            }
            e.result = overrideProzess == 1;
        }

        /// <summary>
        /// Slot 1, readable; follows the same rules as the visible handler.
        /// </summary>
        private void CParameterInfoControl_isItemReadableOverrideEvent(object sender, CIsItemOverrideEventArgs e)
        {
            if (!m_overrideDict.ContainsKey((IBaseTreeNode)sender))
            {
                return;
            }

            int overrideProzess = m_overrideDict[(IBaseTreeNode)sender][1];
            if (overrideProzess == 0)
            {
                return;
            }
            e.result = overrideProzess == 1;
        }

        /// <summary>
        /// Slot 2, writeable; follows the same rules as the visible handler.
        /// </summary>
        private void CParameterInfoControl_isItemWriteableOverrideEvent(object sender, CIsItemOverrideEventArgs e)
        {
            if (!m_overrideDict.ContainsKey((IBaseTreeNode)sender))
            {
                return;
            }

            int overrideProzess = m_overrideDict[(IBaseTreeNode)sender][2];
            if (overrideProzess == 0)
            {
                return;
            }
            e.result = overrideProzess == 1;
        }

        /// <summary>
        /// Slot 3, locked; follows the same rules as the visible handler.
        /// </summary>
        private void CParameterInfoControl_isItemLockedOverrideEvent(object sender, CIsItemOverrideEventArgs e)
        {
            if (!m_overrideDict.ContainsKey((IBaseTreeNode)sender))
            {
                return;
            }

            int overrideProzess = m_overrideDict[(IBaseTreeNode)sender][3];
            if (overrideProzess == 0)
            {
                return;
            }
            e.result = overrideProzess == 1;
        }

        /// <summary>
        /// Stores the chosen index in slot 0 for the node in DataContext, then invalidates
        /// everything and fires the application's events so the new override shows in the views.
        /// The node must already have an entry, which updateInfo creates before it sets the combo
        /// boxes. The next three handlers do the same for slots 1 to 3.
        /// </summary>
        private void m_ctrlVisibileOverrideCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext == null)
            {
                return;
            }

            m_overrideDict[(IBaseTreeNode)DataContext][0] = m_ctrlVisibileOverrideCombobox.SelectedIndex;
            m_applicationRemoteControl.invalidateAll();
            m_applicationRemoteControl.fireEvents();
        }

        private void m_ctrlReadOverrideCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext == null)
            {
                return;
            }

            m_overrideDict[(IBaseTreeNode)DataContext][1] = m_ctrlReadOverrideCombobox.SelectedIndex;
            m_applicationRemoteControl.invalidateAll();
            m_applicationRemoteControl.fireEvents();
        }

        private void m_ctrlWriteOverrideCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext == null)
            {
                return;
            }

            m_overrideDict[(IBaseTreeNode)DataContext][2] = m_ctrlWriteOverrideCombobox.SelectedIndex;
            m_applicationRemoteControl.invalidateAll();
            m_applicationRemoteControl.fireEvents();
        }

        private void m_ctrlLockedOverrideCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext == null)
            {
                return;
            }

            m_overrideDict[(IBaseTreeNode)DataContext][3] = m_ctrlLockedOverrideCombobox.SelectedIndex;
            m_applicationRemoteControl.invalidateAll();
            m_applicationRemoteControl.fireEvents();
        }

        /// <summary>
        /// Adapts the flag controls to the database version, using the same 4.1-and-up test as
        /// updateInfo. From 4.1, the old tree flag check boxes and the parameter visible and locked
        /// boxes are hidden. The parameter read and write boxes stay visible but disabled, and the
        /// four override combo panels appear. Older databases hide the override panels. With no
        /// database yet, the method does nothing.
        /// </summary>
        private void checkNewDatabaseVersion()
        {
            if (m_database == null)
            {
                return;
            }

            if (m_database.databaseVersion.Major > 4 || (m_database.databaseVersion.Major == 4 && m_database.databaseVersion.Minor > 0))
            {
                m_ctrlTreeVisibleCheckBox.Visibility = Visibility.Collapsed;
                m_ctrlTreeReadCheckBox.Visibility = Visibility.Collapsed;
                m_ctrlTreeWriteCheckBox.Visibility = Visibility.Collapsed;
                m_ctrlTreeLockedCheckBox.Visibility = Visibility.Collapsed;

                m_ctrlParameterVisibleCheckBox.Visibility = Visibility.Collapsed;
                m_ctrlParameterReadCheckBox.IsEnabled = false;
                m_ctrlParameterWriteCheckBox.IsEnabled = false;
                m_ctrlParameterLockedCheckBox.Visibility = Visibility.Collapsed;

                m_ctrlVisibileOverrideComboboxStackPanel.Visibility = Visibility.Visible;
                m_ctrlReadOverrideComboboxStackPanel.Visibility = Visibility.Visible;
                m_ctrlWriteOverrideComboboxStackPanel.Visibility = Visibility.Visible;
                m_ctrlLockedOverrideComboboxStackPanel.Visibility = Visibility.Visible;
            }
            else
            {
                m_ctrlVisibileOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;
                m_ctrlReadOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;
                m_ctrlWriteOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;
                m_ctrlLockedOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Monitor callback attached through the monitor check box. It and the two below report a
        /// change as a message box with the call stack of the code that raised it. The German
        /// messages say that flags, the value, or the tree flags have changed.
        /// </summary>
        private void treeItemParameter_parameterFlagsChangedEvent(IBaseParameter a_sender, EventArgs a_args)
        {
            showCallStack("Parameter(PID=" + a_sender.id + ")-Flags haben sich geändert an:");
        }

        private void treeItemParameter_parameterValueChangedEvent(IBaseParameter a_sender, EventArgs a_args)
        {
            showCallStack("Parameter(PID=" + a_sender.id + ")-Wert hat sich geändert an:");
        }

        private void m_lastTreeNode_treeFlagsChangedEvent(IBaseTreeNode a_sender, EventArgs a_args)
        {
            showCallStack("Parameter-Tree-Flags(PID=" + a_sender.id + ") haben sich geändert an:");
        }

        /// <summary>
        /// StackTrace(2) skips two frames, this method and the callback that called it, so the
        /// trace starts at the code that raised the change event. The text is cut to 2000
        /// characters plus "..." to keep the box readable. The message box provider is looked up
        /// among the database's additional values and cast directly.
        /// </summary>
        private void showCallStack(string a_strMessage)
        {
            IMessageBoxProvider msgBoxProvider = (IMessageBoxProvider)m_database.getAdditionalValue("MessageBoxProvider");
            StackTrace stackTrace = new StackTrace(2);           // get call stack
            string strStackTrace = stackTrace.ToString();
            if (strStackTrace.Length > 2000)
            {
                strStackTrace = strStackTrace.Substring(0, 2000) + "...";
            }
            msgBoxProvider.Show(a_strMessage, strStackTrace, "Änderungs-Info", ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Picks the node to show: the only selected node if exactly one is selected, otherwise the
        /// hovered node, otherwise the remembered last hover. Each call remembers any non-null
        /// hover, even when the selection wins. A node whose ID is not in the current tree table's
        /// node dictionary yields null, which drops nodes left over from a previous tree.
        /// </summary>
        private IBaseTreeNode getNode()
        {
            IBaseTreeNode node = null;
            if (m_applicationRemoteControl.currentSelectedTreeNodes.Count == 1)
            {
                node = m_applicationRemoteControl.currentSelectedTreeNodes[0];
            }
            else
            {
                node = m_applicationRemoteControl.currentHoverTreeNode;
                if (node == null)
                {
                    node = m_lastHoverTreeNode;
                }
            }

            if (m_applicationRemoteControl.currentHoverTreeNode != null)
            {
                m_lastHoverTreeNode = m_applicationRemoteControl.currentHoverTreeNode;
            }
            if (node == null)
            {
                return null;
            }
            if (m_database.currentTreeTable.nodeDictionary.ContainsKey(node.id) == false)
            {
                return null;
            }

            return node;
        }

        /// <summary>
        /// Adds a button only when the parameter's runtime type itself declares a method of this
        /// name that takes an IList&lt;IDelayedOperation&gt;. DeclaringType equals the runtime type
        /// only for a method declared on that exact class, so an override inherited from an
        /// intermediate base class gets no button.
        /// </summary>
        private void addOverwrittenFunctionButton(string a_strFunction, IBaseParameter a_parameter)
        {
            Type parameterType = a_parameter.GetType();
            MethodInfo mi = parameterType.GetMethod(a_strFunction, new[] { typeof(IList<IDelayedOperation>) });        // get method "called" class type
            if (mi.DeclaringType == parameterType)
            {
                // method is overwritten
                addFunctionButton(a_strFunction, mi);
            }
        }

        /// <summary>
        /// The MethodInfo is kept in Tag and read back by functionButton_Click.
        /// </summary>
        private void addFunctionButton(string a_strFunction, MethodInfo a_MethodInfo)
        {
            Button b = new Button();
            b.Margin = new Thickness(2);
            b.Content = a_strFunction + "()";
            b.HorizontalAlignment = HorizontalAlignment.Stretch;
            b.Tag = a_MethodInfo;
            b.Click += functionButton_Click;
            m_ctrlFunctionsStackPanel.Children.Add(b);
        }

        /// <summary>
        /// Invokes the method stored on the clicked button, on the parameter of the node that
        /// getNode returns at click time. A method with one parameter runs as an action through the
        /// database's delayed method invoker, which passes in the delayed-operation list. Otherwise
        /// it runs as an edit action that also receives the node, and only its result is kept. A
        /// non-null result is shown after "Ergebnis:", and then the application's events are fired.
        /// The database must be a CTV4BaseDatabase.
        /// </summary>
        private void functionButton_Click(object sender, RoutedEventArgs e)
        {
            IBaseTreeNode node = getNode();
            if (node == null)
            {
                return;
            }
            if (node.treeItemType != TTreeItemTypes.PARAMETER)
            {
                return;
            }
            IBaseParameter parameter = node.treeItemParameter;

            MethodInfo mInfo = ((Button)sender).Tag as MethodInfo;
            object result = null;
            if (mInfo.GetParameters().Length == 1)
            {
                result =
                    ((CTV4BaseDatabase)m_database).delayMethodInvoker.invokeActionMethod(
                        d => (IActionResult)mInfo.Invoke(parameter, new object[] { d }));
            }
            else
            {
                result = ((CTV4BaseDatabase)m_database).delayMethodInvoker.invokeEditActionMethod((n, d) => (IEditActionResult)mInfo.Invoke(parameter, new object[] { n, d }), node).result;
            }
            if (result != null)
            {
                CMessageBox.Show("Ergebnis:" + result);
            }
            m_applicationRemoteControl.fireEvents();
        }

        /// <summary>
        /// Resets the panel to its empty state and clears DataContext, so later list updates and
        /// override combo handlers find no node. The version check runs first, so the override
        /// panels match the database even when nothing is shown.
        /// </summary>
        private void updateEmptyInfo()
        {
            checkNewDatabaseVersion();

            DataContext = null;
            m_ctrlTIDTextBlock.textBoxInfo = "";
            ((TextBox)m_ctrlTIDTextBlock).Text = "";

            m_ctrlParentIDTextBlock.Text = "Parent ID:";
            m_ctrlNextIDTextBlock.Text = "Next ID:";
            m_ctrlParentDirectroyIDTextBlock.Text = "ParentDir ID:";
            m_ctrlVirtualLinkedParameterButton.Visibility = Visibility.Collapsed;

            m_ctrlItemIDTextBlock.textBoxInfo = "";
            ((TextBox)m_ctrlItemIDTextBlock).Text = "";

            m_ctrlHelpTextBlock.Text = "Help: ---";
            m_ctrlNameTextBlock.Text = "Name: ---";
            m_ctrlMonitorParameterChangesCheckBox.IsEnabled = false;
            m_ctrlParameterExpander.Visibility = Visibility.Collapsed;
            m_ctrlEffetiveExpander.Visibility = Visibility.Collapsed;
            m_ctrlCopyTreeItemButton.Visibility = Visibility.Collapsed;
            m_ctrlArrayContentListView.ItemsSource = null;
            m_ctrlArrayInfoTextBlock.Text = "";
            m_ctrlFunctionsStackPanel.Children.Clear();
        }

        /// <summary>
        /// Takes DataTransferEventArgs, the argument type of binding update events. After a bound
        /// control writes to the node, this fires the application's events and refreshes the panel.
        /// </summary>
        private void fireEvents(object sender, DataTransferEventArgs e)
        {
            m_applicationRemoteControl.fireEvents();
            updateInfo();
        }

        /// <summary>
        /// Pressing Return in the tree ID box jumps to the tree node with the typed decimal ID: it
        /// opens the node's parent directory, clears the selection and flashes the node. A node
        /// without a parent directory is reported as the root ("Wurzel") and still counts as found.
        /// On a parse failure TryParse sets id to 0, so the not-found message names ID 0. The box
        /// is emptied in every case.
        /// </summary>
        private void m_ctrlTIDTextBlock_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                int id = -1;
                bool bFound = false;
                if (int.TryParse(((TextBox)m_ctrlTIDTextBlock).Text, out id))
                {
                    foreach (IBaseTreeNode node in m_database.currentTreeTable.nodeList)
                    {
                        if (node.id == id)
                        {
                            bFound = true;
                            if (node.parentDirectoryTreeNode != null)
                            {
                                m_applicationRemoteControl.openDirectory((ITV4DirectoryTreeNode)node.parentDirectoryTreeNode);
                                m_applicationRemoteControl.currentSelectedTreeNodes.Clear();
                                m_applicationRemoteControl.flashTreeNodes(new[] { new CFlashInfo(node) }, m_flashGUID);
                            }
                            else
                            {
                                MessageBox.Show("Wurzel!");
                            }
                            break;
                        }
                    }
                }
                ((TextBox)m_ctrlTIDTextBlock).Text = "";
                if (!bFound)
                {
                    MessageBox.Show("Es konnte kein TREE Eintrag mit der ID:" + id + " in dieser Version gefunden werden.");
                }
            }
        }

        /// <summary>
        /// Pressing Return in the item ID box searches parameter IDs and directory IDs alike. The
        /// first node in list order that matches either way is opened and flashed. A "0x" prefix
        /// selects hex, so "0x1A" parses as 26, while "26" parses as decimal 26. Hex parsing into
        /// int wraps at the sign bit, so "0xFFFFFFFF" gives -1.
        /// </summary>
        private void m_ctrlItemIDTextBlock_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                int id = -1;
                bool bFound = false;
                NumberStyles nStyles = NumberStyles.Integer;
                string str = ((TextBox)m_ctrlItemIDTextBlock).Text;
                if (str.StartsWith("0x"))
                {
                    nStyles = NumberStyles.HexNumber;
                    str = str.Substring(2);
                }

                if (int.TryParse(str, nStyles, CultureInfo.InvariantCulture, out id))
                {
                    foreach (IBaseTreeNode node in m_database.currentTreeTable.nodeList)
                    {
                        if (node.treeItemType == TTreeItemTypes.PARAMETER && node.treeItemParameter.id == id)
                        {
                            m_applicationRemoteControl.openDirectory((ITV4DirectoryTreeNode)node.parentDirectoryTreeNode);
                            m_applicationRemoteControl.currentSelectedTreeNodes.Clear();
                            m_applicationRemoteControl.flashTreeNodes(new[] { new CFlashInfo(node) }, m_flashGUID);
                            bFound = true;
                            break;
                        }
                        if (node.treeItemType == TTreeItemTypes.DIRECTORY && ((IBaseDirectoryTreeNode)node).directoryID == id)
                        {
                            m_applicationRemoteControl.openDirectory((ITV4DirectoryTreeNode)node.parentDirectoryTreeNode);
                            m_applicationRemoteControl.currentSelectedTreeNodes.Clear();
                            m_applicationRemoteControl.flashTreeNodes(new[] { new CFlashInfo(node) }, m_flashGUID);
                            bFound = true;
                            break;
                        }
                    }
                }
                ((TextBox)m_ctrlItemIDTextBlock).Text = "";
                if (!bFound)
                {
                    MessageBox.Show("Es konnte kein Parameter oder Directory Eintrag mit der ID:" + id + " in dieser Version gefunden werden.");
                }
            }
        }

        /// <summary>
        /// Jumps from a virtual linked parameter to the node it links to. It opens that node's
        /// parent directory and makes the linked node the only selected node.
        /// </summary>
        private void m_ctrlVirtualLinkedParameterButton_Click(object sender, RoutedEventArgs e)
        {
            IBaseTreeNode node = getNode();
            if (node == null)
            {
                return;
            }

            if (node is CVirtualLinkedParameterTreeNode)
            {
                var linkedNode = ((CVirtualLinkedParameterTreeNode)node).linkedTreeNode;
                
                m_applicationRemoteControl.openDirectory((ITV4DirectoryTreeNode)linkedNode.parentDirectoryTreeNode);
                m_applicationRemoteControl.currentSelectedTreeNodes.Clear();
                m_applicationRemoteControl.currentSelectedTreeNodes.Add(linkedNode);

            }
        }

        /// <summary>
        /// Writes the typed text straight to the parameter value on every change, but only while
        /// the box has focus. The programmatic Text assignments in updateInfo happen only when the
        /// box is not focused, so they are not written back. Each keystroke then fires the
        /// application's events and refreshes the panel.
        /// </summary>
        private void m_ctrlRawValueTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            IBaseTreeNode node = getNode();
            if (node == null)
            {
                return;
            }
            if (m_ctrlRawValueTextBox.IsFocused)
            {
                node.treeItemParameter.Value = m_ctrlRawValueTextBox.Text;
                m_applicationRemoteControl.fireEvents();
                updateInfo();
            }
        }

        /// <summary>
        /// Starts monitoring the node shown now. It records the node in m_monitoredTreeNodes and
        /// attaches the three message-box callbacks to the node's tree flags event and to its
        /// parameter's value and flags events. The node must be a parameter, because its
        /// treeItemParameter is used.
        /// </summary>
        private void m_ctrlMonitorParameterChangesCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (m_bInUpdateInfo)
            {
                return;
            }
            IBaseTreeNode node = getNode();
            m_monitoredTreeNodes.Add(node);
            node.treeFlagsChangedEvent += m_lastTreeNode_treeFlagsChangedEvent;
            node.treeItemParameter.parameterValueChangedEvent += treeItemParameter_parameterValueChangedEvent;
            node.treeItemParameter.parameterFlagsChangedEvent += treeItemParameter_parameterFlagsChangedEvent;
        }

        /// <summary>
        /// Reverses the Checked handler for the node getNode returns now, detaching the same three
        /// callbacks.
        /// </summary>
        private void m_ctrlMonitorParameterChangesCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (m_bInUpdateInfo)
            {
                return;
            }
            IBaseTreeNode node = getNode();
            m_monitoredTreeNodes.Remove(node);
            node.treeFlagsChangedEvent -= m_lastTreeNode_treeFlagsChangedEvent;
            node.treeItemParameter.parameterValueChangedEvent -= treeItemParameter_parameterValueChangedEvent;
            node.treeItemParameter.parameterFlagsChangedEvent -= treeItemParameter_parameterFlagsChangedEvent;
        }

        /// <summary>
        /// Both dependency lists are rebuilt whenever their source or resolve-all choice changes.
        /// </summary>
        private void m_ctrlDepSourceCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            updateDepList();
        }

        private void m_ctrlTreeDepSourceCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            updateTreeDepList();
        }

        private void m_ctrlResolveAllCheckBox_CheckChanged(object sender, RoutedEventArgs e)
        {
            updateDepList();
        }

        private void m_ctrlTreeResolveAllCheckBox_CheckChanged(object sender, RoutedEventArgs e)
        {
            updateTreeDepList();
        }

        /// <summary>
        /// Copies the node's item ID, as "0x" plus eight hex digits, and its full name as a
        /// one-row, two-column data table serialized to XML. The stream is decoded as UTF-8
        /// starting after its first three bytes. The second SetDataObject argument keeps the data
        /// on the clipboard after the application exits.
        /// </summary>
        private void m_ctrlCopyTreeItemButton_Click(object sender, RoutedEventArgs e)
        {
            CTurboDataSet ds = new CTurboDataSet();
            CTurboDataTable dt = new CTurboDataTable();
            dt.addColumn("Item ID");
            dt.addColumn("FullName");
            IBaseTreeNode node = getNode();
            dt.addRow("0x" + node.treeItemParameter.id.ToString("x8"), ((ITV4TreeNode)node).fullName);
            ds.addTable(dt);
            MemoryStream writer = new MemoryStream();
            ds.saveXml(writer);
            // MemoryStream.ToArray still returns the written bytes after Close.
            writer.Close();
            byte[] xmlByteArray = writer.ToArray();
            Clipboard.SetDataObject(Encoding.UTF8.GetString(xmlByteArray, 3, xmlByteArray.Length - 3), true);
        }
    }
}
