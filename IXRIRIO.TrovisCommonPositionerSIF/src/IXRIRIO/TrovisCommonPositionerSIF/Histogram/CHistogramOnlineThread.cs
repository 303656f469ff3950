using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.TrovisCommonPositionerSIF.Histogram
{
    /// <summary>
    /// Reads the shown set of the histogram cyclically while its SIF is online and hands each new
    /// reading to the SIF; choosing another archive or set registers the read of that set.
    /// </summary>
    class CHistogramOnlineThread : CMyWorkerThread
    {
        const int SLEEP_TIME = 500;

        private readonly IClientConnection m_protocolAdapter;
        private readonly CHistogramSIF m_parentSif;

        public CHistogramOnlineThread(IClientConnection a_protocolAdapter, CHistogramSIF a_parentSif)
        {
            m_protocolAdapter = a_protocolAdapter;
            m_parentSif = a_parentSif;
        }

        protected override int workerMain()
        {
            string strGroupName = Guid.NewGuid().ToString();
            CReadWriteParameter parameter = null;
            try
            {
                while (!m_bTerminate)
                {
                    string strID = m_parentSif.createReadString(m_parentSif.currentArchive.getFirstParameterIndex(m_parentSif.currentIndexInCurrentArchive), m_parentSif.histogramData.intervalCount);
                    if (parameter == null || parameter.id != strID)
                    {
                        m_protocolAdapter.clearGroup(strGroupName);
                        parameter = new CReadWriteParameter() { id = strID };
                        m_protocolAdapter.readGroupCyclicRegister(strGroupName, new List<CReadWriteParameter>() { parameter });
                    }
                    if (parameter.timeStamp != 0 && !parameter.error.hasError)
                    {
                        parameter.timeStamp = 0;
                        m_parentSif.setNewData(parameter.data);
                    }
                    sleep(SLEEP_TIME);
                }
            }
            finally
            {
                m_protocolAdapter.clearGroup(strGroupName);
            }
            return 0;
        }
    }
}
