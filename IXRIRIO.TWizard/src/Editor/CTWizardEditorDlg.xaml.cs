/*
 * Loads a wizard's dataset into a CTWizardDataModel, lets the user edit its page, panel and choice
 * layout tables, and feeds every edit back into the running CTWizardWindow. Edits raise
 * modelChangedEvent, which arms a countdown; a 250 ms background timer decrements it and calls
 * apply when it reaches zero. apply serializes the model into a fresh dataset, swaps it into the
 * wizard, and restores the previous dataset if processing throws. setTWizard must run before any
 * apply or save, because those paths use m_wizardWindow and m_dataModel. Jumps between tables push
 * the previous table onto a back stack, which is cleared when the user picks a table from a combo
 * box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CommonWPFControls.Wizard;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TWizard.DataModel;

namespace IXRIRIO.TWizard.Editor
{
    /// <summary>
    /// Interaction logic for CTWizardEditorDlg.xaml
    /// </summary>
    public partial class CTWizardEditorDlg : Window
    {
        /// <summary>
        /// Routed command for stepping back through m_posStack; BackCommandBinding_CanExecute and
        /// BackCommandBinding_Executed below supply its state and action.
        /// </summary>
        public static readonly RoutedUICommand backCommand = new RoutedUICommand("Retour", "backCommand", typeof(CTWizardEditorDlg));

        /// <summary>
        /// Created anew each time the window becomes visible and stopped when it is hidden.
        /// </summary>
        private DispatcherTimer m_applyTimer;
        /// <summary>
        /// Ticks left before an automatic apply; zero means no apply is pending.
        /// </summary>
        private int m_nApplyCountDown;
        /// <summary>
        /// Set by triggerApply and cleared only by saveToFile; OnClosing asks to save while it is
        /// true.
        /// </summary>
        private bool m_bModified;
        private CTWizardWindow m_wizardWindow;
        private CTWizardDataModel m_dataModel;
        /// <summary>
        /// Reentrancy guard: while apply runs, triggerApply ignores model changes, and a second
        /// apply returns at once.
        /// </summary>
        private bool m_bInApply;
        /// <summary>
        /// True while code switches tabs or tables itself, so the combo SelectionChanged handlers
        /// keep the back stack instead of clearing it.
        /// </summary>
        private bool m_bInNavigation = false;
        /// <summary>
        /// Tables shown before each goto call, most recent on top; an entry is null if the tab had
        /// no table selected.
        /// </summary>
        private Stack<CLayoutTable> m_posStack = new Stack<CLayoutTable>();

        /// <summary>
        /// OnClosing cancels every close while this is false; in this class it becomes true only
        /// when the application's main window closes.
        /// </summary>
        internal bool allowClose { get; set; }

        public CTWizardEditorDlg()
        {
            this.InitializeComponent();
            this.allowClose = false;
            this.IsVisibleChanged += CTWizardEditorDlg_IsVisibleChanged;

            // The Closing subscription is made through the application's dispatcher, so the editor
            // closes together with the main window.
            new CWPFInvokeWrapper(Application.Current).invoke(new MethodInvoker(() => { Application.Current.MainWindow.Closing += MainWindow_Closing;  }));
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // Runs on this window's dispatcher; with allowClose set, OnClosing lets the close
            // through and may ask to save.
            new CWPFInvokeWrapper(this).invoke(new MethodInvoker(() =>
            {
                allowClose = true;
                Close();
            }));
        }

        void CTWizardEditorDlg_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                // Background priority places each tick behind input and rendering work.
                m_applyTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(250), DispatcherPriority.Background, applyTimerTick, Dispatcher);
                m_applyTimer.Start();
            }
            else
            {
                // Stopping keeps m_nApplyCountDown as it is, so a pending apply resumes when the
                // window is shown again.
                m_applyTimer.Stop();
            }
        }

        /// <summary>
        /// Example: triggerApply sets the count to 2; the next tick makes it 1 and the one after
        /// makes it 0 and calls apply, so the wizard refreshes 250 to 500 ms after the last edit.
        /// </summary>
        private void applyTimerTick(object sender, EventArgs e)
        {
            if (m_nApplyCountDown > 0)
            {
                m_nApplyCountDown--;

                if (m_nApplyCountDown == 0)
                {
                    apply(false);
                }
            }
        }

        /// <summary>
        /// Both No and Cancel in the prompt still close the window without saving, because e.Cancel
        /// is not changed after the prompt.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = !allowClose;

            if (allowClose && m_bModified)
            {
                // Brings the editor to the front before the modal prompt appears.
                Activate();

                if (CMessageBox.Show("Änderungen Speichern ?", "Möchten Sie die Änderungen in die Datenbank-Datei speichern ?", "Speichern?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) == MessageBoxResultEx.Yes)
                {
                    saveToFile();
                }
            }
        }

        /// <summary>
        /// Ties the editor to a wizard window and builds the model from its current dataset for the
        /// given family.
        /// </summary>
        internal void setTWizard(CTWizardWindow a_wizardWindow, string a_strFamily)
        {
            m_wizardWindow = a_wizardWindow;
            m_wizardWindow.Topmost = false;
            m_wizardWindow.animationType = AnimationType.None;
            m_wizardWindow.database.languageChangedEvent += database_languageChangedEvent;

            m_dataModel = new CTWizardDataModel();
            m_dataModel.loadFromDataset(m_wizardWindow.dataset, a_strFamily);
            // Sets the model's language once here; database_languageChangedEvent keeps it in step
            // afterwards.
            m_dataModel.rm.setLanguage(m_wizardWindow.database.language);

            m_ctrlEditMainTableUserControl.init(m_dataModel.mainTable);
            m_ctrlEditLinksUserControl.init(m_dataModel.linksTable, m_wizardWindow.database);

            // Bindings in the XAML read from the model, including the pageTables, panelTables and
            // choiceTables views filtered at the end of this class.
            DataContext = m_dataModel;

            // Subscribed only after loading and control setup, so changes made while loading do
            // not arm the countdown.
            m_dataModel.modelChangedEvent += m_dataModel_modelChangedEvent;
        }

        private void m_dataModel_modelChangedEvent(object sender, EventArgs e)
        {
            triggerApply();
        }

        /// <summary>
        /// Debounces edits. Each change resets the count to 2, so a burst of edits yields a single
        /// apply after the last one.
        /// </summary>
        internal void triggerApply()
        {
            if (m_bInApply)
            {
                return;
            }

            m_nApplyCountDown = 2;
            m_bModified = true;
        }

        private void database_languageChangedEvent(object sender, EventArgs e)
        {
            m_dataModel.rm.setLanguage(m_wizardWindow.database.language);
        }

        private void m_ctrlApplyAndRestartButton_Click(object sender, RoutedEventArgs e)
        {
            apply(true);
        }

        /// <summary>
        /// Rebuilds the wizard from the model. With a_bRestart false, the page in the page editor
        /// becomes the start page for this run only, and its AutoNext entry is forced to
        /// NextMode.No so the wizard stays on that page.
        /// </summary>
        private void apply(bool a_bRestart)
        {
            if (m_bInApply)
            {
                return;
            }

            m_bInApply = true;

            var dataset = new CTurboDataSet();
            // The real start page is kept here and put back right after saveToDataset, so the
            // temporary swap never remains in the model.
            var link = m_dataModel.mainTable.startPage;

            object originalAutoNextValue = null;
            if (!a_bRestart && m_ctrlPageLayoutEntriesUserControl.currentLayoutTable != null)
            {
                m_dataModel.mainTable.startPage = new CPageTableLink(m_dataModel) { link = (CPageTable)m_ctrlPageLayoutEntriesUserControl.currentLayoutTable };

                CLayoutTableEntry autoNextEntry = m_ctrlPageLayoutEntriesUserControl.currentLayoutTable.getLayoutEntryByType(CTWizardLayoutEntryType.AutoNext);
                if (autoNextEntry != null)
                {
                    originalAutoNextValue = autoNextEntry.Value.entryValue;
                    autoNextEntry.Value.entryValue = NextMode.No;
                }
            }

            // Only the serialized dataset holds the swapped start page and the forced AutoNext
            // value; both are restored in the model straight after.
            m_dataModel.saveToDataset(dataset);
            m_dataModel.mainTable.startPage = link;

            if (originalAutoNextValue != null)
            {
                // Writes back the AutoNext value saved earlier, so the user's setting is not lost.
                m_ctrlPageLayoutEntriesUserControl.currentLayoutTable.getLayoutEntryByType(CTWizardLayoutEntryType.AutoNext).Value.entryValue = originalAutoNextValue;
            }

            // The wizard's current dataset is kept so it can be reloaded if the new one fails to
            // process.
            var backup = m_wizardWindow.dataset;

            try
            {
                m_wizardWindow.dataset = dataset;
                m_wizardWindow.processDataset();
                m_ctrlErrorLabel.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                // The exception text is shown in the error label and the wizard goes back to the
                // dataset it had before.
                m_ctrlErrorLabel.Text = ex.Message;
                m_ctrlErrorLabel.Visibility = Visibility.Visible;
                m_wizardWindow.dataset = backup;
                m_wizardWindow.processDataset();
            }

            // Reset so that later model changes can arm the countdown again.
            m_bInApply = false;
        }

        private void m_ctrlSaveButton_Click(object sender, RoutedEventArgs e)
        {
            saveToFile();
        }

        /// <summary>
        /// Saves the model to the wizard's XML file and clears the modified flag, so closing no
        /// longer asks to save.
        /// </summary>
        private void saveToFile()
        {
            var dataset = new CTurboDataSet();
            // Removes highlight properties from the model itself before serializing, so they are
            // gone from the model as well as from the file.
            removeHighlights(m_dataModel.layoutTables);
            m_dataModel.saveToDataset(dataset);
            dataset.saveXml(m_wizardWindow.xmlFileName);
            m_bModified = false;
        }

        /// <summary>
        /// In each entry, removes only the first property whose type is highlight, because the loop
        /// breaks after one removal.
        /// </summary>
        private void removeHighlights(IList a_tableList)
        {
            foreach (CLayoutTable l_layoutTable in a_tableList)
            {
                foreach (CLayoutTableEntry l_entry in l_layoutTable.layoutEntries)
                {
                    for (int i = 0; i < l_entry.properties.Count; i++)
                    {
                        if (l_entry.properties[i].propertyType == CPropertyType.highlight)
                        {
                            l_entry.properties.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// SelectedItem can match at most one of the three tabs; if another tab is selected,
        /// nothing is pushed.
        /// </summary>
        private void addCurrentPosToBackStack()
        {
            if (m_ctrlTabControl.SelectedItem == m_ctrlPageTabItem)
            {
                m_posStack.Push(m_ctrlPageLayoutEntriesUserControl.currentLayoutTable);
            }

            if (m_ctrlTabControl.SelectedItem == m_ctrlPanelTabItem)
            {
                m_posStack.Push(m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable);
            }

            if (m_ctrlTabControl.SelectedItem == m_ctrlChoiceTabItem)
            {
                m_posStack.Push(m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable);
            }

            updateBackButtonState();
        }

        private void updateBackButtonState()
        {
            // Makes WPF query CanExecute again, so the back button's enabled state follows the
            // stack count.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Pushes the current position before switching tabs, so the stack holds where the user
        /// came from. m_bInNavigation stops the combo handlers from clearing the stack during the
        /// switch.
        /// </summary>
        internal void gotoPage(CPageTable a_pageTable)
        {
            m_bInNavigation = true;
            addCurrentPosToBackStack();
            m_ctrlTabControl.SelectedItem = m_ctrlPageTabItem;
            m_ctrlPageLayoutEntriesUserControl.currentLayoutTable = a_pageTable;
            m_bInNavigation = false;
        }

        internal void gotoPanel(CPanelTable a_panelTable)
        {
            m_bInNavigation = true;
            addCurrentPosToBackStack();
            m_ctrlTabControl.SelectedItem = m_ctrlPanelTabItem;
            m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable = a_panelTable;
            m_bInNavigation = false;
        }

        internal void gotoChoice(CChoiceTable a_choiceTable)
        {
            m_bInNavigation = true;
            addCurrentPosToBackStack();
            m_ctrlTabControl.SelectedItem = m_ctrlChoiceTabItem;
            m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable = a_choiceTable;
            m_bInNavigation = false;
        }

        private void BackCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_posStack.Count > 0;
        }

        /// <summary>
        /// Pops one position and reopens its tab. A null entry matches no type test, so it only
        /// shortens the stack.
        /// </summary>
        private void BackCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            m_bInNavigation = true;
            CLayoutTable pos = m_posStack.Pop();

            if (pos is CPageTable)
            {
                m_ctrlTabControl.SelectedItem = m_ctrlPageTabItem;
                m_ctrlPageLayoutEntriesUserControl.currentLayoutTable = pos;
            }

            if (pos is CPanelTable)
            {
                m_ctrlTabControl.SelectedItem = m_ctrlPanelTabItem;
                m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable = pos;
            }

            if (pos is CChoiceTable)
            {
                m_ctrlTabControl.SelectedItem = m_ctrlChoiceTabItem;
                m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable = pos;
            }

            updateBackButtonState();
            m_bInNavigation = false;
        }

        /// <summary>
        /// Page selection also arms an apply so the wizard follows the chosen page, even during
        /// navigation; only the clearing of the stack is skipped then.
        /// </summary>
        private void m_ctrlPageSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            triggerApply();

            if (m_bInNavigation)
            {
                return;
            }

            clearPosStack();
        }

        private void m_ctrlChoiceSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_bInNavigation)
            {
                return;
            }

            clearPosStack();
        }

        private void m_ctrlPanelSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_bInNavigation)
            {
                return;
            }

            clearPosStack();
        }

        private void clearPosStack()
        {
            m_posStack.Clear();
            updateBackButtonState();
        }

        /// <summary>
        /// CustomButton1 is the Löschen button, and Button2 (Nicht löschen) is the default. The
        /// editor's current table is cleared before the table is removed from the model.
        /// </summary>
        private void m_ctrlDeletePageButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_ctrlPageLayoutEntriesUserControl.currentLayoutTable == null)
            {
                return;
            }

            CPageTable l_pageTable = m_ctrlPageLayoutEntriesUserControl.currentLayoutTable as CPageTable;

            if (CMessageBox.Show("Seite löschen ?", "Sind Sie sicher, dass Sie die Seite " + l_pageTable.name + " löschen möchten ?", "Warnung", new string[] { "Löschen", "Nicht löschen" }, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == MessageBoxResultEx.CustomButton1)
            {
                m_ctrlPageLayoutEntriesUserControl.currentLayoutTable = null;
                m_dataModel.layoutTables.Remove(l_pageTable);
            }
        }

        /// <summary>
        /// Works like page deletion, but for the choice editor and choice tables.
        /// </summary>
        private void m_ctrlDeleteChoiceButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable == null)
            {
                return;
            }

            CChoiceTable l_choiceTable = m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable as CChoiceTable;

            if (CMessageBox.Show("Choice löschen ?", "Sind Sie sicher, dass Sie die Choice " + l_choiceTable.name + " löschen möchten ?", "Warnung", new string[] { "Löschen", "Nicht löschen" }, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == MessageBoxResultEx.CustomButton1)
            {
                m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable = null;
                m_dataModel.layoutTables.Remove(l_choiceTable);
            }
        }

        /// <summary>
        /// Works like page deletion, but for the panel editor and panel tables.
        /// </summary>
        private void m_ctrlDeletePanelButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable == null)
            {
                return;
            }

            CPanelTable l_panelTable = m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable as CPanelTable;

            if (CMessageBox.Show("Panel löschen ?", "Sind Sie sicher, dass Sie die Auswahl " + l_panelTable.name + " löschen möchten ?", "Warnung", new string[] { "Löschen", "Nicht löschen" }, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == MessageBoxResultEx.CustomButton1)
            {
                m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable = null;
                m_dataModel.layoutTables.Remove(l_panelTable);
            }
        }

        /// <summary>
        /// Finds a free name by adding underscores. Example: if PAGE_Unnamed and PAGE_Unnamed_
        /// exist, the new page gets PAGE_Unnamed__.
        /// </summary>
        private void m_ctrlAddPageButton_Click(object sender, RoutedEventArgs e)
        {
            string l_strBaseName = "PAGE_Unnamed";

            while (m_dataModel.getPageFromName(l_strBaseName) != null)
            {
                l_strBaseName += "_";
            }

            var addTableDlg = new CChoosePageClassDialog();
            if (addTableDlg.ShowDialog() == true)
            {
                // The page type chosen in the dialog is built through a constructor taking the
                // name and the data model.
                var newPage = (CPageTable)Activator.CreateInstance(addTableDlg.pageTableType, l_strBaseName, m_dataModel);
                // Every new page starts with one PageID entry.
                newPage.layoutEntries.Add(new CLayoutTableEntry(CTWizardLayoutEntryType.PageID, newPage));
                m_dataModel.layoutTables.Add(newPage);
                m_ctrlPageLayoutEntriesUserControl.currentLayoutTable = newPage;
                // Only page creation arms an apply directly; adding a choice or panel does not.
                triggerApply();
            }
        }

        /// <summary>
        /// Uses the same underscore naming as pages; a new choice starts with one Text entry.
        /// </summary>
        private void m_ctrlAddChoiceButton_Click(object sender, RoutedEventArgs e)
        {
            string l_strBaseName = "CHOICE_Unnamed";

            while (m_dataModel.getChoiceFromName(l_strBaseName) != null)
            {
                l_strBaseName += "_";
            }

            CChoiceTable l_choiceTable = new CChoiceTable(l_strBaseName, m_dataModel);
            l_choiceTable.layoutEntries.Add(new CLayoutTableEntry(CLayoutEntryType.Text, l_choiceTable));
            m_dataModel.layoutTables.Add(l_choiceTable);
            m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable = l_choiceTable;
        }

        /// <summary>
        /// Uses the same underscore naming as pages; a new panel starts with one Text entry.
        /// </summary>
        private void m_ctrlAddPanelButton_Click(object sender, RoutedEventArgs e)
        {
            string l_strBaseName = "PANEL_Unnamed";

            while (m_dataModel.getPanelFromName(l_strBaseName) != null)
            {
                l_strBaseName += "_";
            }

            CPanelTable l_panelTable = new CPanelTable(l_strBaseName, m_dataModel);
            l_panelTable.layoutEntries.Add(new CLayoutTableEntry(CLayoutEntryType.Text, l_panelTable));
            m_dataModel.layoutTables.Add(l_panelTable);
            m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable = l_panelTable;
        }

        /// <summary>
        /// Opens CRenameDlg on the current page. The dialog checks names through
        /// getLayoutTableFromName, and afterwards the filtered view is refreshed so a new name
        /// shows in the list.
        /// </summary>
        private void m_ctrlPageSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_ctrlPageLayoutEntriesUserControl.currentLayoutTable == null)
            {
                return;
            }

            CRenameDlg l_renameDlg = new CRenameDlg();
            l_renameDlg.getTableByNameCallback = m_dataModel.getLayoutTableFromName;
            l_renameDlg.layoutTable = m_ctrlPageLayoutEntriesUserControl.currentLayoutTable;
            l_renameDlg.ShowDialog();
            ((CollectionViewSource)FindResource("pageTables")).View.Refresh();
            // Setting null and then the table again makes the editor control reload the table,
            // even though it is the same object.
            m_ctrlPageLayoutEntriesUserControl.currentLayoutTable = null; // Trigger refresh
            m_ctrlPageLayoutEntriesUserControl.currentLayoutTable = l_renameDlg.layoutTable;
        }

        /// <summary>
        /// Works like the page settings button, but refreshes the panelTables view and the panel
        /// editor.
        /// </summary>
        private void m_ctrlPanelSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable == null)
            {
                return;
            }

            CRenameDlg l_renameDlg = new CRenameDlg();
            l_renameDlg.getTableByNameCallback = m_dataModel.getLayoutTableFromName;
            l_renameDlg.layoutTable = m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable;
            l_renameDlg.ShowDialog();
            ((CollectionViewSource)FindResource("panelTables")).View.Refresh();
            m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable = null; // Trigger refresh
            m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable = l_renameDlg.layoutTable;
        }

        /// <summary>
        /// Works like the page settings button, but refreshes the choiceTables view and the choice
        /// editor.
        /// </summary>
        private void m_ctrlChoiceSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable == null)
            {
                return;
            }

            CRenameDlg l_renameDlg = new CRenameDlg();
            l_renameDlg.getTableByNameCallback = m_dataModel.getLayoutTableFromName;
            l_renameDlg.layoutTable = m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable;
            l_renameDlg.ShowDialog();
            ((CollectionViewSource)FindResource("choiceTables")).View.Refresh();
            m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable = null; // Trigger refresh
            m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable = l_renameDlg.layoutTable;
        }

        /// <summary>
        /// Filters the shared layoutTables list so this view shows only CPageTable items.
        /// </summary>
        private void pageTables_Filter(object sender, FilterEventArgs e)
        {
            e.Accepted = e.Item is CPageTable;
        }

        /// <summary>
        /// Filters the shared layoutTables list so this view shows only CChoiceTable items.
        /// </summary>
        private void choiceTables_Filter(object sender, FilterEventArgs e)
        {
            e.Accepted = e.Item is CChoiceTable;
        }

        /// <summary>
        /// Filters the shared layoutTables list so this view shows only CPanelTable items.
        /// </summary>
        private void panelTables_Filter(object sender, FilterEventArgs e)
        {
            e.Accepted = e.Item is CPanelTable;
        }
    }
}
