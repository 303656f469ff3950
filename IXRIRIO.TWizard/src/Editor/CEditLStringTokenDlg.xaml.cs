/*
 * Builds a picker dialog that lists a resource manager's language tokens, each shown with its
 * resolved text, and exposes the token the user settles on. The constructor fills the entry list
 * before InitializeComponent, so bindings to entries see the finished list. Selecting a row copies
 * its token into the text box that token reads back.
 */
#define PORTABLE

using IXRIRIO; 
using System.ComponentModel; 
using System.Collections.Generic; 
using System.Windows; 
using System.Windows.Controls; 
using IXRIRIO.BaseResourceManager; 
using IXRIRIO.CommonWPFControls; 
using System;

namespace IXRIRIO.TWizard.Editor
{
    /// <summary>
    /// One listed row, whose displayText looks token up through rm on every read and so shows the
    /// manager's current string.
    /// </summary>
    public class CLangTableEntry
    {
        public string token { get; set; }
        public CBaseLanguageResourceManager rm { get; set; }
        public string displayText
        {
            get
            {
                return rm.getString(token);
            }
        }
    }

    public partial class CEditLStringTokenDlg : Window
    {
        private IList<CLangTableEntry> m_entries;

        public CEditLStringTokenDlg(CBaseLanguageResourceManager a_rm)
        {
            m_entries = new List<CLangTableEntry>();
            foreach (string desc in a_rm.getAllDescs())
                if (!desc.StartsWith("$$")) //Do not create listing for system tokens
                    m_entries.Add(new CLangTableEntry() { rm = a_rm, token = desc});

            InitializeComponent();
        }

        public IList<CLangTableEntry> entries
        {
            get { return m_entries; }
        }

        /// <summary>
        /// Returns whatever is in the text box, so a typed token that matches no listed row is
        /// returned as well.
        /// </summary>
        public string token
        {
            get { return m_ctrlTokenTextBox.Text; }
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_ctrlListView.SelectedItem == null)
                return;
            m_ctrlTokenTextBox.Text = ((CLangTableEntry)m_ctrlListView.SelectedItem).token;
        }
    }
}
