using System;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.TWizard.Editor
{
    /// <summary>
    /// Renames a page, panel or choice. A name that another table of the model already holds
    /// (asked through getTableByNameCallback) is refused and the dialog stays open.
    /// </summary>
    public class CRenameDlg : Window
    {
        private TextBox m_ctrlNameTextBox = new TextBox() { Margin = new Thickness(0, 0, 0, 8) };
        private CLayoutTable m_layoutTable;

        public CRenameDlg()
        {
            Title = "Umbenennen";
            Width = 300;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            Button okButton = new Button() { Content = CWPFCommonLanguages.rm.getString("strOK"), IsDefault = true, MinWidth = 75, Margin = new Thickness(0, 0, 4, 0) };
            okButton.Click += okButton_Click;
            StackPanel buttonPanel = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttonPanel.Children.Add(okButton);
            buttonPanel.Children.Add(new CCancelButton());

            StackPanel panel = new StackPanel() { Margin = new Thickness(8) };
            panel.Children.Add(m_ctrlNameTextBox);
            panel.Children.Add(buttonPanel);
            Content = panel;
        }

        public Func<string, CLayoutTable> getTableByNameCallback { get; set; }

        public CLayoutTable layoutTable
        {
            get { return m_layoutTable; }
            set
            {
                m_layoutTable = value;
                m_ctrlNameTextBox.Text = value == null ? "" : value.name;
            }
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            string strName = m_ctrlNameTextBox.Text.Trim();
            CLayoutTable existingTable = getTableByNameCallback(strName);
            if (strName.Length == 0 || (existingTable != null && existingTable != m_layoutTable))
            {
                CMessageBox.Show("Der Name " + strName + " ist bereits vergeben.");
                return;
            }
            m_layoutTable.name = strName;
            DialogResult = true;
        }
    }
}
