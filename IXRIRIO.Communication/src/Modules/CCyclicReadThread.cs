/*
 * Reads one parameter list from the device over and over, pausing 100 ms between rounds.
 * readParametersCyclic swaps the list under a lock and raises a changed flag. The worker reads a
 * snapshot, and onProgress cancels an ongoing read when the list changed, so the new list is read
 * at once without the pause. With an empty list the worker hands its turn back to the scheduler.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.GenericSCM2;

namespace IXRIRIO.Communication.Modules
{
    class CCyclicReadThread : CCommunicationThread
    {
        bool m_bCyclicListChanged = false;

        List<CReadWriteParameter> m_cyclicList = new List<CReadWriteParameter>();

        Object m_myLock = new Object();

        internal CCyclicReadThread(CScm2Base a_baseSCM2)
            : base(a_baseSCM2)
        {
        }

        public override bool hasWork { get { lock (m_myLock) { return m_cyclicList.Count > 0; } } }

        protected override int workerMain()
        {

            while (!m_bTerminate)
            {
                safePoint(false);
                if (m_bTerminate)
                    break;

                // Monitor is used instead of lock so the lock can be released on either branch
                // before safePoint or the device read, letting readParametersCyclic replace the
                // list meanwhile.
                Monitor.Enter(m_myLock);

                if (m_cyclicList.Count == 0)
                {
                    Monitor.Exit(m_myLock);
                    safePoint(true);
                }
                else
                {
                    CReadWriteParameter[] paramsArray = m_cyclicList.ToArray();
                    Monitor.Exit(m_myLock);

                    // Cleared before the read so that only changes made during this round cancel
                    // it or skip the pause.
                    m_bCyclicListChanged = false;
                    try
                    {
                        m_baseSCM2.readParametersFromDevice(paramsArray, true, onProgress);
                    }
                    catch (Exception e)
                    {
                        this.m_baseSCM2.addLogLine("CCyclicReadThread | workerMain", "Exception catched! Message: " + e.Message);
                        this.setErrorsInParametersList(paramsArray, RWParameterErrorEnum.OTHER_ERROR, e.Message);
                    }

                    // Wait a bit only if list has not changed meanwhile
                    if (!m_bCyclicListChanged)
                    {
                        Thread.Sleep(100);
                    }
                }
            }

            return 0;
        }

        private void onProgress(object a_sender, CProgressEventArgs a_args)
        {
            // Being a safe point here lets the scheduler pause a long cyclic read between progress
            // steps, for example when a write is queued.
            safePoint(false);
            if (m_bCyclicListChanged)
                a_args.cancel = true;
            if (m_bTerminate)
                a_args.cancel = true;
        }

        internal void readParametersCyclic(IList<CReadWriteParameter> a_parameterList)
        {
            lock (m_myLock)
            {
                m_cyclicList.Clear();
                m_cyclicList.Capacity = a_parameterList.Count;
                m_cyclicList.AddRange(a_parameterList);

                m_bCyclicListChanged = true;
            }
        }
    }
}
