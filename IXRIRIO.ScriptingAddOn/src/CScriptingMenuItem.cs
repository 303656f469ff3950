/*
 * Adds a "Scripting..." entry under the options menu that opens the script configuration dialog on
 * the shared list passed in at construction.
 */
using IXRIRIO.TV4Interfaces;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.ScriptingAddOn
{
    public class CScriptingMenuItem : IAddOnMenuItem
    {
        private IList<CScriptFileDesc> m_menuScriptNames;
        /// <summary>
        /// The named MenuItem is created once and returned by menuItem on every call, so the click
        /// handler wired in the constructor stays attached.
        /// </summary>
        private MenuItem m_ctrlMenuItem = new MenuItem() { Name = "m_ctrlScriptingMenuItem", Header = "Scripting..." };

        public CScriptingMenuItem(IList<CScriptFileDesc> a_menuScriptNames)
        {
            m_menuScriptNames = a_menuScriptNames;

            m_ctrlMenuItem.Click += m_ctrlMenuItem_Click;
        }

        private void m_ctrlMenuItem_Click(object sender, RoutedEventArgs e)
        {
            CConfigScriptsDlg dlg = new CConfigScriptsDlg(m_menuScriptNames);
            dlg.ShowDialog();
        }


        public string parentMenuItemName
        {
            get { return "m_ctrlOptionMenuItem"; }
        }

        public string nextName
        {
            get { return null; }
        }

        public int nextOffset
        {
            get { return 0; }
        }

        public int order
        {
            // One above the separator's 3000, with the same parent menu name.
            get { return 3001; }
        }

        public object menuItem
        {
            get { return m_ctrlMenuItem; }
        }

    }
}
