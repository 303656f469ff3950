/*
 * Edits a links table shown in a list view and, when exactly one link is selected, moves the
 * application's tree to the node that link points at. init must run before any selection event,
 * because the handler reads the database it stores, and the list's DataContext is the table that
 * the add and delete buttons change. A tree link is looked up by ID in the current tree table; any
 * other link is treated as a parameter ID and resolved to the first tree node using that
 * parameter. Navigation goes through a remote-control object taken from the database's additional
 * values.
 */
#define PORTABLE

using IXRIRIO; 
using System.ComponentModel; 
using System.Collections.Generic; 
using System.Windows; 
using System.Windows.Controls; 
using IXRIRIO.TWizard.DataModel; 
using IXRIRIO.BaseResourceManager; 
using IXRIRIO.BaseLayoutEngine; 
using IXRIRIO.BaseLayoutEngine.DataModel; 
using IXRIRIO.CommonAddOn.LinksTable; 
using IXRIRIO.CommonWPFControls; 
using IXRIRIO.CoreObjects; 
using IXRIRIO.PureBaseTools; 
using IXRIRIO.TurboDataSet; 
using IXRIRIO.TV4Interfaces;

using TVStringTable = IXRIRIO.PureBaseTools.CReplacedStringTable;


namespace IXRIRIO.TWizard.Editor
{
    public partial class CEditLinksTableUserControl : UserControl
    {
        private IBaseDatabase m_database;
        internal void init(CLinksTable a_linksTable,IBaseDatabase a_database)
        {
            m_ctrlLinkListView.DataContext = a_linksTable;
            m_database = a_database;
        }
        
        public CEditLinksTableUserControl()
        {
            InitializeComponent();
        }

        private void m_ctrlLinkListView_SelectionChanged(object sender,SelectionChangedEventArgs e)
        {
            // No selection or a multi-row selection does nothing, so only a single selected link
            // navigates.
            if (m_ctrlLinkListView.SelectedItems.Count != 1)
                return;
            CLinksTableEntry linksTableEntry = m_ctrlLinkListView.SelectedItem as CLinksTableEntry;
            IBaseTreeNode node;
            if (linksTableEntry.link.isTreeLink)
            {
                // A link whose ID is missing from the current tree or parameter table ends here
                // silently, without any navigation.
                if (!m_database.currentTreeTable.nodeDictionary.ContainsKey(linksTableEntry.link.linkID))
                    return;
                node = m_database.currentTreeTable.nodeDictionary[linksTableEntry.link.linkID];
            }
            else 
            {
                if (!m_database.currentParameterTable.parameters.ContainsKey(linksTableEntry.link.linkID))
                    return;
                IList<IBaseTreeNode> nodes = m_database.currentTreeTable.getParameterTreeNodes(m_database.currentParameterTable.parameters[linksTableEntry.link.linkID]);
                // A parameter that has no tree nodes also ends silently, and when it has several
                // nodes only the first is shown.
                if (nodes.Count == 0)
                    return;
                node = nodes[0];
            }
            // The steps run in this order: open the node's parent directory when there is one,
            // replace the whole selection with this node alone, scroll it into view, then focus
            // it.
            MethodInvoker code = new MethodInvoker(delegate
            {
                IApplicationRemoteControl refRemoteControl = (IApplicationRemoteControl)m_database.getAdditionalValue("ApplicationRemoteControl");
                if (node.parentDirectoryTreeNode != null)
                    refRemoteControl.openDirectory((ITV4DirectoryTreeNode)node.parentDirectoryTreeNode);
                refRemoteControl.currentSelectedTreeNodes.Clear();
                refRemoteControl.currentSelectedTreeNodes.Add(node);
                refRemoteControl.ensureVisibilityOfTreeNode(node);
                refRemoteControl.focusTreeNode(node);
            }); 

            // The navigation is queued through beginInvoke on the current application instead of
            // being run inside this selection handler.
            CWPFInvokeWrapper wrapper = new CWPFInvokeWrapper(Application.Current);
            wrapper.beginInvoke(code);
        }

        private void m_ctrlAddButton_Click(object sender,RoutedEventArgs e)
        {
            CLinksTable linksTable = (CLinksTable)m_ctrlLinkListView.DataContext;
            CLinksTableEntry newEntry = new CLinksTableEntry();
            linksTable.links.Add(newEntry);
        }

        private void m_ctrlDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // The clicked row's Button carries its entry as DataContext, which tells which link to
            // remove.
            CLinksTableEntry currentEntry = (sender as Button).DataContext as CLinksTableEntry;
            CLinksTable linksTable = (CLinksTable)m_ctrlLinkListView.DataContext;
            linksTable.links.Remove(currentEntry);
        }
    }
}
