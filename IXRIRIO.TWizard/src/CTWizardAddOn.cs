/*
 * Plugs the wizard into the host application as an add-on and configures its manager from the
 * add-on's settings. setOtherSettings must run before setDatabase, which reads the WizardDir and
 * WizardFile settings and resolves the wizard file under the module directory. setDatabase then
 * passes that file and the module key to the manager and initialises the toolbar button, menu
 * entry and separator with it. The separator is offered as a menu item only when the manager
 * reports a new toolbar.
 */
using System.Collections.Generic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using System.IO;

namespace IXRIRIO.TWizard
{
    /// <summary/>
    public class CTWizardAddOn : ITV4AddOn
    {
        /// <summary/>
        public void setDatabase(IBaseDatabase a_database)
        {
            m_database = a_database;

            m_manager.setDatabase(a_database);

            string l_strWizardDir        = m_otherSettings["WizardDir"];
            string l_strWizardFile       = m_otherSettings["WizardFile"];
            // Editor defaults to "0", which leaves the editor off; any other integer enables it,
            // and a non-numeric value makes int.Parse throw.
            string l_strEditor           = "0";
            if (m_otherSettings.ContainsKey("Editor"))
            {
                l_strEditor = m_otherSettings["Editor"];
            }
            m_manager.enableEditor(int.Parse(l_strEditor) != 0);
            // Relative setting values are resolved under ModuleDirectory; an absolute WizardDir
            // replaces it, as Path.Combine does.
            l_strWizardDir = Path.Combine(m_database.getAdditionalValue("ModuleDirectory") as string, l_strWizardDir);
            l_strWizardFile = Path.Combine(l_strWizardDir, l_strWizardFile);

            string l_strFullKey = (string)m_database.getAdditionalValue("ModuleFullKey");
            // Keeps the part before the first backslash, so "Mod\Sub\Key" gives "Mod"; a key
            // without a backslash makes Substring throw.
            string l_strModuleKey = l_strFullKey.Substring(0, l_strFullKey.IndexOf("\\"));
            m_manager.setFile(l_strWizardFile, l_strModuleKey);

            // The items read from the manager, so they are initialised only after it has its
            // database, editor flag and file.
            m_toolbarButton.init(m_manager);
            m_menuEntry.init(m_manager);
            m_separator.init(m_manager);
        }

        /// <summary/>
        public IList<IAddOnWindow> addOnWindows 
        { 
            get 
            {
                return null;
            } 
        }

        private CTWizardAddOnToolbarButton m_toolbarButton = new CTWizardAddOnToolbarButton();

        private CTWizardAddOnMenuEntry m_menuEntry = new CTWizardAddOnMenuEntry();
        private CTWizardAddOnMenuSeparator m_separator = new CTWizardAddOnMenuSeparator();

        /// <summary/>
        public IList<IAddOnMenuItem> addOnMenuItems 
        { 
            get 
            {
                if (m_manager.newToolBar)
                {
                    // The separator comes first so it sits between the preceding menu items and
                    // the wizard entry.
                    return new IAddOnMenuItem[] { m_separator, m_menuEntry } ;
                }
                else 
                { 
                    return new IAddOnMenuItem[] { m_menuEntry } ;
                }
            } 
        }

        /// <summary/>
        public IList<IAddOnToolBarItem> addOnToolBarItems 
        { 
            get 
            {
                return new IAddOnToolBarItem[] { m_toolbarButton };
            } 
        }

        /// <summary/>
        public IList<IAddOnListViewColumn> addOnListViewColumns 
        { 
            get 
            {
                return null;
            } 
        }

        /// <summary/>
        public void setOtherSettings(Dictionary<string, string> a_otherSettings)
        {
            m_otherSettings = a_otherSettings;
        }

        /// <summary/>
        public void startAddOn()
        {
        }

        /// <summary/>
        public void startAddOnsCompleted()
        {
        }

        #region Member Variables
        private IBaseDatabase m_database = null;
        private Dictionary<string, string> m_otherSettings;

        private CTWizardManager m_manager = new CTWizardManager();
        #endregion
    }
}
