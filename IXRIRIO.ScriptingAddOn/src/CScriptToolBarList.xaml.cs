/*
 * Toolbar control of the scripting add-on. It shows the shared script list, runs a script when its
 * button is clicked, and opens the configuration dialog on the same list. The add-on sets db and
 * applicationRemoteControl after construction; until then, a run passes nulls to the executer.
 */
using Microsoft.Win32;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.ScriptingAddOn
{
    /// <summary>
    /// Interaktionslogik für CScriptToolbarList.xaml
    /// </summary>
    public partial class CScriptToolBarList : UserControl, IAddOnToolBarItem, INotifyPropertyChanged
    {
        internal IApplicationRemoteControl applicationRemoteControl { get; set; }
        public IList<CScriptFileDesc> menuScriptNames { get; private set; }
        internal IBaseDatabase db { get; set; }

        public CScriptToolBarList(IList<CScriptFileDesc> a_menuScriptNames)
        {
            this.menuScriptNames = a_menuScriptNames;
            // Binding to itself before InitializeComponent lets the XAML reach menuScriptNames and
            // its entries.
            this.DataContext = this;
            InitializeComponent();
        }

        private void ExecuteScriptButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the descriptor of its row. The path is passed on as it is,
            // so an empty or missing file surfaces in the exception dialog.
            CScriptFileDesc scriptFileDesc = (sender as Button).Tag as CScriptFileDesc;
            CPythonScriptExecuter.doWork(this.db, this.applicationRemoteControl, scriptFileDesc.filename);
        }

        public string toolBarName
        {
            get
            {
                return "m_ctrlScrptingToolBar";
            }
        }
        public string toolBarTitle
        {
            get
            {
                return "Scripting";
            }
        }
        public string nextName
        {
            get
            {
                return null;
            }
        }
        public int nextOffset
        {
            get
            {
                return 0;
            }
        }
        public int order
        {
            get
            {
                return 2000;
            }
        }
        public object toolBarItem
        {
            get
            {
                // The control itself is the item placed in the toolbar.
                return this;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        private void m_ctrlDlgButton_Click(object sender, RoutedEventArgs e)
        {
            CConfigScriptsDlg dlg = new CConfigScriptsDlg(menuScriptNames);
            // The dialog is modal and edits menuScriptNames in place.
            dlg.ShowDialog();
        }
    }
}
