using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.CoreObjects;
using IXRIRIO.IGfAllBase;
using IXRIRIO.PureBaseTools;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.TroFileManager;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TrovisCommonPositionerSIF.DynamicTestLogic.Descriptors;
using IXRIRIO.TurboDataSet;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace IXRIRIO.TrovisCommonPositionerSIF.DynamicTestReport
{
    /// <summary>
    /// The reports of a dynamic test (e.g. a partial or full stroke test) kept by the device: a
    /// report's values, its flags (valid, write protected, reference) and the diagrams recorded
    /// with it. The device selects a report or diagram by an index written before each read. The
    /// view compares the last activeReportsCount reports chosen in the overview.
    /// <para>Create parameters, in this order: export name, diagram title, report view layout file
    /// (a data set in the module directory, "" for none), report count, active report count, report
    /// index parameter, report data parameter, the three flags (each its parameter, one byte per
    /// report, and the start ID of its parameters, one per report), write protection parameter,
    /// related reports parameter (one INT16 per diagram), diagram count, samples per diagram,
    /// diagram index parameter, sampling rate ID, related report ID, invalid raw sample value; then the report data descriptors and the config descriptors (each a
    /// count, then ID and type); the courses (a count, then start ID, type, samples parameter and
    /// reference parameter); the diagram view (view flags, presentation flags, x axis name, unit,
    /// min and max, a count of y axes with the same four each); the diagram parameters (a count,
    /// then y axis index, ID, type, color, raw factor and 1 when shown at first).</para>
    /// </summary>
    public abstract class CReportSif : CBaseSIFDataCore, IReportOverview
    {
        private static readonly DashStyle[] DASH_STYLES = { DashStyle.solid, DashStyle.dashes, DashStyle.dots, DashStyle.dashes_dots };
        private static readonly TDrawPointStyles[] DRAW_POINT_STYLES = { TDrawPointStyles.None, TDrawPointStyles.DPS_circle, TDrawPointStyles.DPS_rect, TDrawPointStyles.DPS_diamond };

        protected CConfigData m_configData;
        protected ObservableCollection<CReportData> m_reports = new ObservableCollection<CReportData>();
        private List<CDiagramData> m_diagrams = new List<CDiagramData>();
        private List<int> m_activeReports = new List<int>();

        private string m_strExportName;
        private string m_strReportIndexParameter;
        private string m_strReportDataParameter;
        private string[] m_strFlagParameters = new string[CReportData.NUMBER_OF_FLAGS];
        private string m_strWriteProtectionParameter;
        private string m_strRelatedReportsParameter;
        private string m_strDiagramIndexParameter;
        private int m_nInvalidRawValue;
        private List<string[]> m_courseParameters = new List<string[]>();
        private int m_nWriteProtectionReport = -1;
        private int m_nReadReport = -1;
        private CMyWorkerThread m_onlineThread;

        protected abstract void createReportInternal(int a_nReportCount, CDataDescriptor[] a_dataDescriptors, CDataDescriptor[] a_configDescriptors);

        public IReportSIF_GUI gui => SIFGui as IReportSIF_GUI;

        #region the view's data
        public string ModuleDirectory { get; private set; }
        public CReportViewDataModel ReportViewDataModel { get; private set; } = new CReportViewDataModel();
        public CReportLinkResolver ReportViewLinkResolver { get; private set; } = new CReportLinkResolver();
        public string DiagramViewTitle { get; private set; }
        public TGraphViewFlags DiagramViewGraphViewFlags { get; private set; }
        public TGraphPresentationFlags DiagramViewGraphPresentationFlags { get; private set; }
        public CAxisParameterData DiagramViewXAxisParameterData { get; private set; }
        public IList<CAxisParameterData> DiagramViewYAxisParameterDataList { get; private set; } = new List<CAxisParameterData>();
        /// <summary>Per y axis: its diagram parameters by parameter ID.</summary>
        public IList<Dictionary<int, CDiagramParameter>> DiagramViewListAxisParameter { get; private set; } = new List<Dictionary<int, CDiagramParameter>>();
        public int ActiveReportsCount { get; private set; }
        public DashStyle[] ActiveReportsDashStyle { get; private set; }
        public TDrawPointStyles[] ActiveReportsDrawPointStyle { get; private set; }

        public bool isDiagramViewValueValid(int a_nRawValue) => a_nRawValue != m_nInvalidRawValue;

        public CReportData getReportData(int a_nReportIndex) => m_reports[a_nReportIndex];

        /// <summary>The report shown in active slot a_nActiveIndex.</summary>
        public int getCurrentReportIndex(int a_nActiveIndex) => m_activeReports[a_nActiveIndex];
        #endregion

        #region IReportOverview
        public ObservableCollection<CReportData> reports => m_reports;
        IList<CReportData> IReportOverview.reports => m_reports;
        public IEnumerable<int> activeReports => m_activeReports.AsReadOnly();
        public int currentReportIndex => m_activeReports.Count > 0 ? m_activeReports[0] : -1;
        public bool readingReportData { get; private set; }
        public bool writingWriteProtection { get; private set; }

        /// <summary>The report becomes the current one; the oldest active report drops out.</summary>
        public void setLastActiveReport(int a_nIndex)
        {
            m_activeReports.Remove(a_nIndex);
            m_activeReports.Insert(0, a_nIndex);
            while (m_activeReports.Count > ActiveReportsCount)
                m_activeReports.RemoveAt(m_activeReports.Count - 1);
        }

        /// <summary>The online thread reads the report and its diagram on its next pass.</summary>
        public void requestReadReport(int a_nIndex)
        {
            readingReportData = true;
            m_nReadReport = a_nIndex;
            List<CReadWriteParameter> parameters = new List<CReadWriteParameter>() { new CReadWriteParameter() { id = createReportReadString(a_nIndex) } };
            int nDiagram = getDiagramIndexOfReport(a_nIndex);
            if (nDiagram >= 0)
                parameters.AddRange(m_courseParameters.SelectMany(p => p.Select(strParameter => new CReadWriteParameter() { id = createDiagramReadString(nDiagram, strParameter) })));
            RequestedRWParameterReportDiagramData = parameters;
        }

        /// <summary>The online thread writes the toggled write protection of the report on its next pass.</summary>
        public void requestWriteProtection(int a_nIndex)
        {
            writingWriteProtection = true;
            m_nWriteProtectionReport = a_nIndex;
            RequestedRWParameterWriteProtection = new CReadWriteParameter()
            {
                id = "$[Write:" + m_strReportIndexParameter + "=" + a_nIndex + "]$" + m_strWriteProtectionParameter,
                data = m_reports[a_nIndex].getIsWriteProtected() ? "0" : "1"
            };
        }
        #endregion

        #region the online thread's calls
        public List<CReadWriteParameter> RequestedRWParameterReportDiagramData { get; private set; } = new List<CReadWriteParameter>();
        public CReadWriteParameter RequestedRWParameterWriteProtection { get; private set; }

        internal List<CReadWriteParameter> createRWParameterFlags() => m_strFlagParameters.Select(strID => new CReadWriteParameter() { id = strID }).ToList();

        internal string createDiagramRelatedReportsReadString() => m_strRelatedReportsParameter;

        /// <summary>Flag a_nFlagType of every report, one byte per report.</summary>
        internal void setParameterFlagStatus(int a_nFlagType, string a_strData)
        {
            List<int> values = new CDataDescriptor(0, CDataDescriptor.ReportDataType.BYTE).extractByteArrayToListOfInteger(a_strData, true);
            MethodInvoker task = delegate
            {
                for (int i = 0; i < values.Count && i < m_reports.Count; i++)
                    m_reports[i].setFlag(a_nFlagType, values[i] != 0, TParameterDataSource.TDS_SERIAL_INTERFACE);
            };
            applicationRemoteControl.invokeObject.invoke(task);
        }

        /// <summary>The report each diagram belongs to, one INT16 per diagram (negative: none).</summary>
        internal void setRelatedReportsData(string a_strData)
        {
            List<int> values = new CDataDescriptor(0, CDataDescriptor.ReportDataType.INT16).extractByteArrayToListOfInteger(a_strData, true);
            MethodInvoker task = delegate
            {
                for (int i = 0; i < values.Count && i < m_diagrams.Count; i++)
                    m_diagrams[i].setRelativeRelatedReport(values[i], TParameterDataSource.TDS_SERIAL_INTERFACE);
                assignDiagrams();
            };
            applicationRemoteControl.invokeObject.invoke(task);
        }

        /// <summary>Takes over the requested report and diagram read.</summary>
        internal void updateReportDiagramData()
        {
            List<CReadWriteParameter> parameters = RequestedRWParameterReportDiagramData;
            RequestedRWParameterReportDiagramData = new List<CReadWriteParameter>();
            if (!parameters[0].error.hasError)
                m_reports[m_nReadReport].setAllDataInvoked(parameters[0].data);
            int nDiagram = getDiagramIndexOfReport(m_nReadReport);
            if (parameters.Count > 1 && nDiagram >= 0)
                setDiagramData(m_diagrams[nDiagram], parameters.Skip(1).ToList());
            isModified = true;
            readingReportData = false;
        }

        internal void updateWriteProtection()
        {
            CReadWriteParameter parameter = RequestedRWParameterWriteProtection;
            RequestedRWParameterWriteProtection = null;
            if (!parameter.error.hasError)
            {
                MethodInvoker task = delegate { m_reports[m_nWriteProtectionReport].setIsWriteProtected(parameter.data == "1", TParameterDataSource.TDS_SERIAL_INTERFACE); };
                applicationRemoteControl.invokeObject.invoke(task);
            }
            writingWriteProtection = false;
        }

        /// <summary>Shows the reports' state in the view (on the view's thread).</summary>
        internal void invokedUpdate()
        {
            int[] activeReportIndices = m_activeReports.ToArray();
            ReportViewLinkResolver.applyData(m_reports, activeReportIndices);
            if (gui != null)
            {
                gui.updateOverview(m_reports);
                gui.updateReportView();
                gui.updateDiagramView(activeReportIndices);
            }
        }
        #endregion

        private string createReportReadString(int a_nReport) => "$[Write:" + m_strReportIndexParameter + "=" + a_nReport + "]$" + m_strReportDataParameter;

        private string createDiagramReadString(int a_nDiagram, string a_strParameter) => "$[Write:" + m_strDiagramIndexParameter + "=" + a_nDiagram + "]$" + a_strParameter;

        private int getDiagramIndexOfReport(int a_nReport) => m_diagrams.FindIndex(d => d.getRelativRelatedReport() == a_nReport);

        /// <summary>Each report gets the diagram whose related report it is.</summary>
        private void assignDiagrams()
        {
            for (int i = 0; i < m_reports.Count; i++)
            {
                int nDiagram = getDiagramIndexOfReport(i);
                m_reports[i].diagram = nDiagram >= 0 ? m_diagrams[nDiagram] : null;
            }
        }

        /// <summary>The samples and the reference (an INT32 parameter ID) of each course, in course order.</summary>
        private void setDiagramData(CDiagramData a_diagram, IList<CReadWriteParameter> a_parameters)
        {
            MethodInvoker task = delegate
            {
                for (int i = 0; i < a_diagram.courses.Count; i++)
                {
                    CReadWriteParameter samples = a_parameters[2 * i], reference = a_parameters[2 * i + 1];
                    if (!samples.error.hasError)
                        a_diagram.courses[i].setRawData(samples.data, TParameterDataSource.TDS_SERIAL_INTERFACE);
                    if (!reference.error.hasError)
                        a_diagram.courses[i].setReferenceParameterID(new CDataDescriptor(0, CDataDescriptor.ReportDataType.INT32).extractInteger(reference.data, true), TParameterDataSource.TDS_SERIAL_INTERFACE);
                }
            };
            applicationRemoteControl.invokeObject.invoke(task);
        }

        #region Overrides from base class
        protected override void onCreateDataCore(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            setLanguage(a_applicationInfo.language);
            ModuleDirectory = (string)a_applicationInfo.getAdditionalValue("ModuleDirectory");
            int i = 0;
            m_strExportName = a_params[i++].Value;
            DiagramViewTitle = a_params[i++].Value;
            string strLayoutFile = a_params[i++].Value;
            if (strLayoutFile != "")
            {
                CTurboDataSet layout = new CTurboDataSet();
                layout.readXml(Path.Combine(ModuleDirectory ?? "", strLayoutFile));
                ReportViewDataModel.loadFromDataset(layout);
            }
            int nReportCount = a_params[i++].intValue;
            ActiveReportsCount = a_params[i++].intValue;
            ActiveReportsDashStyle = Enumerable.Range(0, ActiveReportsCount).Select(n => DASH_STYLES[n % DASH_STYLES.Length]).ToArray();
            ActiveReportsDrawPointStyle = Enumerable.Range(0, ActiveReportsCount).Select(n => DRAW_POINT_STYLES[n % DRAW_POINT_STYLES.Length]).ToArray();
            m_strReportIndexParameter = a_params[i++].Value;
            m_strReportDataParameter = a_params[i++].Value;
            int[] flagStartIDs = new int[CReportData.NUMBER_OF_FLAGS];
            for (int nFlag = 0; nFlag < CReportData.NUMBER_OF_FLAGS; nFlag++)
            {
                m_strFlagParameters[nFlag] = a_params[i++].Value;
                flagStartIDs[nFlag] = a_params[i++].intValue;
            }
            m_strWriteProtectionParameter = a_params[i++].Value;
            m_strRelatedReportsParameter = a_params[i++].Value;
            int nDiagramCount = a_params[i++].intValue;
            int nDiagramSize = a_params[i++].intValue;
            m_strDiagramIndexParameter = a_params[i++].Value;
            int nSamplingRateID = a_params[i++].intValue;
            int nRelatedReportID = a_params[i++].intValue;
            m_nInvalidRawValue = a_params[i++].intValue;

            CDataDescriptor[] dataDescriptors = readDescriptors(a_params, ref i);
            CDataDescriptor[] configDescriptors = readDescriptors(a_params, ref i);
            createReportInternal(nReportCount, dataDescriptors, configDescriptors);
            // A report's flags are at each flag's start ID + report index, as its values are.
            IDictionary<int, IBaseParameter> parameters = a_applicationInfo.getDatabase().currentParameterTable.parameters;
            for (int nReport = 0; nReport < m_reports.Count; nReport++)
            {
                m_reports[nReport].setValidParameter(parameters[flagStartIDs[0] + nReport]);
                m_reports[nReport].setWriteProtectedParameter(parameters[flagStartIDs[1] + nReport]);
                m_reports[nReport].setReferenceParameter(parameters[flagStartIDs[2] + nReport]);
            }

            int nCourseCount = a_params[i++].intValue;
            List<KeyValuePair<int, CDataDescriptor.ReportDataType>> courses = new List<KeyValuePair<int, CDataDescriptor.ReportDataType>>();
            for (int nCourse = 0; nCourse < nCourseCount; nCourse++)
            {
                courses.Add(new KeyValuePair<int, CDataDescriptor.ReportDataType>(a_params[i].intValue, parseDataType(a_params[i + 1].Value)));
                m_courseParameters.Add(new string[] { a_params[i + 2].Value, a_params[i + 3].Value });
                i += 4;
            }
            for (int nDiagram = 0; nDiagram < nDiagramCount; nDiagram++)
            {
                CDataDescriptor[] courseDescriptors = courses.Select(c => new CDataDescriptor(c.Key + nDiagram * nDiagramSize, c.Value)).ToArray();
                m_diagrams.Add(new CDiagramData(nDiagram, nSamplingRateID + nDiagram, nRelatedReportID + nDiagram, nDiagramSize, courseDescriptors, a_applicationInfo, applicationRemoteControl));
            }

            DiagramViewGraphViewFlags = (TGraphViewFlags)a_params[i++].intValue;
            DiagramViewGraphPresentationFlags = (TGraphPresentationFlags)a_params[i++].intValue;
            DiagramViewXAxisParameterData = readAxis(a_params, ref i);
            int nYAxisCount = a_params[i++].intValue;
            for (int nAxis = 0; nAxis < nYAxisCount; nAxis++)
            {
                DiagramViewYAxisParameterDataList.Add(readAxis(a_params, ref i));
                DiagramViewListAxisParameter.Add(new Dictionary<int, CDiagramParameter>());
            }
            int nParameterCount = a_params[i++].intValue;
            for (int nParameter = 0; nParameter < nParameterCount; nParameter++)
            {
                int nAxis = a_params[i++].intValue;
                int nID = a_params[i++].intValue;
                CDataDescriptor descriptor = new CDataDescriptor(nID, parseDataType(a_params[i++].Value));
                CDiagramParameter parameter = new CDiagramParameter(nID, descriptor, (int)Convert.ToUInt32(a_params[i++].Value, 16), a_params[i++].intValue)
                {
                    defaultAssignement = CDiagramParameter.ParameterDefaultAssignement.YAxis,
                    isDefaultVisible = a_params[i++].intValue != 0
                };
                DiagramViewListAxisParameter[nAxis][nID] = parameter;
            }
            reinitialize();
        }

        private static CDataDescriptor.ReportDataType parseDataType(string a_strType) => (CDataDescriptor.ReportDataType)Enum.Parse(typeof(CDataDescriptor.ReportDataType), a_strType);

        private static CDataDescriptor[] readDescriptors(IList<ITreeItem> a_params, ref int a_nPos)
        {
            CDataDescriptor[] descriptors = new CDataDescriptor[a_params[a_nPos++].intValue];
            for (int i = 0; i < descriptors.Length; i++)
            {
                descriptors[i] = new CDataDescriptor(a_params[a_nPos].intValue, parseDataType(a_params[a_nPos + 1].Value));
                a_nPos += 2;
            }
            return descriptors;
        }

        private static CAxisParameterData readAxis(IList<ITreeItem> a_params, ref int a_nPos)
        {
            CAxisParameterData axis = new CAxisParameterData(a_params[a_nPos].Value, a_params[a_nPos + 1].Value, a_params[a_nPos + 2].doubleValue, a_params[a_nPos + 3].doubleValue);
            a_nPos += 4;
            return axis;
        }

        protected override void onUpdateFromSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
        }

        protected override void onUpdateToSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
        }

        /// <summary>Every report, the flags, the related reports, and the diagram of each report.</summary>
        public override int getReadItemCount() => m_reports.Count + CReportData.NUMBER_OF_FLAGS + 1 + m_diagrams.Count;

        public override int getWriteItemCount() => 0;

        protected override TParameterErrorInfo onRead(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
        {
            int nItem = 0;
            string strText = CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", m_strExportName);
            for (int i = 0; i < m_reports.Count; i++)
            {
                if (isCommunicationAborted)
                    return TParameterErrorInfo.CANCELED;
                CReadWriteParameter parameter = readItem(createReportReadString(i));
                a_ProgressDelegate(++nItem, parameter.error, strText);
                if (parameter.error.hasError)
                    return parameter.error;
                m_reports[i].setAllDataInvoked(parameter.data);
                isModified = true;
            }
            for (int nFlag = 0; nFlag < CReportData.NUMBER_OF_FLAGS; nFlag++)
            {
                CReadWriteParameter parameter = readItem(m_strFlagParameters[nFlag]);
                a_ProgressDelegate(++nItem, parameter.error, strText);
                if (parameter.error.hasError)
                    return parameter.error;
                setParameterFlagStatus(nFlag, parameter.data);
            }
            CReadWriteParameter related = readItem(m_strRelatedReportsParameter);
            a_ProgressDelegate(++nItem, related.error, strText);
            if (related.error.hasError)
                return related.error;
            setRelatedReportsData(related.data);
            for (int nDiagram = 0; nDiagram < m_diagrams.Count; nDiagram++)
            {
                if (isCommunicationAborted)
                    return TParameterErrorInfo.CANCELED;
                List<CReadWriteParameter> parameters = new List<CReadWriteParameter>();
                if (m_diagrams[nDiagram].isRelativRelatedValid)
                {
                    foreach (string strParameter in m_courseParameters.SelectMany(p => p))
                    {
                        CReadWriteParameter parameter = readItem(createDiagramReadString(nDiagram, strParameter));
                        if (parameter.error.hasError)
                            return parameter.error;
                        parameters.Add(parameter);
                    }
                    setDiagramData(m_diagrams[nDiagram], parameters);
                }
                a_ProgressDelegate(++nItem, TParameterErrorInfo.NO_ERROR, strText);
            }
            if (m_activeReports.Count == 0 && m_reports.Count > 0)
                setLastActiveReport(0);
            applicationRemoteControl.invokeObject.invoke(new MethodInvoker(invokedUpdate));
            return TParameterErrorInfo.NO_ERROR;
        }

        protected override TParameterErrorInfo onWrite(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
        {
            return TParameterErrorInfo.NO_ERROR;
        }

        /// <summary>One row per report: its number, its values and its flags.</summary>
        public override void exportToDataSet(CTurboDataSet a_dataSet)
        {
            CTurboDataTable table = new CTurboDataTable(m_strExportName);
            table.addColumn("Report");
            if (m_reports.Count > 0)
            {
                for (int i = 0; i < m_reports[0].descriptorsCount; i++)
                    table.addColumn(m_reports[0].getLabel(i));
            }
            table.addColumn("Valid");
            table.addColumn("WriteProtected");
            table.addColumn("Reference");
            for (int nReport = 0; nReport < m_reports.Count; nReport++)
            {
                CReportData report = m_reports[nReport];
                List<string> row = new List<string>() { nReport.ToString() };
                for (int i = 0; i < report.descriptorsCount; i++)
                    row.Add(report.getFormatedProcessedValue(i));
                row.Add(report.getIsValid() ? "1" : "0");
                row.Add(report.getIsWriteProtected() ? "1" : "0");
                row.Add(report.getIsReference() ? "1" : "0");
                table.addRow(row.ToArray());
            }
            a_dataSet.addTable(table);
        }

        /// <summary>The reports' parameters come with the file; the diagrams are assigned again.</summary>
        public override void readFromFile(CTroFile a_file)
        {
            assignDiagrams();
            isModified = false;
        }

        public override void writeToFile(CTroFile a_file)
        {
            isModified = false;
        }

        public override void reinitialize()
        {
            foreach (CReportData report in m_reports)
            {
                report.clearAllDataInvoked();
                report.diagram = null;
            }
            foreach (CDiagramData diagram in m_diagrams)
                diagram.initAllAndInvoke();
            m_activeReports.Clear();
            isModified = false;
        }

        public override bool requiresParentDirectoryDataForReading => false;

        /// <summary>The online thread runs while online and the view is visible.</summary>
        public override void verifyOnlineMode()
        {
            if (isOnlineModeActive && gui != null && gui.isVisible)
            {
                if (m_onlineThread == null)
                {
                    m_onlineThread = new CReportOnlineThread(clientConnection, this);
                    m_onlineThread.startThread();
                }
            }
            else if (m_onlineThread != null)
            {
                m_onlineThread.stopThread();
                m_onlineThread.waitForTerminate(true);
                m_onlineThread = null;
            }
        }
        #endregion
    }

    /// <summary>The layout of the report view: its panel tables besides the _LANGUAGE table; the first is the main one.</summary>
    public class CReportViewDataModel : CBaseLayoutEngineDataModel
    {
        public CLayoutTable mainTable => layoutTables.FirstOrDefault();

        protected override bool loadTable(CTurboDataTable a_table)
        {
            if (!a_table.containsColumn("ElementType"))
                return false;
            layoutTables.Add(new CPanelTable(a_table, this));
            return true;
        }
    }
}
