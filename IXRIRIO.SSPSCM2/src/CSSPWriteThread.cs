using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.GenericSCM2;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.SSPSCM2 {
    /// <summary>
    /// Creates a communication thread that waits for write calls (Queue).
    /// On a write call the given values will be written to the device.
    /// </summary>
    class CSSPWriteThread : CCommunicationThread {

        /// <summary>
        /// writes to this list
        /// </summary>
        private Queue<CWriteQueueEntry> m_writeQueue = new Queue<CWriteQueueEntry>();

        public override bool hasWork {
            get {
                // Shortly after any communication the thread keeps reporting work even with an
                // empty queue.
                if (isShortTimeAfterCommunication) {
                    return true;
                }
                // An entry that has been dequeued but not finished still counts as work, so the
                // thread is reported busy until the finally block clears it.
                lock (m_writeQueue) {
                    if (m_currentWriteQueueEntry != null) {
                        return true;
                    }
                    return (m_writeQueue.Count > 0);
                }
            }
        }

        private CWriteQueueEntry m_currentWriteQueueEntry = null;

        internal CSSPWriteThread(SspScm2Controller a_sspscm)
            : base(a_sspscm) {
        }

        protected override int workerMain() {
            while (!m_bTerminate) {
                safePoint();
                if (m_bTerminate) {
                    break;
                }
                int entries = 0;
                lock (m_writeQueue) {
                    entries = m_writeQueue.Count;
                }
                // With nothing queued the loop only passes through safePoint and checks the
                // terminate flag again.
                if (entries == 0) {
                    safePoint();
                    continue;
                }

                // The count was read in a separate lock, so the entry is taken under a new lock;
                // only this loop removes entries, so the queue cannot be empty here.
                lock (m_writeQueue) {
                    m_currentWriteQueueEntry = m_writeQueue.Dequeue();
                }
                m_sspscm.doDelayOperationsAtSafePoint();
                try {
                    TParameterErrorInfo errorInfo = m_sspscm.preCommandAction();
                    // When the pre-command step fails, nothing is sent; every parameter in the
                    // entry gets that error and the same timestamp.
                    if (errorInfo.hasError) {
                        long abstime = CPerformanceCounter.getAbsoluteMS();
                        foreach (CReadWriteParameter rwp in m_currentWriteQueueEntry.parameterList) {
                            rwp.error = errorInfo;
                            rwp.timeStamp = abstime;
                        }
                        continue;
                    }
                    if (m_currentWriteQueueEntry.progressDelegate != null) {
                        CProgressEventArgs e = new CProgressEventArgs();
                        e.actionName = m_currentWriteQueueEntry.actionName;
                        m_currentWriteQueueEntry.progressDelegate(m_sspscm, e);

                        // A cancel from the first progress call drops the whole entry before any
                        // value is written.
                        if (e.cancel) {
                            continue;
                        }
                    }
                
                    m_sspscm.SspCore.writeParametersToDevice(m_currentWriteQueueEntry.parameterList, progress);
                    // Every path ends in continue, so the finally block always runs before the
                    // next loop pass, whether the write succeeded, was cancelled or failed.
                    continue;
                } catch (Exception ex) {
                    long abstime = CPerformanceCounter.getAbsoluteMS();
                    // Any exception marks every parameter of the entry as an unknown error
                    // carrying the exception message, all with one timestamp.
                    foreach (CReadWriteParameter rwp in m_currentWriteQueueEntry.parameterList) {
                        rwp.error = new TParameterErrorInfo() {
                            errorEnum = RWParameterErrorEnum.OTHER_ERROR,
                            errorText = ex.Message
                        };
                        rwp.timeStamp = abstime;
                    }
                    continue;
                } finally {
                    // The current entry is cleared under the queue lock so hasWork never sees the
                    // queue empty while an entry is still between dequeue and completion.
                    lock (m_writeQueue) {
                        updateLastCommunicationTime();
                        m_currentWriteQueueEntry = null;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Informs the safePoint that we want to abort this communication
        /// </summary>
        /// <param name="a_sender">not used</param>
        /// <param name="a_args">Args of the event to inform the ssp send thread about cancel request</param>
        private void progress(object a_sender, CProgressEventArgs a_args) {
            // The caller's progress delegate is asked again during each progress call, so it can
            // still cancel after writing has begun.
            if (m_currentWriteQueueEntry.progressDelegate != null) {
                CProgressEventArgs args = new CProgressEventArgs();
                args.actionName = m_currentWriteQueueEntry.actionName;
                m_currentWriteQueueEntry.progressDelegate(m_sspscm, args);

                if (args.cancel) {
                    a_args.cancel = true;
                }
            }
            safePoint();
            // A closed link or a terminate request also cancels the write, even if the caller did
            // not ask for it.
            if (!m_sspscm.SspCore.isOpen) {
                a_args.cancel = true;
            }
            if (m_bTerminate) {
                a_args.cancel = true;
            }
            m_sspscm.checkBaudrateFallback();
        }

        /// <summary>
        /// Writes the given ParameterList parameter to the connected device.
        /// </summary>
        /// <param name="a_strActionName">Name of the action to perform on the device.</param>
        /// <param name="a_ParameterList">A list with all parameters to change.</param>
        /// <param name="a_progressDelegate">A delegate which shows progress of the write communication.</param>
        internal void writeParametersToDeviceAsync(string a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate) {
            // Entries are only queued here; a null delegate just skips progress reporting and
            // cancel checks from the caller.
            lock (m_writeQueue) {
                m_writeQueue.Enqueue(new CWriteQueueEntry() {
                    parameterList = a_ParameterList,
                    actionName = a_strActionName,
                    progressDelegate = a_progressDelegate,
                });
            }
        }

        private class CWriteQueueEntry {

            /// <summary>
            /// Property for the parameterList with all parameters to write.
            /// </summary>
            public IList<CReadWriteParameter> parameterList { get; set; }

            /// <summary>
            /// Property for the actionName for the progress event called while writing.
            /// </summary>
            public string actionName { get; set; }

            /// <summary>
            /// Property for the progressDelegate used for progressEventArgs.
            /// </summary>
            public ProgressDelegate progressDelegate { get; set; }
        }
    }
}
