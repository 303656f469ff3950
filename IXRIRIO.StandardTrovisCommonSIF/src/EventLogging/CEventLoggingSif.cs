using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseLayoutEngine;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommunicationUtilities;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.StandardControls.GUIF;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TroFileManager;
using ssGUIManager;

namespace IXRIRIO.StandardTrovisCommonSIF.EventLogging
{
    /// <summary>
    /// This class implements the event logging SIF.
    /// </summary>
    public class CEventLoggingSif :
        CBaseSIFDataCore,
        IEventLoggingSIF,
        IfSIF4DataCore,
        IDisposable
    {
        /// <summary>
        /// True if the event logging data is filtered for the current user level.
        /// </summary>
        private bool m_bIsDataFilterActive = true;

        /// <summary>
        /// True if reading event logging data was aborted.
        /// </summary>
        private bool m_bReadingAbortion;

        /// <summary>
        /// Configuration object. 
        /// </summary>
        private CEventLoggingConfiguration m_eventLoggingConfiguration;

        /// <summary>
        /// This object stores all read out event logging parameters
        /// except the total counter and the byte order.
        /// </summary>
        private CEventLoggingData m_eventLoggingData;

        /// <summary>
        /// VMW viewmodel.
        /// </summary>
        private CEventLoggingControlViewModel m_mainViewModel;

        /// <summary>
        /// Amount of elements to show after performing a REM_RESET.
        /// </summary>
        private int m_nElemementsToShowAfterReset;

        /// <summary>
        /// The actual read item count from the selected UI presets. -1 if no gui is present.
        /// </summary>
        private int m_nActualReadItemCount = -1;

        /// <summary>
        /// Maximum bytes per read command,
        /// </summary>
        private int m_nMaxBytesPerReadCommand = 2; // Minimum read value 2 bytes

        /// <summary>
        /// The online Thread of the main GUI.
        /// </summary>
        private CMyWorkerThread m_OnlineThread;

        /// <summary>
        /// The device time needs to be stored for reading event logging 
        /// relative time parameters.
        /// </summary>
        private int m_nDeviceTime;

        /// <summary>
        /// The name of the SIF instance.
        /// </summary>
        private string m_strName;

        /// <summary>
        /// True if the sync of the gui parameters from the event logging data should be suspended.
        /// </summary>
        private bool m_bSuspendSyncFromEventLoggingData;

        #region Properties
        internal bool bDataConsistence { get; set; }

        /// <summary>
        /// Returns the resource manager.
        /// </summary>
        public static CBaseLanguageResourceManager controlLanguageManager
        {
            get
            {
                return CStaticLanguage.rm;
            }
        }

        internal int totalCounter { get; set; }

        internal int m_nTotalIndex { get; set; }

        /// <summary>
        /// Accesses the main viewmodel.
        /// </summary>
        public CEventLoggingControlViewModel viewModel
        {
            get
            {
                return m_mainViewModel;
            }
        }

        /// <summary>
        /// Represents the name/identifier of the SIF.
        /// </summary>
        public string Name
        {
            get
            {
                // Reading Name raises WM_UpdateEvent each time it is called.
                WM_UpdateEvent(EventArgs.Empty, this);
                return m_strName;
            }
            private set
            {
                m_strName = value;
            }
        }

        /// <summary>
        /// The GUI object managed by this SIF.
        /// </summary>
        public IEventLoggingGUI gui { get; set; }

        #endregion Properties

        #region IRemoteControl Members
        /// <summary>
        /// See <see cref="IfSIF4DataCore.exportToDataSet"/>.
        /// </summary>
        public override void exportToDataSet(CTurboDataSet a_dataSet)
        {
            if (m_eventLoggingConfiguration != null)
            {
                a_dataSet.addTable(createTurboDataTable());
                setArbitraryMessage(EventLoggingStatusBarArbitraryMessages.ExportData);
            }
        }

        /// <summary>
        /// See <see cref="IfSIF4DataCore.getReadItemCount"/>.
        /// </summary>
        public override int getReadItemCount()
        {
            // The read item count is the ring size multiplied by the number of fields, one
            // parameter for each cell.
            return m_eventLoggingConfiguration.parameterCount * m_eventLoggingConfiguration.eventLoggingFields.Count;
        }

        /// <summary>
        /// See <see cref="IfSIF4DataCore.getWriteItemCount"/>.
        /// </summary>
        public override int getWriteItemCount()
        {
            // Nothing to do as we are never writing.
            return 0;
        }

        /// <summary>
        /// This method is called to create the data core.
        /// All procedures needed to create the DataCore, which is based on the provided communication protocol, should be implemented here.
        /// </summary>
        /// <param name="a_params">The list of parameters.</param>
        /// <param name="a_applicationInfo">The applicationInfo object.</param>
        protected override void onCreateDataCore(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            m_eventLoggingConfiguration = new CEventLoggingConfiguration(a_params);
            m_eventLoggingData = new CEventLoggingData(
              m_eventLoggingConfiguration.parameterCount,
              m_eventLoggingConfiguration.eventLoggingFields.Select(f => f.startReadID).ToArray());
            m_eventLoggingData.dataChangedEvent += (s, e) => syncRealParametersFromEventLoggingData();

            m_mainViewModel = new CEventLoggingControlViewModel();
            setProgressBarError(false);
        }

        /// <summary>
        /// This method is called to read all parameters from the remote unit.
        /// Implement all procedures needed to read all parameters in this method.
        /// </summary>
        protected override TParameterErrorInfo onRead(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
        {
            // read the maxReadObjectID their number
            string maxReadAsString = applicationRemoteControl.getCommunicationParamameter(m_eventLoggingConfiguration.maxReadObjectID);
            // An empty parameter keeps the previous limit, which starts at 2 bytes.
            // MaxCELReadStructSize can only lower the limit, never raise it.
            if (maxReadAsString != "")
                m_nMaxBytesPerReadCommand = int.Parse(maxReadAsString);

            // And there is yet another way limiting the read (F9172326 instead of F9171b2c)
            string maxCELReadStructSize = applicationRemoteControl.getCommunicationParamameter("MaxCELReadStructSize");
            if (maxCELReadStructSize != "")
                m_nMaxBytesPerReadCommand = Math.Min(m_nMaxBytesPerReadCommand, int.Parse(maxCELReadStructSize));

            // The byte order has to be set before any data is processed. Any value other than
            // "motorola", compared case-insensitively, falls back to Intel.
            updateByteOrder();

            bDataConsistence = true;
            resetEventLoggingDataReadOut();

            // Each pass re-reads the device time and the log. The loop repeats until the counter
            // is stable across a pass, or the read is aborted.
            do
            {
                var res = readItem(m_eventLoggingConfiguration.deviceTimeObjectID);
                if (res.error.hasError)
                    return res.error;

                m_nDeviceTime = int.Parse(res.data);

                TParameterErrorInfo error = readEventLoggingData(a_ProgressDelegate);
                if (error.hasError)
                    return error;

                // readEventLoggingData sets bDataConsistence to false only in online mode.
                // Offline, or when there is nothing to read, a single pass is enough.
                if (!bDataConsistence)
                {
                    bDataConsistence = readCounterAndCheckIsDataConsistent();
                }
            } while (!bDataConsistence && !m_bReadingAbortion && !isCommunicationAborted);

            if (!m_bReadingAbortion && !isCommunicationAborted)
            { //read counting as valid end
                // With the filter active and no entries since the reset, a "no messages" status is
                // shown instead of success.
                if (m_bIsDataFilterActive && m_nElemementsToShowAfterReset == 0)
                {
                    setArbitraryMessage(EventLoggingStatusBarArbitraryMessages.NoMessages);
                }
                else
                {
                    setArbitraryMessage(EventLoggingStatusBarArbitraryMessages.ReadingSuccess);
                }
                setProgressBarVisibility(false);
            }
            else
            { //error handling
                setArbitraryMessage(EventLoggingStatusBarArbitraryMessages.ReadingAbort);
                setProgressBarError(true);
                // After an abort, partial data is discarded, so no incomplete log stays on
                // display.
                m_eventLoggingData.clearEventLoggingData();
                gui?.clearData();
            }

            return TParameterErrorInfo.NO_ERROR;
        }

        private void updateByteOrder()
        {
            if (applicationRemoteControl.getCommunicationParamameter("EventLoggingByteOrder").ToLowerInvariant() == "motorola")
                m_eventLoggingData.byteOrder = CEventLoggingData.ByteOrder.Motorola;
            else
                m_eventLoggingData.byteOrder = CEventLoggingData.ByteOrder.Intel;
        }

        /// <summary>
        /// This method is called whenever all parameters should be written to the remote unit.
        /// Implement all procedures needed to write all parameters in this method.
        /// </summary>
        protected override TParameterErrorInfo onWrite(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
        {
            return TParameterErrorInfo.NO_ERROR;
        }

        /// <summary>
        /// Reads data from dataset into the data core.
        /// </summary>
        public override void readFromFile(CTroFile a_file)
        {
            CTurboDataTable dataTable = a_file.dataSet.getTable(m_eventLoggingConfiguration.sifName);
            if (dataTable != null)
            {
                var list = createParameterList();
                for (int i = 0; i < dataTable.rowCount; i++)
                {
                    for (int j = 0; j < eventLoggingConfiguration.eventLoggingFields.Count; j++)
                    {
                        // Column 0 of the file table is the ID column, so field j is read from
                        // column j + 1. Rows are marked as file data so that the ring rebuild
                        // picks them up.
                        list[i][j].intValue = int.Parse(dataTable.getItem(j + 1, i));
                        list[i][j].parameterSource = TParameterDataSource.FILE_N_REMOTE_N_CONSISTENT;
                    }
                }
                for (int i = dataTable.rowCount; i < m_eventLoggingConfiguration.parameterCount; i++)
                {
                    for (int j = 0; j < eventLoggingConfiguration.eventLoggingFields.Count; j++)
                    {
                        list[i][j].Value = list[i][j].defaultValue;
                        list[i][j].parameterSource = new TParameterDataSource();
                    }
                }
            }

            // The ring is rebuilt from the loaded parameters first. Only then are the parameters
            // synced back, with the current filter applied.
            syncEventLoggingDataFromRealParameters();
            syncRealParametersFromEventLoggingData();
            gui?.updateData();

            // Finally, flag the SIF as unmodified.
            isModified = false;
        }

        /// <summary>
        /// Reinitializes the SIF to its default data.
        /// </summary>
        public override void reinitialize()
        {
            m_eventLoggingData.clearEventLoggingData();

            gui?.clearData();

            isModified = false;
        }

        /// <summary>
        /// Is called whenever the language in IXRIRIO is changed.
        /// </summary>
        /// <param name="a_language">The new (2-ISO) language to set.</param>
        protected override void onLanguageChanged(string a_language)
        {
            controlLanguageManager.setLanguage(a_language);
            m_mainViewModel?.updateLanguage();
            if (m_eventLoggingConfiguration != null)
            {
                gui?.updateLanguage();
            }
        }

        /// <summary>
        /// Is called whenever the remoteControl instances parameters need to get updated based on the local parameters (stored on server side). 
        /// </summary>
        /// <param name="a_params">The parameters.</param>
        /// <param name="a_applicationInfo">The applicationInfo object.</param>
        protected override void onUpdateFromSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            if (a_params.Count == 1)
            {
                // Exactly one parameter, the name, is accepted. Any other count throws
                // ArgumentException.
                Name = a_params[0].Value;
            }
            else
            {
                throw new ArgumentException("Missing name for the EventLoggingSIF!");
            }
        }

        /// <summary>
        /// Is called whenever the local parameters (stored on server side) need to get updated based the remote control instances parameters.
        /// This is usually the case when a remote control instance has been changed and the changed values should be available online next time this SIF is used.
        /// </summary>
        /// <param name="a_params">The parameters.</param>
        /// <param name="a_applicationInfo">The applicationInfo object.</param>
        protected override void onUpdateToSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            if (a_params.Count >= 1)
            {
                int userLevelNeeded = a_params[0].intValue;
                // The filter is lifted only when the operating mode's user level reaches the
                // required level. A change in either direction redraws the view.
                int actualUserLevel = ((IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode")).getUserLevel();

                if (actualUserLevel >= userLevelNeeded)
                {
                    if (m_bIsDataFilterActive)
                    {
                        m_bIsDataFilterActive = false;
                        m_eventLoggingData.onDataChanged();
                        gui?.clearData();
                        gui?.updateData();
                        setArbitraryMessage(EventLoggingStatusBarArbitraryMessages.None);
                    }
                }
                else
                {
                    if (!m_bIsDataFilterActive)
                    {
                        m_bIsDataFilterActive = true;
                        m_eventLoggingData.onDataChanged();
                        gui?.clearData();
                        gui?.updateData();
                    }
                }

                if (a_params.Count > 1)
                {
                    // When more than one parameter is given, at least three are expected, because
                    // index 2 is read. The count to show is parameter 1 minus parameter 2.
                    m_nElemementsToShowAfterReset = a_params[1].intValue - a_params[2].intValue;
                }

                if (a_params.Count > 3)
                {
                    int deviceTime = a_params[3].intValue;
                    // A new positive device time only refreshes the view, because DeltaTime cells
                    // are derived from it. The rest of the method is then skipped.
                    if (deviceTime > 0 && deviceTime != m_nDeviceTime)
                    {
                        m_nDeviceTime = deviceTime;
                        gui?.updateData();
                        return;
                    }
                }
            }
            else
            {
                // We can still set the data filter to enable as we do not need operating mode information at all if not present in a_params
                // as we perhaps never receive any from the DataCore.
                m_bIsDataFilterActive = true;
            }
        }

        /// <summary>
        /// See <see cref="IfSIF4DataCore.verifyOnlineMode"/>.
        /// </summary>
        public override void verifyOnlineMode()
        {
            Action task = () =>
            {
                m_mainViewModel.isOnlineModeActive = isOnlineModeActive;

                // Going online with a visible view re-reads the limits and the byte order, clears
                // the data and starts one online thread if none is running.
                if (isOnlineModeActive && gui != null && gui.isVisible)
                {
                    // read the maxReadObjectID their number
                    string maxReadAsString = applicationRemoteControl.getCommunicationParamameter(m_eventLoggingConfiguration.maxReadObjectID);
                    if (maxReadAsString != "")
                        m_nMaxBytesPerReadCommand = int.Parse(maxReadAsString);

                    // And there is yet another way limiting the read (F9172326 instead of F9171b2c)
                    string maxCELReadStructSize = applicationRemoteControl.getCommunicationParamameter("MaxCELReadStructSize");
                    if (maxCELReadStructSize != "")
                        m_nMaxBytesPerReadCommand = Math.Min(m_nMaxBytesPerReadCommand, int.Parse(maxCELReadStructSize));

                    updateByteOrder();

                    gui?.clearData();

                    m_eventLoggingData.clearEventLoggingData();

                    resetEventLoggingDataReadOut();
                    if (m_OnlineThread == null)
                    {
                        m_OnlineThread = new CEventLoggingOnlineThread(clientConnection, this);
                        m_OnlineThread.startThread();
                    }
                }
                else
                {
                    gui?.enableControls(true);

                    // Stop online thread in DataCore.
                    if (m_OnlineThread != null)
                    {
                        m_OnlineThread.stopThread();
                        // The method waits for the thread to end before deciding what to do with
                        // the data. If the last read was inconsistent, the partial data is
                        // discarded.
                        m_OnlineThread.waitForTerminate(true);
                        m_OnlineThread = null;

                        if (!bDataConsistence)
                        {
                            m_eventLoggingData.clearEventLoggingData();
                            gui?.clearData();
                        }

                        setArbitraryMessage(EventLoggingStatusBarArbitraryMessages.None);
                        setProgressBarVisibility(false);
                    }
                }
            };

            // The task runs on the UI dispatcher and waits for it to finish. The status helpers
            // below use beginInvoke and return without waiting.
            applicationRemoteControl.invokeObject.invoke(task);
        }

        /// <summary>
        /// Writes parameters to dataset (offline file).
        /// </summary>
        public override void writeToFile(CTroFile a_file)
        {
            // We store all event logging fields, not just the filtered ones.
            bool isDataFilterActive = m_bIsDataFilterActive;
            // The filter is turned off temporarily so that the sync writes every entry into the
            // parameters, then the previous state is restored.
            m_bIsDataFilterActive = false;

            syncRealParametersFromEventLoggingData();

            m_bIsDataFilterActive = isDataFilterActive;

            setArbitraryMessage(EventLoggingStatusBarArbitraryMessages.WriteToFile);

            // Finally, flag the SIF as unmodified.
            isModified = false;
        }

        private static int compareCommunicationItemsDownward(KeyValuePair<int, TEventLoggingCommunicationItem> a, KeyValuePair<int, TEventLoggingCommunicationItem> b)
        {
            return b.Key.CompareTo(a.Key);
        }

        /// <summary>
        /// Creates the value for a event logging table item based on the given parameters.
        /// </summary>
        /// <param name="a_parameter">Parameter to output.</param>
        /// <param name="a_strEventLoggingFieldName">Name of the toggle field.</param>
        public string translateEventLoggingItem(IBaseParameter a_parameter, string a_strEventLoggingFieldName)
        {
            int index = eventLoggingConfiguration.getFieldIndex(a_strEventLoggingFieldName);
            if (index > -1)
            {
                switch (eventLoggingConfiguration.eventLoggingFields[index].dataTypeClass)
                {
                    case CEventLoggingField.DataTypeClass.DeltaTime:
                        // A DeltaTime field stores a timestamp, which is shown as its age relative
                        // to the device time read most recently.
                        return (string)a_parameter.getProcessedFromRaw((m_nDeviceTime - a_parameter.intValue).ToString());

                    case CEventLoggingField.DataTypeClass.Processed:
                        return a_parameter.getProcessed();

                    case CEventLoggingField.DataTypeClass.ProcessedWithUnit:
                        return a_parameter.getProcessed() + " " + a_parameter.unit;

                    default:
                        // A data type class with no case here throws NotImplementedException.
                        throw new NotImplementedException();
                }
            }
            else // Item is not present in logging entry.
            {
                // A field name that is not in the configuration yields an empty cell.
                return string.Empty;
            }
        }

        private CTurboDataTable createTurboDataTable()
        {
            CTurboDataTable dataTable = new CTurboDataTable(m_eventLoggingConfiguration.sifName);
            dataTable.addColumn("ID");

            foreach (var eventLoggingField in m_eventLoggingConfiguration.eventLoggingFields)
            {
                dataTable.addColumn(eventLoggingField.name);
            }

            var itemsList = createEventLoggingItemsList();
            int id = 0;
            foreach (var listRow in itemsList)
            {
                string[] items = new string[listRow.Length + 1];
                items[0] = id.ToString();
                for (int j = 0; j < m_eventLoggingConfiguration.eventLoggingFields.Count; j++)
                {
                    string eventLoggingFieldName = m_eventLoggingConfiguration.eventLoggingFields[j].name;
                    items[j + 1] = translateEventLoggingItem(listRow[j], eventLoggingFieldName);
                }
                dataTable.addRow(items);
                id++;
            }

            return dataTable;
        }

        private int? getTotalCounter()
        {
            int nTotalCounter;

            // A failed read and a negative counter yield null, which the caller treats as a read
            // error. A counter of 0 is an empty log.
            if (int.TryParse(readItem(m_eventLoggingConfiguration.totalCounterObjectID).data, out nTotalCounter) && nTotalCounter >= 0)
                return nTotalCounter;

            return null;
        }

        internal int getTotalIndex(int nTotalCounter)
        {
            // This maps the 1-based running counter onto a ring slot. Example: with 50 slots,
            // counter 1 maps to slot 0 and counter 51 maps back to slot 0.
            return (nTotalCounter - 1) % eventLoggingConfiguration.parameterCount;
        }

        private int? getFilteredIndex(int nTotalCounter)
        {
            // Without a comparer counter object the method returns null, and the previous count of
            // entries to show is kept.
            if (!string.IsNullOrEmpty(m_eventLoggingConfiguration.comparerCounterObjectID))
            {
                int nComparerValue;
                int.TryParse(readItem(m_eventLoggingConfiguration.comparerCounterObjectID).data, out nComparerValue);
                if (nComparerValue > 0)
                {
                    // If the comparer counter lags the total by at least one full ring, every slot
                    // holds an entry newer than the comparer, so the whole ring is shown.
                    if (nTotalCounter >= nComparerValue + m_eventLoggingConfiguration.parameterCount)
                    {
                        return m_eventLoggingConfiguration.parameterCount;
                    }
                    else
                    {
                        // objects which are of later position than the comparer counter, e.g. that reference an alarm number higher than the comparer counter
                        if (nTotalCounter % eventLoggingConfiguration.parameterCount >= nComparerValue % m_eventLoggingConfiguration.parameterCount)
                        {
                            // This is the number of entries logged since the comparer counter,
                            // measured as the distance in slots on the ring. Example: 50 slots,
                            // total 57 and comparer 52 gives 7 - 2 = 5.
                            return (nTotalCounter % eventLoggingConfiguration.parameterCount) - (nComparerValue % m_eventLoggingConfiguration.parameterCount);
                        }
                        else
                        {
                            // objects which are of earlier position than the comparer counter, e.g. a referenced an alarm number lower than the comparer counter (module wrapping handling)
                            return m_eventLoggingConfiguration.parameterCount + (nTotalCounter % eventLoggingConfiguration.parameterCount) - (nComparerValue % m_eventLoggingConfiguration.parameterCount);
                        }
                    }
                }
            }

            return null;
        }

        internal List<TEventLoggingCommunicationItem> getCommunicationItems(List<CEventLoggingField> a_eventLoggingFields, int a_totalCounter, int a_lastTotalCounter)
        {
            List<TEventLoggingCommunicationItem> result = new List<TEventLoggingCommunicationItem>();

            //Base values for iteration
            int nLastTotalIndex = getTotalIndex(a_lastTotalCounter);
            // A last counter of 0 gives (0-1) % n = -1, because C# remainder keeps the sign. That
            // value is clamped to slot 0.
            if (nLastTotalIndex < 0)
            {
                nLastTotalIndex = 0;
            }
            int nTotalIndex = getTotalIndex(a_totalCounter);

            // We have to store the total index for later.
            m_nTotalIndex = nTotalIndex;

            // Only entries added since a_lastTotalCounter are requested, capped at the ring size.
            // If there are none, the method returns an empty list.
            int nElementsToShow = a_totalCounter - a_lastTotalCounter;// shows all new elements
            if (nElementsToShow > 0)
            {
                if (nElementsToShow > m_eventLoggingConfiguration.parameterCount)
                {
                    nElementsToShow = m_eventLoggingConfiguration.parameterCount;
                }

                // Lists for forward and backwards readout.
                List<KeyValuePair<int, TEventLoggingCommunicationItem>> listTypIncreasingIndices = new List<KeyValuePair<int, TEventLoggingCommunicationItem>>();
                List<KeyValuePair<int, TEventLoggingCommunicationItem>> listTypDecreasingIndices = new List<KeyValuePair<int, TEventLoggingCommunicationItem>>();

                foreach (var field in a_eventLoggingFields)
                {
                    // Perhaps there already is the event logging field in one of the lists.
                    // Type 8 for example is present for data entries of both types.
                    if (!listTypIncreasingIndices.Any(item => item.Value.id == field.startReadID) &&
                      !listTypDecreasingIndices.Any(item => item.Value.id == field.startReadID))
                    {

                        // The chunk size in entries is the byte limit divided by the size of the
                        // field's type. Example: a limit of 8 bytes and a 4-byte type gives 2
                        // entries per read. If the result is 0, a single entry does not fit, and
                        // the method returns null instead of a list.
                        int nMaxReadSize = m_nMaxBytesPerReadCommand / CEventLoggingDataExtractor.getSize(field.type);
                        if (nMaxReadSize == 0)
                        {
                            return null;
                        }
                        // here we begin to evaluate the communication items
                        // (basically the coding with the ReadRequest)

                        // here we type 1, with typically ascending indices
                        // [base, base+totalIndex] CAREFUL: AUTO_RESET does NOT guarantee
                        // recent entries to be the highest indices!
                        // This case is for hopefully usual case when we have more entries
                        // in the log than parameters/entries to display
                        int nReadFirstIndex = field.startReadID;
                        int nReadLastIndex;
                        int nEndIndexType1 = field.startReadID + nTotalIndex;
                        int nStartIndexType1;
                        do
                        {
                            nReadFirstIndex = nEndIndexType1 - nMaxReadSize + 1;
                            // Type 1 covers the slots from the newest entry downward: the last
                            // chunk ends at startReadID + totalIndex and each chunk spans at most
                            // nMaxReadSize slots. Example: startReadID 100, totalIndex 9,
                            // nMaxReadSize 4 gives the ranges [106,109], [102,105] and [100,101].
                            nStartIndexType1 = field.startReadID + nLastTotalIndex;
                            if (nReadFirstIndex < nStartIndexType1)
                            {
                                nReadFirstIndex = nStartIndexType1;
                            }
                            // nReadLastIndex is the lowest slot still needed to show
                            // nElementsToShow entries without wrapping. The first index is raised
                            // to it so that no chunk reads entries older than the ones requested.
                            nReadLastIndex = field.startReadID + nTotalIndex - nElementsToShow + 1;
                            if (nReadFirstIndex < nReadLastIndex)
                            {
                                nReadFirstIndex = nReadLastIndex;
                            }
                            // Type 1 never reads below the field's base ID. Older entries that
                            // wrapped around to the end of the ring are left to the type 2 loop.
                            if (nReadFirstIndex < field.startReadID)
                            {
                                nReadFirstIndex = field.startReadID;
                            }

                            string readString = string.Format("$[Write:EventLoggingObjectID={0}]$$[Write:EventLoggingFirstIndex={1}]$$[Write:EventLoggingLastIndex={2}]$EventLoggingReadValues",
                              m_eventLoggingConfiguration.objectID,
                              nReadFirstIndex,
                              nEndIndexType1);

                            listTypIncreasingIndices.Add(new KeyValuePair<int, TEventLoggingCommunicationItem>(nEndIndexType1 - field.startReadID, new TEventLoggingCommunicationItem(field, readString, nReadFirstIndex - field.startReadID, nEndIndexType1 - field.startReadID)));
                            nEndIndexType1 = nReadFirstIndex - 1;
                        } while (nReadFirstIndex != field.startReadID &&
                                nReadFirstIndex != nStartIndexType1 &&
                                nReadFirstIndex != nReadLastIndex);

                        // here we type 2, with typically descending indices
                        // when case type 1 was reach it's end and we still have to show more/other
                        // entries, we read [base+totalIndex+1, base+(MAX-nElementsToShow)]
                        // CAREFUL: AUTO_RESET does NOT guarantee recent entries to be the highest indices
                        // This case is almost improbable
                        int nIndicesType2ToRead = nElementsToShow - (nTotalIndex % eventLoggingConfiguration.parameterCount + 1);
                        if (nIndicesType2ToRead > 0)
                        {
                            // Type 2 reads downward from the last slot of the ring. It never goes
                            // below nReadLastIndex, which is the oldest needed slot, or below
                            // totalIndex + 1, which type 1 already covered.
                            int nEndIndexType2 = field.startReadID + m_eventLoggingConfiguration.parameterCount - 1;
                            int nReadLimitTyp2 = field.startReadID + nTotalIndex + 1;
                            do
                            {
                                nReadFirstIndex = nEndIndexType2 - nMaxReadSize + 1;
                                nReadLastIndex = field.startReadID + m_eventLoggingConfiguration.parameterCount - nIndicesType2ToRead;
                                if (nReadFirstIndex < nReadLastIndex)
                                {
                                    nReadFirstIndex = nReadLastIndex;
                                }
                                if (nReadFirstIndex < nReadLimitTyp2)
                                {
                                    nReadFirstIndex = nReadLimitTyp2;
                                }

                                string readString = string.Format("$[Write:EventLoggingObjectID={0}]$$[Write:EventLoggingFirstIndex={1}]$$[Write:EventLoggingLastIndex={2}]$EventLoggingReadValues",
                                  m_eventLoggingConfiguration.objectID,
                                  nReadFirstIndex,
                                  nEndIndexType2);

                                listTypDecreasingIndices.Add(new KeyValuePair<int, TEventLoggingCommunicationItem>((nEndIndexType2 - field.startReadID), new TEventLoggingCommunicationItem(field, readString, nReadFirstIndex - field.startReadID, nEndIndexType2 - field.startReadID)));
                                nEndIndexType2 = nReadFirstIndex - 1;
                            } while (nReadFirstIndex != nReadLimitTyp2 &&
                                    nReadFirstIndex != nReadLastIndex);
                        }
                    }
                }

                // Now we sort our communication items and append them to the result.
                listTypIncreasingIndices.Sort(compareCommunicationItemsDownward);
                foreach (var item in listTypIncreasingIndices)
                {
                    result.Add(item.Value);
                }

                listTypDecreasingIndices.Sort(compareCommunicationItemsDownward);
                foreach (var item in listTypDecreasingIndices)
                {
                    result.Add(item.Value);
                }
            }

            return result;
        }

        private bool readCounterAndCheckIsDataConsistent()
        {
            int nNewTotalIndex;
            // here we check the return value of read operation
            CReadWriteParameter readWriteParameter = readItem(m_eventLoggingConfiguration.totalCounterObjectID);
            if ((!readWriteParameter.error.hasError))
            {   // check if new calculated new toal index corresponds to the old one
                // The data counts as consistent only if the device's newest slot did not move
                // during the read-out and something was read. Otherwise onRead loops again.
                nNewTotalIndex = ((int.Parse(readWriteParameter.data) - 1) % eventLoggingConfiguration.parameterCount);
                if (m_nTotalIndex == nNewTotalIndex && !m_eventLoggingData.isEventLoggingDataEmpty)
                {
                    m_bReadingAbortion = false;
                    return true;
                }
            }

            // An abortion is recorded only when the counter read returned no data and the error is
            // COMMUNICATION_ABORTED. This flag stops the retry loop in onRead.
            if (string.IsNullOrEmpty(readWriteParameter.data) && readWriteParameter.error.errorEnum == RWParameterErrorEnum.COMMUNICATION_ABORTED)
                m_bReadingAbortion = true;
            else
                m_bReadingAbortion = false;

            return false;
        }

        private TParameterErrorInfo readEventLoggingData(progressDelegate a_ProgressDelegate)
        {
            a_ProgressDelegate(0, TParameterErrorInfo.NO_ERROR, CStaticLanguage.rm.getString("strReadingSIF", language).Replace("$SIF_NAME$", Name));

            bool isOnlineModeActiveValue = isOnlineModeActive;
            if (gui != null)
                m_nActualReadItemCount = gui.itemsCountSelection;

            // Read total counter
            int? nTotalCounter = getTotalCounter();
            if (!nTotalCounter.HasValue)
            {
                setArbitraryMessage(EventLoggingStatusBarArbitraryMessages.ReadingError);
                return new TParameterErrorInfo
                {
                    errorEnum = RWParameterErrorEnum.COMMUNICATION_ERROR,
                    errorText = "Could not read total index parameter."
                };
            }
            int nActualTotalIndex = getTotalIndex(nTotalCounter.Value);
            // Entries between the old and the new newest slot are dropped before the read, because
            // those slots may have been overwritten on the ring.
            m_eventLoggingData.deleteEventLoggingData(m_nTotalIndex + 1, nActualTotalIndex);
            m_nTotalIndex = nActualTotalIndex;

            // Read comparer counter
            int? nFilteredIndex = getFilteredIndex(nTotalCounter.Value);
            if (nFilteredIndex.HasValue)
            {
                m_nElemementsToShowAfterReset = nFilteredIndex.Value;
            }

            // The read always starts from counter 0, so the whole ring up to the current total is
            // requested, capped at parameterCount entries.
            var communicationItems = new List<TEventLoggingCommunicationItem>(getCommunicationItems(m_eventLoggingConfiguration.eventLoggingFields, nTotalCounter.Value, 0) ?? Enumerable.Empty<TEventLoggingCommunicationItem>());
            // No communication items means the counter yielded no entries, or
            // getCommunicationItems returned null because of a chunk size of 0. Either way the
            // data is treated as consistent and empty.
            if (communicationItems.Count == 0)
            {
                bDataConsistence = true;
                setProgressBarVisibility(false);
                setArbitraryMessage(EventLoggingStatusBarArbitraryMessages.NoMessages);
                return TParameterErrorInfo.NO_ERROR;
            }
            else
            {
                if (isOnlineModeActiveValue)
                {
                    // At the moment, no check seems to be needed for communication items.
                    bDataConsistence = false;
                    setProgressBarError(false);
                    setReadingProgress(0);
                    setProgressBarVisibility(true);
                }
            }

            int nProgress = 0;
            Dictionary<string, string> sentValues = new Dictionary<string, string>();

            foreach (var communicationItem in communicationItems)
            {
                // Terminate when the mode is changed
                if (isOnlineModeActiveValue != isOnlineModeActive)
                {
                    return TParameterErrorInfo.NO_ERROR;
                }

                int index = communicationItems.IndexOf(communicationItem);

                string data;
                // Identical read strings are sent only once, and a repeated item reuses the cached
                // response.
                if (!sentValues.ContainsKey(communicationItem.readString))
                {
                    var rwParameter = readItem(communicationItem.readString);
                    var errorEnum = rwParameter.error;

                    if (errorEnum.hasError)
                    {
                        setArbitraryMessage(EventLoggingStatusBarArbitraryMessages.ReadingError);
                        return rwParameter.error;
                    }

                    data = rwParameter.data;

                    sentValues.Add(communicationItem.readString, data);
                }
                else
                {
                    data = sentValues[communicationItem.readString];
                }

                bool guiIsVisible = false;
                if (gui != null)
                    guiIsVisible = gui.isVisible;

                // When gui is gonna hide meanwhile, anulate gui.
                if ((!guiIsVisible && isOnlineModeActive) || isCommunicationAborted)
                {
                    setArbitraryMessage(EventLoggingStatusBarArbitraryMessages.ReadingAbort);
                    return TParameterErrorInfo.NO_ERROR;
                }

                // Modified=true because EventLoggingData is online and needs to refresh contaminated parameters
                try
                {
                    isModified = true;
                    m_eventLoggingData.processAndSetData(communicationItem, data, false);
                }
                catch (Exception ex)
                {
                    setArbitraryMessage(EventLoggingStatusBarArbitraryMessages.DataError);
                    return new TParameterErrorInfo()
                    {
                        errorEnum = RWParameterErrorEnum.COMMUNICATION_ERROR,
                        errorText = ex.Message
                    };
                }

                // The progress fraction is scaled to the item count for the delegate. Example: 2
                // of 4 items done with 500 read items reports 250.
                float fProgress = (float)(index + 1) / communicationItems.Count;
                nProgress = (int)(fProgress * getReadItemCount());

                setReadingProgress(fProgress);
                a_ProgressDelegate(nProgress, TParameterErrorInfo.NO_ERROR, CStaticLanguage.rm.getString("strReadingSIF", language).Replace("$SIF_NAME$", Name));
            }

            // We finally trigger the notification of the changed event logging data.
            m_eventLoggingData.onDataChanged();

            //guiUpdate
            gui?.updateData();

            return TParameterErrorInfo.NO_ERROR;
        }

        private void setReadingProgress(float a_progress)
        {
            Action task = () =>
            {
                string strValue = ((int)(a_progress * 100)).ToString();
                m_mainViewModel.statusBarViewModel.progressBarValue = int.Parse(strValue);
            };

            applicationRemoteControl.invokeObject.beginInvoke(task);
        }

        private void setProgressBarError(bool a_bError)
        {
            Action task = () =>
            {
                m_mainViewModel.statusBarViewModel.progressBarError = a_bError;
            };

            applicationRemoteControl.invokeObject.beginInvoke(task);
        }

        private void setProgressBarVisibility(bool a_bIsVisible)
        {
            Action task = () =>
            {
                m_mainViewModel.isReading = a_bIsVisible;
            };

            applicationRemoteControl.invokeObject.beginInvoke(task);
        }

        internal void setArbitraryMessage(EventLoggingStatusBarArbitraryMessages a_message)
        {
            Action task = () =>
            {
                m_mainViewModel.statusBarViewModel.arbitraryEnum = a_message;
            };

            applicationRemoteControl.invokeObject.beginInvoke(task);
        }

        /// <summary>
        /// This method should only be called manually from EventLoggingOnlineThread.
        /// Deletes the whole configuration and guiUpdate.
        /// </summary>
        public void resetEventLoggingDataReadOut()
        {
            m_eventLoggingData.clearEventLoggingData();

            gui?.clearData();

            // base index means nothing has been read out yet.
            m_nTotalIndex = -1;
        }

        private void syncRealParametersFromEventLoggingData()
        {
            Action task = () =>
            {
                if (m_bSuspendSyncFromEventLoggingData)
                {
                    return;
                }

                // With the filter active, only the entries since the last reset become parameters.
                // Without it, the whole ring does.
                var newRows = m_eventLoggingData.createCompleteEventLoggingItemsList(
                    m_nTotalIndex,
                    m_bIsDataFilterActive ?
                    m_nElemementsToShowAfterReset                                    // We need to honor the filter when converting the content to CParameters (same as with translation).
                    : m_eventLoggingConfiguration.parameterCount);  // But only when doing this for display purposes.
                var parameterList = createParameterList();

                // Set modified values
                for (int i = 0; i < newRows.Count; i++)
                {
                    for (int j = 0; j < m_eventLoggingConfiguration.eventLoggingFields.Count; j++)
                    {
                        parameterList[i][j].intValue = newRows[i][j];
                        parameterList[i][j].parameterSource = TParameterDataSource.REMOTE_N_CONSISTENT;
                    }
                }

                // Set back unmodified rows
                for (int i = newRows.Count; i < m_eventLoggingConfiguration.parameterCount; i++)
                {
                    for (int j = 0; j < m_eventLoggingConfiguration.eventLoggingFields.Count; j++)
                    {
                        parameterList[i][j].Value = parameterList[i][j].defaultValue;
                        parameterList[i][j].parameterSource = new TParameterDataSource(); // 0
                        parameterList[i][j].modifiedFlag = false;
                    }
                }
            };

            applicationRemoteControl.invokeObject.invoke(task);
        }

        private void syncEventLoggingDataFromRealParameters()
        {
            // This suspension keeps the dataChangedEvent raised while the ring is rebuilt from
            // writing half-built data back into the parameters.
            m_bSuspendSyncFromEventLoggingData = true;

            m_eventLoggingData.clearEventLoggingData();

            var parameterList = createParameterList();

            // We clear the event logging data and fill it with opposing stride.
            m_nTotalIndex = -1;
            // First, we need to find out what will be the new totalindex.
            for (int i = 0; i < m_eventLoggingConfiguration.parameterCount; i++)
            {
                // A row counts as filled only if all of its parameters have source bit 2 set.
                // Filled rows are taken in order from row 0 and stop at the first gap.
                if (!parameterList[i].All(p => ((int)p.parameterSource & 2) == 2))
                    break;
                m_nTotalIndex = i;
            }
            // ...then we can add the log entries in opposing order.
            for (int i = 0; i <= m_nTotalIndex; i++)
            {
                // Table row 0 holds the newest entry, so rows are added to the ring in reverse
                // order, with row i going to slot totalIndex - i.
                m_eventLoggingData.addLogEntry(m_nTotalIndex - i, parameterList[i].Select(p => p.intValue).ToArray());
            }

            m_bSuspendSyncFromEventLoggingData = false;
        }

        /// <summary>
        /// Constructs a list of parameters based on the current configuration and
        /// the current parameter denominator.
        /// </summary>
        /// <returns>List of table rows containing a list of filtered v
        ///          alues from the whole variable table.</returns>
        public IList<IBaseParameter[]> createEventLoggingItemsList()
        {
            // Only rows whose first parameter has source bit 2 set are exported or displayed.
            return createParameterList().Where(e => ((int)e[0].parameterSource & 2) == 2).ToList();
        }

        private IList<IBaseParameter[]> createParameterList()
        {
            List<IBaseParameter[]> result = new List<IBaseParameter[]>(m_eventLoggingConfiguration.parameterCount);

            for (int i = 0; i < m_eventLoggingConfiguration.parameterCount; i++)
            {
                result.Add(new IBaseParameter[m_eventLoggingConfiguration.eventLoggingFields.Count]);
                for (int j = 0; j < m_eventLoggingConfiguration.eventLoggingFields.Count; j++)
                {
                    // A parameter key packs the object ID into the upper 16 bits and startReadID +
                    // row into the lower bits. Example: object 3, start 10, row 2 gives 0x3000C.
                    result[i][j] = applicationInfo.getDatabase().currentParameterTable.parameters[m_eventLoggingConfiguration.objectID << 16 | (m_eventLoggingConfiguration.eventLoggingFields[j].startReadID + i)];
                }
            }

            return result;
        }

        /// <summary>
        /// Accesses the event logging configuration.
        /// </summary>
        public CEventLoggingConfiguration eventLoggingConfiguration
        {
            get
            {
                return m_eventLoggingConfiguration;
            }
        }

        /// <summary>
        /// Accesses the integrated event logging data.
        /// </summary>
        internal CEventLoggingData eventLoggingData
        {
            get
            {
                return m_eventLoggingData;
            }
        }

        #endregion IRemoteControl Members
    }
}
