/*
 * Lets the user pick how a shared CTroFileComparer should compare .tro files: one file, several
 * files with or without a false flag, or clearing the comparison. Each compare button opens a file
 * picker, copies the two checkbox options onto the comparer and passes the chosen paths to
 * loadCompareFiles. Every button then closes the window, and closing saves the application
 * settings.
 */
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.View4.FileCompareAddOn.Properties;

namespace IXRIRIO.View4.FileCompareAddOn
{
    public partial class CSelectFileCompareActionDialog : Window
    {
        /// <summary>
        /// Must be set before any button is clicked, since every handler uses it without a null
        /// check.
        /// </summary>
        internal CTroFileComparer comparer
        {
            get;
            set;
        }

        public CSelectFileCompareActionDialog( )
        {
            InitializeComponent();
        }

        private void m_ctrlCompareOneFileButton_Click(object sender, RoutedEventArgs e)
        {
            // show a file selection dialog and load the file to compare with it
            Microsoft.Win32.OpenFileDialog l_selectCompareFileDialog = new Microsoft.Win32.OpenFileDialog();
            // The pattern accepts any extension starting with .tro, such as .tro or .trox.
            l_selectCompareFileDialog.Filter = "Tro-Datei|*.tro*";
            l_selectCompareFileDialog.Multiselect = false;
            // ShowDialog returns bool?, so a null or false result counts as cancelled and nothing
            // is loaded.
            if ( l_selectCompareFileDialog.ShowDialog( ) == true )
            {
                // IsChecked is bool?, so an indeterminate checkbox reads as false; both options
                // are set before the load call.
                comparer.hideEqualNodes = m_ctrlShowOnlyDifferentParametersCheckBox.IsChecked == true;
                comparer.ignoreComments = m_ctrlIgnoreCommentsCheckBox.IsChecked == true;
                comparer.loadCompareFiles( new string[ 1 ] { l_selectCompareFileDialog.FileName }, false );
            }
            // The window closes whether the user chose a file or cancelled.
            Close();
        }

        private void m_ctrlCompareManyFilesButton_Click(object sender, RoutedEventArgs e)
        {
            // show a file selection dialog and load the files to compare with each other
            Microsoft.Win32.OpenFileDialog l_selectCompareFileDialog = new Microsoft.Win32.OpenFileDialog();
            l_selectCompareFileDialog.Filter = "Tro-Datei|*.tro*";
            l_selectCompareFileDialog.Multiselect = true;
            if ( l_selectCompareFileDialog.ShowDialog( ) == true )
            {
                comparer.hideEqualNodes = m_ctrlShowOnlyDifferentParametersCheckBox.IsChecked == true;
                comparer.ignoreComments = m_ctrlIgnoreCommentsCheckBox.IsChecked == true;
                // Same path list as the other multi-file button; only this true flag distinguishes
                // the two.
                comparer.loadCompareFiles( l_selectCompareFileDialog.FileNames, true );
            }
            Close();
        }

        private void m_ctrlCompareManyFilesAndCurrentButton_Click(object sender, RoutedEventArgs e)
        {
            // show a file selection dialog and load the files to compare with it
            Microsoft.Win32.OpenFileDialog l_selectCompareFileDialog = new Microsoft.Win32.OpenFileDialog();
            l_selectCompareFileDialog.Filter = "Tro-Datei|*.tro*";
            l_selectCompareFileDialog.Multiselect = true;
            if ( l_selectCompareFileDialog.ShowDialog( ) == true )
            {
                comparer.hideEqualNodes = m_ctrlShowOnlyDifferentParametersCheckBox.IsChecked == true;
                comparer.ignoreComments = m_ctrlIgnoreCommentsCheckBox.IsChecked == true;
                // Passes false, like the single-file button, unlike the true passed by the
                // multi-file button.
                comparer.loadCompareFiles( l_selectCompareFileDialog.FileNames, false );
            }
            Close();
        }

        private void m_ctrlClearCompareButton_Click(object sender, RoutedEventArgs e)
        {
            comparer.clear();
            Close();
        }

        /// <summary>
        /// Runs on every close path, including after a cancelled picker.
        /// </summary>
        private void Window_Closed(object sender, System.EventArgs e)
        {
            // Save the settings
            Settings.Default.Save();
        }
    }
}
