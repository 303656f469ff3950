using IXRIRIO.GenericSCM2;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;

using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.SSPSCM2
{
    /// <summary>
    /// This thread reads individually all parameters and then quits
    /// </summary>
    internal class CSSPReadThread : CCommunicationThread
    {
        /// <summary>
        /// Parameters to be read from the device
        /// </summary>
        private class CReadQueueEntry
        {
            /// <summary>
            /// Parameters to be read
            /// </summary>
            public IList<CReadWriteParameter> parameterList { get; set; }

            /// <summary>
            /// User readable name of the operation (for cancel dialog)
            /// </summary>
            public string actionName { get; set; }

            /// <summary>
            /// Delegate for operation notification
            /// </summary>
            public ProgressDelegate progressDelegate { get; set; }
        }

        /// <summary>
        /// Current command in work - necessary for progress feedback
        /// </summary>
        private CReadQueueEntry m_currentReadQueueEntry;

        /// <summary>
        /// Every access is made under a lock on this queue, because producers enqueue from other
        /// threads.
        /// </summary>
        private Queue<CReadQueueEntry> m_readQueue = new Queue<CReadQueueEntry>();
        
        /// <summary>
        /// Worker main loop.
        /// </summary>
        override protected int workerMain()
        {
            //While not terminated
            while (!m_bTerminate)
            {
                //Safe point before command is dequeued
                safePoint();
                //Break if terminated...
                if (m_bTerminate)
                    break;

                // The count is taken under the lock and then released; only this worker dequeues,
                // so the count cannot shrink before the dequeue.
                int nrOfQueueEntries = 0;

                //Check if something has been queued
                lock (m_readQueue)
                {
                    nrOfQueueEntries = m_readQueue.Count;
                }

                // An empty queue passes two safe points per loop and so yields the port without
                // sleeping.
                if (nrOfQueueEntries == 0)
                {
                    //safe point is necessary only for code safety - otherwise ok, because this thread has no lock
                    safePoint();
                }
                else
                {
                    //Dequeue queued command
                    lock (m_readQueue)
                    {
                        // Kept in a field so the progress callback and hasWork can see the active
                        // entry.
                        m_currentReadQueueEntry = m_readQueue.Dequeue();
                    }

                    //Run delay operations                    
                    m_sspscm.doDelayOperationsAtSafePoint();

                    try
                    {
                        //Let plugin extension do some single run specific things
                        TParameterErrorInfo errorInfo = m_sspscm.preCommandAction();
                        // A plugin error marks the whole request and skips the read; continue
                        // still runs the finally block, which clears the current entry.
                        if (errorInfo.hasError)
                        {
                            long stamp = CPerformanceCounter.getAbsoluteMS();
                            foreach (var parameter in m_currentReadQueueEntry.parameterList)
                            {
                                parameter.error = errorInfo;
                                parameter.timeStamp = stamp;
                            }
                            // The loop goes on to the next entry without asking the progress
                            // delegate.
                            continue;
                        }

                        //Check if the operation has been cancelled
                        if (m_currentReadQueueEntry.progressDelegate != null)
                        {
                            // The first call, before any device access, lets the caller cancel a
                            // request that was queued earlier.
                            CProgressEventArgs progressArgs = new CProgressEventArgs { actionName = m_currentReadQueueEntry.actionName };
                            m_currentReadQueueEntry.progressDelegate(m_sspscm, progressArgs);
                            if (progressArgs.cancel)
                                continue;
                        }

                        //Read the parameters
                        m_sspscm.SspCore.readParametersFromDevice(m_currentReadQueueEntry.parameterList, false, new ProgressDelegate(progress));
                    }
                    catch (Exception exception)
                    {
                        //Set exception to all parameters
                        long stamp = CPerformanceCounter.getAbsoluteMS();
                        // A null parameter list would fail here as well, inside the catch block.
                        foreach (var parameter in m_currentReadQueueEntry.parameterList)
                        {
                            parameter.error = new TParameterErrorInfo { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = exception.Message };
                            parameter.timeStamp = stamp;
                        }
                    }
                    finally
                    {
                        lock (m_readQueue)
                        {
                            // Clearing the entry under the queue lock keeps hasWork from reporting
                            // no work between dequeue and completion.
                            updateLastCommunicationTime();

                            //Complete notification
                            m_currentReadQueueEntry = null;
                        }
                    }
                }
            } //while

            //Success (for thread termination mostly)
            return 0;
        }

        /// <summary>
        /// Progress feedback for SSP
        /// </summary>
        /// <param name="a_sender"></param>
        /// <param name="a_args"></param>
        private void progress(object a_sender, CProgressEventArgs a_args)
        {
            //Notify UI
            if (m_currentReadQueueEntry.progressDelegate != null)
            {
                // New arguments are built for the caller, so only the cancel flag is copied back,
                // never cleared.
                CProgressEventArgs progressArgs = new CProgressEventArgs(a_args.isSafePoint) { actionName = m_currentReadQueueEntry.actionName };

                // Runs on the worker thread, so the delegate has to marshal any UI update itself.
                m_currentReadQueueEntry.progressDelegate(m_sspscm, progressArgs);
                // A caller's cancel is combined with the later checks and can only set the flag.
                if (progressArgs.cancel)
                    a_args.cancel = true;
            }

            //Check if a new cyclic read job is queued
            if (a_args.isSafePoint)
                safePoint();

            //If not open, the port was closed from the main thread, so abort now
            if (!m_sspscm.SspCore.isOpen)
                a_args.cancel = true;

            //If we have been terminated, abort operation
            if (m_bTerminate)
                a_args.cancel = true;

            // Runs after the cancel checks, on every progress step.
            m_sspscm.checkBaudrateFallback();
        }

        /// <summary>
        /// Queue a read action for later execution
        /// </summary>
		/// <param name="a_strActionName">Name of the operation for cancel dialog</param>
		/// <param name="a_ParameterList">Parameters to be read</param>
		/// <param name="a_progressDelegate">Optional delegate for progress indication</param>
		internal void readParametersFromDevice(string a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate)
        {
            //Queue reading of parameters from device            
            lock (m_readQueue)
            {
                // Only queues the request; the reads happen later on the worker and report back
                // through the delegate and the parameter objects.
                m_readQueue.Enqueue(new CReadQueueEntry { parameterList = a_ParameterList, actionName = a_strActionName, progressDelegate = a_progressDelegate });
            }
        }

        /// <summary>
        /// Has this thread any pending work?
        /// </summary>
        public override bool hasWork
        {
            get
            {
                // Reports true while a request is being read, not only while entries are queued.
                lock (m_readQueue)
                {
                    //Is a read command in progress?
                    if (m_currentReadQueueEntry != null)
                        return true;

                    //Is anything in the queue?
                    return m_readQueue.Count > 0;
                }
            }
        }

        internal CSSPReadThread(SspScm2Controller a_sspscm) : base(a_sspscm)  { }
    }
}
