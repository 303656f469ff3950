using System;
using System.Collections.Generic;
using System.Globalization;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisCommonPositionerSIF.Histogram
{
    /// <summary>
    /// The histograms of one positioner as the database holds them: one object (its ID is the
    /// communication parameter "HistogramObjectID" of the database's current protocol table, read
    /// when the SIF is created, before the module connects) with index0Count sets of index1Count intervals,
    /// set s starting at index s * index1Count. The sets fill the archives in their order
    /// (lifetime, days, weeks, months, years), e.g. 8 sets give a lifetime archive of 1 set and a
    /// days archive of 7.
    /// </summary>
    class CHistogramData
    {
        /// <summary>How many sets each archive holds at most; the years take what is left.</summary>
        private static readonly int[] ARCHIVE_SIZES = { 1, 7, 4, 12, int.MaxValue };
        private static readonly string[] ARCHIVE_EXPORT_NAMES = { "lifetime", "days", "weeks", "months", "years" };

        public int intervalCount { get; private set; }
        public List<CHistogramArchive> archives { get; private set; } = new List<CHistogramArchive>();

        public CHistogramData(int a_nIndex0Count, int a_nIndex1Count, IBaseDatabase a_database, IApplicationControlManagerBase a_applicationRemoteControl)
        {
            intervalCount = a_nIndex1Count;
            int nObjectID = int.Parse(a_database.currentMainTable.currentSdcProtocolTable.getCommunicationParameterValue("HistogramObjectID"), CultureInfo.InvariantCulture);
            int nSet = 0;
            for (int nArchive = 0; nArchive < ARCHIVE_SIZES.Length && nSet < a_nIndex0Count; nArchive++)
            {
                CHistogramArchive archive = new CHistogramArchive(ARCHIVE_EXPORT_NAMES[nArchive], intervalCount, a_database, a_applicationRemoteControl);
                for (int i = 0; i < ARCHIVE_SIZES[nArchive] && nSet < a_nIndex0Count; i++, nSet++)
                    archive.histogramSets.Add(new CHistogramSet(nObjectID << 16 | (nSet * intervalCount)));
                archives.Add(archive);
            }
        }
    }

    /// <summary>One archive of histograms (e.g. the days): its sets in the order of the device.</summary>
    class CHistogramArchive
    {
        private readonly int m_nIntervalCount;
        private readonly IBaseDatabase m_database;
        private readonly IApplicationControlManagerBase m_applicationRemoteControl;

        public string exportName { get; private set; }
        public List<CHistogramSet> histogramSets { get; private set; } = new List<CHistogramSet>();

        public CHistogramArchive(string a_strExportName, int a_nIntervalCount, IBaseDatabase a_database, IApplicationControlManagerBase a_applicationRemoteControl)
        {
            exportName = a_strExportName;
            m_nIntervalCount = a_nIntervalCount;
            m_database = a_database;
            m_applicationRemoteControl = a_applicationRemoteControl;
        }

        /// <summary>The parameter ID of the first interval of set a_nSetIndex.</summary>
        public int getFirstParameterIndex(int a_nSetIndex) => histogramSets[a_nSetIndex].firstObjectParameterIndex;

        private IBaseParameter getParameter(int a_nSetIndex, int a_nInterval) => m_database.currentParameterTable.parameters[getFirstParameterIndex(a_nSetIndex) + a_nInterval];

        public int getData(int a_nSetIndex, int a_nInterval) => getParameter(a_nSetIndex, a_nInterval).intValue;

        public void setData(int a_nSetIndex, int a_nInterval, int a_nValue, TParameterDataSource a_source)
        {
            IBaseParameter parameter = getParameter(a_nSetIndex, a_nInterval);
            parameter.intValue = a_nValue;
            parameter.parameterSource = a_source;
        }

        /// <summary>
        /// Stores a set as the device sends it: one hex number (Intel byte order) per interval, all
        /// of the same length.
        /// </summary>
        public void setData(int a_nSetIndex, string a_strRawData)
        {
            int nSize = a_strRawData.Length / m_nIntervalCount;
            MethodInvoker task = new MethodInvoker(delegate
            {
                for (int i = 0; i < m_nIntervalCount; i++)
                {
                    string strValue = a_strRawData.Substring(i * nSize, nSize);
                    uint nValue = 0;
                    for (int nByte = strValue.Length - 2; nByte >= 0; nByte -= 2)
                        nValue = nValue << 8 | Convert.ToByte(strValue.Substring(nByte, 2), 16);
                    setData(a_nSetIndex, i, (int)nValue, TParameterDataSource.TDS_SERIAL_INTERFACE);
                }
            });
            m_applicationRemoteControl.invokeObject.invoke(task);
        }

        /// <summary>Sets every interval of every set back to its default.</summary>
        public void clear()
        {
            MethodInvoker task = new MethodInvoker(delegate
            {
                for (int nSet = 0; nSet < histogramSets.Count; nSet++)
                {
                    for (int i = 0; i < m_nIntervalCount; i++)
                    {
                        IBaseParameter parameter = getParameter(nSet, i);
                        parameter.Value = parameter.defaultValue;
                        parameter.parameterSource = TParameterDataSource.TDS_NODE;
                    }
                }
            });
            m_applicationRemoteControl.invokeObject.invoke(task);
        }
    }

    /// <summary>One histogram: its intervals are the parameters from firstObjectParameterIndex on.</summary>
    class CHistogramSet
    {
        public int firstObjectParameterIndex { get; private set; }

        public CHistogramSet(int a_nFirstObjectParameterIndex)
        {
            firstObjectParameterIndex = a_nFirstObjectParameterIndex;
        }
    }
}
