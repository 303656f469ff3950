using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.GenericSCM2;
using IXRIRIO.BaseInterfacesAndTypes;
using System.Collections;

namespace IXRIRIO.CoreSCS
{
    /// <summary>
    /// Implements the client side of the communication between Classic.Net and the CoreSCS.
    /// </summary>
    internal class CClientConnection : CClientConnectionBase, IXRIRIO.BaseInterfacesAndTypes.IClientConnection, IXRIRIO.BaseInterfacesAndTypes.IClientDeviceCommunication
    {
        /// <summary>
        /// All client state below is guarded by lock(this); every public member takes that lock
        /// before reading or changing it.
        /// </summary>
        private CCoreSCS m_coreSCS;
        /// <summary>
        /// Holds the name of the SCM type (without directory).
        /// </summary>
        private string m_strSCMTypeName;
        /// <summary>
        /// Holds the actual connected deviceConnection.
        /// </summary>
        private CDeviceConnection m_deviceConnection;
        /// <summary>
        /// Holds the current language of the client.
        /// </summary>
        private string m_strLanguage = "eng";
        /// <summary>
        /// Holds the name of the connection of the devcie.
        /// </summary>
        private string m_strConnection = "";
        /// <summary>
        /// Holds the communication parameters of the device.
        /// </summary>
        private SortedList<string, string> m_communicationParametersList = new SortedList<string, string>();

        /// <summary>
        /// Null until setScmTypeName has succeeded; members that use it without a null check first
        /// test m_strSCMTypeName instead.
        /// </summary>
        internal CDeviceConnection deviceConnection
        {
            get { return m_deviceConnection; }
        }

        /// <summary>
        /// Create the CoreSCSClientConnection
        /// </summary>
        /// <param name="a_coreSCS"></param>
        public CClientConnection(CCoreSCS a_coreSCS)
        {
            m_coreSCS = a_coreSCS;
        }

        #region IClientConnection Members
        /// <summary>
        /// The module name is taken from the SCM type name (and the directory if the SCM type is specified with the directory)
        /// </summary>
        public string moduleName
        {
            get
            {
                addLogLine("moduleName(get) begin.");
                try
                {
                    lock (this)
                    {
                        // m_deviceConnection is set together with the type name in
                        // updateDeviceConnection, so this check also keeps the next line from
                        // dereferencing null.
                        if (m_strSCMTypeName == null) throw new InvalidOperationException("It is not possible to get moduleName property before the scmTypeName was set!");
                        string strResult = m_deviceConnection.moduleName;
                        addLogLine("moduleName(get) end. Return:" + strResult);
                        return strResult;
                    }
                }
                catch (Exception ex)
                {
                    addLogLine("moduleName(get) Exception:" + ex.ToString());
                    throw;
                }
            }
        }

        /// <summary>
        /// The SCM type name (with optional directory)
        /// </summary>
        public string scmTypeName
        {
            get
            {
                addLogLine("scmTypeName(get) begin.");
                try
                {
                    lock (this)
                    {
                        addLogLine("scmTypeName(get) end. Return:" + m_strSCMTypeName);
                        return m_strSCMTypeName;
                    }
                }
                catch (Exception ex)
                {
                    addLogLine("scmTypeName(get) Exception:" + ex.ToString());
                    throw;
                }
            }
        }

        /// <summary>
        /// Sets the SCM type name. The SCM type must have the local name (such as IO_CCS) or it can include the relative path to the application directory (i.e. ".Xtp/IO_CCS").
        /// The pecified SCM will then be loaded in a separate appdomain.
        /// </summary>
        /// <param name="a_strTypeName"></param>
        public void setScmTypeName(string a_strTypeName)
        {
            addLogLine("setScmTypeName() begin. value:" + a_strTypeName);
            try
            {
                lock (this)
                {
                    // The type name can be set once per instance; changing it would leave groups
                    // and the device connection pointing at the old SCM type.
                    if (m_strSCMTypeName != null) throw new InvalidOperationException("It is not allowed to change the scmTypeName property after it was once set!");
                    m_strSCMTypeName = a_strTypeName;
                    // Until the type name is set, the connection and parameter setters only store
                    // their values, because updateDeviceConnection returns early on a null type
                    // name.
                    try
                    {
                        updateDeviceConnection();
                    }
                    catch (Exception)
                    {
                        // Without a device connection the type name is not kept, so the call can be repeated.
                        if (m_deviceConnection == null) m_strSCMTypeName = null;
                        throw;
                    }
                }
                addLogLine("setScmTypeName() end.");
            }
            catch (Exception ex)
            {
                addLogLine("setScmTypeName() Exception:" + ex.ToString());
                throw;
            }

        }

        /// <summary>
        /// Gets the possible connections that the SCM can connect to.
        /// </summary>
        /// <returns></returns>
        public IList<CConnectionInfo> getPossibleConnections()
        {
            addLogLine("getPossibleConnections() begin.");
            try
            {
                lock (this)
                {
                    // The type name check also ensures that m_deviceConnection is not null before
                    // it is used.
                    if (m_strSCMTypeName == null) throw new InvalidOperationException("It is not possible to get the possisbleConnections before the scmTypeName was set!");
                    IList<CConnectionInfo> listResult = m_deviceConnection.getPossibleConnections();
                    addLogLine("getPossibleConnections() end. Return:", listResult.Select(ci => ci.connectionString + "(" + ci.connectionDisplayName + ")").ToList());
                    return listResult;
                }
            }
            catch (Exception ex)
            {
                addLogLine("getPossibleConnections() Exception:" + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Connects to the pecified device.
        /// Note that because the same SCM type might be more than once connected with the same or different parameters
        /// the setScmTypeName and connectToDevice methods allow to carry out the same sequence more than once during the lifetime 
        /// of this instance of CoreSCS. 
        /// 
        /// setScmTypeName(a) -> connectToDevice() -> disconnectFromDevice() -> setScmTypeName(b) -> connectToDevice() -> disconnectFromDevice() ...
        /// 
        /// Note also that the SCM type name and the connection is saved independently from the actual connections are in detail maintained within the CoreSCS Server.
        /// So even different client connections that address the same SCM type might use the same or different connections to the SCM. The Server maintains 
        /// this allowing different client connections addressing the same SCM type to use the same connection, if all of them give the same connection name and 
        /// the same communication parameters.
        /// </summary>
        public void connectToDevice()
        {
            addLogLine("connectToDevice() begin.");
            try
            {
                lock (this)
                {
                    // The order matters: the type name check guarantees a device connection exists
                    // before the connected flag is touched.
                    if (m_strSCMTypeName == null) throw new InvalidOperationException("It is not possible to call connectToDevice before the scmTypeName was set!");
                    if (m_bConnected) throw new InvalidOperationException("Already connected to the device.");
                    // The flag is set before the device call and restored if that call throws, so
                    // a failed connect never leaves the client marked as connected.
                    m_bConnected = true;
                    try
                    {
                        m_deviceConnection.connectToDevice();
                    }
                    catch (Exception)
                    {
                        // Rolls back the optimistic flag so that a later connectToDevice can be
                        // tried again.
                        m_bConnected = false;
                        throw;
                    }
                    addLogLine("connectToDevice() end.");
                }
            }
            catch (Exception ex)
            {
                addLogLine("connectToDevice() Exception:" + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Conencts from the device. See the remarks on connectToDevice.
        /// </summary>
        public void disconnectFromDevice()
        {
            addLogLine("disconnectFromDevice() begin.");
            try
            {
                lock (this)
                {
                    if (!m_bConnected) throw new InvalidOperationException("Not connected to the device.");
                    // As in connectToDevice, the flag is changed first and restored if the device
                    // call throws, so the flag and the device state stay in step.
                    m_bConnected = false;
                    try
                    {
                        m_deviceConnection.disconnectFromDevice();
                    }
                    catch (Exception)
                    {
                        m_bConnected = true;
                        throw;
                    }
                    addLogLine("disconnectFromDevice() end.");
                }
            }
            catch (Exception ex)
            {
                addLogLine("disconnectFromDevice() Exception:" + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Returns true if connected to the device.
        /// </summary>
        public bool isDeviceConnected
        {
            get
            {
                addLogLine("isDeviceConnected(get) begin.");
                try
                {
                    lock (this)
                    {
                        if (m_strSCMTypeName == null) throw new InvalidOperationException("It is not possible to call isDeviceConnected before the scmTypeName was set!");
                        bool bResult = false;
                        // When this client has not connected, the result is false without asking
                        // the shared device connection, which may be connected on behalf of other
                        // clients.
                        if (m_bConnected)
                        {
                            bResult = m_deviceConnection.isDeviceConnected();
                        }
                        addLogLine("isDeviceConnected(get) end. Return:" + bResult.ToString());
                        return bResult;
                    }
                }
                catch (Exception ex)
                {
                    addLogLine("isDeviceConnected(get) Exception:" + ex.ToString());
                    throw;
                }
            }
        }

        /// <summary>
        /// Gets or sets the current connection
        /// </summary>
        public string connection
        {
            get
            {
                addLogLine("connection(get) begin.");
                try
                {
                    lock (this)
                    {
                        addLogLine("connection(get) end. Return:" + m_strConnection);
                        return m_strConnection;
                    }
                }
                catch (Exception ex)
                {
                    addLogLine("connection(get) Exception:" + ex.ToString());
                    throw;
                }
            }
            set
            {
                addLogLine("connection(set) begin. value:" + value);
                try
                {
                    lock (this)
                    {
                        m_strConnection = value;
                        // May switch this client to another shared device connection, or create a
                        // new one, when the new connection name no longer matches.
                        updateDeviceConnection();
                        addLogLine("connection(set) end.");
                    }
                }
                catch (Exception ex)
                {
                    addLogLine("connection(set) Exception:" + ex.ToString());
                    throw;
                }
            }
        }

        /// <summary>
        /// Sets the communication parameters.
        /// </summary>
        /// <param name="a_communicationParameters"></param>
        public void setCommunicationParameters(SortedList<string, string> a_communicationParameters)
        {
            addLogLine("setCommunicationParameter() begin.");
            try
            {
                lock (this)
                {
                    // Parameters are merged by key: a key that is passed in overwrites the stored
                    // value, and keys not passed in keep their earlier values. An empty list
                    // changes nothing but still rematches the device connection.
                    foreach (KeyValuePair<string, string> kvp in a_communicationParameters)
                    {
                        addLogLine("Key:" + kvp.Key + " Value:" + kvp.Value);
                        m_communicationParametersList[kvp.Key] = kvp.Value;
                    }
                    // Rematching is needed because clients share a device connection only when
                    // their communication parameters are equal.
                    updateDeviceConnection();
                    addLogLine("setCommunicationParameter() end.");
                }
            }
            catch (Exception ex)
            {
                addLogLine("setCommunicationParameter() Exception:" + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Returns the requested communication parameter.
        /// </summary>
        /// <param name="a_strParameterName">The name of the parameter.</param>
        /// <returns>The value of the communication parameter.</returns>
        public string getCommunicationParameter(string a_strParameterName)
        {
            addLogLine("getCommunicationParameter() begin. a_strParameterName=" + a_strParameterName);
            try
            {
                lock (this)
                {
                    string strResult = "";
                    // A value set locally wins; otherwise the device connection's value is fetched
                    // once and cached, so later calls return the cached value even if the device
                    // changes it.
                    if (m_communicationParametersList.ContainsKey(a_strParameterName))
                    {
                        strResult = m_communicationParametersList[a_strParameterName];
                    }
                    else
                    {
                        // Before a type name is set there is no device connection, so an unknown
                        // parameter yields an empty string and is not cached.
                        if (m_deviceConnection == null)
                        {
                            strResult = "";
                        }
                        else
                        {
                            strResult = m_deviceConnection.getCommunicationParameter(a_strParameterName);
                            m_communicationParametersList.Add(a_strParameterName, strResult);
                        }
                    }
                    addLogLine("getCommunicationParameter() end. Return:" + strResult);
                    return strResult;
                }
            }
            catch (Exception ex)
            {
                addLogLine("getCommunicationParameter() Exception:" + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Gets the names of all possible communication parameters for the SCM that is addressed with this client connection.
        /// </summary>
        /// <returns>The names for all possible communication parameters.</returns>
        public IList<string> getCommunicationParameterNames()
        {
            addLogLine("getCommunicationParameterNames() begin.");
            try
            {
                lock (this)
                {
                    // An empty list is returned when there is no device connection yet, so callers
                    // never receive null.
                    IList<string> listResult = new string[] { };
                    if (m_deviceConnection != null)
                    {
                        listResult = m_deviceConnection.getCommunicationParameterNames();
                    }
                    foreach (string s in listResult)
                    {
                        addLogLine("getCommunicationParameterNames():" + s);
                    }
                    addLogLine("getCommunicationParameterNames() end (Count=" + listResult.Count + ").");
                    return listResult;
                }
            }
            catch (Exception ex)
            {
                addLogLine("getCommunicationParameterNames() Exception:" + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Gets the properties of the server.
        /// </summary>
        /// <returns></returns>
        public TServerProperties getServerProperties()
        {
            addLogLine("getServerProperties() begin.");
            // The values below are constants of this server apart from the machine and user names.
            lock (this)
            {
                try
                {
                    TServerProperties sp;
                    sp.bAdditionalServices = false;
                    sp.bMultiSCM = true;
                    sp.bReadOnly = false;
                    sp.bWebServer = false;
                    // Group count is unlimited; only the item count is capped.
                    sp.nMaxGroups = Int32.MaxValue;
                    sp.nMaxItems = 21474835;
                    sp.nServerCommandDelay = 1000;
                    sp.strComputerName = Environment.MachineName;
                    sp.strUserName = Environment.UserName;
                    sp.strServer = "CoreSCS";
                    addLogLine("getServerProperties() end.");
                    return sp;
                }
                catch (Exception ex)
                {
                    addLogLine("getServerProperties() Exception:" + ex.ToString());
                    throw ex;
                }
            }

        }


        /// <summary>
        /// Gets or sets the language
        /// </summary>
        public string language
        {
            get
            {
                addLogLine("language(get) begin.");
                try
                {
                    lock (this)
                    {
                        addLogLine("language(get) end. Return:" + m_strLanguage);
                        return m_strLanguage;
                    }
                }
                catch (Exception ex)
                {
                    addLogLine("language(get) Exception:" + ex.ToString());
                    throw;
                }
            }
            set
            {
                addLogLine("language(set) begin. value:" + value);
                try
                {
                    lock (this)
                    {
                        m_strLanguage = value;
                        // Before a device connection exists the language is only stored;
                        // updateDeviceConnection later passes it on.
                        if (m_deviceConnection != null)
                        {
                            m_deviceConnection.language = value;
                        }
                        addLogLine("language(set) end.");
                    }
                }
                catch (Exception ex)
                {
                    addLogLine("language(set) Exception:" + ex.ToString());
                    throw;
                }
            }
        }


        /// <summary>
        /// Clears the definition of the specified group.
        /// Note that in case of an active cyclic parmeter registration, this has an immideate effect.
        /// </summary>
        /// <param name="a_strGroupName">The name of the group to clear.</param>
        public void clearGroup(string a_strGroupName)
        {
            addLogLine("clearGroup() begin. a_strGroupName=" + a_strGroupName);
            try
            {
                lock (this)
                {
                    // The group is removed from the dictionary before the device connection is
                    // told, so that updateCyclicParameters rebuilds the cyclic set without it.
                    if (!m_groupDict.ContainsKey(a_strGroupName)) throw new ArgumentException("There is no group:" + a_strGroupName, "a_strGroupName");
                    CClientGroup group = m_groupDict[a_strGroupName];
                    m_groupDict.Remove(a_strGroupName);

                    if (group.isCyclicGroup)
                    {
                        // Cyclic groups have no asynchronous action to abort; recomputing the
                        // registered parameters is how they are dropped.
                        m_deviceConnection.updateCyclicParameters();
                    }
                    else
                    {
                        m_deviceConnection.abortAsyncGroupAction(group);
                    }
                    addLogLine("clearGroup() end.");
                }
            }
            catch (Exception ex)
            {
                addLogLine("clearGroup() Exception:" + ex.ToString());
                throw;
            }

        }


        /// <summary>
        /// Clears all groups that are defined
        /// Note that in case of an active cyclic parmeter registration, this has an immideate effect.
        /// </summary>
        public void clearAllGroups()
        {
            addLogLine("clearAllGroups() begin.");
            try
            {
                lock (this)
                {
                    // A fresh enumerator is taken on each pass because removing an entry
                    // invalidates any running enumerator over m_groupDict. Each group gets the
                    // same handling as in clearGroup.
                    while (m_groupDict.Count > 0)
                    {
                        Dictionary<string, CClientGroup>.ValueCollection.Enumerator enumerator = m_groupDict.Values.GetEnumerator();
                        enumerator.MoveNext();
                        CClientGroup group = enumerator.Current;
                        enumerator.Dispose();
                        m_groupDict.Remove(group.groupName);

                        if (group.isCyclicGroup)
                        {
                            m_deviceConnection.updateCyclicParameters();
                        }
                        else
                        {
                            m_deviceConnection.abortAsyncGroupAction(group);
                        }
                    }
                    addLogLine("clearAllGroups() end.");
                }
            }
            catch (Exception ex)
            {
                addLogLine("clearAllGroups() Exception:" + ex.ToString());
                throw;
            }

        }


        /// <summary>
        /// Reads the parameters of the group asynchronously. 
        /// After return of this method the readings will ot necessarily be completed.
        /// The user may read the actual state with getAsyncGroupState function.
        /// Note that it is the users responsibility to avoid overlapping parameter reading or writing requests. This might lead to undefined effects.
        /// </summary>
        /// <param name="a_strGroupName"></param>
        /// <param name="a_Parameters"></param>
        public void readGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            addLogLine("readGroupAsync() begin. a_strGroupName=" + a_strGroupName, a_Parameters, false);
            try
            {
                lock (this)
                {
                    if (m_strSCMTypeName == null) throw new InvalidOperationException("It is not possible to call readGroupAsync before the scmTypeName was set!");
                    // The group is registered before the device call and stays registered even if
                    // that call throws; the name stays taken until clearGroup is called.
                    addGroup(a_strGroupName, a_Parameters, false);
                    m_deviceConnection.readGroupAsync(m_groupDict[a_strGroupName]);
                    addLogLine("readGroupAsync() end.");
                }
            }
            catch (Exception ex)
            {
                addLogLine("readGroupAsync() Exception:" + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Aborts the asynchronous action on the specified group.
        /// </summary>
        /// <param name="a_strGroupName"></param>
        public void abortAsyncGroupAction(string a_strGroupName)
        {
            addLogLine("abortAsyncGroupAction() begin. a_strGroupName=" + a_strGroupName);
            try
            {
                lock (this)
                {
                    // The group check comes before the type name check, so an unknown group is
                    // reported first.
                    if (!m_groupDict.ContainsKey(a_strGroupName)) throw new ArgumentException("There is no group:" + a_strGroupName, "a_strGroupName");
                    if (m_strSCMTypeName == null) throw new InvalidOperationException("It is not possible to call abortAsyncGroupAction before the scmTypeName was set!");
                    if (m_groupDict[a_strGroupName].isCyclicGroup) throw new InvalidOperationException("The group:" + a_strGroupName + " is a cyclic group.");
                    m_deviceConnection.abortAsyncGroupAction(m_groupDict[a_strGroupName]);
                    addLogLine("abortAsyncGroupAction() end.");
                }
            }
            catch (Exception ex)
            {
                addLogLine("abortAsyncGroupAction() Exception:" + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Writes the parameters of the group asynchronously. 
        /// After return of this method the writings will ot necessarily be completed.
        /// The user may read the actual state with getAsyncGroupState function.
        /// Note that it is the users responsibility to avoid overlapping parameter reading or writing requests. This might lead to undefined effects.
        /// </summary>
        /// <param name="a_strGroupName"></param>
        /// <param name="a_Parameters"></param>
        public void writeGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            addLogLine("writeGroupAsync() begin. a_strGroupName=" + a_strGroupName, a_Parameters, true);
            try
            {
                lock (this)
                {
                    if (m_strSCMTypeName == null) throw new InvalidOperationException("It is not possible to call writeGroupAsync before the scmTypeName was set!");
                    // Asynchronous write groups are created non-cyclic, the same as read groups,
                    // which lets getAsyncGroupState and abortAsyncGroupAction accept them.
                    addGroup(a_strGroupName, a_Parameters, false);
                    m_deviceConnection.writeGroupAsync(m_groupDict[a_strGroupName]);
                    addLogLine("writeGroupAsync() end.");
                }
            }
            catch (Exception ex)
            {
                addLogLine("writeGroupAsync() Exception:" + ex.ToString());
                throw;
            }
        }



        /// <summary>
        /// Gets the actual state of an group, that has previously been submitted with readGroupAsync oder writeGroupAsync.
        /// Not that even getAsyncGroupState returns an error code the read or wright parameters might have valid values if the progress
        /// reaches 100 %.
        /// </summary>
        /// <param name="a_strGroupName">The name of the group. The group name was specified on readGroupAsync or writeGroupCyclic</param>
        /// <param name="a_Error">An enum that indicates whether an error has occured.</param>
        /// <param name="a_nProgress">A byte between 0..100 that indicates how many parameters of the group have been read/written .</param>
        public void getAsyncGroupState(string a_strGroupName, out RWParameterErrorEnum a_Error, out byte a_nProgress)
        {
            addLogLine("getAsyncGroupState() begin. a_strGroupName=" + a_strGroupName);
            try
            {
                lock (this)
                {
                    // The out parameters are given values first because C# requires them to be
                    // assigned even on paths that throw.
                    a_Error = RWParameterErrorEnum.NO_ERROR;
                    a_nProgress = 0x00;

                    if (!m_groupDict.ContainsKey(a_strGroupName)) throw new ArgumentException("There is no group:" + a_strGroupName, "a_strGroupName");
                    CClientGroup group = m_groupDict[a_strGroupName];
                    if (group.isCyclicGroup) throw new InvalidOperationException("The group:" + a_strGroupName + " is a cyclic group.");
                    int nProgress = 0;
                    foreach (CReadWriteParameter rwp in group.parameters)
                    {
                        // A nonzero timestamp marks a parameter as finished; CClientGroup resets
                        // every timestamp to 0 when the group is created.
                        if (rwp.timeStamp != 0)
                        {
                            nProgress++;
                            if (rwp.error.hasError)
                            {
                                // The first error seen is reported as it is; two or more different
                                // errors together are reported as OTHER_ERROR.
                                if (a_Error == RWParameterErrorEnum.NO_ERROR)
                                {
                                    a_Error = rwp.error.errorEnum;
                                }
                                else if (a_Error != rwp.error.errorEnum)
                                {
                                    a_Error = RWParameterErrorEnum.OTHER_ERROR;
                                }

                            }
                        }
                    }
                    // Integer division rounds down, so 2 of 3 finished parameters gives 66, and
                    // 100 is reached only when all are finished. addGroup rejects empty groups, so
                    // Count is never 0 here.
                    a_nProgress = (byte)((nProgress * 100) / group.parameters.Count);
                    addLogLine("getAsyncGroupState() end. a_Error=" + a_Error.ToString() + ", a_nProgress=" + a_nProgress);
                }
            }
            catch (Exception ex)
            {
                addLogLine("getAsyncGroupState() Exception:" + ex.ToString());
                throw;
            }




        }

        /// <summary>
        /// For the given group all parameters are read cyclic. Note that if the last parameter is removed, there will be no further reading on the SCMs any more. The same is true if the whole group is cleared by the client either with clearGroup or clearAllGroups.
        /// Note that if different clients call readGroupCyclicRegister with overlapping parameters, all those parameters will be read on the SCM.
        /// </summary>
        /// <param name="a_strGroupName">The name of the group.</param>
        /// <param name="a_Parameters">A list of parameters.</param>
        public void readGroupCyclicRegister(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            addLogLine("readGroupCyclicRegister() begin. a_strGroupName=" + a_strGroupName, a_Parameters, false);
            try
            {
                lock (this)
                {
                    if (m_strSCMTypeName == null) throw new InvalidOperationException("It is not possible to call readGroupCyclicRegister before the scmTypeName was set!");
                    addGroup(a_strGroupName, a_Parameters, true);
                    // The device connection rebuilds the cyclic parameter set from the groups of
                    // all its clients, so parameters shared between clients are read once.
                    m_deviceConnection.updateCyclicParameters();
                    addLogLine("readGroupCyclicRegister() end.");
                }
            }
            catch (Exception ex)
            {
                addLogLine("readGroupCyclicRegister() Exception:" + ex.ToString());
                throw;
            }
        }




        /// <summary>
        /// Gets the current parameter handling device, that has previously been pecified in a readGroupCyclic or writeGroup() function.
        /// </summary>
        /// <param name="a_strGroupName">The name of the group.</param>
        /// <returns>An array if parameter handling device. These device may be read and for the actual or last completed operation the status may be queried.</returns>
        public IList<CReadWriteParameter> getGroupMembers(string a_strGroupName)
        {
            addLogLine("getGroupMembers() begin. a_strGroupName=" + a_strGroupName);
            try
            {
                lock (this)
                {
                    if (!m_groupDict.ContainsKey(a_strGroupName)) throw new ArgumentException("There is no group:" + a_strGroupName, "a_strGroupName");
                    CClientGroup group = m_groupDict[a_strGroupName];
                    addLogLine("getGroupMembers() end. Return:", group.parameters, false);
                    // The list is a read-only wrapper; the parameter objects themselves are
                    // shared, so callers see their data and timestamps as they are updated.
                    return group.parameters;
                }
            }
            catch (Exception ex)
            {
                addLogLine("getGroupMembers() Exception:" + ex.ToString());
                throw;
            }

        }

        /// <summary>
        /// Releases the resources of the additonal service, that has been allocated with requestAdditionalService() function.
        /// 
        /// This function is not supported by the coreScs server.
        /// </summary>
        /// <param name="a_nHandle"></param>
        public void releaseAdditonalService(int a_nHandle)
        {
            throw new NotSupportedException("Additional services are not supported by the CoreSCS.");
        }


        /// <summary>
        /// Returns an additional service providing the given interface. This function allocates the resources of the service.
        /// 
        /// This function is not supported by the coreScs server.
        /// </summary>
        public int requestAdditionalService(string a_strName, string[] a_strLocalParams, string[] a_strRemoteParams)
        {
            throw new NotSupportedException("Additional services are not supported by the CoreSCS.");
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Finds the respective DeviceConnection for the connection parameters.
        /// </summary>
        private void updateDeviceConnection()
        {
            // Nothing can be matched without a type name; the stored connection and parameters are
            // applied once the type name is set.
            if (m_strSCMTypeName == null) return;

            // search for an existing device connection

            IList<CDeviceConnection> deviceConnections = m_coreSCS.deviceConnections;
            CDeviceConnection newDeviceConnection = null;
            foreach (CDeviceConnection dc in deviceConnections)
            {
                // The first compatible device connection is reused, which is how clients with
                // identical settings end up sharing one device connection.
                if (dc.isConnectionCompatible(this, m_strSCMTypeName, m_strConnection, m_communicationParametersList))
                {
                    newDeviceConnection = dc;
                    break;
                }
            }
            // if none was found create a new device connection

            if (newDeviceConnection == null)
            {
                // The new connection is added to the server list right away, so later clients with
                // the same settings can find and share it.
                newDeviceConnection = m_coreSCS.createNewDeviceConnection(m_strSCMTypeName);
            }

            // The casts to object force a reference comparison and bypass any overloaded equality
            // operator.
            if ((object)m_deviceConnection != (object)newDeviceConnection)
            {
                // remove the old device connection
                if (m_deviceConnection != null)
                {
                    // The client leaves the old connection before it joins the new one, so it is
                    // never registered with two connections at once.
                    m_deviceConnection.removeClientConnection(this);
                }

                // set the new device connection

                m_deviceConnection = newDeviceConnection;
                m_deviceConnection.addClientConnection(this);
            }
            // These settings are pushed even when the device connection stays the same, so the
            // latest client values are always applied.
            m_deviceConnection.connection = m_strConnection;
            m_deviceConnection.setCommunicationParameters(m_communicationParametersList);
            m_deviceConnection.language = m_strLanguage;


        }

        /// <summary>
        /// Adds a message to the CoreSCS log file.
        /// </summary>
        private void addLogLine(string a_strText)
        {
            m_coreSCS.addLogLine("ClientConnection:" + a_strText, 0);
        }

        /// <summary>
        /// Writes a header line with the item count at priority 0, then one line per item at
        /// priority 1.
        /// </summary>
        private void addLogLine(string a_strText, IList<string> a_strItems)
        {
            m_coreSCS.addLogLine("ClientConnection:" + a_strText + "Count :" + a_strItems.Count, 0);
            foreach (string s in a_strItems)
            {
                m_coreSCS.addLogLine(s, 1);
            }
        }


        /// <summary>
        /// Adds a message to the CoreSCS log file.
        /// </summary>
        private void addLogLine(string a_strText, IList<CReadWriteParameter> a_parameters, bool a_bValues)
        {
            m_coreSCS.addLogLine("ClientConnection:" + a_strText + " Count :" + a_parameters.Count, 0);
            foreach (CReadWriteParameter p in a_parameters)
            {
                // Data, error and timestamp are logged only when a_bValues is true; the write
                // calls pass true so the written values are recorded.
                if (a_bValues)
                    m_coreSCS.addLogLine(p.id + ", data:" + p.data + ", error:" + getErrorText(p) + ", timestamp:" + p.timeStamp, 1);
                else
                    m_coreSCS.addLogLine(p.id, 1);
            }
        }

        private string getErrorText(CReadWriteParameter a_parameter)
        {
            // OTHER_ERROR carries its own text; every other error is logged by its enum
            // name.
            if (a_parameter.error.errorEnum == RWParameterErrorEnum.OTHER_ERROR)
                return a_parameter.error.errorText;
            else
                return a_parameter.error.errorEnum.ToString();
        }

        /// <summary>
        /// Adds a group with the given name and the given parameters to the member variables.
        /// </summary>
        /// <param name="a_strGroupName"></param>
        /// <param name="a_Parameters"></param>
        /// <returns></returns>
        private void addGroup(string a_strGroupName, IList<CReadWriteParameter> a_Parameters, bool a_bCyclic)
        {
            // Empty groups are rejected, and getAsyncGroupState relies on this to avoid dividing
            // by zero.
            if (a_Parameters.Count == 0) throw new ArgumentException("An empty parameter list is not allowed.", "a_Parameters");
            if (string.IsNullOrEmpty(a_strGroupName)) throw new ArgumentException("An empty group name is not allowed.", "a_strGroupName");
            if (m_groupDict.ContainsKey(a_strGroupName)) throw new ArgumentException("There is already a group:" + a_strGroupName, "a_strGroupName");

            CClientGroup cg = new CClientGroup(a_strGroupName, a_Parameters, a_bCyclic);
            m_groupDict.Add(cg.groupName, cg);
        }

        #endregion

    }
    /// <summary>
    /// This is a parent class of CClientConnection oly for accesing some protected member.
    /// </summary>
    internal class CClientConnectionBase
    {
        #region Member
        /// <summary>
        /// Holds the actual connection state.
        /// </summary>
        protected bool m_bConnected;

        /// <summary>
        /// Holds the actuall groups for parameter registration
        /// </summary>
        protected Dictionary<string, CClientGroup> m_groupDict = new Dictionary<string, CClientGroup>();
        
        #endregion
        #region internal properties

        internal bool isConnected
        {
            get { return m_bConnected; }
        }

        internal Dictionary<string, CClientGroup> groupsDict
        {
            get { return m_groupDict; }
        }
        #endregion
    }
}
