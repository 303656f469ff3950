/*
 * Supplies a "Code" list-view column that shows, for each tree node, a string looked up by node id
 * in a dictionary, and hides the column while no dictionary is set. The WPF column is built lazily
 * on first access, with a cell template parsed from XAML that binds each row to its addOnColumns
 * indexer under this class's indexer name. Assigning treeDict reapplies visibility and width
 * through updateSettings and raises refreshColumnContentEvent so listeners can re-read cells.
 * Lookups first follow virtual linked nodes to their target, so linked and original nodes show the
 * same value.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TrovisView4Logic;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace IXRIRIO.View4.CELAddressAddOn
{
    public class CAddressListViewColumn : IAddOnListViewColumn
    {
        #region Private members
        /// <summary>
        /// Indexer key embedded in the cell template binding, so each row asks its addOnColumns
        /// indexer for this column's value by this string.
        /// </summary>
        private const string INDEXER_NAME = "IXRIRIO.View4.CELAddressAddOn.CAddressListViewColumn";
        #endregion
        #region Properties
        public string bindingIndexerName
        {
            get { return INDEXER_NAME; }
        }
        private Dictionary<int, string> m_treeDict = null;
        internal Dictionary<int, string> treeDict
        {
            get { return m_treeDict; }
            // Reapplies visibility right away; assigning null collapses the column.
            set { m_treeDict = value; updateSettings(); }
        }
        private GridViewColumn m_gridViewColumn = null;
        public object column
        {
            // Created once and cached, so every later read returns the same column instance.
            get {
                if (m_gridViewColumn != null)
                    return m_gridViewColumn;

                m_gridViewColumn = new GridViewColumn();
                GridViewColumnHeader gvHeader = new GridViewColumnHeader();
                gvHeader.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                TextBlock tb = new TextBlock();
                tb.Text = "Code";
                gvHeader.Content = tb;
                m_gridViewColumn.Header = gvHeader;
                StringBuilder sXaml = new StringBuilder();
                sXaml.AppendLine("<DataTemplate");
                sXaml.AppendLine("xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"");
                sXaml.AppendLine("xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"");
                sXaml.AppendLine("xmlns:commonControls=\"clr-namespace:IXRIRIO.CommonWPFControls;assembly=CommonWPFControls\"");
                sXaml.AppendLine("xmlns:l=\"clr-namespace:IXRIRIO.View4.CELAddressAddOn;assembly=ELAddressAddOn\">");
                sXaml.AppendLine("<commonControls:CRemoveParentListViewMargin>");
                sXaml.AppendLine("<TextBlock Text=\"{Binding addOnColumns[" + bindingIndexerName + "]}\">");
                sXaml.AppendLine("</TextBlock>");
                sXaml.AppendLine("</commonControls:CRemoveParentListViewMargin>");
                sXaml.AppendLine("</DataTemplate>");
                DataTemplate dt = XamlReader.Parse(sXaml.ToString()) as DataTemplate;
                m_gridViewColumn.CellTemplate = dt;
                // treeDict may have been assigned before the column existed, when updateSettings
                // returned early, so the current state is applied here.
                updateSettings();
                return m_gridViewColumn;
            }
        }


        public string columnExportName
        {
            get { return "Code"; }
        }

        public bool includeInExport
        {
            // Export is offered only while a dictionary is loaded.
            get { return treeDict != null; }
        }
        public int insertIndex
        {
            get { return 4; }
        }
        public int order
        {
            get { return 0; }
        }
        #endregion
        #region Functions
        private void updateSettings()
        {
            // Nothing to adjust until the column getter has built it; the getter calls this again
            // afterwards.
            if (m_gridViewColumn == null)
                return;

            if (m_treeDict != null)
            {
                ((GridViewColumnHeader)m_gridViewColumn.Header).Visibility = System.Windows.Visibility.Visible;
                m_gridViewColumn.Width = 80;
            } else
            {
                ((GridViewColumnHeader)m_gridViewColumn.Header).Visibility = System.Windows.Visibility.Collapsed;
                // A collapsed header with width 0 hides the column without removing it from the
                // view.
                m_gridViewColumn.Width = 0;
            }

            // Raised whether the column was shown or hidden.
            refreshColumnContentEvent?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler refreshColumnContentEvent;

        public string getColumnExportValue(ITV4TreeNode a_treeNode)
        {
			if (treeDict == null) return "";
            // Unwraps chains of linked directory nodes first, then linked parameter nodes, in that
            // order, to reach the node whose id is looked up.
            while (a_treeNode is CVirtualLinkedDirectoryTreeNode)
                a_treeNode = ((CVirtualLinkedDirectoryTreeNode)a_treeNode).linkedTreeNode;
            while (a_treeNode is CVirtualLinkedParameterTreeNode)
                a_treeNode = ((CVirtualLinkedParameterTreeNode)a_treeNode).linkedTreeNode;

            // Ids without an entry yield an empty string, just as a null dictionary does.
            if (!treeDict.ContainsKey(a_treeNode.id))
                return "";

            return treeDict[a_treeNode.id];
        }

        public object getColumnValue(ITV4TreeNode a_treeNode)
        {
            // Cells show exactly the export text.
            return getColumnExportValue(a_treeNode);
        }
        #endregion

    }

}
