using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.StandardTrovisCommonSIF.EventLogging
{
    /// <summary>
    /// Reads the device's total counter once a second while the event log is online and reads the
    /// entries logged since the last pass; a counter below the last one (the device's log was
    /// reset) starts the read-out again.
    /// </summary>
    class CEventLoggingOnlineThread : CMyWorkerThread
    {
        const int SLEEP_TIME = 1000;

        private readonly CEventLoggingSif m_sif;

        public CEventLoggingOnlineThread(IClientConnection a_protocolAdapter, CEventLoggingSif a_sif)
        {
            m_sif = a_sif;
        }

        protected override int workerMain()
        {
            m_sif.totalCounter = 0;
            CEventLoggingConfiguration configuration = m_sif.eventLoggingConfiguration;
            while (!m_bTerminate)
            {
                int nCounter;
                CReadWriteParameter counter = m_sif.readItem(configuration.totalCounterObjectID);
                if (!counter.error.hasError && int.TryParse(counter.data, out nCounter) && nCounter != m_sif.totalCounter)
                {
                    if (nCounter < m_sif.totalCounter)
                    {
                        m_sif.resetEventLoggingDataReadOut();
                        m_sif.totalCounter = 0;
                    }
                    var items = m_sif.getCommunicationItems(configuration.eventLoggingFields, nCounter, m_sif.totalCounter);
                    if (items != null)
                    {
                        m_sif.bDataConsistence = false;
                        bool bComplete = true;
                        foreach (TEventLoggingCommunicationItem item in items)
                        {
                            CReadWriteParameter data = m_sif.readItem(item.readString);
                            if (data.error.hasError || m_bTerminate)
                            {
                                bComplete = false;
                                break;
                            }
                            m_sif.eventLoggingData.processAndSetData(item, data.data, false);
                        }
                        if (bComplete)
                        {
                            m_sif.totalCounter = nCounter;
                            m_sif.bDataConsistence = true;
                            m_sif.eventLoggingData.onDataChanged();
                            m_sif.gui?.updateData();
                        }
                    }
                }
                sleep(SLEEP_TIME);
            }
            return 0;
        }
    }
}
