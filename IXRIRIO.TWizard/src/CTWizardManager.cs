/*
 * Loads a wizard definition from an XML file and manages its window, its toolbar texts and the
 * toolbar ordering shared by all managers. setDatabase must be called before setFile. setFile may
 * register a remote command through the control obtained in setDatabase, and it ends with
 * updateLanguage, which reads the database language. showWizard opens the window only when none is
 * showing. The window's Closed handler raises closeEvent and then clears that flag. showEvent and
 * languageChangedEvent let a toolbar button follow along.
 */
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TWizard.DataModel;
using IXRIRIO.TWizard.Editor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Media;
using System.Threading;

namespace IXRIRIO.TWizard
{
    public class CTWizardManager : INotifyPropertyChanged
    {
        public string toolBarName { get; private set; }
        public int order { get; private set; }

        public string toolBarTitle
        {
            get
            {
                // A leading "$" marks a resource key, so "$Title" is looked up as "Title" in the
                // language resources; any other text is shown as it is.
                if (m_strToolBarTitle.StartsWith("$"))
                    return m_rm.getString(m_strToolBarTitle.Substring(1));
                else
                    return m_strToolBarTitle; ;
            }
        }

        public string toolBarToolTip
        {
            get
            {
                if (m_strToolbarToolTip.StartsWith("$"))
                    return m_rm.getString(m_strToolbarToolTip.Substring(1));
                else
                    return m_strToolbarToolTip;
            }
        }

        public string title
        {
            get
            {
                if (m_strTitle.StartsWith("$"))
                    return m_rm.getString(m_strTitle.Substring(1));
                else
                    return m_strTitle;
            }
        }

        public ImageSource toolBarImageSource { get; private set; }

        internal void enableEditor(bool a_bEnable)
        {
            m_bEditor = a_bEnable;
        }

        public event EventHandler showEvent;
        public event EventHandler closeEvent;
        public event EventHandler languageChangedEvent;
        public event PropertyChangedEventHandler PropertyChanged;

        IBaseDatabase m_database;
        CBaseLanguageResourceManager m_rm;
        string m_strToolBarTitle;
        string m_strTitle;
        string m_strToolbarToolTip;
        bool m_bEditor;
        CTWizardWindow m_wizardDlg;
        CTWizardEditorDlg m_editorDlg;

        string m_strXMLFile;
        private AutoResetEvent m_showEvent = new AutoResetEvent(false);
        private IApplicationRemoteControl m_applicationRemoveControl;
        private bool m_bShowing;

        /// <summary>
        /// Static, so it is shared by all managers; it keeps the lowest order seen for each toolbar
        /// name.
        /// </summary>
        static Dictionary<string, int> m_ToolBarNamesDict = new Dictionary<string, int>();

        internal void setDatabase(IBaseDatabase a_database)
        {
            m_database = a_database;
            m_database.languageChangedEvent += m_database_languageChangedEvent;
            m_applicationRemoveControl = (IApplicationRemoteControl)m_database.getAdditionalValue("ApplicationRemoteControl");
        }

        private void m_database_languageChangedEvent(object sender, EventArgs e)
        {
            updateLanguage();
        }

        private void updateLanguage()
        {
            m_rm.setLanguage(m_database.language);
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(toolBarTitle)));
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(title)));
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(toolBarToolTip)));

                // Raised only inside the null check, so languageChangedEvent listeners are
                // notified only when PropertyChanged has at least one subscriber.
                languageChangedEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        internal bool newToolBar
        {
            // True for the manager whose order is the lowest registered for its toolbar name. With
            // orders 3 and 1 on one toolbar, only the order 1 manager is new, and equal orders
            // both count as new. Valid only after setFile has registered the name; before that the
            // lookup throws KeyNotFoundException.
            get { return m_ToolBarNamesDict[toolBarName] == order; }
        }

        internal void setFile(string a_strXMLFile, string a_strFamily)
        {
            CTurboDataSet dataset = new CTurboDataSet();
            dataset.readXml(a_strXMLFile);
            m_strXMLFile = a_strXMLFile;

            CTWizardDataModel dataModel = new CTWizardDataModel();
            dataModel.loadFromDataset(dataset, a_strFamily);

            CMainTable mainTable = dataModel.mainTable;
            m_rm = dataModel.rm;
            m_strToolBarTitle = mainTable.toolBarTitle.rawValue;
            m_strTitle = mainTable.title.rawValue;

            toolBarName = mainTable.toolBarName;
            // int.Parse throws FormatException if the order text is not an integer.
            order = int.Parse(mainTable.order);
            string toolBarIcon = mainTable.toolBarIcon;

            // Icons are resolved relative to the folder of the XML file.
            string directory = Path.GetDirectoryName(a_strXMLFile);
            toolBarImageSource = CIconManager.getImage(toolBarIcon, directory);

            m_strToolbarToolTip = mainTable.toolTip.rawValue;

            if (string.IsNullOrEmpty(mainTable.commandName) == false)
            {
                // The command opens the wizard through showWizard, so repeating the command while
                // the wizard is showing does nothing.
                m_applicationRemoveControl.registerCommand("TWizard." + mainTable.commandName, new MethodInvoker(showWizard));
            }

            if (m_ToolBarNamesDict.ContainsKey(toolBarName) == false)
            {
                m_ToolBarNamesDict.Add(toolBarName, order);
            }
            else
            {
                // Keeps the minimum: orders 4 and then 2 for the same toolbar leave 2 stored.
                if (m_ToolBarNamesDict[toolBarName] > order)
                    m_ToolBarNamesDict[toolBarName] = order;
            }
            updateLanguage();
        }

        private void showInternal()
        {
            string fullKey = (string)m_database.getAdditionalValue("ModuleFullKey");
            // Takes the text before the first backslash, so "Kernel\Module" gives "Kernel". A key
            // without a backslash makes Substring throw here, outside the try below.
            string kernelName = fullKey.Substring(0, fullKey.IndexOf("\\"));

            try
            {
                m_wizardDlg = new CTWizardWindow();

                if (m_strTitle.StartsWith("$"))
                    m_wizardDlg.Title = m_rm.getString(m_strTitle.Substring(1));
                else
                    m_wizardDlg.Title = m_strTitle;

                m_wizardDlg.setDatabase(m_database, m_strXMLFile);

                if (m_bEditor)
                {
                    m_editorDlg = new CTWizardEditorDlg();
                    m_editorDlg.Show();
                    m_editorDlg.setTWizard(m_wizardDlg, kernelName);
                }

                m_wizardDlg.Show();

                // The flag is set before showEvent, so a handler that calls showWizard again, such
                // as a toggle button being checked, finds it set and returns.
                m_bShowing = true; 
                showEvent?.Invoke(this, EventArgs.Empty);

                m_wizardDlg.Closed += new EventHandler(m_wizardDlg_Closed);
            }
            catch (Exception e)
            {
                CHandledExceptionDlg.show(e);
            }
        }

        void m_wizardDlg_Closed(object sender, EventArgs e)
        {
            if (m_bEditor)
            {
                // The editor window is closed along with the wizard, with allowClose set first.
                m_editorDlg.allowClose = true;
                m_editorDlg.Close();
            }

            // closeEvent runs while m_bShowing is still true, so a showWizard call made
            // synchronously from a handler does nothing.
            closeEvent?.Invoke(this, EventArgs.Empty);
            m_bShowing = false;
        }

        internal void closeWizard()
        {
            // Requires a window created by an earlier show; the field is not reset after the
            // window closes.
            m_wizardDlg.Close();
        }

        internal void showWizard()
        {
            if (m_bShowing == false)
            {
                showInternal();
            }
        }
    }
}
