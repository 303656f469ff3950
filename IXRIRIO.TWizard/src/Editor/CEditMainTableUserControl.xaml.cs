/*
 * Shows a main table in a list view and filters a collection view down to page tables. init makes
 * the table the list's DataContext, and pageTables_Filter accepts an item only when it is a
 * CPageTable, so every other item, null included, is dropped.
 */
#define PORTABLE

using IXRIRIO; 
using System.ComponentModel; 
using System.Windows; 
using System.Windows.Controls; 
using System.Windows.Data; 
using IXRIRIO.TWizard.DataModel; 
using IXRIRIO.BaseResourceManager; 
using IXRIRIO.BaseLayoutEngine; 
using IXRIRIO.BaseLayoutEngine.DataModel; 
using IXRIRIO.CommonWPFControls; 
using IXRIRIO.PureBaseTools; 
using IXRIRIO.TurboDataSet;


namespace IXRIRIO.TWizard.Editor
{
    public partial class CEditMainTableUserControl : UserControl
    {
        internal void init(CMainTable a_mainTable)
        {
            m_ctrlMainListView.DataContext = a_mainTable;
        }

        public CEditMainTableUserControl()
        {
            InitializeComponent();
        }

        void pageTables_Filter(object sender, FilterEventArgs e)
        {
            e.Accepted = e.Item is CPageTable;
        }

    }
}
