/*
 * Runs the report's online polling loop: registers a cyclic read of the flag parameters and the
 * related-reports parameter, then every two seconds hands new readings to the parent SIF, serves
 * pending diagram reads and write-protection writes, and calls invokedUpdate on the invoke
 * object's thread when needed. The loop runs until m_bTerminate is set, then clears the cyclic
 * group.
 */
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;
using System;
using System.Collections.Generic;

namespace IXRIRIO.TrovisCommonPositionerSIF.DynamicTestReport
{
    class CReportOnlineThread : CMyWorkerThread
    {
        IClientConnection m_protocolAdapter;
        CReportSif m_parentSif;

        const int SLEEP_TIME = 2000;

        public CReportOnlineThread(IClientConnection a_protocolAdapter, CReportSif a_parentSif) : base(a_parentSif.gui.invokeObject)
        {
            m_parentSif = a_parentSif;
            m_protocolAdapter = a_protocolAdapter;
        }

        List<CReadWriteParameter> m_rwParameterListFlags;
        CReadWriteParameter m_rwParameterRelatedReports;

        protected override int workerMain()
        {
            string strGroupName = null;
            string strGroupName2 = null;
            string strWpGroupName = null;

            try
            {
                // Fresh GUIDs give each group a unique name: one for the cyclic read, one for
                // diagram reads and one for write-protection writes.
                strGroupName = Guid.NewGuid().ToString();
                strGroupName2 = Guid.NewGuid().ToString();
                strWpGroupName = Guid.NewGuid().ToString();

                // Both must exist before createReadGroup, which registers exactly these objects.
                m_rwParameterListFlags = m_parentSif.createRWParameterFlags();
                m_rwParameterRelatedReports = new CReadWriteParameter();
                m_rwParameterRelatedReports.id = m_parentSif.createDiagramRelatedReportsReadString();

                createReadGroup(strGroupName);

                while (!m_bTerminate)
                {
                    try
                    {
                        int nIndex = 0;
                        foreach (CReadWriteParameter rwParam in m_rwParameterListFlags)
                        {
                            // A nonzero timeStamp marks an unconsumed reading; it is reset to 0
                            // only after an error-free value is handed on, so a reading with an
                            // error is checked again next cycle.
                            if (rwParam.timeStamp != 0)
                            {
                                if (!rwParam.error.hasError)
                                {
                                    rwParam.timeStamp = 0;
                                    m_parentSif.setParameterFlagStatus(nIndex, rwParam.data);
                                }
                            }
                            // Counts every entry, skipped or not, so the index passed to
                            // setParameterFlagStatus is the entry's list position.
                            nIndex++;
                        }

                        if (m_rwParameterRelatedReports.timeStamp != 0)
                        {
                            if (!m_rwParameterRelatedReports.error.hasError)
                            {
                                m_rwParameterRelatedReports.timeStamp = 0;
                                m_parentSif.setRelatedReportsData(m_rwParameterRelatedReports.data);
                            }
                        }

                        if (m_parentSif.RequestedRWParameterReportDiagramData.Count > 0)
                        {
                            // The requested list is read as a one-shot async group, polled until
                            // progress reaches 100, then cleared before the parent updates its
                            // diagram data.
                            m_protocolAdapter.readGroupAsync(strGroupName2, m_parentSif.RequestedRWParameterReportDiagramData);

                            byte nProgress = 0;
                            RWParameterErrorEnum state;
                            do
                            {
                                m_protocolAdapter.getAsyncGroupState(strGroupName2, out state, out nProgress);
                            }
                            while (nProgress < 100);

                            m_protocolAdapter.clearGroup(strGroupName2);

                            m_parentSif.updateReportDiagramData();
                        }

                        if (m_parentSif.RequestedRWParameterWriteProtection != null)
                        {
                            List<CReadWriteParameter> listOfRWParameter = new List<CReadWriteParameter>() { m_parentSif.RequestedRWParameterWriteProtection };
                            // The write uses the same object, so its data is saved first and put
                            // back after the write completes.
                            string strBackup = m_parentSif.RequestedRWParameterWriteProtection.data;
                            m_protocolAdapter.writeGroupAsync(strWpGroupName, listOfRWParameter);

                            byte nProgress = 0;
                            RWParameterErrorEnum state;
                            do
                            {
                                m_protocolAdapter.getAsyncGroupState(strWpGroupName, out state, out nProgress);
                            }
                            while (nProgress < 100);

                            m_protocolAdapter.clearGroup(strWpGroupName);

                            m_parentSif.RequestedRWParameterWriteProtection.data = strBackup;

                            m_parentSif.updateWriteProtection();
                        }

                        MethodInvoker method = new MethodInvoker(
                            delegate
                            {
                                m_parentSif.invokedUpdate();
                            }
                        );
                        // Runs invokedUpdate directly when already on the invoke object's thread,
                        // otherwise through invoke.
                        if (m_IInvokeObject.isInvokeRequired)
                        {
                            m_IInvokeObject.invoke(method);
                        }
                        else
                        {
                            method();
                        }
                    }
                    catch (CommunicationUtils.CGetLastErrorException)
                    {
                        // Cyclic update is broken. Wait until last Error disappears.
                        sleep(SLEEP_TIME);
                        // The continue skips the normal sleep, so after this error the loop waits
                        // just once before retrying.
                        continue;
                    }

                    sleep(SLEEP_TIME);
                }
                // Reached only after m_bTerminate ends the loop.
                m_protocolAdapter.clearGroup(strGroupName);
            }
            catch (Exception)
            {
                // Any other exception ends the thread; the cyclic group is cleared if its name was
                // set, and errors from that cleanup are ignored so workerMain still returns 0.
                try
                {
                    if (strGroupName != null)
                    {
                        m_protocolAdapter.clearGroup(strGroupName);
                    }
                }
                catch { }
            }


            return 0;
        }

        void createReadGroup(string a_strGroupName)
        {
            // Copies the flag parameters into a new list and appends the related-reports parameter
            // last, so the cyclic group reads flags and related reports together.
            List<CReadWriteParameter> rwParameters = new List<CReadWriteParameter>();

            foreach (CReadWriteParameter rwParam in m_rwParameterListFlags)
            {
                rwParameters.Add(rwParam);
            }
            rwParameters.Add(m_rwParameterRelatedReports);

            m_protocolAdapter.readGroupCyclicRegister(a_strGroupName, rwParameters);
        }
    }
}
