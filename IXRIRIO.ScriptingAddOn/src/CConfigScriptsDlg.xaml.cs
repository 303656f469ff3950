/*
 * Lets the user edit the shared list of script descriptors in a modal window. Entries can be added
 * or removed, their paths can be set with a file dialog, and their files can be opened in a text
 * editor. The window binds to itself, so every change goes straight into the list instance given
 * to the constructor, with no copy and no cancel step.
 */
using Microsoft.Win32;
using IXRIRIO.CommonWPFControls;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.ScriptingAddOn
{
    /// <summary>
    /// Interaktionslogik für CConfigScriptsDlg.xaml
    /// </summary>
    public partial class CConfigScriptsDlg : Window
    {
        public IList<CScriptFileDesc> menuScriptNames { get; private set; }

        public CConfigScriptsDlg(IList<CScriptFileDesc> a_menuScriptNames)
        {
            this.menuScriptNames = a_menuScriptNames;
            // DataContext is set before InitializeComponent so that the XAML bindings find
            // menuScriptNames when they are first evaluated.
            this.DataContext = this;

            this.InitializeComponent();
        }

        private void m_ctrlAddFile_Click(object sender, RoutedEventArgs e)
        {
            // The new entry has a null filename until the user browses for or types a path.
            this.menuScriptNames.Add(new CScriptFileDesc());
        }

        private void m_ctrlRemoveFile_Click(object sender, RoutedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected. Otherwise the index is applied to the
            // list directly, which relies on the list box showing the items in list order.
            if (this.m_ctrlListBox.SelectedIndex >= 0)
            {
                this.menuScriptNames.RemoveAt(this.m_ctrlListBox.SelectedIndex);
            }
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            CScriptFileDesc scriptFileDesc = (CScriptFileDesc)(sender as Button).Tag;
            // A cancelled dialog returns the old path, so the descriptor stays unchanged.
            scriptFileDesc.filename = browseDlg(scriptFileDesc.filename);
        }
        private string browseDlg(string a_strPath)
        {
            OpenFileDialog dlg = new OpenFileDialog()
            {
                Filter = "Python-Script(*.py)|*.py",
                CheckFileExists = true,
                FileName = a_strPath
            };
            bool? dialogResult = dlg.ShowDialog();
            if (dialogResult == true)
            {
                return dlg.FileName;
            }
            return a_strPath;
        }



        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            CScriptFileDesc scriptFileDesc = (sender as TextBox).Tag as CScriptFileDesc;
            // Selecting the row whose text box gained focus lets Remove act on the entry being
            // edited.
            this.m_ctrlListBox.SelectedItem = scriptFileDesc;
        }


        /// <summary>
        /// opens Editor to edit Scriptfile
        /// </summary>
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CScriptFileDesc scriptFileDesc = (sender as Button).Tag as CScriptFileDesc;
                if (string.IsNullOrEmpty(scriptFileDesc.filename))
                    return;

                if (!File.Exists(scriptFileDesc.filename))
                {
                    // Close releases the handle from CreateText so the editor can open the new,
                    // empty file.
                    File.CreateText(scriptFileDesc.filename).Close();
                }

                // The file is opened in the text editor so it is edited rather than run.
                ProcessStartInfo info = new ProcessStartInfo("notepad.exe", "\"" + scriptFileDesc.filename + "\"")
                {
                    UseShellExecute = true
                };
                Process.Start(info);
            }
            catch (System.Exception a_ex)
            {
                CHandledExceptionDlg.show(a_ex);
            }
        }
    }
}
