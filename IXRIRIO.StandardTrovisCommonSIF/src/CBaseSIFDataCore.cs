using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.StandardTrovisCommonSIF
{
    /// <summary>
    /// Base of every SIF data core: takes the kernel's IfSIF4DataCore calls, keeps the application
    /// info, the remote control, the connection and the operating mode, and hands the work to the
    /// on...() methods of the derived SIF.
    /// </summary>
    public abstract class CBaseSIFDataCore : IfSIF4DataCore, INotifyPropertyChanged, IDisposable
    {
        private bool m_bIsModified;
        private string m_strLanguage;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>Raised after the language was changed and onLanguageChanged has run.</summary>
        public event EventHandler LanguageChanged;
        public event EventHandler UpdateFromSIFExecuted;
        public event EventHandler UpdateToSIFExecuted;

        public SIFEventHandler WM_UpdateEvent { get; set; }
        public SIFEventHandler createGUIRequestedEvent { get; set; }

        /// <summary>The GUI showing this data core; it sets itself here when it is given the data core.</summary>
        public IfSIF4GUI SIFGui { get; set; }

        public IApplicationInfo applicationInfo { get; private set; }
        public IApplicationControlManagerBase applicationRemoteControl { get; private set; }
        protected IClientConnection clientConnection { get; private set; }

        /// <summary>The invoke object of the application (its GUI thread).</summary>
        public IInvokeObject invokeObject
        {
            get { return applicationRemoteControl?.invokeObject; }
        }

        public string language
        {
            get { return m_strLanguage; }
        }

        public bool isOnlineModeActive { get; private set; }

        /// <summary>True while the user has aborted the running communication.</summary>
        protected bool isCommunicationAborted
        {
            get
            {
                Func<bool> isAborted = applicationInfo?.getAdditionalValue("IsCommunicationAbortedDelegate") as Func<bool>;
                return isAborted != null && isAborted();
            }
        }

        public bool isModified
        {
            get { return m_bIsModified; }
            set
            {
                if (m_bIsModified == value)
                    return;
                m_bIsModified = value;
                raisePropertyChanged("isModified");
            }
        }

        protected void raisePropertyChanged(string a_strName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_strName));
        }

        public virtual bool requiresParentDirectoryDataForReading => true;

        public virtual IEnumerable<Type> exportInterfaces => new Type[0];

        public virtual T getExportInterface<T>() where T : class
        {
            throw new NotSupportedException();
        }

        #region IfSIF4DataCore
        public void setLanguage(string a_strLanguage)
        {
            if (m_strLanguage == a_strLanguage)
                return;
            m_strLanguage = a_strLanguage;
            onLanguageChanged(a_strLanguage);
            LanguageChanged?.Invoke(this, EventArgs.Empty);
        }

        public void create(IList<ITreeItem> a_params, IApplicationInfo a_appInfo)
        {
            applicationInfo = a_appInfo;
            applicationRemoteControl = (IApplicationControlManagerBase)a_appInfo.getAdditionalValue("ApplicationRemoteControl");
            onCreateDataCore(a_params, a_appInfo);
        }

        public void updateFromSIF(IList<ITreeItem> a_params, IApplicationInfo a_appInfo)
        {
            onUpdateFromSIF(a_params, a_appInfo);
            UpdateFromSIFExecuted?.Invoke(this, EventArgs.Empty);
        }

        public void updateToSIF(IList<ITreeItem> a_params, IApplicationInfo a_appInfo)
        {
            onUpdateToSIF(a_params, a_appInfo);
            UpdateToSIFExecuted?.Invoke(this, EventArgs.Empty);
        }

        public TParameterErrorInfo read(IList<ITreeItem> a_params, IApplicationInfo a_appInfo, progressDelegate a_progressDelegate)
        {
            return onRead(a_params, a_appInfo, a_progressDelegate);
        }

        public TParameterErrorInfo write(IList<ITreeItem> a_params, IApplicationInfo a_appInfo, progressDelegate a_progressDelegate)
        {
            return onWrite(a_params, a_appInfo, a_progressDelegate);
        }

        public bool checkModified()
        {
            return isModified;
        }

        public void clearModified()
        {
            isModified = false;
        }

        public void setOperatingMode(bool a_bOnline)
        {
            isOnlineModeActive = a_bOnline;
            verifyOnlineMode();
        }

        public virtual void setCommunication(IClientConnection a_clientConnection)
        {
            clientConnection = a_clientConnection;
        }

        public abstract void reinitialize();
        public abstract void readFromFile(CTroFile a_troFile);
        public abstract void writeToFile(CTroFile a_troFile);
        public abstract int getReadItemCount();
        public abstract int getWriteItemCount();
        public abstract void exportToDataSet(CTurboDataSet a_dataSet);
        #endregion

        /// <summary>Starts or stops the SIF's online reading after a change of mode or visibility.</summary>
        public virtual void verifyOnlineMode()
        {
        }

        /// <summary>Leaves online mode, which stops a running online thread.</summary>
        public virtual void Dispose()
        {
            if (isOnlineModeActive)
                setOperatingMode(false);
        }

        protected abstract void onCreateDataCore(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo);
        protected abstract void onUpdateFromSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo);
        protected abstract void onUpdateToSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo);
        protected abstract TParameterErrorInfo onRead(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_progressDelegate);
        protected abstract TParameterErrorInfo onWrite(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_progressDelegate);

        protected virtual void onLanguageChanged(string a_language)
        {
        }

        /// <summary>
        /// Reads one item from the device and waits for it; an abort by the user clears the group
        /// and returns the item with COMMUNICATION_ABORTED.
        /// </summary>
        public CReadWriteParameter readItem(string a_strID)
        {
            CReadWriteParameter parameter = new CReadWriteParameter() { id = a_strID };
            string strGroup = Guid.NewGuid().ToString();
            clientConnection.readGroupAsync(strGroup, new List<CReadWriteParameter>() { parameter });
            RWParameterErrorEnum error;
            byte nProgress;
            do
            {
                if (isCommunicationAborted)
                {
                    clientConnection.abortAsyncGroupAction(strGroup);
                    clientConnection.clearGroup(strGroup);
                    parameter.error = new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.COMMUNICATION_ABORTED };
                    return parameter;
                }
                clientConnection.getAsyncGroupState(strGroup, out error, out nProgress);
                if (nProgress < 100)
                    Thread.Sleep(10);
            } while (nProgress < 100);
            clientConnection.clearGroup(strGroup);
            if (error != RWParameterErrorEnum.NO_ERROR && !parameter.error.hasError)
                parameter.error = new TParameterErrorInfo() { errorEnum = error };
            return parameter;
        }

        /// <summary>The first error of the parameters, or NO_ERROR.</summary>
        protected static TParameterErrorInfo getParametersErrorInfo(IEnumerable<CReadWriteParameter> a_parameters)
        {
            CReadWriteParameter failed = a_parameters.FirstOrDefault(p => p.error.hasError);
            return failed == null ? TParameterErrorInfo.NO_ERROR : failed.error;
        }
    }
}
