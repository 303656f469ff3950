/*
 * Hosts the scripting features in the application. It builds one script list and hands that same
 * collection to the toolbar and the menu item, so edits made in either dialog change the list the
 * add-on later saves. setDatabase wires in the database and remote control, subscribes to
 * application start, and loads the list from the per-user registry; Dispose writes it back.
 * Scripts named on the command line run once the application reports that it has started.
 */
using Microsoft.Win32;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace IXRIRIO.ScriptingAddOn
{
    /// <summary>
    /// Add on for calling python scripts
    /// the list of scripts is stored in the registry per module and version,
    /// scripts given on the command line with "/script:" are executed when the application has started
    /// </summary>
    public class CScriptingAddOn : ITV4AddOn, IDisposable
    {
        private CScriptingMenuItem m_ctrlMenuItem;
        private CScriptToolBarList m_ctrlScriptingToolBar;

        private IApplicationRemoteControl m_applicationRemoteControl;
        private IBaseDatabase m_db;

        /// <summary>
        /// Shared by reference with both UI parts and never reassigned, so they all see the same
        /// entries.
        /// </summary>
        private ObservableCollection<CScriptFileDesc> m_menuScriptNames = new ObservableCollection<CScriptFileDesc>();
        private CSeparatorMenuItem m_ctrlSepMenuItem = new CSeparatorMenuItem();

        public CScriptingAddOn()
        {
            m_ctrlScriptingToolBar = new CScriptToolBarList(m_menuScriptNames);
            m_ctrlMenuItem = new CScriptingMenuItem(m_menuScriptNames);
        }

        public IList<IAddOnWindow> addOnWindows
        {
            get
            {
                
                return null;
            }
        }

        public IList<IAddOnMenuItem> addOnMenuItems
        {
            get
            {
                // A new array is returned on each call, with the separator ahead of the scripting
                // menu item.
                return new IAddOnMenuItem[]{m_ctrlSepMenuItem, m_ctrlMenuItem};
            }
        }

        public IList<IAddOnToolBarItem> addOnToolBarItems
        {
            get
            {
                return new IAddOnToolBarItem[] { m_ctrlScriptingToolBar };
            }
        }

        public IList<IAddOnListViewColumn> addOnListViewColumns
        {
            get
            {
                return null;
            }
        }

        public void setDatabase(IBaseDatabase a_database)
        {
            this.m_db = a_database;
            // Expects the database to supply the remote control under this key. The cast and the
            // event subscription run outside the try, so failures there reach the caller.
            this.m_applicationRemoteControl = (IApplicationRemoteControl)a_database.getAdditionalValue("ApplicationRemoteControl");
            this.m_applicationRemoteControl.appStartedEvent += applicationRemoteControl_appStartedEvent;

            m_ctrlScriptingToolBar.db = m_db;
            m_ctrlScriptingToolBar.applicationRemoteControl = m_applicationRemoteControl;

            // Any error while loading, such as a missing or wrongly typed registry value, is
            // discarded and leaves the list with whatever was added before it.
            try
            {
                loadScriptsFromRegistry();
            }
            catch
            {
            }
        }

        // Load the script file paths from the registry
        // .../Modules/<moduleFullKey>/AddOns/ScriptingAddOn, value named <versionNr>
        private void loadScriptsFromRegistry()
        {
            // The path embeds the module's full key, or an empty segment if that value is null. A
            // missing key leaves the list empty.
            RegistryKey addOnKey = Registry.CurrentUser.OpenSubKey("Software\\IXRIRIO AG\\Trovis 6661 TROVIS-VIEW 4\\Modules\\" + this.m_db.getAdditionalValue("ModuleFullKey")?.ToString() + "\\AddOns\\ScriptingAddOn");
            if (addOnKey == null)
            {
                return;
            }

            try
            {
                // The value name is the current version number, so each module version keeps its
                // own list. An absent value yields null, and the loop then throws.
                string[] scriptFileNames = (string[])addOnKey.GetValue(this.m_db.versionTable.currentVersionNr.ToString());
                foreach (string scriptFilename in scriptFileNames)
                {
                    this.m_menuScriptNames.Add(new CScriptFileDesc()
                    {
                        filename = scriptFilename
                    });
                }
            }
            finally
            {
                addOnKey.Close();
            }
        }
        private void saveScriptsToRegistry()
        { 
            // Needs setDatabase to have run, since m_db supplies both the path and the value name.
            // CreateSubKey opens the key or creates it.
            RegistryKey addOnKey = Registry.CurrentUser.CreateSubKey("Software\\IXRIRIO AG\\Trovis 6661 TROVIS-VIEW 4\\Modules\\" + this.m_db.getAdditionalValue("ModuleFullKey")?.ToString() + "\\AddOns\\ScriptingAddOn");
            if (addOnKey == null)
            {
                return;
            }

            string[] scriptFileNames = new string[this.m_menuScriptNames.Count];
            for (int i = 0; i < scriptFileNames.Length; ++i)
            {
                scriptFileNames[i] = this.m_menuScriptNames[i].filename;
            }
            // A string array is stored as a multi-string value, replacing the earlier list for
            // this version.
            addOnKey.SetValue(this.m_db.versionTable.currentVersionNr.ToString(), scriptFileNames);

            addOnKey.Close();
        }

        private void applicationRemoteControl_appStartedEvent(object sender, EventArgs e)
        {
            // execute script from command line
            foreach (string parameter in Environment.GetCommandLineArgs())
            {
                // Each matching argument is run in command-line order; the first element, the
                // program path, is checked too.
                if (parameter.ToLowerInvariant().StartsWith("/script:"))
                {
                    // 8 is the length of "/script:"; for example, "/Script:run.py" matches
                    // case-insensitively and yields "run.py".
                    string filepath = parameter.Substring(8);
#pragma warning disable CA1416 // Überprüfen Sie die plattformübergreifende Kompatibilität
                    CPythonScriptExecuter.doWork(this.m_db, this.m_applicationRemoteControl, filepath);
#pragma warning restore CA1416 // Überprüfen Sie die plattformübergreifende Kompatibilität
                }
            }
        }

        public void setOtherSettings(Dictionary<string, string> a_otherSettings)
        {
            
        }

        public void startAddOn()
        {
            
        }

        public void startAddOnsCompleted()
        {
            
        }

        public void Dispose()
        {
            // Saving happens only here, so list changes are persisted only when the add-on is
            // disposed.
            this.saveScriptsToRegistry();
        }
    }
}
