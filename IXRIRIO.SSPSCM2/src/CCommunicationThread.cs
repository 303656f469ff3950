using System;
using System.Threading;

using IXRIRIO.GenericSCM2;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.SSPSCM2
{
	/// <summary>
	/// This class is a base for communication with the SSP device, which runs in a separate thread.
	/// This thread can only access the serial port and nothing else (except information for the logging).
	/// A subclass must start a command with a call to <see cref="safePoint">safePoint</see>.
	/// This is necessary, because it is not clear at which point the threads use the serial port.
	/// If no one uses it, no communication error should be generated and no operation will be aborted.
	/// Because of this system we have no guarantee to read all pending data in one call (additional data at least).
	/// </summary>
	internal abstract class CCommunicationThread :CMyBaseWorkerThread
	{
		/// <summary>
		/// Shared controller that schedules the running thread and owns the serial core.
		/// </summary>
		protected SspScm2Controller m_sspscm;

        /// <summary>
        /// Manages access of worker threads to shared resources
        /// </summary>
        private volatile bool m_bAllowRunning;

        /// <summary>
        /// Manages access of worker threads to shared resources\n
        /// true, if thread is in safe position and has no access to shared resources
        /// </summary>
        private volatile bool m_bInSafePosition;

        /// <summary>
        /// Triggers thread if thread is allowed to run again
        /// and has access to shared resources
        /// </summary>
        private AutoResetEvent m_triggerAllowRunningEvent = new AutoResetEvent(false);

        /// <summary>
        /// Triggers if thread is in safe position and has no access to shared resources
        /// </summary>
        private AutoResetEvent m_triggerSafePositionEvent = new AutoResetEvent(false);

        /// <summary>
        /// Time in msec to substitute the wait time for another thread to run.\n
        /// Tested on Windows10 - Threads are started immediately.
        /// </summary>
        private readonly TimeSpan TASK_SWITCH_WAIT_TIME = new TimeSpan(0, 0, 0, 0, 100);

        /// <summary>
        /// Last communication (after. read, write)
        /// </summary>
        private DateTime m_lastCommunicationTime;

        /// <summary>
        /// update last communication time
        /// </summary>
        protected void updateLastCommunicationTime()
        {
            // Local wall-clock time; a clock change can make isShortTimeAfterCommunication true or
            // false for one interval.
            m_lastCommunicationTime = DateTime.Now;
        }

        /// <summary>
        /// checks if TASK_SWITCH_WAIT_TIME after communication since nobody has substitute the necessary switch time to safe position
        /// </summary>
        protected bool isShortTimeAfterCommunication
        {
            // Example: the last communication 40 ms ago gives true, 150 ms ago gives false, with
            // the 100 ms window.
            get { return ((DateTime.Now - m_lastCommunicationTime) < TASK_SWITCH_WAIT_TIME); }
        }

        /// <summary>
        /// true, if thread is in safe position, which means: It has no access to shared resources
        /// </summary>
        public bool isInSafePosition
        {
            get { return m_bInSafePosition; }
        }

        /// <summary>
        /// Defines whether thread is allowed to use shared resources\n
        /// false: thread stops at the next safe position (do not force it)\n
        /// true: thread is allowed to start with shared resources and goes on
        /// </summary>
        /// <param name="a_bAllowRunning"></param>
        public void allowRunning(bool a_bAllowRunning)
        {
            //if state has not changed - do nothing
            if (a_bAllowRunning == m_bAllowRunning)
                return;

            // The flag is written before the event is set, so a thread woken in safePoint sees the
            // new value; a thread not yet waiting reads the flag directly.
            m_bAllowRunning = a_bAllowRunning;
            m_triggerAllowRunningEvent.Set();

            //If thread has to stop, wait till thread in safe position
            //Wait with timeout to avoid dead halt
            if (!m_bAllowRunning)
            {
                // Returns only once the worker has reached safePoint or is terminating; the 100 ms
                // timed wait rechecks both flags, so a missed or early event cannot block forever.
                while (!m_bInSafePosition && !m_bTerminate)
                {
                    m_triggerSafePositionEvent.WaitOne(100);
                }
            }
        }

        /// <summary>
        /// Call this before every access to a shared resources
        /// </summary>
        protected void safePoint()
        {
            //Set variables like allowRunning
            m_bInSafePosition = true;
            // The event is raised only when a stop is pending, which is the case
            // allowRunning(false) is waiting for.
            if (!m_bAllowRunning)
            {
                //Trigger if thread is in safe position
                m_triggerSafePositionEvent.Set();
            }

            //Run delay operations
            m_sspscm.doDelayOperationsAtSafePoint();

            //Run selectRunningThread
            m_sspscm.selectRunningThread();

            //Wait (can be break by terminate)
            while (!m_bAllowRunning && !m_bTerminate)
            {
                // A timed wait instead of an endless one, so a terminate request is noticed within
                // about 100 ms even without a signal.
                m_triggerAllowRunningEvent.WaitOne(100);
            }
            // Cleared only after permission is granted or termination is requested, so the worker
            // is never marked unsafe while it is held.
            m_bInSafePosition = false;
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="a_sspscm"></param>
        internal CCommunicationThread(SspScm2Controller a_sspscm)
		{
			// No null check; safePoint and the subclasses dereference this on every cycle.
			m_sspscm = a_sspscm;
		}

        /// <summary>
        /// Has this thread any pending work?
        /// </summary>
        public abstract bool hasWork { get; }
    }
}
