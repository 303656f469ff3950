/*
 * Presents a device's histogram archives as a bar graph, reads them online or from a file, and
 * exports them. Each archive holds histogram sets of intervalCount counters. onRead fills every
 * set with one read string per set, readFromFile fills them from a saved table, and setNewData
 * overwrites only the selected set. The selected archive and set (currentArchive,
 * currentIndexInCurrentArchive) decide what updateData draws and what the title shows.
 * onCreateDataCore must run first, because nearly every member uses histogramData, and it consumes
 * its parameter list in a fixed order shared with createControl and storeCommunicationParameters.
 */
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.IGfAllBase;
using IXRIRIO.PureBaseTools;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace IXRIRIO.TrovisCommonPositionerSIF.Histogram
{
    public class CHistogramSIF : CBaseSIFDataCore, IHistogramArchivSIF_DataCore, IMultiHistogramExportData
    {

        private string m_strTitleFirstPart = "";
        private string m_strTitleSecondPart = "";
        /// <summary>
        /// Names both the table written by exportToDataSet and the table readFromFile looks up, so
        /// the two match.
        /// </summary>
        private string m_strExportName;
        internal CHistogramData histogramData { get; private set; }
        internal CHistogramArchive currentArchive { get; private set; }
        public CAxeBound axeBound { get; private set; } = new CAxeBound();

        //Variabeln fir d'Grafik z'initialiseren
        public string comment { get; private set; } = "";
        public CGridInfo[] gridInfos { get; private set; } = new CGridInfo[0];
        public CBarGraphData barGraphData { get; private set; } = new CBarGraphData();
        public IGraphMetaData graphMetaData { get; private set; } = new CGraphMetaData();
        public CShadeMarkInfo[] shadeMarkInfos { get; private set; } = new CShadeMarkInfo[0];
        /// <summary>
        /// Index of the selected set within currentArchive; it is reset to 0 whenever the archive
        /// changes.
        /// </summary>
        public int currentIndexInCurrentArchive { get; private set; }
        /// <summary>
        /// Last raw data passed to setNewData. It is cleared on every archive or set switch, so the
        /// next data that arrives is always applied.
        /// </summary>
        private string m_strData = "";//Variabel fir d'Daten an ze spaichere
        public bool isLegendVisible { get; private set; } = false;
        public bool isValueTableVisible => true;
        protected CMyWorkerThread m_OnlineThread;

        /// <summary>
        /// Cast of SIFGui; members call it with ?. so GUI updates are skipped while no GUI exists.
        /// </summary>
        public IIGf_GUI_SIFBase gui => (IIGf_GUI_SIFBase)SIFGui;

        /// <summary>
        /// The first part comes from the parameters, and the second part is the selected set's
        /// localized name, which updateTitle sets.
        /// </summary>
        public string title
        {
            get
            {
                return m_strTitleFirstPart + ": " + m_strTitleSecondPart;
            }
        }

        #region Overrides from base class

        //Export funktioun fier d'Daten an eng eigen Tabell ze exportieren 
        public override void exportToDataSet(CTurboDataSet a_dataSet)
        {
            //Kreatiung der Tabell mat dem Numm nom m_strExport
            CTurboDataTable table = new CTurboDataTable(m_strExportName);
            // Comma decimals and a single X column shared by all graphs, so every histogram set
            // lands in one table.
            CExportOptions exportOptions = new CExportOptions()
            {
                decimalSeparator = TExportDecimalSeparator.COMMA,
                hasInvisiblePoints = false,
                hasMoreThanOneGraph = false,
                hasTimeXAxe = false,
                invisiblePoints = TExportInvisiblePoints.SKIP,
                XColumns = TExportXColumns.ONE_COLUMN,
            };

            CExporter exporter = new CExporter();
            // One graph per histogram set, with rows built from their shared x values.
            IList<IValueTableGraph> graphs = generateExportGraphs();
            IList<CDoubleArray> rows = CValueTableHelper.generateRows(graphs, out bool containsTimeColumn);
            exporter.exportXMLOneTableOneXColumn(table, graphs, exportOptions, rows);
            a_dataSet.addTable(table);
        }

        //Generatioun vun der Liste vun de Grafen fier d'Exportatioun
        private IList<IValueTableGraph> generateExportGraphs()
        {
            List<IValueTableGraph> graphs = new List<IValueTableGraph>();
            // Every set of every archive becomes its own graph in archive order, which is the same
            // order readFromFile uses to walk the table columns.
            foreach (CHistogramArchive archive in histogramData.archives)
            {
                for (int i = 0; i < archive.histogramSets.Count; i++)
                {
                    ObservableCollection<TBarGraphValue> data = new ObservableCollection<TBarGraphValue>();
                    for (int j = 0; j < histogramData.intervalCount; j++)
                        data.Add(new TBarGraphValue() { x = j, y = archive.getData(i, j) });

                    graphs.Add(new CExportBarGraph(
                        new CBarGraphData() { values = data },
                        new CGraphMetaData()
                        {
                            fixedXFormatString = graphMetaData.fixedXFormatString,
                            fixedYFormatString = graphMetaData.fixedYFormatString,
                            graphName = m_strTitleFirstPart + "_" + archive.exportName + "_" + i,
                            graphShortName = m_strTitleFirstPart + "_" + archive.exportName + "_" + i,
                        },
                        axeBound
                    ));
                }
            }
            return graphs;
        }

        //Funktiounen, fir d'Anzuel vun de Loggere ze lieferen
        public override int getReadItemCount()
        {
            // Total counters to read. With two sets of ten intervals the result is 20, the same
            // scale onRead uses for progress.
            int archivCount = 0;
            foreach (CHistogramArchive archive in histogramData.archives)
                archivCount += archive.histogramSets.Count;
            return archivCount * histogramData.intervalCount;
        }

        public override int getWriteItemCount() => 0;

        protected override void onCreateDataCore(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            setLanguage(a_applicationInfo.language);
            int i = 0;
            // Parameter layout: title, export name, two index counts, then the control block read
            // by createControl and the communication block read by storeCommunicationParameters.
            m_strTitleFirstPart = a_params[i].Value; i++;
            m_strExportName = a_params[i].Value; i++;
            // The list gives index1Count before index0Count, while CHistogramData takes
            // index0Count first.
            int index1Count = a_params[i].intValue; i++;
            int index0Count = a_params[i].intValue; i++;
            histogramData = new CHistogramData(index0Count, index1Count, a_applicationInfo.getDatabase(), applicationRemoteControl);
            // First() throws if no archives were built; reinitialize below selects archive 0 again
            // anyway.
            currentArchive = histogramData.archives.First();
            // Both calls advance i through the shared parameter list, so they must run in this
            // order.
            createControl(a_params, ref i);
            storeCommunicationParameters(ref i, a_params);
            reinitialize();
        }

        protected override void onLanguageChanged(string a_language)
        {
            CStaticLanguage.rm.setLanguage(a_language);
            WM_UpdateEvent?.Invoke(EventArgs.Empty, this);  // Update title in parent document
            updateTitle();
            gui?.onLanguageChanged();
        }
        protected override TParameterErrorInfo onRead(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
        {
            int itemCount = 0;
            // Progress starts at 0 and then grows by intervalCount per set, matching
            // getReadItemCount.
            a_ProgressDelegate(0, TParameterErrorInfo.NO_ERROR, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", this.title));
            foreach (CHistogramArchive archive in histogramData.archives)
            {
                for (int i = 0; i < archive.histogramSets.Count; i++)
                {
                    // Checked before each set, so a cancel keeps the sets already read.
                    if (this.isCommunicationAborted)
                        return TParameterErrorInfo.CANCELED;

                    int firstParameterID = archive.getFirstParameterIndex(i);
                    // One read per set covers intervalCount consecutive parameters, starting at
                    // the set's first parameter ID.
                    CReadWriteParameter parameter = base.readItem(createReadString(firstParameterID, histogramData.intervalCount));

                    itemCount++;
                    a_ProgressDelegate(itemCount * histogramData.intervalCount, parameter.error, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", this.title));

                    // Set before the error check, so a failed read still leaves the SIF marked
                    // modified.
                    isModified = true;
                    if (parameter.error.hasError)
                        return parameter.error;
                    archive.setData(i, parameter.data);
                }
            }
            updateData();
            return TParameterErrorInfo.NO_ERROR;
        }

        protected override TParameterErrorInfo onWrite(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
        {
            return TParameterErrorInfo.NO_ERROR;
        }

        public override void readFromFile(CTroFile a_file)
        {
            // The axes go back to their defaults before loading. If the table is missing, the
            // archive data stays as it was.
            axeBound.xAxeCore.setToDefault();
            axeBound.yAxeCore.setToDefault();
            CTurboDataTable table = a_file.dataSet.getTable(m_strExportName);
            if (table != null)
            {
                int dataSetCounter = 0;
                foreach (CHistogramArchive archive in histogramData.archives)
                {
                    for (int archiveSetCounter = 0; archiveSetCounter < archive.histogramSets.Count; archiveSetCounter++)
                    {
                        for (int dataPoint = 0; dataPoint < histogramData.intervalCount; dataPoint++)
                        {
                            // Column 0 holds the x values, so set n is column n + 1. A cell that
                            // fails to parse is stored as 0, since TryParse leaves 0 in value.
                            int.TryParse(table.getItem(dataSetCounter + 1, dataPoint), out int value);
                            archive.setData(archiveSetCounter, dataPoint, value, TParameterDataSource.GUI_o_CS);
                        }
                        dataSetCounter++;
                    }
                }
            }
            // Data just loaded from the file counts as unmodified.
            isModified = false;
            updateData();
        }

        public override void reinitialize()
        {
            // Clears every archive and the displayed bars, then selects the first set of the first
            // archive; setArchivIndex and setArchivSetIndex each redraw and retitle.
            axeBound.xAxeCore.setToDefault();
            axeBound.yAxeCore.setToDefault();
            foreach (CHistogramArchive archive in histogramData.archives)
                archive.clear();
            barGraphData.values.Clear();
            setArchivIndex(0);
            setArchivSetIndex(0);
            isModified = false;
        }

        public override bool requiresParentDirectoryDataForReading => false;
        #endregion

        #region Overrides from WorkerThread
        protected override void onUpdateFromSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            // Reads the title, the x and y axis names, the comment, the graph name and the short
            // name in that order. Any further parameters must be exactly intervalCount interval
            // names.
            int i = 0;

            m_strTitleFirstPart = a_params[i].Value; i++;

            axeBound.xAxeCore.axeName = a_params[i].Value; i++;
            axeBound.yAxeCore.axeName = a_params[i].Value; i++;
            comment = a_params[i].Value; i++;
            graphMetaData.graphName = a_params[i].Value; i++;
            graphMetaData.graphShortName = a_params[i].Value; i++;

            if (a_params.Count > i)
            {
                string[] histogramNames = new string[histogramData.intervalCount];
                for (int j = 0; j < histogramNames.Length; j++)
                {
                    histogramNames[j] = a_params[i].Value;
                    i++;
                }
                // Rebuilds the fixed x axis with the new labels, copying name, unit and ranges
                // from the old axis; the y axis keeps its settings.
                axeBound.xAxeCore = new CPureFixedAxeCore(histogramNames, 1.0)
                {
                    axeName = axeBound.xAxeCore.axeName,
                    axeUnit = axeBound.xAxeCore.axeUnit,
                    absoluteMin = axeBound.xAxeCore.absoluteMin,
                    absoluteRange = axeBound.xAxeCore.absoluteRange,
                    currentMin = axeBound.xAxeCore.currentMin,
                    currentRange = axeBound.xAxeCore.currentRange,
                    defaultMin = axeBound.xAxeCore.defaultMin,
                    defaultRange = axeBound.xAxeCore.defaultRange
                };
            }

            updateTitle();
        }

        protected override void onUpdateToSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
        }

        public override void verifyOnlineMode()
        {
            // The online thread runs only while online mode is on and the GUI is visible.
            // Otherwise any running thread is stopped.
            if (isOnlineModeActive && (gui != null && gui.isVisible == true))
            {
                if (m_OnlineThread == null)
                {
                    // Only the selected archive is cleared before the thread starts.
                    currentArchive.clear();
                    m_OnlineThread = new CHistogramOnlineThread(this.clientConnection, this);
                    m_OnlineThread.startThread();
                    isModified = true;
                }
            }
            else
            {
                if (m_OnlineThread != null)
                {
                    m_OnlineThread.stopThread();
                    // Waits for the thread to end before dropping the reference, so a later call
                    // cannot start a second thread while the old one still runs.
                    m_OnlineThread.waitForTerminate(true);
                    m_OnlineThread = null;
                }
            }
        }

        public override void writeToFile(CTroFile a_file)
        {
            // Writes nothing; only the modified flag is cleared.
            isModified = false;
        }
        #endregion

        #region Werte für das Auslesen
        private string m_strReadObjectIDParameter;
        private string m_strReadFirstIndexParameter;
        private string m_strReadLastIndexParameter;
        private string m_strReadDataLoggerParameter;

        /// <summary>
        /// The upper 16 bits of the ID give the object ID, and the lower 16 bits give the first
        /// index; the last index is the first index plus the count minus 1. For ID 0x00030010 and
        /// count 10 this writes object 3, first 16 and last 25, then appends the data logger
        /// parameter.
        /// </summary>
        internal string createReadString(int a_nFirstParameterID, int a_nCount)
        {
            return "$[Write:" + m_strReadObjectIDParameter + "=" + (a_nFirstParameterID >> 16).ToString() + "]$" +
                    "$[Write:" + m_strReadFirstIndexParameter + "=" + (a_nFirstParameterID & 0x00FFFF).ToString() + "]$" +
                    "$[Write:" + m_strReadLastIndexParameter + "=" + ((a_nFirstParameterID & 0x00FFFF) + a_nCount - 1).ToString() + "]$" + m_strReadDataLoggerParameter;
        }

        /// <summary>
        /// Reads four consecutive parameter names starting at a_nPos (object ID, first index, last
        /// index, data logger) and leaves a_nPos just past them.
        /// </summary>
        private void storeCommunicationParameters(ref int a_nPos, IList<ITreeItem> a_params)
        {
            m_strReadObjectIDParameter = a_params[a_nPos].Value;
            a_nPos++;
            m_strReadFirstIndexParameter = a_params[a_nPos].Value;
            a_nPos++;
            m_strReadLastIndexParameter = a_params[a_nPos].Value;
            a_nPos++;
            m_strReadDataLoggerParameter = a_params[a_nPos].Value;
            a_nPos++;
        }
        #endregion

        #region additional code (can be used)

        /// <summary>
        /// Runs through invokeObject. It rebuilds the bars from the selected set and sets the y
        /// range to the next multiple of 100 above the largest count, so 250 gives 300 and 300
        /// gives 400.
        /// </summary>
        private void updateData()
        {
            MethodInvoker myDelegate = new MethodInvoker(delegate ()
            {
                barGraphData.values.Clear();
                int maximumY = 0;
                for (int i = 0; i < histogramData.intervalCount; i++)
                {
                    int currentValue = currentArchive.getData(currentIndexInCurrentArchive, i);
                    barGraphData.values.Add(new TBarGraphValue() { x = i, y = currentValue });
                    if (currentValue > maximumY)
                        maximumY = currentValue;
                }
                // When every count is 0, the y range is left as it was.
                if (maximumY > 0)
                {
                    axeBound.yAxeCore.absoluteRange = (maximumY / 100 + 1) * 100;
                    axeBound.yAxeCore.currentRange = axeBound.yAxeCore.absoluteRange;
                }
                gui?.updateValueTable();
            });
            invokeObject.invoke(myDelegate);
        }

        /// <summary>
        /// Raw data identical to the last call is ignored. New data overwrites the selected set,
        /// marks the SIF modified and redraws.
        /// </summary>
        internal void setNewData(string a_strRawData)
        {
            if (m_strData != a_strRawData)
            {
                m_strData = a_strRawData;
                isModified = true;
                currentArchive.setData(currentIndexInCurrentArchive, a_strRawData);
                updateData();
            }
        }

        /// <summary>
        /// Consumes, in this order, the x name, the x unit, intervalCount labels, eight y-axis
        /// values, the comment, the legend flag, three grid values and three graph values, and
        /// leaves a_nOffset past all of them.
        /// </summary>
        private void createControl(IList<ITreeItem> a_params, ref int a_nOffset)
        {
            string xAxisName = a_params[a_nOffset].Value; a_nOffset++;
            //############ X-Axe ############
            string xAxisUnit = a_params[a_nOffset].Value; a_nOffset++;
            string[] histrogramNames = new string[histogramData.intervalCount];
            for (int i = 0; i < histrogramNames.Length; i++)
            {
                histrogramNames[i] = a_params[a_nOffset].Value;
                a_nOffset++;
            }
            // One unit per interval, so the x range equals the number of labels.
            axeBound.xAxeCore = new CPureFixedAxeCore(histrogramNames, 1.0)
            {
                axeName = xAxisName,
                axeUnit = xAxisUnit,
                absoluteMin = 0.0,
                absoluteRange = histrogramNames.Length,
                currentMin = 0.0,
                currentRange = histrogramNames.Length,
                defaultMin = 0,
                defaultRange = histrogramNames.Length
            };

            //############ Y-Axe ############
            axeBound.yAxeCore = new CPureAxeCore()
            {
                axeName = a_params[a_nOffset].Value,
                axeUnit = a_params[a_nOffset + 1].Value,
                absoluteMin = a_params[a_nOffset + 2].doubleValue,
                absoluteRange = a_params[a_nOffset + 3].doubleValue,
                currentMin = a_params[a_nOffset + 4].doubleValue,
                defaultMin = a_params[a_nOffset + 4].doubleValue,
                currentRange = a_params[a_nOffset + 5].doubleValue,
                defaultRange = a_params[a_nOffset + 5].doubleValue,
                minimumRange = a_params[a_nOffset + 6].doubleValue,
                inverseScreenDirection = true
            };

            // The y format follows the seven y-axis values, and together they take eight slots,
            // hence the step of 8.
            string strAxeFormat = a_params[a_nOffset + 7].Value;

            a_nOffset += 8;

            //############ Grid##
            comment = a_params[a_nOffset].Value; a_nOffset++;
            // Any nonzero value turns the legend on; the grid flags below read the same way.
            isLegendVisible = (a_params[a_nOffset].intValue == 0) ? false : true; a_nOffset++;

            // The single grid shares this SIF's axeBound, so axis changes also move the grid.
            gridInfos = new CGridInfo[] { new CGridInfo() };
            gridInfos[0].axeBound = this.axeBound;
            gridInfos[0].gridMetaData.color = a_params[a_nOffset].Value; a_nOffset++;
            gridInfos[0].gridMetaData.showXGrid = a_params[a_nOffset].intValue == 0 ? false : true; a_nOffset++;
            gridInfos[0].gridMetaData.showYGrid = a_params[a_nOffset].intValue == 0 ? false : true; a_nOffset++;

            graphMetaData.fixedYFormatString = strAxeFormat;
            graphMetaData.graphName = a_params[a_nOffset].Value; a_nOffset++;
            graphMetaData.graphShortName = a_params[a_nOffset].Value; a_nOffset++;
            graphMetaData.color = a_params[a_nOffset].Value; a_nOffset++;

            barGraphData.borderColor = "Gray";
        }

        public override IEnumerable<Type> exportInterfaces => new Type[] { typeof(IMultiHistogramExportData) };

        /// <summary>
        /// Only IMultiHistogramExportData is offered; any other type throws NotSupportedException.
        /// </summary>
        public override T getExportInterface<T>()
        {
            if (typeof(T) != typeof(IMultiHistogramExportData))
                throw new NotSupportedException();
            return this as T;
        }

        public int archivCount => histogramData.archives.Count;

        /// <summary>
        /// Indexes 0 to 4 map to the lifetime, day, week, month and year names; any other index
        /// throws ArgumentException.
        /// </summary>
        public string getArchivName(int a_nIndex)
        {
            switch (a_nIndex)
            {
                case 0: return CStaticLanguage.rm.getString("strLifetime");
                case 1: return CStaticLanguage.rm.getString("strDays");
                case 2: return CStaticLanguage.rm.getString("strWeeks");
                case 3: return CStaticLanguage.rm.getString("strMonth");
                case 4: return CStaticLanguage.rm.getString("strYears");
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Switching archive always returns to its first set and clears the cached raw data, so the
        /// next setNewData is applied.
        /// </summary>
        public void setArchivIndex(int a_nIndex)
        {
            m_strData = "";
            currentArchive = histogramData.archives[a_nIndex];
            currentIndexInCurrentArchive = 0;
            updateData();
            updateTitle();
        }

        private void updateTitle()
        {
            m_strTitleSecondPart = getArchivSetName(currentIndexInCurrentArchive);
            gui?.updateTitleAndComment();
        }

        public int archivSetCount => currentArchive.histogramSets.Count;

        /// <summary>
        /// Clears the cached raw data like setArchivIndex does, then redraws and retitles for the
        /// chosen set.
        /// </summary>
        public void setArchivSetIndex(int a_nIndex)
        {
            m_strData = "";
            currentIndexInCurrentArchive = a_nIndex;
            updateData();
            updateTitle();
        }

        public string getArchivSetName(int a_nIndex)
        {
            // Returns an empty name until onCreateDataCore has built histogramData.
            if (histogramData == null)
                return "";
            return getArchivSetName(histogramData.archives.IndexOf(currentArchive), a_nIndex);
        }

        /// <summary>
        /// Archive 0 has one name for all its sets. The other archives append the set index to the
        /// resource key, so archive 2, set 3 looks up "strWeeks_3".
        /// </summary>
        private string getArchivSetName(int a_nArchivIndex, int a_nIndexInArchive)
        {
            switch (a_nArchivIndex)
            {
                case 0: return CStaticLanguage.rm.getString("strLifetime");
                case 1: return CStaticLanguage.rm.getString("strDays_" + a_nIndexInArchive);
                case 2: return CStaticLanguage.rm.getString("strWeeks_" + a_nIndexInArchive);
                case 3: return CStaticLanguage.rm.getString("strMonth_" + a_nIndexInArchive);
                case 4: return CStaticLanguage.rm.getString("strYears_" + a_nIndexInArchive);
            }
            throw new ArgumentException();
        }


        /// <summary>
        /// Builds one export entry per set of every archive. Each interval label is paired with the
        /// database parameter at the set's first object parameter index plus the interval number.
        /// The cast needs the x axis to be a CPureFixedAxeCore, as createControl and
        /// onUpdateFromSIF make it.
        /// </summary>
        IList<IExportSingleHistogramData> IMultiHistogramExportData.histograms
        {
            get
            {
                List<IExportSingleHistogramData> histograms = new List<IExportSingleHistogramData>();
                foreach (CHistogramArchive archive in histogramData.archives)
                {
                    foreach (CHistogramSet histogramSet in archive.histogramSets)
                    {
                        CExportSingleHistrogramData histogramExport = new CExportSingleHistrogramData()
                        {
                            histogramName = m_strTitleFirstPart + ": " + getArchivSetName(histogramData.archives.IndexOf(archive), archive.histogramSets.IndexOf(histogramSet)),
                            values = new KeyValuePair<string, IBaseValueParameter>[histogramData.intervalCount],
                            xAxeName = axeBound.xAxeCore.axeName,
                            yAxeName = axeBound.yAxeCore.axeName
                        };
                        for (int i = 0; i < histogramData.intervalCount; i++)
                            histogramExport.values[i] = new KeyValuePair<string, IBaseValueParameter>(((CPureFixedAxeCore)axeBound.xAxeCore).items[i], (IBaseValueParameter)applicationInfo.getDatabase().currentParameterTable.parameters[histogramSet.firstObjectParameterIndex + i]);
                        histograms.Add(histogramExport);
                    }
                }
                return histograms.AsReadOnly();
            }
        }
        #endregion
    }

    /// <summary>
    /// Plain holder filled by the histograms property; ToString returns histogramName.
    /// </summary>
    class CExportSingleHistrogramData : IExportSingleHistogramData
    {
        public string histogramName { get; set; }

        public string xAxeName { get; set; }

        public string yAxeName { get; set; }

        public KeyValuePair<string, IBaseValueParameter>[] values { get; set; }

        public override string ToString()
        {
            return histogramName;
        }
    }
}
