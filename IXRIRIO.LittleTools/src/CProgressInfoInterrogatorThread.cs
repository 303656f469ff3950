using System;
using System.Threading;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.LittleTools
{
    /// <summary>
    /// Wrapper thread for reporting progress info changes beyond thread boundaries in blocking operations
    /// <para>
    /// The class uses a <see cref="GetProgressInfoDelegate"/> and hurls progress info
    /// changes via a given action during a blocking operation.
    /// </para>
    /// </summary>
    public class CProgressInfoInterrogatorThread : CMyWorkerThread
    {
        #region Members

        private readonly GetProgressInfoDelegate m_getProgressInfoDelegate;
        private readonly int m_nPollingIntervalInMs;
        private readonly Action<TProgressInfo> m_progressInfoChangedAction;

        #endregion Members

        #region Event

        public event EventHandler Ended;

        #endregion Event

        #region Properties

        /// <summary>
        /// Last known progress info. Gets updated in every progress info change.
        /// </summary>
        public TProgressInfo lastProgressInfo { get; private set; }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Interrogator class for notifying a progress info action via a GetProgressInfoDelegate
        /// </summary>
        /// <param name="a_getProgressInfoDelegate">Delegate for getting a TProgressInfo object</param>
        /// <param name="a_progressInfoChangedAction">
        /// Action to be invoked and provided with the TProgressInfo object
        /// whenever the progress info changes
        /// during the process that is to be monitored.
        /// </param>
        /// <param name="a_nPollingIntervalInMs">
        /// Polling interval in milliseconds. The plausible interval ranges from 20 to 1000 milliseconds.
        /// </param>
        public CProgressInfoInterrogatorThread(GetProgressInfoDelegate a_getProgressInfoDelegate,
                                               Action<TProgressInfo> a_progressInfoChangedAction,
                                               int a_nPollingIntervalInMs)
        {
            if (a_getProgressInfoDelegate == null)
            {
                throw new ArgumentNullException(
                    "The GetProgressInfoDelegate object may not be null!");
            }

            if (a_progressInfoChangedAction == null)
            {
                throw new ArgumentNullException(
                    "The progress info changed action object may not be null!");
            }

            // Accepted range is 20 to 1000 ms inclusive; 19 or 1001 throws before any field is
            // assigned.
            if ((a_nPollingIntervalInMs < 20) ||
                (a_nPollingIntervalInMs > 1000))
            {
                throw new ArgumentOutOfRangeException(
                    "The polling interval must be between 20 and 1000 milliseconds!");
            }

            this.m_getProgressInfoDelegate = a_getProgressInfoDelegate;
            this.m_progressInfoChangedAction = a_progressInfoChangedAction;

            this.m_nPollingIntervalInMs = a_nPollingIntervalInMs;
        }

        #endregion Constructor

        #region Main

        /// <summary>
        /// The first snapshot is always reported, even if it already shows 100 %, in which case the
        /// loop never runs.
        /// </summary>
        protected override int workerMain()
        {
            // initial invocation in every case
            this.lastProgressInfo = this.m_getProgressInfoDelegate();
            this.m_progressInfoChangedAction(this.lastProgressInfo);

            TProgressInfo currentProgressInfo;

            // The loop ends on a soft termination request or once the last reported progress
            // reaches 100; a source that never reaches 100 keeps polling until terminated.
            while ((!this.isTerminating) && // this is the soft-termination request
                (this.lastProgressInfo.progress < 100))
            {
                // getting the current progress info
                currentProgressInfo = this.m_getProgressInfoDelegate();

                // if current and last progress info objects differ
                // the progress info action gets invoked.
                if (!TProgressInfo.areEqual(currentProgressInfo, this.lastProgressInfo))
                {
                    // The action sees only changed snapshots, compared deeply including children,
                    // so equal consecutive polls produce no call.
                    this.m_progressInfoChangedAction(currentProgressInfo);

                    // necessarily, if the progress info action gets invoked
                    // the current progress info object becomes the new last progress info object
                    this.lastProgressInfo = currentProgressInfo;
                }

                // polling interval 
                Thread.Sleep(this.m_nPollingIntervalInMs);
            }

            // announcing the end of the interrogation
            if (this.Ended != null)
            {
                // Ended is raised on the worker thread, so subscribers that touch a GUI must
                // marshal themselves.
                this.Ended(this, EventArgs.Empty);
            }

            return 0;
        }

        #endregion Main
    }
}
