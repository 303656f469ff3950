/*
 * Base for a device communication module that routes all device access through three workers: one
 * for writes, one for one-shot reads and one for cyclic reads. connectToDevice starts the workers
 * before the module-specific connect, and disconnectFromDevice stops them first. Each public
 * request hands work to its worker and then, on a thread-pool thread, calls
 * updateCommunicationThreads. That method pauses all three workers and lets at most one run,
 * preferring writes, then reads, then cyclic reads. Workers call the same method when they run out
 * of work, so the turn passes along. Subclasses supply the actual device calls.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommunicationDatabase;
using IXRIRIO.Communication.Modules;
using IXRIRIO.GenericSCM2;

namespace IXRIRIO.Communication.Modules
{
    public abstract class CScm2Base : IDisposable, ISCM
    {
        private CCyclicReadThread m_cyclicReadThread = null;

        protected bool m_bIsDeviceConnected = false;

        private CReadThread m_readThread = null;

        private CWriteThread m_writeThread = null;

        public abstract string connection { get; set; }

        public abstract String getCommunicationParameter(String a_strParameterName);

        public abstract IList<String> getCommunicationParameterNames();

        public abstract IList<CConnectionInfo> getPossibleConnections();

        public abstract bool isCommunicationParameterSetCompatible(SortedList<String, String> a_ParameterSet);

        public abstract string language { get; set; }

        public abstract ILogging log { get; set; }

        public abstract String moduleName { get; }

        public abstract void setCommunicationParameter(String a_strParameterName, String a_strParameterValue);

        protected abstract bool connectToDeviceInternal();

        protected abstract void disconnectFromDeviceInternal();

        protected abstract void readParametersFromDeviceInternal(IList<CReadWriteParameter> a_paramsList, bool a_bCyclicReadEnabled, ProgressDelegate a_progessDelegate);

        protected abstract void writeParametersToDeviceInternal(IList<CReadWriteParameter> a_paramsList, ProgressDelegate a_progessDelegate);


        public virtual void Dispose()
        {
            cleanupCommunicationThreads();
        }

        public void connectToDevice()
        {

            addLogLine("CBaseSCM2 | connectToDevice | ", "Starting communication threads ... ");
            // Workers are created only when missing, so repeated connects reuse running workers;
            // they start before the device connect and stay parked until
            // updateCommunicationThreads allows one.
            if (m_writeThread == null)
            {
                m_writeThread = new CWriteThread(this);
                m_writeThread.startThread();
            }
            if (m_readThread == null)
            {
                m_readThread = new CReadThread(this);
                m_readThread.startThread();
            }
            if (m_cyclicReadThread == null)
            {
                m_cyclicReadThread = new CCyclicReadThread(this);
                m_cyclicReadThread.startThread();
            }
            addLogLine("CBaseSCM2 | connectToDevice | ", "Communication threads started.");

            // The connected flag holds whatever the subclass reports; the workers keep running
            // even when it is false.
            m_bIsDeviceConnected = connectToDeviceInternal(); // call scm2 specific implementation
            addLogLine("CBaseSCM2 | connectToDevice | ", "Calling SCM specific connectToDevice method ... result: " + m_bIsDeviceConnected);
        }

        public void disconnectFromDevice()
        {
            addLogLine("CUdoBaseScm2 | disconnectFromDevice | ", "Stopping communication threads ... ");
            // Workers are stopped before the device is disconnected so none is mid-transfer when
            // the link goes away; errors from the subclass disconnect are ignored and the flag is
            // cleared anyway.
            cleanupCommunicationThreads();
            addLogLine("CUdoBaseScm2 | disconnectFromDevice | ", "Communication threads stopped.");
            try
            {
                disconnectFromDeviceInternal(); // call scm2 specific implementation
            }
            catch
            {
            }
            m_bIsDeviceConnected = false;
        }

        public bool isDeviceConnected()
        {
            return m_bIsDeviceConnected;
        }

        public void readParametersFromDeviceAsync(string a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate)
        {
            addLogLine("CBaseSCM2 | readParametersFromDeviceAsync", "Queuing read action ...");
            // Requires connectToDevice first, since the worker field is null before it and after a
            // disconnect. The update runs on the thread pool because pausing the workers can block
            // until one reaches a safe point.
            m_readThread.readParametersFromDeviceAsync(a_strActionName, a_ParameterList, a_progressDelegate);
            ThreadPool.QueueUserWorkItem(state =>
            {
                updateCommunicationThreads();
            });
        }

        public void writeParametersToDeviceAsync(string a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate)
        {
            addLogLine("CBaseSCM2 | writeParametersToDeviceAsync", "Queuing write action ...");
            m_writeThread.writeParametersToDeviceAsync(a_strActionName, a_ParameterList, a_progressDelegate);
            ThreadPool.QueueUserWorkItem(state =>
            {
                updateCommunicationThreads();
            });
        }

        public void readParametersCyclic(IList<CReadWriteParameter> a_ParameterList)
        {
            addLogLine("CBaseSCM2 | readParametersCyclic", "Starting cyclic read ...");
            // An empty list makes the cyclic worker report no work, which stops cyclic reading.
            m_cyclicReadThread.readParametersCyclic(a_ParameterList);
            ThreadPool.QueueUserWorkItem(state =>
            {
                updateCommunicationThreads();
            });
        }

        public void addLogLine(String a_strSource, String a_strMessage)
        {
            addLogLine(a_strSource, a_strMessage, 0);
        }

        /// <summary>
        /// Forwards to the subclass's log; the two-argument overload uses priority 0.
        /// </summary>
        public void addLogLine(String a_strSource, String a_strMessage, int a_nPriority)
        {
            log.addLogLine(a_strSource, a_strMessage, a_nPriority);
        }

        private void cleanupCommunicationThreads()
        {
            if (m_readThread != null)
            {
                m_readThread.stopThread(); // schedule read thread to end
                m_readThread.waitForTerminate(); // wait until read thread terminates
            }
            if (m_writeThread != null)
            {
                m_writeThread.stopThread(); // schedule write thread to end
                m_writeThread.waitForTerminate(); // wait until write thread terminates
            }
            if (m_cyclicReadThread != null)
            {
                m_cyclicReadThread.stopThread(); // schedule cyclic read thread to end
                m_cyclicReadThread.waitForTerminate(); // wait until cyclic read thread terminates
            }

            // The fields are cleared together under the same lock that updateCommunicationThreads
            // takes, so it sees either all workers or none.
            lock (this)
            {
                m_readThread = null;
                m_writeThread = null;
                m_cyclicReadThread = null;
            }
        }

        protected bool onProgress(ProgressDelegate a_progessDelegate)
        {
            // Returns false only when the delegate sets cancel; having no delegate means continue.
            // Subclasses can call it between device steps.
            if (a_progessDelegate != null)
            {
                CProgressEventArgs args = new CProgressEventArgs();
                a_progessDelegate(this, args);
                if (args.cancel)
                    addLogLine("CBaseSCM2 | onProgress", "(canceled by onProgress-Event)");
                return (!args.cancel);
            }
            return true;
        }

        internal void readParametersFromDevice(IList<CReadWriteParameter> a_paramsList, bool a_bCyclicReadEnabled, ProgressDelegate a_progessDelegate)
        {
            this.readParametersFromDeviceInternal(a_paramsList, a_bCyclicReadEnabled, a_progessDelegate);
        }

        internal void updateCommunicationThreads()
        {
            lock (this)
            {
                // Before a connect or after cleanup there are no workers, and nothing is
                // scheduled.
                if (m_writeThread == null)
                    return;
                if (m_readThread == null)
                    return;
                if (m_cyclicReadThread == null)
                    return;

                // All three are paused first, each call waiting for its worker to reach a safe
                // point, so none touches the device while the next one is picked.
                m_writeThread.allowRunning(false);
                m_readThread.allowRunning(false);
                m_cyclicReadThread.allowRunning(false);

                // Example: with an empty write queue, one queued read and a non-empty cyclic list,
                // only the read worker runs; when its queue empties it calls back here and the
                // cyclic worker takes over.
                if (m_writeThread.hasWork)
                {
                    m_writeThread.allowRunning(true);
                }
                else if (m_readThread.hasWork)
                {
                    m_readThread.allowRunning(true);
                }
                else if (m_cyclicReadThread.hasWork)
                {
                    m_cyclicReadThread.allowRunning(true);
                }
            }
        }

        internal void writeParametersToDevice(IList<CReadWriteParameter> a_paramsList, ProgressDelegate a_progessDelegate)
        {
            this.writeParametersToDeviceInternal(a_paramsList, a_progessDelegate);
        }
    }
}
