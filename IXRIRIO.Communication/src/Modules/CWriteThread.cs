/*
 * Runs queued write requests one at a time on its own worker, which the scheduler puts ahead of
 * both read workers. writeParametersToDeviceAsync enqueues an entry under the queue lock. The
 * worker dequeues it, lets the caller's delegate veto it, and writes through the device module.
 * During the write, onProgress relays each step to that delegate and passes a safe point, and an
 * exception marks every parameter of the entry with an error. An empty queue hands the turn back
 * to the scheduler.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.GenericSCM2;

namespace IXRIRIO.Communication.Modules
{
    class CWriteThread : CCommunicationThread
    {
        CWriteQueueEntry m_currentWriteQueueEntry = null;

        Queue<CWriteQueueEntry> m_writeQueue = new Queue<CWriteQueueEntry>();

        internal CWriteThread(CScm2Base a_baseSCM2)
            : base(a_baseSCM2)
        {
        }

        /// <summary>
        /// A write paused midway still has its current entry, so it counts as work and is resumed
        /// before any read.
        /// </summary>
        public override bool hasWork { get { lock (m_writeQueue) { return m_currentWriteQueueEntry != null || m_writeQueue.Count > 0; } } }

        protected override int workerMain()
        {

            while (!m_bTerminate)
            {
                // Parks here whenever the scheduler has given the turn to another worker.
                safePoint(false);
                if (m_bTerminate)
                    break;

                int cnt = 0;

                lock (m_writeQueue)
                {
                    cnt = m_writeQueue.Count;
                }
                if (0 == cnt)
                {
                    safePoint(true);
                    continue;
                }

                lock (m_writeQueue)
                {
                    // Only this worker dequeues, so the count checked above is still positive.
                    m_currentWriteQueueEntry = m_writeQueue.Dequeue();
                }

                try
                {
                    if (m_currentWriteQueueEntry.progressDelegate != null)
                    {
                        CProgressEventArgs args = new CProgressEventArgs() { actionName = m_currentWriteQueueEntry.actionName };
                        m_currentWriteQueueEntry.progressDelegate(m_baseSCM2, args);
                        if (args.cancel)
                        {
                            // A veto skips the entry; its parameters are left as they were.
                            m_currentWriteQueueEntry = null;
                            continue;
                        }
                    }
                    m_baseSCM2.writeParametersToDevice(m_currentWriteQueueEntry.parameterList, onProgress);
                }
                catch (Exception e)
                {
                    m_baseSCM2.addLogLine("CWriteThread | workerMain", "Exception catched! Message: " + e.Message);
                    if (m_currentWriteQueueEntry != null)
                    {
                        setErrorsInParametersList(m_currentWriteQueueEntry.parameterList, RWParameterErrorEnum.OTHER_ERROR, e.Message);
                    }
                }
                // Cleared after the write whether it succeeded or threw, so hasWork no longer
                // counts this entry.
                m_currentWriteQueueEntry = null;
            }

            return 0;
        }

        private void onProgress(object a_sender, CProgressEventArgs a_args)
        {
            if (m_currentWriteQueueEntry.progressDelegate != null)
            {
                CProgressEventArgs args = new CProgressEventArgs() { actionName = m_currentWriteQueueEntry.actionName };
                m_currentWriteQueueEntry.progressDelegate(m_baseSCM2, args);
                if (args.cancel)
                    a_args.cancel = true;
            }
            // Pausing here lets the scheduler stop a long write between steps; termination cancels
            // the rest of the write.
            safePoint(false);
            if (m_bTerminate)
                a_args.cancel = true;
        }

        internal void writeParametersToDeviceAsync(string a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate)
        {
            lock (m_writeQueue)
            {
                m_writeQueue.Enqueue(new CWriteQueueEntry() { parameterList = a_ParameterList, actionName = a_strActionName, progressDelegate = a_progressDelegate });
            }
        }

        private class CWriteQueueEntry
        {
            public IList<CReadWriteParameter> parameterList { get; set; }
            public String actionName { get; set; }
            public ProgressDelegate progressDelegate { get; set; }
        }
    }
}
