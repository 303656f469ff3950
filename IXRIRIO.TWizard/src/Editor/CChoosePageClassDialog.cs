using System;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TWizard.DataModel;

namespace IXRIRIO.TWizard.Editor
{
    /// <summary>
    /// Asks which kind of page the editor adds; pageTableType is the chosen kind once the dialog
    /// returns true.
    /// </summary>
    public class CChoosePageClassDialog : Window
    {
        private ListBox m_ctrlPageClassListBox = new ListBox() { Margin = new Thickness(0, 0, 0, 8) };

        public CChoosePageClassDialog()
        {
            Title = "Seitentyp";
            Width = 300;
            Height = 250;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            foreach (Type pageTableType in CPageTable.PAGE_TABLE_TYPES)
            {
                m_ctrlPageClassListBox.Items.Add(new ListBoxItem() { Content = pageTableType.Name, Tag = pageTableType });
            }
            m_ctrlPageClassListBox.SelectedIndex = 0;

            COKButton okButton = new COKButton() { Margin = new Thickness(0, 0, 4, 0) };
            StackPanel buttonPanel = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttonPanel.Children.Add(okButton);
            buttonPanel.Children.Add(new CCancelButton());
            DockPanel.SetDock(buttonPanel, Dock.Bottom);

            DockPanel panel = new DockPanel() { Margin = new Thickness(8) };
            panel.Children.Add(buttonPanel);
            panel.Children.Add(m_ctrlPageClassListBox);
            Content = panel;
        }

        public Type pageTableType
        {
            get { return (Type)((ListBoxItem)m_ctrlPageClassListBox.SelectedItem).Tag; }
        }
    }
}
