/*
 * Plots one or more XY line graphs from values read directly out of device memory as hex text, and
 * keeps them in step with file storage, export and parameter-table arrays. Creation parses a flat
 * configuration list into an X axis, shared Y axes, grids and per-graph read descriptions. onRead
 * or the online thread then fetches data as chunked read requests built by createReadGroup, joins
 * their hex data and hands it to setNewData. updateData decodes that string graph by graph, X
 * values before Y values, in the same order the read group was built. A remote command shares
 * completed reads between instances so that one device read can feed several of them, and
 * m_readState controls when such shared data is accepted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using System.Globalization;

using IXRIRIO.PureBaseTools;
using IXRIRIO.IGfAllBase;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TroFileManager;

namespace IXRIRIO.StandardTrovisCommonSIF
{
    /// <summary>Read a line from memory</summary>
    public class CLineXYSelfReadSIF : CBaseSIFDataCore, IParentSifForOnlineThread, ILineXYSIF_DataCore, IIGf_DataCoreBase
    {
        /// <summary>
        /// Table name used both for export and for the .TRO file table, so readFromFile only finds
        /// tables written under the same name.
        /// </summary>
        private string m_strExportName = "";
        public CPointLineGraphInfo[] graphInfos { get; private set; } = new CPointLineGraphInfo[0];
        /// <summary>
        /// Background reader used in online mode; null whenever online mode is off or the GUI is
        /// hidden, which verifyOnlineMode relies on to start or stop it only once.
        /// </summary>
        private CLineSelfReadOnlineThread m_OnlineThread;

        //axe specifics
        private string m_strFixedXFormatString;
        /// <summary>
        /// Shared by every graph; when several Y axes are configured, the format of the last one
        /// parsed is the one kept.
        /// </summary>
        private string m_strFixedYFormatString;
        /// <summary>
        /// Shared Y axes; graphs, grids and shade marks pick one of them by an index taken from the
        /// configuration, so an out-of-range index throws.
        /// </summary>
        public CPureAxeCore[] yAxesPureCores { get; private set; } = new CPureAxeCore[0];
        /// <summary>
        /// Set when the X range entry ends in ',auto'; after new data arrives or a file is loaded,
        /// the GUI is then asked to zoom the X axis to its content.
        /// </summary>
        bool m_bAutoZoomXAxe;

        //Others
        private string m_strRawData = "";
        private IApplicationControlManagerBase m_appRemote;
        /// <summary>
        /// Handshake for sharing reads: getReadItemCount sets ReadItemCountRequested,
        /// parameterReadedCommandHandler moves to NewDataSetFromOtherSIF when another instance
        /// broadcasts its data, and onRead consumes that state and resets it to Nothing.
        /// </summary>
        private enum ReadState { Nothing, ReadItemCountRequested, NewDataSetFromOtherSIF };
        private ReadState m_readState = ReadState.Nothing;
        /// <summary>
        /// Last parameter set broadcast by another instance; setDataFromOtherSIF looks up this
        /// instance's read ids in it.
        /// </summary>
        private IEnumerable<CReadWriteParameter> m_RWParametersFromOtherSIF;


        /// <summary>The GUI</summary>
        public IIGf_GUI_SIFBase gui { get { return (IIGf_GUI_SIFBase)SIFGui; } }
        private ILineXYSIF_GUI lineGUI { get { return (ILineXYSIF_GUI)SIFGui; } }

        /// <summary>
        /// Single X axis bound to every graph, grid and shade mark.
        /// </summary>
        public CPureAxeCore xAxePureCore { get; private set; }

        public CGridInfo[] gridInfos { get; private set; } = new CGridInfo[0];
        public CShadeMarkInfo[] shadeMarkInfos { get; private set; } = new CShadeMarkInfo[0];
        /// <summary>
        /// Copy of the ten-entries-per-mark shade configuration last applied, compared by
        /// updateShadeMarks to skip rebuilding unchanged marks.
        /// </summary>
        private List<string> m_lastShadeParams = new List<string>();


        #region general interface properties

        public string title { get; private set; }
        public bool isValueTableVisible { get; private set; }
        public string comment { get; private set; }
        public bool isLegendVisible { get; private set; }
        public bool isEditGraphPropertiesPossible { get; private set; }
        #endregion

        /// <summary>
        /// Consumes the configuration list strictly in order through nPos: export name, title,
        /// value-table flag, X axis, Y axes, comment, legend and edit flags, grids and graphs. Each
        /// helper advances nPos by ref, so adding or removing an entry in any block shifts every
        /// later one. The Y axes must be built before grids and graphs, which index into
        /// yAxesPureCores, and the X axis before reinitialize, which resets it.
        /// </summary>
        protected override void onCreateDataCore(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            int nPos = 0;

            //SIF Static Params
            setLanguage(a_applicationInfo.language);
            m_strExportName = a_params[nPos].Value;
            nPos++;
            title = a_params[nPos].Value;
            nPos++;
            isValueTableVisible = a_params[nPos].intValue != 0;
            nPos++;

            //X-Axe creation
            createXAxe(a_params, ref nPos);

            //Create once, they are passed to all the graphs
            createYAxes(a_params, ref nPos);


            //More static params
            comment = a_params[nPos].Value;
            nPos++;
            isLegendVisible = a_params[nPos].intValue != 0;
            nPos++;
            isEditGraphPropertiesPossible = a_params[nPos].intValue != 0;
            nPos++;

            createGridInfos(a_params, ref nPos);
            createGraphInfos(a_params, ref nPos);

            //Configuration
            reinitialize();

            //Remote control commands
            m_appRemote = (IApplicationControlManagerBase)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            // Every instance registers the same command name; onRead and onlineParameterReaded
            // execute it so other instances can reuse a completed read through
            // parameterReadedCommandHandler.
            m_appRemote.registerCommand("CLineXYSelfReadSIF.parameterReaded", new Action<IEnumerable<CReadWriteParameter>>(parameterReadedCommandHandler));
        }
        /// <summary>
        /// Reads eight entries: name, unit, absolute minimum, absolute range, default minimum,
        /// default range, minimum range and the X format string.
        /// </summary>
        private void createXAxe(IList<ITreeItem> a_params, ref int a_nPos)
        {
            m_strFixedXFormatString = a_params[a_nPos + 7].Value;
            // The format at offset 7 is read before the others because the value 'time' selects a
            // time axis; it is then replaced by the number format '0.0'.
            if (m_strFixedXFormatString == "time")
            {
                xAxePureCore = new CPureTimeAxeCore();
                m_strFixedXFormatString = "0.0";
            }
            else
                xAxePureCore = new CPureAxeCore();
            xAxePureCore.axeName = a_params[a_nPos].Value;
            a_nPos++;
            xAxePureCore.axeUnit = a_params[a_nPos].Value;
            a_nPos++;
            xAxePureCore.absoluteMin = a_params[a_nPos].doubleValue;
            a_nPos++;
            xAxePureCore.absoluteRange = a_params[a_nPos].doubleValue;
            a_nPos++;
            xAxePureCore.defaultMin = a_params[a_nPos].doubleValue;
            a_nPos++;

            double fRange = 1.0;
            // The range entry may carry an ',auto' suffix: ' 10 , Auto' becomes '10,auto', the
            // prefix '10' gives a default range of 10 and auto zoom is switched on. Without the
            // suffix the entry is read as a plain number.
            string strAuto = a_params[a_nPos].Value.ToLowerInvariant().Trim().Replace(" ", "");
            if (strAuto.EndsWith(",auto"))
            {
                CMathHelper.tryParseDouble(strAuto.Substring(0, strAuto.IndexOf(",auto")), out fRange);
                m_bAutoZoomXAxe = true;
            }
            else
            {
                fRange = a_params[a_nPos].doubleValue;
                m_bAutoZoomXAxe = false;
            }
            a_nPos++;
            xAxePureCore.defaultRange = fRange;
            xAxePureCore.currentMin = xAxePureCore.defaultMin;
            xAxePureCore.currentRange = xAxePureCore.defaultRange;
            xAxePureCore.minimumRange = a_params[a_nPos].doubleValue;
            a_nPos++;
            // Skips the format string entry that was already read at offset 7.
            a_nPos++;
        }
        /// <summary>
        /// Reads a count and then eight entries per axis: name, unit, absolute minimum, absolute
        /// range, start minimum (used as both current and default), start range (likewise), minimum
        /// range and Y format string. With a count of 2 the block spans 1 + 16 entries.
        /// </summary>
        private void createYAxes(IList<ITreeItem> a_params, ref int a_nPos)
        {
            int nRangeCount = a_params[a_nPos].intValue;
            a_nPos++;
            yAxesPureCores = new CPureAxeCore[nRangeCount];
            for (int i = 0; i < nRangeCount; i++)
            {
                yAxesPureCores[i] = new CPureAxeCore()
                {
                    axeName = a_params[a_nPos].Value,
                    axeUnit = a_params[a_nPos + 1].Value,
                    absoluteMin = a_params[a_nPos + 2].doubleValue,
                    absoluteRange = a_params[a_nPos + 3].doubleValue,
                    currentMin = a_params[a_nPos + 4].doubleValue,
                    defaultMin = a_params[a_nPos + 4].doubleValue,
                    currentRange = a_params[a_nPos + 5].doubleValue,
                    defaultRange = a_params[a_nPos + 5].doubleValue,
                    minimumRange = a_params[a_nPos + 6].doubleValue,
                    inverseScreenDirection = true
                };

                m_strFixedYFormatString = a_params[a_nPos + 7].Value;
                a_nPos += 8;
            }
        }
        /// <summary>
        /// Reads a count and then two entries per grid: its color and the index of the Y axis it
        /// belongs to.
        /// </summary>
        private void createGridInfos(IList<ITreeItem> a_params, ref int a_nPos)
        {
            gridInfos = new CGridInfo[a_params[a_nPos].intValue];
            a_nPos++;
            for (int i = 0; i < gridInfos.Length; i++)
            {
                gridInfos[i] = new CGridInfo();
                gridInfos[i].gridMetaData.color = a_params[a_nPos].Value;
                a_nPos++;
                gridInfos[i].axeBound.xAxeCore = xAxePureCore;
                gridInfos[i].axeBound.yAxeCore = yAxesPureCores[a_params[a_nPos].intValue];
                a_nPos++;
            }
        }
        /// <summary>
        /// Reads a count and then a variable-length block per graph: name with ¶ turned into
        /// spaces, short name, Y axis index, color, dash style, point style, point count and X
        /// values type. A CONST X type adds offset and increment; any other type adds the X
        /// parameter ID, three communication IDs, the X data type and a factor or array entry. Y
        /// always adds the same five entries plus a factor or array entry.
        /// </summary>
        private void createGraphInfos(IList<ITreeItem> a_params, ref int a_nPos)
        {
            graphInfos = new CPointLineGraphInfo[a_params[a_nPos].intValue];
            a_nPos++;
            for (int i = 0; i < graphInfos.Length; i++)
            {
                graphInfos[i] = new CPointLineGraphInfo();
                graphInfos[i].graphMetaData.fixedXFormatString = m_strFixedXFormatString;
                graphInfos[i].graphMetaData.fixedYFormatString = m_strFixedYFormatString;
                graphInfos[i].graphMetaData.graphName = a_params[a_nPos].Value.Replace('¶', ' ');
                a_nPos++;
                graphInfos[i].graphMetaData.graphShortName = a_params[a_nPos].Value;
                a_nPos++;
                graphInfos[i].axeBound.yAxeCore = yAxesPureCores[a_params[a_nPos].intValue];
                a_nPos++;
                graphInfos[i].axeBound.xAxeCore = xAxePureCore;
                graphInfos[i].graphMetaData.color = a_params[a_nPos].Value;
                a_nPos++;
                graphInfos[i].pointLineGraphMetaData.drawPointColor = graphInfos[i].graphMetaData.color;

                string strDashStyle = a_params[a_nPos].Value;
                a_nPos++;
                // A dash style such as '2:Name' is split at the colon: the part after it is parsed
                // as the line connect style name and the number before it as the dash style.
                if (strDashStyle.Contains(":"))
                {
                    graphInfos[i].pointLineGraphMetaData.lineConnectStyle = (TLineConnectStyle)Enum.Parse(typeof(TLineConnectStyle), strDashStyle.Substring(strDashStyle.IndexOf(":") + 1));
                    strDashStyle = strDashStyle.Substring(0, strDashStyle.IndexOf(":"));
                }
                graphInfos[i].lineGraphMetaData.dashStyle = (DashStyle)int.Parse(strDashStyle);
                graphInfos[i].pointLineGraphMetaData.drawPointStyle = (TDrawPointStyles)a_params[a_nPos].intValue;
                a_nPos++;
                graphInfos[i].parameterCount = a_params[a_nPos].intValue;
                a_nPos++;
                // BYTE is only a default for CONST X axes, whose values are computed from offset
                // and increment and never decoded from memory.
                graphInfos[i].dataTypeX = CValueTableGraphInfo.DataType.BYTE;

                graphInfos[i].xValuesType = (CValueTableGraphInfo.XValuesType)Enum.Parse(typeof(CValueTableGraphInfo.XValuesType), a_params[a_nPos].Value, true);
                a_nPos++;

                if (graphInfos[i].xValuesType == CValueTableGraphInfo.XValuesType.CONST)
                {
                    graphInfos[i].xValuesOffset = a_params[a_nPos].doubleValue;
                    a_nPos++;
                    graphInfos[i].xValuesInc = a_params[a_nPos].doubleValue;
                    a_nPos++;
                }
                else
                {
                    graphInfos[i].XParameterIDs = new int[] { a_params[a_nPos].intValue };
                    a_nPos++;

                    string strXstart = a_params[a_nPos].Value;
                    a_nPos++;
                    string strXend = a_params[a_nPos].Value;
                    a_nPos++;
                    string strXparameter = a_params[a_nPos].Value;
                    a_nPos++;
                    graphInfos[i].XCommIDs = new string[] { strXstart, strXend, strXparameter };

                    graphInfos[i].dataTypeX = (CValueTableGraphInfo.DataType)Enum.Parse(typeof(CValueTableGraphInfo.DataType), a_params[a_nPos].Value, true);
                    a_nPos++;
                    // An entry starting with '0x' marks a parameter array: its intValue goes into
                    // the upper 16 bits and the X parameter ID into the lower ones, e.g. 2 and 10
                    // give 2 << 16 | 10 = 131082, which later serves as an index into the
                    // parameter table. Any other entry is a factor that multiplies the raw value.
                    if (a_params[a_nPos].Value.StartsWith("0x"))
                    {
                        graphInfos[i].arrayParameterX = a_params[a_nPos + 0].intValue << 16 | graphInfos[i].XParameterIDs[0];
                    }
                    else
                    {
                        graphInfos[i].convertFactorX = a_params[a_nPos].doubleValue;
                    }
                    a_nPos++;
                }
                graphInfos[i].YParameterIDs = new int[] { a_params[a_nPos].intValue };
                a_nPos++;
                string strYstart = a_params[a_nPos].Value;
                a_nPos++;
                string strYend = a_params[a_nPos].Value;
                a_nPos++;
                string strYparameter = a_params[a_nPos].Value;
                a_nPos++;
                graphInfos[i].YCommIDs = new string[] { strYstart, strYend, strYparameter };
                graphInfos[i].dataTypeY = (CValueTableGraphInfo.DataType)Enum.Parse(typeof(CValueTableGraphInfo.DataType), a_params[a_nPos].Value, true);
                a_nPos++;

                // Same encoding as for X: with an array entry the Y values are routed through the
                // parameter table, otherwise the factor scales the raw Y value.
                if (a_params[a_nPos].Value.StartsWith("0x"))
                {
                    graphInfos[i].arrayParameterY = a_params[a_nPos + 0].intValue << 16 | graphInfos[i].YParameterIDs[0];

                }
                else
                {
                    graphInfos[i].convertFactorY = a_params[a_nPos].doubleValue;
                }
                a_nPos++;
                // Start at one value per read; onUpdateToSIF replaces these with the configured
                // per-read limits.
                graphInfos[i].maxParametersPerReadX = 1;
                graphInfos[i].maxParametersPerReadY = 1;
                graphInfos[i].dataCore = new CSimpleDataCore();

            }
        }

        /// <summary>
        /// .Net-SIFs only: Exports all graphs generated using generateExportGraphs() to the table and adds 
        /// it to the data set. Will only be called if CBaseSIFDataCore.m_bExportEnabled is true.
        /// </summary>
        /// <param name="a_dataSet"></param>
        public override void exportToDataSet(CTurboDataSet a_dataSet)
        {
            // Writes all graphs into one table named by the export name, with comma decimal
            // separators, invisible points removed and an X column appended for every graph.
            CTurboDataTable table = new CTurboDataTable(m_strExportName);
            CExportOptions expOptions = new CExportOptions();

            //use german style export
            expOptions.decimalSeparator = TExportDecimalSeparator.COMMA;

            expOptions.hasInvisiblePoints = false;

            expOptions.hasMoreThanOneGraph = true;
            expOptions.hasTimeXAxe = false;
            expOptions.invisiblePoints = TExportInvisiblePoints.REMOVE;

            //always export X-axe
            expOptions.XColumns = TExportXColumns.APPEND_ALWAYS;

            //make the export
            IXRIRIO.IGfAllBase.CExporter exporter = new IXRIRIO.IGfAllBase.CExporter();

            IList<IValueTableGraph> graphList = generateExportGraphs();
            bool bIsEmptyArray;

            exporter.exportXMLOneTableOneXColumn(table, graphList, expOptions, CValueTableHelper.generateRows(graphList, out bIsEmptyArray));

            a_dataSet.addTable(table);
        }

        /// <summary>
        /// Generates graph objects that are can be used for exporting
        /// </summary>
        /// <returns></returns>
        private IList<IValueTableGraph> generateExportGraphs()
        {
            // Wraps each graph's data core, metadata and axis binding in an export graph, one per
            // entry of graphInfos and in the same order.
            List<IValueTableGraph> res = new List<IValueTableGraph>(graphInfos.Length);
            foreach (CPointLineGraphInfo graphInfo in this.graphInfos)
            {
                CExportPointLineGraph expGraph = new CExportPointLineGraph(graphInfo.dataCore, graphInfo.graphMetaData, graphInfo.axeBound);
                res.Add(expGraph);
            }
            return res;
        }

        /// <summary>
        /// Returns the total count of items to be read if onRead() is called e.g. for CValueTableGraphSIF this would be graphInfos.size * 2 because we need xValuesStart and xValuesEnd
        /// </summary>
        /// <returns>total count of items to read</returns>
        public override int getReadItemCount()
        {
            // Marks that a read is about to start, which opens the window in which
            // parameterReadedCommandHandler accepts data broadcast by another instance. The fixed
            // 100 matches the 0 to 100 progress scale that onRead reports.
            m_readState = ReadState.ReadItemCountRequested;
            return 100;
        }
        public override int getWriteItemCount()
        {
            return 0;
        }
        /// <summary>Writing currently not needed</summary>
        /// <param name="a_params">parameter naming table of form (a,v,a,v,...,-1)</param>
        /// <param name="a_applicationInfo">should always be ApplicationRemoteControl</param>
        /// <param name="a_ProgressDelegate">delegate to write out progress value</param>
        protected override TParameterErrorInfo onWrite(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
        {
            return TParameterErrorInfo.NO_ERROR;
        }

        /// <summary>
        /// Reads out data actively
        /// </summary>
        /// <param name="a_ProgressDelegate">is divided by 100
        /// value = number of finished readings
        /// NOTE: 
        ///   THE PROGRESSDELEGATE HAS TO BE CALLED FROM THIS FUNCTION
        /// </param>
        protected override TParameterErrorInfo onRead(IList<ITreeItem> a_dataList, IApplicationInfo a_appInfo, progressDelegate a_ProgressDelegate)
        {
            // The optional data list refreshes per-graph settings in graphInfos order: one point
            // count per graph, followed by offset and increment only for CONST X graphs. Example:
            // a CONST graph followed by a non-CONST graph use entries 0 to 2 and entry 3.
            a_ProgressDelegate(0, TParameterErrorInfo.NO_ERROR, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", title));

            updateMaxTelegramSize();

            //get from the sif params
            if (a_dataList.Count > 0)
            {
                int i = 0;
                foreach (var graphInfo in graphInfos)
                {
                    graphInfo.parameterCount = a_dataList[i].intValue;

                    i++;
                    if (graphInfo.xValuesType == CValueTableGraphInfo.XValuesType.CONST)
                    {
                        graphInfo.xValuesOffset = a_dataList[i].doubleValue;
                        i++;
                        graphInfo.xValuesInc = a_dataList[i].doubleValue;
                        i++;
                    }
                }
            }

            //block other thread so that we don't have data from other sif while we start reading
            //stupid async stuff where reading is started before the waiting was done
            if (m_readState == ReadState.NewDataSetFromOtherSIF)
            {
                // If another instance broadcast its data after getReadItemCount, that data is used
                // instead of a device read; only when some read id is missing from it does the
                // code go on to read the device.
                m_readState = ReadState.Nothing;
                if (setDataFromOtherSIF())
                {
                    a_ProgressDelegate(100, TParameterErrorInfo.NO_ERROR, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", title));
                    return TParameterErrorInfo.NO_ERROR;
                }
            }

            //read the data from the device
            IList<CNotifyReadWriteParameter> rwParameters = createReadGroup();

            int nParameterCount = 0;
            // The event is set once the counter reaches the list size, so the wait below can wake
            // before its full second. A parameter object listed twice gets the handler subscribed
            // twice, so each of its processing events counts for both entries.
            AutoResetEvent completeEvent = new AutoResetEvent(false);
            foreach (var rwP in rwParameters)
            {
                rwP.parameterProcessedEvent += (s, e) =>
                {
                    lock (completeEvent)
                    {
                        nParameterCount++;
                        if (nParameterCount == rwParameters.Count)
                            completeEvent.Set();
                    }
                };
            }
            // With zero points there is nothing to request; the empty string passed to setNewData
            // counts as a cancel and leaves the graphs unchanged.
            if (rwParameters.Count == 0)
            {
                a_ProgressDelegate(100, TParameterErrorInfo.NO_ERROR, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", title));
                setNewData("");
                return TParameterErrorInfo.NO_ERROR;
            }

            string strGuid = Guid.NewGuid().ToString();
            // Distinct sends a shared X chunk only once, although it stays twice in rwParameters,
            // so its data is appended once per graph below.
            clientConnection.readGroupAsync(strGuid, rwParameters.Distinct().Cast<CReadWriteParameter>().ToList());

            byte nProgress = 0;
            RWParameterErrorEnum comError = RWParameterErrorEnum.NO_ERROR;
            // Polls until the group reports 100 percent or a communication error; each pass
            // reports progress together with the current per-parameter error info.
            while (nProgress < 100 && comError == RWParameterErrorEnum.NO_ERROR)
            {
                if (isCommunicationAborted)
                {
                    // The group is cleared before returning CANCELED, as it is after a normal
                    // finish.
                    clientConnection.clearGroup(strGuid);
                    return TParameterErrorInfo.CANCELED;
                }

                completeEvent.WaitOne(1000); //some sleep without eating performance

                clientConnection.getAsyncGroupState(strGuid, out comError, out nProgress);
                a_ProgressDelegate(nProgress, getParametersErrorInfo(rwParameters.Cast<CReadWriteParameter>()), CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", title));
            }
            clientConnection.clearGroup(strGuid);

            // Any parameter error ends the read before data is stored and returns the combined
            // error info.
            if (rwParameters.Any(p => p.error.hasError))
            {
                return getParametersErrorInfo(rwParameters.Cast<CReadWriteParameter>());
            }

            //save raw data
            StringBuilder sb = new StringBuilder();
            // Data is joined in read-group order, including repeated X chunks, which is exactly
            // the layout updateData and checkStringLength expect.
            foreach (var rwP in rwParameters)
            {
                sb.Append(rwP.data);
            }
            setNewData(sb.ToString());


            //send this event to all listeners to update the other graphs
            m_appRemote.executeCommand("CLineXYSelfReadSIF.parameterReaded", rwParameters.Cast<CReadWriteParameter>());

            return TParameterErrorInfo.NO_ERROR;
        }
        /// <summary>
        /// Replaces the per-read byte limit with the communication parameter 'MaxCELReadStructSize'
        /// when it is non-empty; an empty value keeps the previous limit (32 initially), and a
        /// non-numeric one makes int.Parse throw.
        /// </summary>
        private void updateMaxTelegramSize()
        {
            string size = (applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationControlManagerBase).getCommunicationParamameter("MaxCELReadStructSize");
            if (size != "")
                m_nCommunicationMaxReadSize = int.Parse(size);
        }


        /// <summary>Is called whenever a parameter is readed</summary>
        public void parameterReadedCommandHandler(IEnumerable<CReadWriteParameter> a_parameters)
        {
            // In online mode foreign data is applied at once. Otherwise it is only stored while a
            // read of this instance is pending, for onRead to apply; at any other time it is
            // ignored.
            if (this.isOnlineModeActive)
            {
                m_RWParametersFromOtherSIF = a_parameters;
                setDataFromOtherSIF();
                return;
            }
            //do noting if another sif is reading, otherwise we open a race condition
            if (m_readState != ReadState.ReadItemCountRequested)
                return;
            //use the parameters from another SIF to convert our data
            m_RWParametersFromOtherSIF = a_parameters;
            m_readState = ReadState.NewDataSetFromOtherSIF;
        }

        /// <summary>
        /// Returns false if data could not be set
        /// </summary>
        /// <returns></returns>
        private bool setDataFromOtherSIF()
        {
            // Indexes the foreign parameters by id, keeping the first of any duplicates, then
            // rebuilds this instance's read group so the joined order matches a device read. One
            // missing id returns false and leaves the current data unchanged.
            Dictionary<string, CReadWriteParameter> parameterByID = new Dictionary<string, CReadWriteParameter>();
            foreach (CReadWriteParameter rwP in m_RWParametersFromOtherSIF)
            {
                if (!parameterByID.ContainsKey(rwP.id))
                    parameterByID.Add(rwP.id, rwP);
            }
            StringBuilder sb = new StringBuilder();
            foreach (var rwP in this.createReadGroup())
            {

                //a wrong thread was blocked by the event?
                if (!parameterByID.ContainsKey(rwP.id))
                {
                    return false;
                }
                sb.Append(parameterByID[rwP.id].data);
            }
            setNewData(sb.ToString());
            return true;
        }

        /// <summary>
        /// Reads SIF data from a .TRO file.
        /// CBaseSIF::needsFileIO() has to return true so that this function will be called by CBaseSIF::load()
        /// </summary>
        public override void readFromFile(CTroFile a_file)
        {
            // Two sources are possible. Without a table of the export name, points are rebuilt
            // from the parameter table, but only when areAllArrayParameters holds; otherwise the
            // graphs keep what they had. With a table, columns 2i and 2i+1 hold X and Y of graph
            // i, and each point is also written back into the graph's parameter arrays.
            resetAxes();

            CTurboDataTable table = a_file.dataSet.getTable(m_strExportName);
            if (table == null)
            {
                //if there is no data table in the file load points from current parameter table
                if (this.areAllArrayParameters())
                {
                    clearGraphs();

                    foreach (var graph in this.graphInfos)
                    {
                        graph.dataCore.graphPoints.Clear();

                        for (int i = 0; i < graph.parameterCount; i++)
                        {
                            double x;
                            if (graph.xValuesType == CValueTableGraphInfo.XValuesType.CONST)
                            {
                                // Example: offset 0, increment 0.5 and i = 4 give x = 2.0.
                                x = graph.xValuesOffset + i * graph.xValuesInc;
                            }
                            else
                            {
                                // Processed strings may use a comma as decimal separator;
                                // replacing it with a dot lets the invariant-culture parse accept
                                // both forms.
                                x = double.Parse(applicationInfo.getDatabase().currentParameterTable.parameters[graph.arrayParameterX + i].getProcessed().Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture);
                            }
                            double y = double.Parse(applicationInfo.getDatabase().currentParameterTable.parameters[graph.arrayParameterY + i].getProcessed().Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture);
                            TGraphPoint gp = new TGraphPoint() { isVisible = true, x = x, y = y };

                            graph.dataCore.graphPoints.Add(gp);
                        }
                        graph.dataCore.dataUpdated();
                    }
                }
            }
            else
            {
                clearAllData();

                //we have different tables for different graphs
                int i = 0;
                foreach (var graph in this.graphInfos)
                {
                    for (int j = 0; j < table.rowCount; j++)
                    {
                        string x = table.getItem(i * 2 + 0, j);
                        string y = table.getItem(i * 2 + 1, j);
                        // Rows with a null or empty X or Y cell are skipped; writeToFile leaves
                        // cells unset for invisible points and for rows beyond a shorter graph's
                        // length.
                        if (!string.IsNullOrEmpty(x) && !string.IsNullOrEmpty(y))
                        {
                            TGraphPoint gp = new TGraphPoint() { isVisible = true, x = double.Parse(x, CultureInfo.InvariantCulture), y = double.Parse(y, CultureInfo.InvariantCulture) };
                            graph.dataCore.graphPoints.Add(gp);

                            // The parameter index is the point's position among the points kept so
                            // far, not the table row, so skipped rows leave no gaps in the
                            // parameter array.
                            if (graph.arrayParameterX != -1)
                            {
                                applicationInfo.getDatabase().currentParameterTable.parameters[graph.arrayParameterX + graph.dataCore.graphPoints.Count - 1].setProcessed(gp.x.ToString(CultureInfo.InvariantCulture));
                            }
                            if (graph.arrayParameterY != -1)
                            {
                                applicationInfo.getDatabase().currentParameterTable.parameters[graph.arrayParameterY + graph.dataCore.graphPoints.Count - 1].setProcessed(gp.y.ToString(CultureInfo.InvariantCulture));
                            }
                        }
                    }
                    i++;
                    graph.dataCore.dataUpdated();
                }
            }
            if (this.m_bAutoZoomXAxe)
                lineGUI?.zoomXAxeToContent();
            // Loading counts as unmodified even though graphs and parameters were just set.
            isModified = false;
        }

        /// <summary>Empties the graph and destroys data if SIF is not loaded from a file. 
        /// Is called whenever a new instance of the SIF is created and whenever no file is loaded but the SIF is needed.</summary>
        public override void reinitialize()
        {
            // Needs the axes to exist, so it can only run after createXAxe and createYAxes.
            resetAxes();
            clearAllData();
            isModified = false;
        }
        /// <summary>
        /// Restores current minimum and range of the X axis and every Y axis to their defaults,
        /// undoing any zoom.
        /// </summary>
        private void resetAxes()
        {
            xAxePureCore.currentMin = xAxePureCore.defaultMin;
            xAxePureCore.currentRange = xAxePureCore.defaultRange;

            foreach (CPureAxeCore yCore in this.yAxesPureCores)
            {
                yCore.currentMin = yCore.defaultMin;
                yCore.currentRange = yCore.defaultRange;
            }
        }
        private void clearGraphs()
        {
            foreach (var graph in this.graphInfos)
            {
                graph.dataCore.graphPoints.Clear();
                graph.dataCore.dataUpdated();
            }
        }
        /// <summary>
        /// Resets the first parameterCount entries of each configured X and Y parameter array to
        /// their defaults; a graph whose array index is -1 is left alone on that side.
        /// </summary>
        private void clearParameters()
        {
            foreach (var graph in this.graphInfos)
            {
                if (graph.arrayParameterX != -1)
                {
                    for (int i = 0; i < graph.parameterCount; i++)
                    {
                        applicationInfo.getDatabase().currentParameterTable.parameters[graph.arrayParameterX + i].loadDefault(true, false);
                    }
                }
                if (graph.arrayParameterY != -1)
                {
                    for (int i = 0; i < graph.parameterCount; i++)
                    {
                        applicationInfo.getDatabase().currentParameterTable.parameters[graph.arrayParameterY + i].loadDefault(true, false);
                    }
                }
            }
        }
        private void clearAllData()
        {
            clearGraphs();
            clearParameters();
            // Clearing the stored raw string means the next setNewData with the same content is
            // not skipped as unchanged.
            m_strRawData = "";
        }

        /// <summary>Updates the SIF regulation parameters. The layoutpackage will call this function whenver the user has selected a new set from the databaseserver package or because it has to refresh the SIF parameters.</summary>
        /// <param name="a_dataList">UpDownObject that has to be used</param>
        protected override void onUpdateToSIF(IList<ITreeItem> a_dataList, IApplicationInfo a_appInfo)
        {
            // The whole update runs through invokeObject. Per graph the list holds name, short
            // name, one entry used both as visibility (the text 'invisible') and as point count,
            // then X settings and Y settings; shade marks follow after the last graph.
            invokeObject.invoke(new Action(() =>
            {
                int i = 0;
                foreach (var graph in this.graphInfos)
                {
                    graph.graphMetaData.graphName = a_dataList[i].Value.Replace('¶', ' ');
                    i++;
                    graph.graphMetaData.graphShortName = a_dataList[i].Value;
                    i++;
                    graph.graphMetaData.isVisible = (a_dataList[i].Value.ToLowerInvariant() != "invisible");
                    // A smaller point count clears all graphs, parameters and raw data, while a
                    // larger one keeps them; either way a running online thread is told the
                    // configuration changed.
                    if (graph.parameterCount != a_dataList[i].intValue)
                    {
                        //if number of points changed, clear all data
                        if (graph.parameterCount > a_dataList[i].intValue)
                            clearAllData();
                        graph.parameterCount = a_dataList[i].intValue;
                        if (m_OnlineThread != null)
                            m_OnlineThread.setConfigChanged();
                    }
                    i++;

                    int MaxreadAtOnce;
                    CValueTableGraphInfo.ByteOrder byteOrder;
                    // Non-CONST X axes take two entries, values per read and byte order. CONST X
                    // axes take offset and increment instead, and a change to either clears all
                    // data because every X value is computed from them.
                    if (graph.xValuesType != CValueTableGraphInfo.XValuesType.CONST)
                    {
                        getMaxParametersAndByteOrder(a_dataList, a_appInfo, ref i, out MaxreadAtOnce, out byteOrder);
                        graph.byteOrderX = byteOrder;
                        graph.maxParametersPerReadX = MaxreadAtOnce;
                    }
                    else
                    {
                        if (graph.xValuesOffset != a_dataList[i].doubleValue)
                        {
                            graph.xValuesOffset = a_dataList[i].doubleValue;
                            clearAllData();
                        }
                        i++;

                        if (graph.xValuesInc != a_dataList[i].doubleValue)
                        {
                            graph.xValuesInc = a_dataList[i].doubleValue;
                            clearAllData();
                        }
                        i++;
                    }

                    getMaxParametersAndByteOrder(a_dataList, a_appInfo, ref i, out MaxreadAtOnce, out byteOrder);
                    graph.byteOrderY = byteOrder;
                    graph.maxParametersPerReadY = MaxreadAtOnce;
                }

                gui?.updateValueTable();
                // Shade marks use whatever entries remain after the last graph's block.
                updateShadeMarks(a_dataList, ref i);
            }));

        }

        /// <summary>
        /// Called from updateShadeMarks to parse the ShadeMarks.
        /// Important: CShadeMarkInfoSIF has to be specified as late as possible in the Layout.xml because the initialization needs all other SIFs.
        /// </summary>
        /// <param name="a_params">The same parameter as in onUpdateToSIF</param>
        /// <param name="a_nOffset">an offset which has to be updated: e.g. if you have read 1 param you have to call a_nOffset++</param>
        private CShadeMarkInfo[] createShadeMarkInfos(IList<ITreeItem> a_params, ref int a_nOffset)
        {
            // Each mark takes ten entries: enabled flag, area, Y axis index, position r, system
            // color, tools color, line color, text, text position r2 and tooltip. A disabled mark
            // still consumes its ten entries, so later marks keep their positions.
            int nCount = a_params[a_nOffset].intValue;
            a_nOffset++;
            List<CShadeMarkInfo> newShadeMarkInfos = new List<CShadeMarkInfo>();
            for (int i = 0; i < nCount; i++)
            {
                if (a_params[a_nOffset].intValue != 0)
                {
                    CShadeMarkInfo shadeInfo = new CShadeMarkInfo();
                    shadeInfo.axeBound.xAxeCore = xAxePureCore;
                    shadeInfo.axeBound.yAxeCore = yAxesPureCores[a_params[a_nOffset + 2].intValue];

                    string area = a_params[a_nOffset + 1].Value.ToLowerInvariant().Trim();
                    double r = a_params[a_nOffset + 3].doubleValue;
                    string systemColor = a_params[a_nOffset + 4].Value;
                    string toolsColor = a_params[a_nOffset + 5].Value;

                    shadeInfo.lineShadeBlockData.startColor = a_params[a_nOffset + 6].Value;
                    shadeInfo.lineShadeBlockData.endColor = shadeInfo.lineShadeBlockData.startColor;

                    shadeInfo.textData.text = a_params[a_nOffset + 7].Value;
                    double r2 = a_params[a_nOffset + 8].doubleValue;
                    shadeInfo.textData.toolTip = a_params[a_nOffset + 9].Value;
                    shadeInfo.textData.avoidClipping = true;

                    // Top and bottom draw a horizontal line at y = r and shade from it up to the Y
                    // maximum or down to the Y minimum, with the text at (r2, r). Left and right
                    // draw a vertical line at x = r and shade toward the X minimum or X maximum,
                    // with the text at (r, r2) rotated by 270 or 90 degrees.
                    switch (area)
                    {
                        case "top":
                            shadeInfo.shadeBlockData.startColor = toolsColor;
                            shadeInfo.shadeBlockData.endColor = systemColor;
                            shadeInfo.shadeBlockData.startPoint = new GARNOTEC.TPoint(shadeInfo.axeBound.xAxeCore.absoluteMin, r);
                            shadeInfo.shadeBlockData.endPoint = new GARNOTEC.TPoint(shadeInfo.axeBound.xAxeCore.absoluteMax, shadeInfo.axeBound.yAxeCore.absoluteMax);
                            shadeInfo.shadeBlockData.colorAngle = 90.0;


                            shadeInfo.lineShadeBlockData.startPoint = new GARNOTEC.TPoint(shadeInfo.axeBound.xAxeCore.absoluteMin, r);
                            shadeInfo.lineShadeBlockData.endPoint = new GARNOTEC.TPoint(shadeInfo.axeBound.xAxeCore.absoluteMax, r);

                            shadeInfo.textData.anchorBottom = true;
                            shadeInfo.textData.point = new GARNOTEC.TPoint(r2, r);
                            break;
                        case "bottom":

                            shadeInfo.shadeBlockData.startColor = systemColor;
                            shadeInfo.shadeBlockData.endColor = toolsColor;
                            shadeInfo.shadeBlockData.startPoint = new GARNOTEC.TPoint(shadeInfo.axeBound.xAxeCore.absoluteMin, shadeInfo.axeBound.yAxeCore.absoluteMin);
                            shadeInfo.shadeBlockData.endPoint = new GARNOTEC.TPoint(shadeInfo.axeBound.xAxeCore.absoluteMax, r);
                            shadeInfo.shadeBlockData.colorAngle = 90.0;

                            shadeInfo.lineShadeBlockData.startPoint = new GARNOTEC.TPoint(shadeInfo.axeBound.xAxeCore.absoluteMin, r);
                            shadeInfo.lineShadeBlockData.endPoint = new GARNOTEC.TPoint(shadeInfo.axeBound.xAxeCore.absoluteMax, r);

                            shadeInfo.textData.anchorBottom = false;
                            shadeInfo.textData.point = new GARNOTEC.TPoint(r2, r);
                            break;
                        case "left":

                            shadeInfo.shadeBlockData.startColor = toolsColor;
                            shadeInfo.shadeBlockData.endColor = systemColor;
                            shadeInfo.shadeBlockData.startPoint = new GARNOTEC.TPoint(shadeInfo.axeBound.xAxeCore.absoluteMin, shadeInfo.axeBound.yAxeCore.absoluteMin);
                            shadeInfo.shadeBlockData.endPoint = new GARNOTEC.TPoint(r, shadeInfo.axeBound.yAxeCore.absoluteMax);
                            shadeInfo.shadeBlockData.colorAngle = 0.0;

                            shadeInfo.lineShadeBlockData.startPoint = new GARNOTEC.TPoint(r, shadeInfo.axeBound.yAxeCore.absoluteMin);
                            shadeInfo.lineShadeBlockData.endPoint = new GARNOTEC.TPoint(r, shadeInfo.axeBound.yAxeCore.absoluteMax);

                            shadeInfo.textData.anchorBottom = true;
                            shadeInfo.textData.rotationAngle = 270.0;
                            shadeInfo.textData.point = new GARNOTEC.TPoint(r, r2);
                            break;
                        case "right":

                            shadeInfo.shadeBlockData.startColor = systemColor;
                            shadeInfo.shadeBlockData.endColor = toolsColor;
                            shadeInfo.shadeBlockData.startPoint = new GARNOTEC.TPoint(r, shadeInfo.axeBound.yAxeCore.absoluteMin);
                            shadeInfo.shadeBlockData.endPoint = new GARNOTEC.TPoint(shadeInfo.axeBound.xAxeCore.absoluteMax, shadeInfo.axeBound.yAxeCore.absoluteMax);
                            shadeInfo.shadeBlockData.colorAngle = 0.0;

                            shadeInfo.lineShadeBlockData.startPoint = new GARNOTEC.TPoint(r, shadeInfo.axeBound.yAxeCore.absoluteMin);
                            shadeInfo.lineShadeBlockData.endPoint = new GARNOTEC.TPoint(r, shadeInfo.axeBound.yAxeCore.absoluteMax);

                            shadeInfo.textData.anchorBottom = true;
                            shadeInfo.textData.rotationAngle = 90.0;
                            shadeInfo.textData.point = new GARNOTEC.TPoint(r, r2);
                            break;
                        default:
                            // Only the four area names are accepted after lowercasing and
                            // trimming, so ' Top' works; any other text throws ArgumentException.
                            throw new ArgumentException("Unknown :" + area);

                    }


                    newShadeMarkInfos.Add(shadeInfo);
                }
                // Advances past the mark's block whether or not it was enabled.
                a_nOffset += 10;
            }
            return newShadeMarkInfos.ToArray();
        }
        /// <summary>
        /// Does nothing when no entries remain after the graph blocks. Otherwise the count * 10
        /// strings after the count entry are compared with the stored copy; a count of 2 compares
        /// 20 strings, and only a different count or any differing string rebuilds shadeMarkInfos
        /// and refreshes the GUI.
        /// </summary>
        private void updateShadeMarks(IList<ITreeItem> a_params, ref int a_nOffset)
        {
            if (a_params.Count > a_nOffset)
            {
                int count = a_params[a_nOffset].intValue;
                //compare if we have new ShadeMarks
                if (count * 10 == m_lastShadeParams.Count)
                {
                    //compare all strings
                    bool bSame = true;
                    for (int i = 0; i < count * 10; i++)
                    {
                        if (m_lastShadeParams[i] != a_params[a_nOffset + 1 + i].Value)
                        {
                            bSame = false;
                            break;
                        }
                    }
                    if (bSame)
                        return;
                }
                //fore refreshing the list we have to copy all parameters
                m_lastShadeParams.Clear();
                for (int i = 0; i < count * 10; i++)
                {
                    m_lastShadeParams.Add(a_params[a_nOffset + 1 + i].Value);
                }

                //parse ShadeMarks
                shadeMarkInfos = createShadeMarkInfos(a_params, ref a_nOffset);
                gui?.updateShadeMarks();
            }
        }


        /// <summary>
        /// Reads title, X axis name, one name per Y axis in yAxesPureCores order with double quotes
        /// removed, and the comment, so the list needs at least three entries plus one per Y axis.
        /// </summary>
        protected override void onUpdateFromSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            int nPos = 0;
            title = a_params[nPos].Value;
            nPos++;
            xAxePureCore.axeName = a_params[nPos].Value;
            nPos++;
            foreach (var yCore in yAxesPureCores)
            {
                yCore.axeName = a_params[nPos].Value.Replace("\"", "");
                nPos++;
            }
            comment = a_params[nPos].Value;
            nPos++;
            gui?.updateTitleAndComment();
        }

        /// <summary>In ONLINE mode all SIFs have to refresh or reload there data.
        /// This function should be called :
        /// - after changing parameters
        /// - after activating or deactivating ONLINE mode
        /// - after changing the SIFs visibility state (with latest TROVis versions its calld by onSIFVisibilityChanged())
        /// </summary>
        public override void verifyOnlineMode()
        {
            //this SIF is only interesting if in online mode
            if (isOnlineModeActive && gui != null && gui.isVisible)
            {
                // A thread is created only when none exists, so repeated calls while online don't
                // start a second reader; the telegram limit is refreshed first so it is current
                // before the thread starts.
                if (m_OnlineThread == null)
                {
                    updateMaxTelegramSize();
                    m_OnlineThread = new CLineSelfReadOnlineThread(clientConnection, this, invokeObject);
                    m_OnlineThread.startThread();
                    isModified = true;
                }
            }
            else
            {
                if (m_OnlineThread != null)
                {
                    // Waits for the thread to end before dropping the reference, so a later start
                    // cannot overlap with it.
                    m_OnlineThread.stopThread();
                    m_OnlineThread.waitForTerminate(true);
                    m_OnlineThread = null;
                }
            }
        }

        /// <summary>
        /// Writes SIF data to a .TRO file.
        /// CBaseSIF::needsFileIO() has to return true so that this function will be called by CBaseSIF::save()
        /// </summary>
        public override void writeToFile(CTroFile a_file)
        {
            //only save if there are no array parameters
            if (!this.areAllArrayParameters())
            {
                // Each graph gets an X and Y column pair named by pair index: the second graph
                // sees columnCount 2 and adds 'X1' and 'Y1'. Rows are added as needed up to the
                // longest graph, and values use the round-trip 'r' format so readFromFile restores
                // the exact doubles.
                CTurboDataTable table = new CTurboDataTable(m_strExportName);

                foreach (var graph in this.graphInfos)
                {
                    int v = table.columnCount;

                    table.addColumn("X" + (v / 2).ToString());
                    table.addColumn("Y" + (v / 2).ToString());

                    for (int i = 0; i < graph.dataCore.graphPoints.Count; i++)
                    {
                        if (table.rowCount <= i)
                        {
                            table.addRow();
                        }

                        //only save visible points
                        if (graph.dataCore.graphPoints[i].isVisible)
                        {
                            table.setItem(v, i, graph.dataCore.graphPoints[i].x.ToString("r", CultureInfo.InvariantCulture));
                            table.setItem(v + 1, i, graph.dataCore.graphPoints[i].y.ToString("r", CultureInfo.InvariantCulture));
                        }
                    }
                }
                a_file.dataSet.addTable(table);
            }
            isModified = false;
        }

        private bool areAllArrayParameters()
        {
            // Since | binds tighter than &&, this is true when every graph has a Y parameter array
            // and either a CONST X axis or an X parameter array; an empty graph list yields true.
            return graphInfos.All(g => g.xValuesType == CValueTableGraphInfo.XValuesType.CONST | g.arrayParameterX != -1 && g.arrayParameterY != -1);
        }

        /// <summary>
        /// Consumes two entries. The first is either a number or the name of a communication
        /// parameter holding one; int.TryParse leaves 0 on failure, so an unknown name or empty
        /// value yields 0, which createReadGroup rejects with an exception.
        /// </summary>
        private static void getMaxParametersAndByteOrder(IList<ITreeItem> a_dataList, IApplicationInfo a_appInfo, ref int a_nOffset, out int a_nMaxRead, out CValueTableGraphInfo.ByteOrder a_byteOrder)
        {
            IApplicationControlManagerBase appRemote = a_appInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationControlManagerBase;
            string MaxReadAtOnceParam = a_dataList[a_nOffset].Value;
            a_nOffset++;
            a_nMaxRead = 1;
            if (!int.TryParse(MaxReadAtOnceParam, out a_nMaxRead))
            {
                MaxReadAtOnceParam = appRemote.getCommunicationParamameter(MaxReadAtOnceParam);
                if (!string.IsNullOrEmpty(MaxReadAtOnceParam))
                {
                    a_nMaxRead = int.Parse(MaxReadAtOnceParam);
                }
            }
            string strOrder = a_dataList[a_nOffset].Value;
            a_nOffset++;
            // The byte order entry is either 'intel' or 'motorola' in any case, or the name of a
            // communication parameter; anything that doesn't resolve to 'motorola' ends up as
            // Intel.
            if (strOrder.ToLowerInvariant() != "intel" && strOrder.ToLowerInvariant() != "motorola")
            {
                strOrder = appRemote.getCommunicationParamameter(strOrder);
                if (strOrder == null)
                    strOrder = "";

            }
            //default to intel
            a_byteOrder = CValueTableGraphInfo.ByteOrder.Intel;
            if (strOrder.ToLowerInvariant() == "motorola")
            {
                a_byteOrder = CValueTableGraphInfo.ByteOrder.Motorola;
            }
        }

        private void updateData()
        {
            // Runs through invokeObject. The raw string is hex text, two characters per byte,
            // walked with nMemPos: for each graph first all X values (non-CONST only), then all Y
            // values. Example: three points with WORD X and INT16 Y use 3*2*2 = 12 then 12
            // characters, 24 in total.
            MethodInvoker mi = new MethodInvoker(() =>
            {
                //already cancelled plot
                if (string.IsNullOrEmpty(m_strRawData))
                    return;
                // A string of the wrong length is discarded entirely instead of being decoded in
                // part.
                if (!checkStringLength(m_strRawData))
                {
                    m_strRawData = "";
                    return;
                }

                isModified = true;

                int nMemPos = 0;

                foreach (var graph in this.graphInfos)
                {
                    TGraphPoint[] points = new TGraphPoint[graph.parameterCount];

                    //x values of graph
                    for (int i = 0; i < points.Length; i++)
                    {
                        points[i].isVisible = true;
                        if (graph.xValuesType == CValueTableGraphInfo.XValuesType.CONST)
                        {
                            points[i].x = graph.xValuesOffset + i * graph.xValuesInc;
                        }
                        else
                        {
                            string strData = m_strRawData.Substring(nMemPos, getDataTypeSize(graph.dataTypeX) * 2);

                            //if an parameter ID for an array data is specified die the conversion manually and put the results in to the parameters itself
                            if (graph.arrayParameterX != -1)
                            {
                                // For array parameters the raw number goes into the parameter
                                // table and the point takes the parameter's processed value, so
                                // the parameter's own conversion applies instead of
                                // convertFactorX.
                                double num = getRawDouble(strData, graph.dataTypeX, graph.byteOrderX);

                                var parameter = applicationInfo.getDatabase().currentParameterTable.parameters[graph.arrayParameterX + i];
                                parameter.doubleValue = num;
                                parameter.parameterSource = TParameterDataSource.PARAMETER_SOURCE_RAM;
                                points[i].x = double.Parse(parameter.getProcessed().Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture);


                            }
                            else
                            {
                                //else put the converted value into the graph data
                                points[i].x = getValueWithTypeConversion(strData, graph.dataTypeX, graph.convertFactorX, graph.byteOrderX);
                            }


                            nMemPos += getDataTypeSize(graph.dataTypeX) * 2;
                        }
                    }

                    //y values of graph
                    for (int i = 0; i < points.Length; i++)
                    {
                        string strData = m_strRawData.Substring(nMemPos, getDataTypeSize(graph.dataTypeY) * 2);

                        //if an parameter ID for an array data is specified die the conversion manually and put the results in to the parameters itself
                        if (graph.arrayParameterY != -1)
                        {
                            // Same routing as for X, using arrayParameterY and the parameter's
                            // processed value.
                            double num = getRawDouble(strData, graph.dataTypeY, graph.byteOrderY);

                            var parameter = applicationInfo.getDatabase().currentParameterTable.parameters[graph.arrayParameterY + i];
                            parameter.doubleValue = num;
                            parameter.parameterSource = TParameterDataSource.PARAMETER_SOURCE_RAM;
                            points[i].y = double.Parse(parameter.getProcessed().Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            //else put the converted value into the graph data
                            points[i].y = getValueWithTypeConversion(strData, graph.dataTypeY, graph.convertFactorY, graph.byteOrderY);
                        }

                        nMemPos += getDataTypeSize(graph.dataTypeY) * 2;
                    }

                    // The previous points are replaced only after both passes, so the data core
                    // sees one update per graph.
                    graph.dataCore.graphPoints.Clear();
                    foreach (var p in points)
                        graph.dataCore.graphPoints.Add(p);
                    graph.dataCore.dataUpdated();


                }

                // Zooming follows the decode of every graph, so the content range covers all of
                // them.
                if (m_bAutoZoomXAxe)
                    lineGUI?.zoomXAxeToContent();
            });

            invokeObject.invoke(mi);
        }

        /// <summary>
        /// Sizes in bytes; callers double them to get hex characters. Unlisted types throw
        /// ArgumentException.
        /// </summary>
        private int getDataTypeSize(CValueTableGraphInfo.DataType a_dataType)
        {
            switch (a_dataType)
            {
                case CValueTableGraphInfo.DataType.BYTE:
                    return 1;
                case CValueTableGraphInfo.DataType.DWORD:
                case CValueTableGraphInfo.DataType.INT32:
                case CValueTableGraphInfo.DataType.FLOAT32:
                    return 4;
                case CValueTableGraphInfo.DataType.INT16:
                case CValueTableGraphInfo.DataType.WORD:
                    return 2;
                default:
                    throw new ArgumentException();
            }
        }
        /// <summary>
        /// Hex pairs become bytes in string order, and the array is reversed when the requested
        /// order differs from the machine's so BitConverter reads it correctly. Example: '0102' as
        /// WORD gives 513 for Intel and 258 for Motorola on a little-endian machine.
        /// </summary>
        private double getRawDouble(string a_strHexString, CValueTableGraphInfo.DataType a_dataType, CValueTableGraphInfo.ByteOrder a_byteOrder)
        {
            //converted into a byte array
            byte[] byteArray = new byte[a_strHexString.Length / 2];
            for (int i = 0; i < byteArray.Length; i++)
            {
                byteArray[i] = Convert.ToByte(a_strHexString.Substring(i * 2, 2), 16);
            }

            //get machine byte order
            var machineOrder = BitConverter.IsLittleEndian ? CValueTableGraphInfo.ByteOrder.Intel : CValueTableGraphInfo.ByteOrder.Motorola;
            //check of we have to revert from machine order to the one that shpuld be converted
            if (a_byteOrder != machineOrder)
            {
                Array.Reverse(byteArray);
            }

            switch (a_dataType)
            {
                case CValueTableGraphInfo.DataType.BYTE:
                    {
                        return byteArray[0];
                    }
                case CValueTableGraphInfo.DataType.WORD:
                    {
                        return BitConverter.ToUInt16(byteArray, 0);
                    }
                case CValueTableGraphInfo.DataType.INT16:
                    {
                        return BitConverter.ToInt16(byteArray, 0);
                    }
                case CValueTableGraphInfo.DataType.INT32:
                    {
                        return BitConverter.ToInt32(byteArray, 0);
                    }
                case CValueTableGraphInfo.DataType.DWORD:
                    {
                        return BitConverter.ToUInt32(byteArray, 0);
                    }
                case CValueTableGraphInfo.DataType.FLOAT32:
                    {
                        return BitConverter.ToSingle(byteArray, 0);
                    }
                default:
                    throw new ArgumentException();
            }
        }
        /// <summary>
        /// Raw value times the configured factor; with a factor of 0.1 a raw 250 becomes 25.
        /// </summary>
        private double getValueWithTypeConversion(string a_strHexString, CValueTableGraphInfo.DataType a_dataType, double a_fConversionFactor, CValueTableGraphInfo.ByteOrder a_byteOrder)
        {
            return getRawDouble(a_strHexString, a_dataType, a_byteOrder) * a_fConversionFactor;
        }

        /// <summary>
        /// Builds read requests per graph, X chunks before Y chunks, matching the decode order in
        /// updateData. Each chunk is capped by the configured values per read and by
        /// m_nCommunicationMaxReadSize divided by the type size. Example: 20 WORD points, 16 per
        /// read and a 32-byte limit give min(16, 16) = 16, so chunks cover 0 to 15 and 16 to 19.
        /// </summary>
        internal IList<CNotifyReadWriteParameter> createReadGroup()
        {
            var rwParameters = new List<CNotifyReadWriteParameter>();

            foreach (var graph in this.graphInfos)
            {
                //a non const X-Axe has to be readed too
                if (graph.xValuesType != CValueTableGraphInfo.XValuesType.CONST)
                {
                    // The loop step is taken at the end of the body, once the chunk size is known.
                    for (int i = 0; i < graph.parameterCount; i += 0)
                    {
                        int _maxParametersPerReadX = graph.maxParametersPerReadX;
                        if (_maxParametersPerReadX <= 0)
                            throw new InvalidOperationException(this.title + ":maxParametersPerReadX is :" + _maxParametersPerReadX);

                        //only read as much as you can
                        _maxParametersPerReadX = Math.Min(_maxParametersPerReadX,
                                                            m_nCommunicationMaxReadSize / getDataTypeSize(graph.dataTypeX));
                        //........and not more as requested
                        if (_maxParametersPerReadX > graph.parameterCount - i)
                        {
                            _maxParametersPerReadX = graph.parameterCount - i;
                        }

                        CNotifyReadWriteParameter rwParameter = new CNotifyReadWriteParameter()
                        {
                            id = createReadString(graph.XCommIDs[0], graph.XCommIDs[1], graph.XCommIDs[2], i, _maxParametersPerReadX, graph.XParameterIDs[0])
                        };
                        // An X chunk with the same id as an earlier one reuses that object, so
                        // graphs sharing an X array read it once, yet each still finds its X data
                        // in the joined string.
                        var readAtOnceP = rwParameters.FindIndex(rwP => rwP.id == rwParameter.id);
                        if (readAtOnceP >= 0)
                        {
                            rwParameters.Add(rwParameters[readAtOnceP]);
                        }
                        else
                        {
                            rwParameters.Add(rwParameter);
                        }
                        i += _maxParametersPerReadX;
                    }
                }


                for (int i = 0; i < graph.parameterCount; i += 0)
                {
                    int _maxParametersPerReadY = graph.maxParametersPerReadY;

                    if (_maxParametersPerReadY <= 0)
                        throw new InvalidOperationException(this.title + ":maxParametersPerReadY is :" + _maxParametersPerReadY);

                    //only read as much as you can
                    _maxParametersPerReadY = Math.Min(_maxParametersPerReadY,
                        m_nCommunicationMaxReadSize / getDataTypeSize(graph.dataTypeY));
                    //........and not more as requested
                    if (_maxParametersPerReadY > graph.parameterCount - i)
                    {
                        _maxParametersPerReadY = graph.parameterCount - i;
                    }
                    CNotifyReadWriteParameter rwParameter = new CNotifyReadWriteParameter()
                    {
                        id = createReadString(graph.YCommIDs[0], graph.YCommIDs[1], graph.YCommIDs[2], i, _maxParametersPerReadY, graph.YParameterIDs[0])
                    };


                    rwParameters.Add(rwParameter);

                    i += _maxParametersPerReadY;
                }
            }

            return rwParameters;
        }

        private string createReadString(string a_strStartParameter, string a_strEndParameter, string a_strParameter, int a_nStartPos, int a_nParametersToRead, int a_nStartParameterIndex)
        {
            // Each request writes the start and end indices and then reads the parameter. Example:
            // start 'S', end 'E', parameter 'P', position 16, 4 values and base index 100 give
            // '$[Write:S=116]$$[Write:E=119]$P'.
            return "$[Write:" + a_strStartParameter + "=" + (a_nStartPos + a_nStartParameterIndex).ToString() + "]$" +
                    "$[Write:" + a_strEndParameter + "=" + (a_nStartPos + a_nStartParameterIndex + a_nParametersToRead - 1).ToString() + "]$" +
                    a_strParameter;
        }

        #region from interface CBaseSysParDataCore2
        public bool isSifStartupComplete
        {
            get
            {
                return true;
            }
        }

        /// <summary>Is called whenever a parameter is readed</summary>
        public void onlineParameterReaded(IEnumerable<CReadWriteParameter> a_parameters)
        {
            // Broadcasts online reads under the same command as onRead, so other instances in
            // online mode apply them too.
            m_appRemote.executeCommand("CLineXYSelfReadSIF.parameterReaded", a_parameters);
        }

        /// <summary>After reading a bundle the OnlineThread will call this method with an up to date string</summary>
        public void setNewData(string a_strNewData)
        {
            // lock(this) serializes calls from onRead and the online thread. Identical or
            // wrong-length data is ignored; otherwise the string is stored and decoding is handed
            // to updateData.
            lock (this)
            {
                if (m_strRawData == a_strNewData)
                    return;

                if (!checkStringLength(a_strNewData))
                    return;

                m_strRawData = a_strNewData;

                updateData();
            }
        }
        #endregion

        /// <summary>Is used for read out only. Checks if the read out returned all needed data</summary>
        private bool checkStringLength(string a_strNewData)
        {
            //we get an "" for every cancel
            if (a_strNewData == "")
                return true;

            // Expected length in hex characters: per graph, point count times Y type size times
            // two, plus the same for X unless X is CONST. Example: 10 points, FLOAT32 Y and a
            // CONST X need 10*4*2 = 80 characters.
            int nSize = 0;
            foreach (var graph in this.graphInfos)
            {
                if (graph.xValuesType != CValueTableGraphInfo.XValuesType.CONST)
                    nSize += (graph.parameterCount * getDataTypeSize(graph.dataTypeX)) * 2;
                nSize += (graph.parameterCount * getDataTypeSize(graph.dataTypeY)) * 2;
            }


            return a_strNewData.Length == nSize;
        }

        protected override void onLanguageChanged(String a_language)
        {
            // Switches the shared resource manager, raises WM_UpdateEvent with this instance as
            // second argument, then lets the GUI relabel itself.
            CStaticLanguage.rm.setLanguage(a_language);

            WM_UpdateEvent?.Invoke(EventArgs.Empty, this);

            gui?.onLanguageChanged();
        }

        /// <summary>
        /// Maximum bytes per read request, used by createReadGroup to cap chunk sizes;
        /// updateMaxTelegramSize overwrites it from the communication settings.
        /// </summary>
        private int m_nCommunicationMaxReadSize = 32;
    }
}
