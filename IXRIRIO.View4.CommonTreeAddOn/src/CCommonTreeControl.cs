/*
 * Highlights tree nodes on request from other callers. Flash requests arrive through the
 * remote-control event as a list per caller GUID and are stored in m_flashingNodes. Each time a
 * request arrives or the tree is rebuilt, every node in m_directoryTreeNodesDict is walked again.
 * A flashed node gets a background brush and a tooltip, and its ancestors are expanded and the
 * view scrolls to it. Any other node has its flash cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using System.Windows.Media;

namespace IXRIRIO.View4.CommonTreeAddOn
{
	/// <summary>
	/// Control that displays the directory tree
	/// </summary>
	public partial class CCommonTreeControl : CCommonBaseTreeControl
    {
        private static readonly Guid GUID = new Guid("0C69FDA4-A25F-4b14-85E6-2D0BEEA12456");

        /// <summary>
		/// Constructor.
		/// </summary>
		public CCommonTreeControl()
		{
			InitializeComponent();
            // The flash code below reaches the tree only through m_ctrlTree, so it is pointed at
            // the markup's tree right after InitializeComponent creates it.
            m_ctrlTree = m_ctrlCommonTree;

            m_rm = new CWPFLanguageResourceManager("CommonTreeAddOnLanguages.xml");
                
            init();
		}

        public override Guid guid
        {
            get
            {
                return GUID;
            }
        }

        public override int order
        {
            get
            {
                return 100;
            }
        }

        public override void setDatabase(IBaseDatabase a_database)
        {
            base.setDatabase(a_database);
            m_applicationRemoteControl.flashItemsEvent += m_applicationRemoteControl_flashItemsEvent;
        }

        private void updateFlashingTreeNodes()
        {
            // Only the first matching flash entry found across all callers is applied to a node,
            // because of the break below. A node with no entry in any caller's list is cleared.
            foreach (var kvp in m_directoryTreeNodesDict)
            {
                bool bFlashed = false;
                foreach (var flashInfos in m_flashingNodes.Values)
                {
                    var flashInfo = flashInfos.FirstOrDefault(ftn => ftn.node == kvp.Key);
                    if (flashInfo != null)
                    {
                        Color flashColor;
                        if (string.IsNullOrEmpty(flashInfo.color))
                            flashColor = Color.FromArgb(50, 255, 165, 0);
                        else
                            flashColor = flashInfo.color.colorFromString();

                        enableflashTreeViewItem(kvp, flashColor, flashInfo.toolTip);
                        bFlashed = true;
                        break;
                    }
                }
                if (!bFlashed)
                {
                    disableFlashTreeViewItem(kvp);
                }
            }
        }

        private void enableflashTreeViewItem(KeyValuePair<ITV4DirectoryTreeNode, TreeViewItem> a_kvp, Color a_color, string a_strToolTip)
        {
            (a_kvp.Value.Header as CTreeViewEntry).flashBrush = a_color.getOrCreateFlashingBrush();
            // The ancestors are expanded and the layout is updated before measuring. Without this,
            // a collapsed item would have no valid position relative to the scroller.
            expandTreeNode(a_kvp.Key);
            m_ctrlTree.UpdateLayout();
            var scroller = m_ctrlTree.getVisualChildByType(typeof (ScrollViewer)) as ScrollViewer;
            if (scroller == null)
                return;

            // The transform gives the item's Y inside the visible viewport, and adding the current
            // offset turns it into an absolute offset. For example, an item at 120 with the offset
            // at 300 scrolls to 420, which puts the item at the top.
            var position = a_kvp.Value.TransformToVisual(scroller).Transform(new Point(0, 0));
            scroller.ScrollToVerticalOffset(position.Y + scroller.VerticalOffset);

            (a_kvp.Value.Header as CTreeViewEntry).flashToolTip = a_strToolTip;
        }

        private void disableFlashTreeViewItem(KeyValuePair<ITV4DirectoryTreeNode, TreeViewItem> a_kvp)
        {
            (a_kvp.Value.Header as CTreeViewEntry).flashBrush = null;
            (a_kvp.Value.Header as CTreeViewEntry).flashToolTip = "";
        }

        private Dictionary<Guid, IEnumerable<CFlashInfo>> m_flashingNodes = new Dictionary<Guid, IEnumerable<CFlashInfo>>();

        void m_applicationRemoteControl_flashItemsEvent(object sender, CFlashItemsEventArgs e)
        {
            // Each caller's latest list replaces its previous one. Sending an empty list removes
            // that caller's highlights while other callers' highlights stay.
            if (!m_flashingNodes.ContainsKey(e.callerGUID))
            {
                m_flashingNodes.Add(e.callerGUID, null);
            }

            m_flashingNodes[e.callerGUID] = e.flashTreeNodes;

            updateFlashingTreeNodes();
        }

        protected override void rebuildTree(bool a_bExpandRoot, bool a_bForceRebuild)
        {
            base.rebuildTree(a_bExpandRoot, a_bForceRebuild);
            // Flash brushes and tooltips are applied again to the items that exist after the
            // rebuild.
            updateFlashingTreeNodes();
        }

        private void expandTreeNode(ITV4DirectoryTreeNode a_node)
        {
            if (!m_directoryTreeNodesDict.ContainsKey(a_node))
                return;

            TreeViewItem uiTreeNode = m_directoryTreeNodesDict[a_node];

            // Walks up through Parent and expands each TreeViewItem. It stops at the first parent
            // that is not a TreeViewItem. The node itself is left as it is.
            while (true)
            {
                TreeViewItem uiParentTreeNode = uiTreeNode.Parent as TreeViewItem;
                if (uiParentTreeNode == null)
                    break;

                uiParentTreeNode.IsExpanded = true;
                uiTreeNode = uiParentTreeNode;
            }
        }

	}

}
