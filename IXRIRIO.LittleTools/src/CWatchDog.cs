using System;
using System.Timers;

namespace IXRIRIO.LittleTools
{
    /// <summary>
    /// The class acts as a watchdog and delivers its
    /// initially configured interval feedback via the bark event.
    /// Its main use is to keep the GUI interactive and responsive at all times.
    /// </summary>
    public sealed class CWatchDog : IDisposable
    {
        #region Events

        /// <summary>
        /// Watchdog event, delivers neither EventArgs nor object Sender
        /// </summary>
        public event EventHandler bark;

        #endregion Events

        #region Properties

        /// <summary>
        /// Wakeup threshold property. Changing the threshold resets the watchdog interval
        /// (in behalf of the thread to be monitored).
        /// </summary>
        public double threshold
        {
            get { return this.m_timer.Interval; }
            // The setter accepts any double; System.Timers.Timer rejects zero or negative
            // intervals.
            set { this.m_timer.Interval = value; }
        }

#endregion Properties

        #region Members

        private object m_myLock = new object();
        private Timer m_timer;

#endregion Members

        #region Constructor

        /// <summary>
        /// Watchdog class constructor
        /// </summary>
        /// <param name="a_nThreshold">Interval in milliseconds</param>
        public CWatchDog(int a_nThreshold)
        {
            // The timer is created stopped; no ticks arrive until start() is called.
            this.m_timer = new Timer(a_nThreshold);

            this.m_timer.Elapsed += this.timer_Elapsed;
        }

#endregion Constructor

        #region Bark

        /// <summary>
        /// Call-back called upon the elapsation of the timer interval.
        /// </summary>
        /// <param name="a_sender">Timer</param>
        /// <param name="a_elapsedEventArgs">Elapsed event data</param>
        private void timer_Elapsed(Object a_sender, ElapsedEventArgs a_elapsedEventArgs)
        {
            // Checking Enabled drops a tick that was already queued when stop() ran.
            if (this.m_timer.Enabled && this.bark != null)
            {
                // Ticks arrive on a thread-pool thread; GUI subscribers must marshal themselves.
                this.bark(this, new EventArgs());
            }
        }

#endregion Bark

        #region Methods

        /// <summary>
        /// Stops and disposes the timer
        /// </summary>
        public void Dispose()
        {
            this.m_timer.Stop();

            this.m_timer.Elapsed -= this.timer_Elapsed;

            this.m_timer.Dispose();
        }

        /// <summary>
        /// Resets the async watchdog's interval and starts delivering ticks, again.
        /// </summary>
        public void feed()
        {
            // Reassigning the same interval restarts the countdown of System.Timers.Timer,
            // delaying the next bark by a full threshold.
            this.m_timer.Interval = this.m_timer.Interval;
        }

        /// <summary>
        /// Starts the timer
        /// </summary>
        public void start()
        {
            this.m_timer.Start();
        }

        /// <summary>
        /// Stops the timer but doesn't reset its last interval configuration
        /// </summary>
        public void stop()
        {
            this.m_timer.Stop();
        }

#endregion Methods
    }
}
