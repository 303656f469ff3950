/*
 * Runs queued one-shot read requests one at a time on its own worker.
 * readParametersFromDeviceAsync enqueues an entry under the queue lock. The worker dequeues it,
 * asks the caller's progress delegate whether to start, then reads through the device module.
 * onProgress forwards each progress step to the same delegate and passes through safePoint, so the
 * read can be paused midway and resumed later. When the queue is empty the worker hands control
 * back to the scheduler.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.GenericSCM2;

namespace IXRIRIO.Communication.Modules
{
    class CReadThread : CCommunicationThread
    {
        CReadQueueEntry m_currentReadQueueEntry = null;

        Queue<CReadQueueEntry> m_readQueue = new Queue<CReadQueueEntry>();

        internal CReadThread(CScm2Base a_baseSCM2)
            : base(a_baseSCM2)
        {
        }

        /// <summary>
        /// The entry being read counts as work, so a read paused inside onProgress still gets its
        /// turn back after higher-priority work.
        /// </summary>
        public override bool hasWork { get { lock (m_readQueue) { return m_currentReadQueueEntry != null || m_readQueue.Count > 0; } } }

        protected override int workerMain()
        {

            while (!m_bTerminate)
            {
                safePoint(false);
                if (m_bTerminate)
                    break;

                int cnt = 0;

                lock (m_readQueue)
                {
                    cnt = m_readQueue.Count;
                }
                // The queue count and the dequeue are taken under separate locks; only this worker
                // dequeues, so a count above zero still holds at the dequeue.
                if (0 == cnt)
                {
                    // No reads are left, so the scheduler re-evaluates and may give the turn to
                    // another worker.
                    safePoint(true);
                    continue;
                }

                lock (m_readQueue)
                {
                    m_currentReadQueueEntry = m_readQueue.Dequeue();
                }

                try
                {
                    if (m_currentReadQueueEntry.progressDelegate != null)
                    {
                        CProgressEventArgs args = new CProgressEventArgs() { actionName = m_currentReadQueueEntry.actionName };
                        m_currentReadQueueEntry.progressDelegate(m_baseSCM2, args);
                        // A cancel before the read starts drops the entry without touching the
                        // device or its parameters.
                        if (args.cancel)
                        {
                            m_currentReadQueueEntry = null;
                            continue;
                        }
                    }
                    m_baseSCM2.readParametersFromDevice(m_currentReadQueueEntry.parameterList, false, onProgress);
                }
                catch (Exception e)
                {
                    m_baseSCM2.addLogLine("CReadThread | workerMain", "Exception catched! Message: " + e.Message);
                    // An exception fills every parameter of the entry with OTHER_ERROR so callers
                    // see the failure instead of stale data.
                    if (m_currentReadQueueEntry != null)
                    {
                        setErrorsInParametersList(m_currentReadQueueEntry.parameterList, RWParameterErrorEnum.OTHER_ERROR, e.Message);
                    }
                }
                m_currentReadQueueEntry = null;
            }

            return 0;
        }

        private void onProgress(object a_sender, CProgressEventArgs a_args)
        {
            // The caller's cancel and termination both set the device's cancel flag; the caller is
            // asked before the safe point, termination is checked after it.
            if (m_currentReadQueueEntry.progressDelegate != null)
            {
                CProgressEventArgs args = new CProgressEventArgs() { actionName = m_currentReadQueueEntry.actionName };
                m_currentReadQueueEntry.progressDelegate(m_baseSCM2, args);
                if (args.cancel)
                    a_args.cancel = true;
            }
            safePoint(false);
            if (m_bTerminate)
                a_args.cancel = true;
        }

        internal void readParametersFromDeviceAsync(string a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate)
        {
            lock (m_readQueue)
            {
                m_readQueue.Enqueue(new CReadQueueEntry() { parameterList = a_ParameterList, actionName = a_strActionName, progressDelegate = a_progressDelegate });
            }
        }

        private class CReadQueueEntry
        {
            public IList<CReadWriteParameter> parameterList { get; set; }
            public String actionName { get; set; }
            public ProgressDelegate progressDelegate { get; set; }
        }
    }
}
