/*
 * Loads a TDatabase in the background and hands out the application control manager once it is
 * ready. beginLoad starts loadInternal on a task at most once. loadInternal builds and configures
 * the database, starts a dedicated logic thread and initialises the manager and its communication.
 * It then sets m_loadCompleted and raises loadCompletedEvent. waitForLoadCompleted and the
 * applicationControlManager getter block until then and rethrow any load failure with its original
 * stack. Subclasses supply the message box provider and may replace the logic thread or the
 * conversion handling.
 */
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TV4Interfaces;
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace IXRIRIO.TrovisView4Logic
{
    public abstract class CDatabaseLoader<TDatabase> : ITrovisView4DatabaseLoader
        where TDatabase : CTV4BaseDatabase, new()
    {
        public event EventHandler loadCompletedEvent;

        public CDatabaseLoader(string a_strModuleKey, string a_strLanguage, int a_nVersionIndex, int a_nSdcProtocolIndex, int a_nUserLevel)
        {
            m_strModuleKey = a_strModuleKey;
            m_strLanguage = a_strLanguage;
            m_nVersionIndex = a_nVersionIndex;
            m_nSdcProtocolIndex = a_nSdcProtocolIndex;
            m_nUserLevel = a_nUserLevel;
        }

        public CTV4ApplicationControlManager applicationControlManager
        {
            get
            {
                // Blocks until loading has finished and rethrows any load failure, so callers
                // never get the manager before init has run on it.
                waitForLoadCompleted();
                return m_applicationControlManager;
            }
        }

        public void beginLoad()
        {
            // The lock makes the check and set of the started flag atomic, so concurrent callers
            // start at most one load task. If loading has already finished, the event is raised
            // again on the caller's thread, so late subscribers are still notified.
            lock (this)
            {
                if (m_bLoadCompledted)
                {
                    if (loadCompletedEvent != null)
                    {
                        loadCompletedEvent(this, EventArgs.Empty);
                    }
                    return;
                }
                if (m_bLoadStarted)
                {
                    return;
                }
                m_bLoadStarted = true;
                m_loadTask = Task.Run(() =>
                {
                    try
                    {
                        loadInternal();
                    }
                    catch (Exception ex)
                    {
                        // Records the failure and releases waiters only if loading had not already
                        // completed. Rethrowing leaves m_loadTask faulted, so
                        // waitForLoadCompletedAsync sees the exception too.
                        if (!m_bLoadCompledted)
                        {
                            m_loadException = ex;
                            m_loadCompleted.Set();
                        }
                        throw;
                    }
                });
            }
        }

        public async Task waitForLoadCompletedAsync()
        {
            // A load exception surfaces here through the faulted task. This needs beginLoad to
            // have run first, because m_loadTask is only assigned there.
            await m_loadTask;
        }

        public void waitForLoadCompleted()
        {
            m_loadCompleted.WaitOne();
            if (m_loadException != null)
            {
                ExceptionDispatchInfo.Capture(m_loadException).Throw();
            }
        }

        private void loadInternal()
        {
            // Load/Convert
            CTV4BaseDatabase database = new TDatabase();
            database.moduleKey = m_strModuleKey;
            database.moduleFullKey = CTV4ApplicationControlManager.getFullModuleKey(m_strModuleKey);
            database.languageFilePath = "Languages";
            database.moduleDirectory = CSettingsManager.getModuleDirectory(database.moduleFullKey, false);
            database.language = m_strLanguage;
            database.applicationTitle = new CVersionXMLParser(database.moduleFullKey, m_strLanguage).translatedModuleName;
            database.messageBoxProvider = createMessageboxProvider();
            // A negative index selects the newest version: with five versions, -1 becomes 4.
            if (m_nVersionIndex < 0)
            {
                m_nVersionIndex = ((CTV4VersionTable)database.versionTable).getVersionCount()-1;
            }
            ((CTV4VersionTable)database.versionTable).setCurrentVersionIndex(m_nVersionIndex);
            database.currentMainTable.sdcCurrentProtocolIndex = m_nSdcProtocolIndex;

            // Creates the dedicated logic thread. From here on, work marshalled through
            // invokeObject runs on that thread, the add-ons' creation in init too.
            m_applicationControlManager.invokeObject = createLogicInvokeObject();
            m_applicationControlManager.init(database);
            m_applicationControlManager.communicationManager.startupCommunication();

            // Subscribed only after startup, so conversion requests reach convertVersionEvent from
            // this point on.
            m_applicationControlManager.communicationManager.convertVersionEvent += convertVersionEvent;

            // select protocol
            database.currentMainTable.sdcCurrentProtocolIndex = m_nSdcProtocolIndex;

            // set user level of trovis
            database.userLevel = m_nUserLevel;

            m_applicationControlManager.updateLanguage();
            m_applicationControlManager.setCurrentDirectory(m_applicationControlManager.database.currentTreeTable.rootNode as ITV4DirectoryTreeNode);

            // The completion flag and event are set before loadCompletedEvent is raised. Handlers
            // that call waitForLoadCompleted or applicationControlManager therefore return at once
            // instead of blocking.
            m_bLoadCompledted = true;
            m_loadCompleted.Set();

            // raise loaded completed event
            if (loadCompletedEvent != null)
            {
                loadCompletedEvent(this, EventArgs.Empty);
            }
        }

        protected virtual IInvokeObject createLogicInvokeObject()
        {
            IInvokeObject ret = null;
            using (var waitEvent= new AutoResetEvent(false))
            {
                // The logic thread installs a dispatcher-backed synchronisation context and wraps
                // it as the invoke object. It then loops forever dispatching queued work. As a
                // background thread it does not keep the process alive.
                m_logicThread = new Thread(() =>
                {
                    Thread.CurrentThread.IsBackground = true;
                    var dispatcher = new CDispatcher();
                    SynchronizationContext.SetSynchronizationContext(new CDispatcherSynchronisationContext(dispatcher));
                    ret = new CSyncronisationContextInvokeWrapper(SynchronizationContext.Current);
                    // Dont access invoke object before this point! It will wait till we are ready.
                    waitEvent.Set();
                    for (;;)
                    {
                        dispatcher.dispatch();
                        dispatcher.waitForDispatch();
                    }
                })
                {
                    Name = "LogicThread"
                };
                m_logicThread.Start();

                // Waits until the thread has assigned ret, so the invoke object returned below is
                // already created. After Set the thread no longer uses the wait event, so
                // disposing it is fine.
                waitEvent.WaitOne();
            }

            return ret;
        }

        protected virtual void convertVersionEvent(object a_Sender, CConverVersionEventArgs a_args)
        {
            bool wasDataModified, needsWarning, isFirmwareRequired;
            // Maps the requested index to a version number and converts. On failure, converted
            // stays false and no communication is repeated. On success, the last communication is
            // redone with the flags the conversion reported.
            if (!m_applicationControlManager.convertVersion(m_applicationControlManager.database.versionTable.getVersionNr(a_args.versionIndexTo), out wasDataModified, out needsWarning, out isFirmwareRequired))
            {
                return;
            }
            a_args.converted = true;
            m_applicationControlManager.redoLastCommunication(a_Sender, wasDataModified, needsWarning, isFirmwareRequired);
        }

        private string m_strModuleKey;
        private string m_strLanguage;
        private int m_nVersionIndex;
        private int m_nSdcProtocolIndex;
        private int m_nUserLevel;
        private CTV4ApplicationControlManager m_applicationControlManager = new CTV4ApplicationControlManager();

        /// <summary>
        /// These fields are volatile because the load task writes them while caller threads read
        /// them.
        /// </summary>
        private volatile bool m_bLoadCompledted;
        private volatile bool m_bLoadStarted;
        private volatile Exception m_loadException;
        private Task m_loadTask;
        private ManualResetEvent m_loadCompleted = new ManualResetEvent(false);
        protected Thread m_logicThread;

        protected abstract IMessageBoxProvider createMessageboxProvider();
    }
}
