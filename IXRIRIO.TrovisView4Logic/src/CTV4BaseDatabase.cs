/*
 * Provides the shared database base for view modules. It loads a per-module XML translation table
 * for the chosen language and answers string-ID lookups from it. It keeps a stack of view actions
 * and reports changes to it, hands out named extra values to other components, and sets selected
 * parameter nodes to their default, minimum or maximum values. Language changes go through
 * loadLanguageTable, which reads moduleName_language.xml under languageFilePath, falls back to the
 * English file and fills "$$" entries from English. File writes are debounced: the watcher only
 * stamps the time, and a 500 ms timer raises xmlFileChangedEvent later, with both sides locking on
 * the instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TrovisLogic.Database;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.PureBaseTools;
using IXRIRIO.Common;
using System.Threading;

namespace IXRIRIO.TrovisView4Logic
{
    public abstract class CTV4BaseDatabase : CTrovisDatabase, IOperatingMode
    {
        /// <summary>
        /// m_strCurrentLanguage is the language whose table is loaded, and m_strNewLanguage is the
        /// last one requested. loadLanguageTable compares the two to decide whether to read a file,
        /// and they stay apart while languageFilePath is still null.
        /// </summary>
        private string                      m_strCurrentLanguage  = "eng";
        private string                      m_strNewLanguage      = "eng";
        private string                      m_strApplicationTitle = null;
        private CTurboDataTable             m_languageTable       = null;
        private FileSystemWatcher           m_fileSystemWatcher   = null;
        private string                      m_strLanguageFilePath = null;
        private CTV4SettingsDatabase        m_settingsDb          = null;
        private Thread                      m_mainThread          = null;
        private Stack<TTV4Action>           m_tv4ActionStack      = new Stack<TTV4Action>();
        private CTV4ApplicationControlManager m_applicationControlManager;
        private CApplicationRemoteControlWrapper m_applicationRemoteControlWrapper;
        /// <summary>
        /// Starts true so the first load with both language and path set always reads a file, even
        /// for the default "eng". It is cleared after that read, and from then on only a language
        /// change reloads; a new languageFilePath alone does not.
        /// </summary>
        private bool                        m_bForceLoadLanguageTable = true;
        private string                      m_strModuleKey        = "";
        public bool loadedFromMainPath
        { get; set; }


        public IInvokeObject invokeObject
        {
            // Delegates to the application control manager, so applicationControlManager must be
            // assigned before this property is used.
            get { return applicationControlManager.invokeObject; }
            set { applicationControlManager.invokeObject = value; }
        }

        /// <summary>
        /// Return application title bevor translation
        /// </summary>
        public override string applicationTitle
        {
            get
            {
                return m_strApplicationTitle; 
            }
            set
            {
                m_strApplicationTitle = value;
            }
        }

        /// <summary>
        /// Will set the new language string (for example "eng")
        /// and will try to load the translation table in the LanguageFilePath
        /// named moduleName_language.xml.
        ///
        /// For example:
        /// if { moduleName := "EnergySaving8" } and { language := "ger" }
        /// then the following translation table is tried to find
        /// namely { EnergySaving8_ger.xml }
        /// </summary>
        public override string language
        {
            get { return m_strCurrentLanguage; }
            set 
            {
                // Compares with the requested language, not the loaded one, so repeating a request
                // does nothing. onLanguageChanged still runs when loadLanguageTable cannot load
                // because languageFilePath is null.
                if (m_strNewLanguage != value)
                {
                    m_strNewLanguage = value;
                    loadLanguageTable();
                    onLanguageChanged();
                }
            }
        }

        public Func<bool> isCommunicationAbortedDelegate
        { get; set; }

        /// <summary>
        /// Return the filename of the database's XML-File
        /// </summary>
        public string databaseFilename
        { get; private set; }
        public override bool isInlineEditRequired
        { get { return false; } }
        /// <summary>
        /// Return true if debugmode
        /// </summary>
        public bool isDebugMode
        { get; set; }
        /// <summary>
        /// Set/Get gui element this database is connected to 
        /// </summary>
        public object guiElement
        { get; set; }
        /// <summary>
        /// Set/Get viewChangeManager for this database
        /// </summary>
        internal CViewChangeManager viewChangeManager
        { get; set; }


        /// <summary>
        /// Return the PathName of the module
        /// </summary>
        public string moduleDirectory
        { get; set; } = "";
        /// <summary>
        /// Return /set ModuleKey
        /// </summary>
        public string moduleKey
        {
            get { return m_strModuleKey; }
            set { m_strModuleKey = value; }
        }
        /// <summary>
        /// Return /set ModuleFullKey
        /// </summary>
        public string moduleFullKey
        { get; set; }
        /// <summary>
        /// Set/Get LanguageFilePath. 
        /// This path is used to load the language table
        /// </summary>
        public string languageFilePath
        {
            get{return m_strLanguageFilePath;}
            set
            {
                m_strLanguageFilePath = value;
                // Triggers a load with the requested language. Because of the force flag, only the
                // first path assignment, or one made while a language change is pending, actually
                // reads a table.
                loadLanguageTable();
            }
        }

        /// <summary>
        /// Handles module loaded in default language event. This
        /// event is performed whenever a certain translation file
        /// cannot be loaded on startup due to missing languages!
        /// </summary>
        public event EventHandler moduleLoadedInDefaultLanguageEvent;

        /// <summary>
        /// Perform translation of string id 
        /// </summary>
        public override string translateString(int a_nID)
        {

            string strTranslation;
            string strRealID;

            strRealID = a_nID.ToString();

            // Loads lazily when no table has been read yet.
            if (m_languageTable == null)
            { loadLanguageTable(); }

            // Looks up the ID text in column 0 and returns column 1. Example: a missing ID 1234
            // gives "$1234"; an ID 1234 stored as "Pressure" gives "$1234:Pressure" when
            // showStringIDs is on.
            int nRow = m_languageTable.findRowIndex(0,strRealID);

            if (nRow == -1)
            {
                strTranslation = "$" + strRealID;
            }
            else
            {
                strTranslation = m_languageTable.getItem(1, nRow);

                if (CTV4ApplicationControlManager.provider.showStringIDs)
                {
                    strTranslation = "$" + strRealID + ":" + strTranslation;
                }
            }

            return strTranslation;
        }

        public TTV4Action tv4Action
        {
            get
            {
                // An empty stack reads as noAction, so the current action is always the most
                // recently pushed entry still on the stack.
                if(m_tv4ActionStack.Count == 0)
                {
                    return TTV4Action.noAction;
                }
                else
                {
                    return m_tv4ActionStack.Peek();
                }
            }
        }

        /// <summary>
        /// Performed whenever tv4Action changes
        /// </summary>
        public event EventHandler tv4ActionChangedEvent;

        /// <summary>
        /// Set/Push new Action
        /// </summary>
        public void pushTV4Action(TTV4Action a_action)
        {
            lock (this)
            {
                // With checkThreads on, the first push records its thread as the owner for this
                // instance. Any later push or pop from another thread throws.
                if (checkThreads)
                {
                    if (m_mainThread == null) { m_mainThread = Thread.CurrentThread; }
                    if (m_mainThread != Thread.CurrentThread)
                    {
                        throw new InvalidOperationException("Cross threading error while setting TV4Action!");
                    }
                }

                TTV4Action old  = tv4Action;

                m_tv4ActionStack.Push(a_action);

                // Subscribers hear only about changes to the top of the stack. Pushing the action
                // already on top, such as actionFlagChange over actionFlagChange, stays silent but
                // still needs a matching pop.
                if (old != a_action)
                {
                    tv4ActionChangedEvent?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Pop previous tv4Action from action stack
        /// </summary>
        public void popTV4Action()
        {
            lock (this)
            {
                if (checkThreads)
                {
                    if (m_mainThread != Thread.CurrentThread)
                    {
                        throw new InvalidOperationException("Cross threading error while setting TV4Action!");
                    }
                }

                // Every pop must match an earlier push; popping the last entry makes tv4Action
                // fall back to noAction.
                if (m_tv4ActionStack.Count == 0)
                { throw new InvalidOperationException("TV4Action Stack corrupt. Pop without any elements on stack!"); }

                TTV4Action old = tv4Action;
                m_tv4ActionStack.Pop();

                // Compares the removed top with the newly exposed one, so unwinding a repeated
                // action raises no event.
                if (old != tv4Action)
                {
                    tv4ActionChangedEvent?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Static and shared by all instances, so cross-thread checks apply everywhere on Windows
        /// outside UAP and nowhere else. The owning thread is still recorded per instance.
        /// </summary>
        public static bool checkThreads { get; set; } = CPlatformDetection.IsWindows && !CPlatformDetection.IsUap;

        public void init()
        {
            
        }

        /// <summary>
        /// Provide additional parameter to database 
        /// </summary>
        public override object getAdditionalValue(string a_strTolken)
        {
            // Maps token names to values for code that only knows the generic database. Unknown
            // tokens return null rather than throwing.
            switch (a_strTolken)
            {
                case "ModuleDirectory":
                    return moduleDirectory;
                case "DebugMode":
                    return isDebugMode;
                case "guiElement":
                    return guiElement;
                case "EasyCommunicationAdapter":
                    // Creates a new adapter on every request instead of returning a shared one.
                    return applicationControlManager.communicationManager.communicationThread.createNewEasyCommunicationAdapter();
                case "ApplicationRemoteControl":
                    return m_applicationRemoteControlWrapper;
                case "OperatingMode":
                    // Returns the database itself as the operating mode object.
                    return this;
                case "MessageBoxProvider":
                    return messageBoxProvider;
                case "ModuleKey":
                    return moduleKey;
                case "ModuleFullKey":
                    return moduleFullKey;
                case "ModuleName":
                    return moduleName;
                case "ApplicationTitle":
                    return m_strApplicationTitle;
                case "IsCommunicationAbortedDelegate":
                    return isCommunicationAbortedDelegate;
                case "ClientServerContext":
                    // Always reports the view context.
                    return EClientServerContexts.cscView;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Provide additional parameter to database 
        /// </summary>
        public override void setAdditionalValue(string a_strTolken, object a_object)
        {
            // Only guiElement and MessageBoxProvider can be set; other tokens are ignored. The
            // MessageBoxProvider cast throws for an object that does not implement
            // IMessageBoxProvider.
            switch (a_strTolken)
            {
                case "guiElement":
                    guiElement = a_object;
                    break;
                case "MessageBoxProvider":
                    messageBoxProvider = (IMessageBoxProvider)a_object;
                    break;
            }
        }

        /// <summary>
        /// Add your actions depending on UserLevel.
        /// </summary>
        protected override void onUserLevelChanged()
        {
            // The base handling runs first; a full rebuild is then requested from the view change
            // manager only when isVersion42OrNewer holds.
            base.onUserLevelChanged();

            // Build tree
            if (isVersion42OrNewer)
            {
                viewChangeManager.signalRebuildAll();
            }
        }

        /// <summary>
        /// Load Language table with current language
        /// </summary>
        private void loadLanguageTable()
        {
            // Does nothing until both a language and languageFilePath are set.
            if ((m_strNewLanguage != null) && (m_strLanguageFilePath != null))
            {
                // Skips the reload when the requested language is already loaded, unless the
                // initial force flag is still set.
                if ((m_strNewLanguage != m_strCurrentLanguage) || m_bForceLoadLanguageTable)
                {

                    CTurboDataSet   textDb = new CTurboDataSet();

                    // try find specialized language table
                    string strSpecializedLanguageFilename =
                        Path.Combine(
                            m_strLanguageFilePath,
                            moduleName + "_" +
                            m_strNewLanguage + ".xml");

                    // Example: module "Heating" with language "fra" reads Heating_fra.xml from
                    // languageFilePath. If that file is absent, Heating_eng.xml is read and
                    // moduleLoadedInDefaultLanguageEvent fires, yet m_strCurrentLanguage still
                    // becomes "fra".
                    if (CTurboDataSet.isFileAvailable(strSpecializedLanguageFilename))
                    {
                        textDb.readXml(strSpecializedLanguageFilename);
                    }
                    else
                    {
                        textDb.readXml(
                            Path.Combine(m_strLanguageFilePath,
                                         moduleName + "_" +
                                         "eng" + ".xml"));

                        moduleLoadedInDefaultLanguageEvent?.Invoke(this, EventArgs.Empty);
                    }

                    // Only the _LANGUAGE table of the file is kept.
                    m_languageTable = textDb.getTable("_LANGUAGE");

                    replacePlaceholdersWithEnglish();

                    // Recorded only after the table has been read, so if readXml throws, the
                    // previous language and the force flag stay in place.
                    m_strCurrentLanguage = m_strNewLanguage;
                    m_bForceLoadLanguageTable = false;
                }
            }
        }
		/// <summary>
        /// replace language-table entries with $$ (placeholder)
        /// with the english entries
        /// </summary>
		private void replacePlaceholdersWithEnglish()
        {
            // Uses the requested language because m_strCurrentLanguage is only updated after this
            // call returns.
            if (m_strNewLanguage == "eng")
            {      // no translation needed if english is configured as Client-Language.
                return;
            }

            // Entries whose Name is exactly "$$" are untranslated. The English file is read only
            // when at least one such entry exists.
            if (m_languageTable.findRowIndex("Name","$$") < 0)
            {      // no placeholders found: no need to load the english language table
                return;
            }

            CTurboDataSet   textDb = new CTurboDataSet();
            string          strDefaultLanguageFilename =
                                Path.Combine(
                                    m_strLanguageFilePath,
                                    moduleName + "_" + "eng" + ".xml");

            // Without an English file, the "$$" entries stay as they are.
            if (!File.Exists(strDefaultLanguageFilename))
            {
                return;
            }
            textDb.readXml(strDefaultLanguageFilename);
            CTurboDataTable textTableDefaultLanguage = textDb.getTable("_LANGUAGE");

            // Each "$$" row takes the English Name of the row with the same ID; IDs missing from
            // the English table keep "$$".
            foreach (int nRow in m_languageTable.findRowIndexes("Name","$$"))
            {
                string  strID = m_languageTable.getItem("ID", nRow);
                int     idRowEng = textTableDefaultLanguage.findRowIndex("ID", strID);
                if (idRowEng >= 0)
                {
                    string  strNameEng = textTableDefaultLanguage.getItem("Name", idRowEng);
                    m_languageTable.setItem("Name", nRow, strNameEng);
                }
            }
        }

        #region TV4 helper functions

        public enum TSpecialParameterValue
        {
            defaultValue =0,
            minValue = 1,
            maxValue = 2,
        }

        /// <summary>
        /// Parameters are set directly, and directories apply the value to every parameter node
        /// returned by getAllTreeNodesInDirectory(true). Separators are skipped and any other node
        /// type throws.
        /// </summary>
        private void setTreeNodesToSpecialValueInternal(IBaseTreeNode a_Node, TSpecialParameterValue a_ParameterValue)
        {
            switch(a_Node.treeItemType)
            {
                case TTreeItemTypes.Parameter:
                    setParameterTreeNodeToSpecialValue(a_Node, a_ParameterValue);
                    break;
                case TTreeItemTypes.Directory:
                    foreach (IBaseTreeNode node in (a_Node as CTV4DirectoryTreeNode).getAllTreeNodesInDirectory(true))
                    {
                        if (node.treeItemType == TTreeItemTypes.Parameter)
                        {
                            setParameterTreeNodeToSpecialValue(node, a_ParameterValue);
                        }
                    }

                    break;
                case TTreeItemTypes.Separator:
                    break;
                default:
                    throw new Exception("Unknown nodetype");
            }
        }

        private void setParameterTreeNodeToSpecialValue(IBaseTreeNode a_Node, TSpecialParameterValue a_ParameterValue)
        {
            // Locked items and parameters with actionFlag set are left untouched.
            if(!a_Node.isItemLocked && !a_Node.treeItemParameter.actionFlag)
            {
                // The raw value is saved so a rejected postEdit can restore it.
                string strOldRaw = a_Node.treeItemParameter.Value;
                // The value changes only when the preEdit action, run through delayMethodInvoker,
                // returns true.
                if (delayMethodInvoker.invokeActionMethod(a_Node.treeItemParameter.preEdit))
                { 
                    ((ITV4Parameter)a_Node.treeItemParameter).parameterSource = TParameterDataSource.onlineButNotSaved;
                    // The parameter is marked onlineButNotSaved before the value is written.
                    // Defaults are assigned as raw values, while min and max are converted from
                    // raw to processed form and written through setProcessed.
                    switch (a_ParameterValue)
                    {
                        case TSpecialParameterValue.defaultValue:
                            a_Node.treeItemParameter.Value = a_Node.treeItemParameter.defaultValue;
                            break;
                        case TSpecialParameterValue.minValue:
                            a_Node.treeItemParameter.setProcessed((string)a_Node.treeItemParameter.getProcessedFromRaw(a_Node.treeItemParameter.minValue.ToString()));
                            break;
                        case TSpecialParameterValue.maxValue:
                            a_Node.treeItemParameter.setProcessed((string)a_Node.treeItemParameter.getProcessedFromRaw(a_Node.treeItemParameter.maxValue.ToString()));
                            break;
                        default:
                            throw new Exception("Unknown TSpecialParameterValue");
                    }

                    // A false postEdit result reverts to the saved raw value; the error message is
                    // cleared in both cases.
                    if (!delayMethodInvoker.invokeActionMethod(a_Node.treeItemParameter.postEdit))
                    {
                        a_Node.treeItemParameter.Value = strOldRaw;
                    }

                    a_Node.treeItemParameter.errorMessage = null;
                }
            }
        }
        /// <summary>
        /// Set all tree nodes to the given special value
        /// </summary>
        public void setTreeNodesToSpecialValue(ICollection<IBaseTreeNode> a_NodeList, TSpecialParameterValue a_ParameterValue)
        {
            // A null list does nothing and pushes no action.
            if (a_NodeList == null)
            { return; }

            // While values change, tv4Action reads actionFlagChange, because the push and pop
            // bracket the whole loop. Validation then runs once on the current main table.
            pushTV4Action(TTV4Action.actionFlagChange);

            foreach (IBaseTreeNode node in a_NodeList)
            {
                setTreeNodesToSpecialValueInternal(node, a_ParameterValue);
            }

            popTV4Action();

            currentMainTable.globalValidate();
        }

        public bool isLanguageAvailable(string a_strLanguage)
        {
            // Only checks that moduleName_language.xml exists under languageFilePath; the English
            // fallback is not considered.
            string strSpecializedLanguageFileName =
                                    Path.Combine(
                                        m_strLanguageFilePath,
                                        moduleName + "_" + a_strLanguage + ".xml");

            return File.Exists(strSpecializedLanguageFileName);
        }

        public void extendTreeNodeListToSubParameter(IList<IBaseTreeNode> a_treeNodeList)
        {
            // Extends the caller's list in place.
            extendSelectionToSubParameterInternal(a_treeNodeList);
        }

        /// <summary>
        /// Extend list to childnodes (UDM)
        /// </summary>
        private void extendSelectionToSubParameterInternal(IList<IBaseTreeNode> a_List)
        {
            // Each pass collects children of parameter nodes that are not yet in the list, appends
            // them and recurses, so every descendant level is included. Example: [P] whose child
            // parameter C holds G gives [P, C] after pass one and [P, C, G] after pass two; pass
            // three adds nothing and stops.
            List<IBaseTreeNode> additions = new List<IBaseTreeNode>();
            foreach (IBaseTreeNode node in a_List)
            {
                if (node.treeItemType == TTreeItemTypes.Parameter)
                {
                    foreach (IBaseTreeNode childnode in node.childNodes)
                    {
                        if (!a_List.Contains(childnode))
                        { 
                            additions.Add(childnode);
                        }
                    }
                }
            }
            if (additions.Count > 0)
            {
                foreach (IBaseTreeNode child in additions)
                {
                    a_List.Add(child);
                }
    
                extendSelectionToSubParameterInternal(a_List);
            }
        }
#endregion

        public void loadTV4SettingsDatabase()
        {
            // The settings database is created only when moduleName_TV4Settings.xml exists in
            // moduleDirectory; otherwise m_settingsDb keeps its previous value.
            string strXMLFilename = Path.Combine(moduleDirectory, moduleName + "_TV4Settings.xml");

            if (CTurboDataSet.isFileAvailable(strXMLFilename))
            {
                m_settingsDb = new CTV4SettingsDatabase(strXMLFilename, this);
            }
        }

        #region XML Watcher

        internal CTV4ApplicationControlManager applicationControlManager
        {
            get
            {
                return m_applicationControlManager;
            }
            set
            {
                // A new remote control wrapper is built only when a different manager is assigned,
                // so getAdditionalValue keeps returning the same wrapper for the same manager.
                if (m_applicationControlManager != value)
                {
                    m_applicationControlManager = value;
                    m_applicationRemoteControlWrapper = new CApplicationRemoteControlWrapper(value);
                }
                
            }
        }

        public event EventHandler xmlFileChangedEvent;

        /// <summary>
        /// Created once and never replaced. It ticks every 500 ms starting immediately, whichever
        /// file is being watched.
        /// </summary>
        private Timer m_xmlFileChangedTimer;

        /// <summary>
        /// Set XML-Filename and start watcher.
        /// If filename is changed the watcher will be restarted!
        /// </summary>
        public void setXMLFileName(string a_strXMLFileName)
        {
            databaseFilename = a_strXMLFileName;
            
            // The previous watcher is disposed so that only the latest filename is watched.
            if (m_fileSystemWatcher != null) 
            { 
                m_fileSystemWatcher.Dispose(); m_fileSystemWatcher = null; 
            }

            if (m_xmlFileChangedTimer == null)
            {
                m_xmlFileChangedTimer = new Timer(xmlFileChangedTimerHandler, null, 0, 500);
            }

            m_fileSystemWatcher = new FileSystemWatcher(Path.GetDirectoryName(a_strXMLFileName), Path.GetFileName(a_strXMLFileName));
            // Only LastWrite changes of this exact file name reach the handler.
            m_fileSystemWatcher.NotifyFilter = NotifyFilters.LastWrite;
            m_fileSystemWatcher.Changed += new FileSystemEventHandler(m_fileSystemWatcher_Changed);
            m_fileSystemWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// DateTime.MinValue means no change is pending.
        /// </summary>
        private DateTime m_xmlFileLastChange = DateTime.MinValue;

        private void xmlFileChangedTimerHandler(object o)
        {
            bool bInvokeEvent = false;
            lock(this)
            {
                // Example: writes at 0 ms and 300 ms leave the stamp at 300 ms. The event fires
                // once for the whole burst, on the first tick after 800 ms, and the stamp is
                // reset.
                if(m_xmlFileLastChange != DateTime.MinValue)
                {
                    if((DateTime.Now - m_xmlFileLastChange).TotalMilliseconds > 500.0)
                    {
                        bInvokeEvent = true;
                        m_xmlFileLastChange = DateTime.MinValue;
                    }
                }
            }

            // The event is raised outside the lock, on the timer's thread-pool thread.
            if(bInvokeEvent)
            {
                xmlFileChangedEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        private void m_fileSystemWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            // Changes are recorded only while someone is subscribed, so writes made before a
            // subscription are not reported.
            if(xmlFileChangedEvent != null)
            {
                lock(this)
                {
                    m_xmlFileLastChange = DateTime.Now;
                }
            }
        }

        #endregion

        public int getUserLevel()
        {
            // Exposes the inherited userLevel as a method; getAction does the same for tv4Action.
            return userLevel;
        }

        public TTV4Action getAction()
        {
            return tv4Action;
        }
    }
}
