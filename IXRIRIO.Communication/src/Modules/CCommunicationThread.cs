/*
 * Lets a scheduler pause and resume a device worker only at points the worker chooses. The
 * scheduler calls allowRunning(false) and blocks until the worker sits in safePoint, which the
 * worker calls between units of work; allowRunning(true) lets it continue. Two volatile flags hold
 * the shared state, and the two auto-reset events only wake the 100 ms polling waits early.
 * setErrorsInParametersList marks a whole batch as failed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.GenericSCM2;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.Communication.Modules
{
    abstract class CCommunicationThread : CMyBaseWorkerThread
    {
        volatile bool m_bAllowRunning = false;
        volatile bool m_bInSafePosition = false;
        protected CScm2Base m_baseSCM2;

        private AutoResetEvent m_triggerAllowRunningEvent = new AutoResetEvent(false);

        private AutoResetEvent m_triggerSafePositionEvent = new AutoResetEvent(false);

        internal CCommunicationThread(CScm2Base a_baseSCM2)
        {
            m_baseSCM2 = a_baseSCM2;
        }

        public abstract bool hasWork { get; }

        public void allowRunning(bool a_bAllowRunning)
        {
            // Repeating the current state neither signals nor waits, so disallowing a worker that
            // is already parked returns at once.
            if (m_bAllowRunning == a_bAllowRunning)
                return;

            m_bAllowRunning = a_bAllowRunning;
            m_triggerAllowRunningEvent.Set();

            if (!m_bAllowRunning)
            {
                // A worker already parked in safePoint has its flag set, so this loop ends
                // immediately; the inherited terminate flag also ends it.
                while (!m_bInSafePosition && !m_bTerminate)
                {
                    m_triggerSafePositionEvent.WaitOne(100);
                }
            }
        }

        protected void safePoint(bool a_bCallUpdate)
        {
            // Set before updateCommunicationThreads runs: that call disallows this very thread,
            // and with the flag already true its allowRunning(false) returns instead of waiting on
            // itself.
            m_bInSafePosition = true;

            if (!m_bAllowRunning)
            {
                m_triggerSafePositionEvent.Set();
            }

            if (a_bCallUpdate)
                m_baseSCM2.updateCommunicationThreads();

            while (true)
            {
                while (!m_bAllowRunning && !m_bTerminate)
                {
                    m_triggerAllowRunningEvent.WaitOne(100);
                }
                m_bInSafePosition = false;
                Thread.MemoryBarrier();

                // Running may have been disallowed again before the flag was cleared; park again
                // so the disallowing caller is never released while this worker is active.
                if (m_bAllowRunning || m_bTerminate)
                    break;

                m_bInSafePosition = true;
                m_triggerSafePositionEvent.Set();
            }
        }

        protected void setErrorsInParametersList(IList<CReadWriteParameter> a_paramsList, RWParameterErrorEnum a_errorEnum, String a_errorText)
        {
            if (a_paramsList == null)
                throw new ArgumentNullException("The parameters list may not be null!");

            if (String.IsNullOrEmpty(a_errorText))
                throw new ArgumentNullException("The error text may not be null or empty!");

            // Each parameter loses its data and gets the error and the current absolute
            // millisecond timestamp; an empty list changes nothing.
            foreach (CReadWriteParameter param in a_paramsList)
            {
                param.data = null;
                param.error = new TParameterErrorInfo() { errorEnum = a_errorEnum, errorText = a_errorText };
                param.timeStamp = CPerformanceCounter.getAbsoluteMS();
            }
        }
    }
}
