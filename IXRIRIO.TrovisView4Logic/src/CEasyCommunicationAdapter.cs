using System;
using System.Globalization;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{

    /// <summary>
    /// Easy interface to communicate with ISdcBaseGUI Interfaces.
    /// </summary>
    public class CEasyCommunicationAdapter : IEasyCommunicationAdapter
    {
        private ISdcBaseGUI m_SdcBaseGUI=null;
        private CEasyCommunicationThread m_Thread;
        private IInvokeObject m_invokeObject = null;
        private bool m_bIsDisposed=false;

        /// <summary>
        /// Constructor which takes the ISdcBaseGUI and a IInvoke object.
        /// </summary>
        /// <param name="a_SdcBaseGUI">ISdcBaseGUI object with live communication (could be normal or simulated).</param>
        /// <param name="a_strLanguage">Enumerated languages 
        /// TVLI_LI_X                       unkown language
        /// TVLI_LI_GERMANY                 deutschland
        /// TVLI_LI_ENGLAND_OR_USA          englisch US
        /// TVLI_LI_ENGLAND                 englisch
        /// </param>
        /// <param name="a_defaultInvokeObject">This IInvokeObject is used, if no other IInvokeObject is set or the 
        /// public set invoke object is setted to null.</param>
        public CEasyCommunicationAdapter(ISdcBaseGUI a_SdcBaseGUI, string a_strLanguage, IInvokeObject a_defaultInvokeObject)
        {
            m_SdcBaseGUI = a_SdcBaseGUI;
            // The worker thread is started at construction; Dispose must be called to stop it.
            m_Thread=new CEasyCommunicationThread(m_SdcBaseGUI,a_strLanguage,a_defaultInvokeObject);
            
            m_Thread.startThread();
        }

        #region Communication Interface

        /// <summary>
        /// gets the wrapped Client device object
        /// </summary>
        /// <returns>ClientDeviceObject</returns>
        public IClientDeviceCommunication getClientDeviceCommunication() 
        {
            if (m_bIsDisposed)
                throw new System.ObjectDisposedException(GetType().Name);
            // All three connection getters return the same remoteClientConnection object.
            return m_SdcBaseGUI.remoteClientConnection;
        }

        public IRemoteClientConnection getRemoteClientConnection()
        {
            if (m_bIsDisposed)
                throw new System.ObjectDisposedException(GetType().Name);
            return m_SdcBaseGUI.remoteClientConnection;
        }

        public IClientConnection getClientConnection()
        {
            if (m_bIsDisposed)
                throw new System.ObjectDisposedException(GetType().Name);
            return m_SdcBaseGUI.remoteClientConnection;
        }

        public string getParameterErrorEnumText(RWParameterErrorEnum a_parameterErrorEnum)
        {
            if (m_bIsDisposed)
                throw new System.ObjectDisposedException(GetType().Name);
            return m_SdcBaseGUI.getParameterErrorEnumText(a_parameterErrorEnum);
        }

        public string getParameterErrorText(CReadWriteParameter a_readWriteParameter)
        {
            if (m_bIsDisposed)
                throw new System.ObjectDisposedException(GetType().Name);
            return m_SdcBaseGUI.getParameterErrorText(a_readWriteParameter);
        }

        public event ErrorEventHandler errorResultEvent;

        public event ReadResultEventHandler readAsyncResultEvent;

        public event WriteResultEventHandler writeAsyncResultEvent;

         /// <summary>
        /// Gets or sets the invoke object.
        /// </summary>
        /// <value>A IInvokeObject which is used to start asynchronous calls.</value>
        /// <remarks>Use a Form or an other object to implement the IInvokeObject..</remarks>
        public IInvokeObject invokeObject
        {
            get 
            {
                if (m_bIsDisposed)
                    throw new ObjectDisposedException(GetType().Name);
                return m_invokeObject;
            }
            set
            {
                if (m_bIsDisposed)
                    throw new ObjectDisposedException(GetType().Name);
                // The invoke object is passed on to the worker thread.
                m_invokeObject = value;
                m_Thread.setInvokeObject(m_invokeObject);
            }
        }

    /// <summary>
    /// User decide to abort all commands from client device, but not from trolei
    /// (e.g. close application form)
    /// </summary>
    public void abortAll()
    {
        if (m_bIsDisposed)
            throw new ObjectDisposedException(GetType().Name);
        m_Thread.abortAll();
    }


    /// <summary>
    /// User decide to abort all commands from client device, but not from trolei
    /// but only call abort, but do not wait for a answer...
    /// (e.g. close application form)
    /// 
    /// WARNING: This method is unsafe and therefore it may have some 
    ///   bugs. The user has to call dispose after calling this
    ///   function! Only call dispose if all communication access 
    ///   is finished...

    /// </summary>
    public void abortAllAsync()
    {
        if (m_bIsDisposed)
            throw new ObjectDisposedException(GetType().Name);
        m_Thread.abortAllAsync();
    }
    #endregion

    #region Asynchronous Read/Write Interface

    /// <summary>
    /// triggers a asynchronous read command
    /// </summary>
    /// <param name="a_strItem">Item identfier.</param>
    public void readAsync(string a_strItem)
    {
        if (m_bIsDisposed)
            throw new ObjectDisposedException(GetType().Name);

        // The current error handlers are passed along with every call, so handlers attached later
        // apply to the next request.
        m_Thread.setErrorEventHandler(errorResultEvent);
        m_Thread.readItemAsync(a_strItem, readAsyncResultEvent);
    }

    /// <summary>
    /// Implements a operation withing one thread, which reads a parameter from 
    /// the device. This method acts within the synchronous order within the 
    /// other asynchronous calls.
    /// </summary>
    /// <remarks>Synchronous read calls withing the asynchronous read and write
    /// calls are to prevent! </remarks>
    /// <param name="a_strItem">Item identifier, which is read from the TrovisView4.</param>
    /// <returns>Result of the read process.</returns>
    public string readSyncWithMessageQueue(string a_strItem)
    {
        if (m_bIsDisposed)
            throw new ObjectDisposedException(GetType().Name);
        m_Thread.setErrorEventHandler(errorResultEvent);
        return m_Thread.readItemSyncWithMessageQueue(a_strItem);
    }

    /// <summary>
    /// Writes a item value over a device connection.
    /// </summary>
    /// <param name="a_strItem">Identifier of the item.</param>
    /// <param name="a_strValue">Content to write.</param>
    public void writeAsync(string a_strItem, string a_strValue)
    {
        // Unlike the other members, this overload has no disposed check before it uses the thread.
        m_Thread.setErrorEventHandler(errorResultEvent);
        m_Thread.writeItemAsync(a_strItem, a_strValue, writeAsyncResultEvent);
    }

    /// <summary>
    /// Writes a item value over a device connection.
    /// </summary>
    /// <param name="a_strItem">Identifier of the item.</param>
    /// <param name="a_fValue">Content to write.</param>
    public void writeAsync(string a_strItem, double a_fValue)
    {
        if (m_bIsDisposed)
            throw new ObjectDisposedException(GetType().Name);
        // Invariant culture gives a dot decimal separator, for example 1.5, whatever the local
        // settings.
        writeAsync(a_strItem, a_fValue.ToString(CultureInfo.InvariantCulture));
    }


    /// <summary>
    /// Writes a item value over a device connection.
    /// </summary>
    /// <param name="a_strItem">Identifier of the item.</param>
    /// <param name="a_nValue">Content to write.</param>
    public void writeAsync(string a_strItem, int a_nValue)
    {
        if (m_bIsDisposed)
            throw new ObjectDisposedException(GetType().Name);

        writeAsync(a_strItem, a_nValue.ToString());
    }
    #endregion

    #region Synchronous Read/Write Interface

    public bool writeSyncWithMessageQueue(string a_strItem, string a_strValue)
    {
        if (m_bIsDisposed)
            throw new ObjectDisposedException(GetType().Name);
        m_Thread.setErrorEventHandler(errorResultEvent);
        return m_Thread.writeItemSyncWithMessageQueue(a_strItem, a_strValue);
    }

    public bool writeSyncWithMessageQueue(string a_strItem, int a_nValue)
    {
        if (m_bIsDisposed)
            throw new ObjectDisposedException(GetType().Name);

        // The integer is converted with the current culture's formatting.
        return writeSyncWithMessageQueue(a_strItem, a_nValue.ToString());
    }

    public bool writeSyncWithMessageQueue(string a_strItem, double a_fValue)
    {
        if (m_bIsDisposed)
            throw new ObjectDisposedException(GetType().Name);

        return writeSyncWithMessageQueue(a_strItem, a_fValue.ToString(CultureInfo.InvariantCulture));
    }

        /// <summary>
        /// Asks the communication thread whether the device is connected.
        /// </summary>
    public bool isDeviceConnectedWithMessageQueue()
    {
        if (m_bIsDisposed)
            throw new ObjectDisposedException(GetType().Name);
        return m_Thread.isDeviceConnected();
    }
    #endregion


    /// <summary>
    /// Gets or sets the distance of the read commands
    /// </summary>
    /// <value>Distance of the automatic refresh read commands.</value>
    public int readCommandDistance
    {
        get
        {
            if (m_bIsDisposed)
                throw new ObjectDisposedException(GetType().Name);
            // Forwarded unchanged to the worker thread; the unit is defined there.
            return m_Thread.readCommandDistance;
        }
        set 
        { 
            if (m_bIsDisposed)
                throw new ObjectDisposedException(GetType().Name);
            m_Thread.readCommandDistance=value; 
        }
    }
    
    /// <summary>
    /// Dispose part of implementation from IDisposable.
    /// </summary>
    public void Dispose()
    {
        // The thread is stopped first; the wait for it to end happens only if an invoke object was
        // set.
        m_Thread.stopThread();
        if(m_invokeObject!=null)
            m_Thread.waitForTerminate(true);
        m_bIsDisposed=true;
    }
}
}
