/*
 * Drives one timeline over wall-clock time. start records the start time, sets the state to Active
 * and hooks a dispatcher timer's tick. Each tick measures elapsed time from the start. Before the
 * duration is reached it raises currentTimeInvalidated. At or past the duration it either stops
 * and raises completed, or applies the end value once more and switches to Filling. stop only sets
 * a flag, which a later tick before the end acts on. State changes raise currentStateInvalidated
 * only when the state actually differs.
 */
using System;

namespace IXRIRIO.GARNOTEC
{
    public delegate void ClockEventHandler<T>(CAnimationClock<T> a_clock, EventArgs e);

    public class CAnimationClock<T>
    {
        public event ClockEventHandler<T> completed;
        public event ClockEventHandler<T> currentTimeInvalidated;
        public event ClockEventHandler<T> currentStateInvalidated;

        /// <summary>
        /// Not public; clocks are made through the timeline's createClock.
        /// </summary>
        protected internal CAnimationClock(CAnimationTimeline<T> a_animation)
        {
            this.timeline = a_animation;
        }

        /// <summary>
        /// Restarting resets the start time and elapsed time, clears any stop request and releases
        /// the timer the clock held, then hooks the given timer.
        /// </summary>
        internal void start(IDispatcherTimer a_timer)
        {
            m_bStopRequest = false;
            m_startTime = DateTime.Now;
            m_currentTime = new TimeSpan();
            currentState = ClockState.Active;

            if (m_timer != null)
            {
                m_timer.tick -= tick;
                m_timer.stop();
            }
            m_timer = a_timer;
            m_timer.tick += tick;
            m_timer.startAnimationTick();
        }

        public void stop()
        {
            m_bStopRequest = true;
        }

        private void tick(object sender, EventArgs e)
        {
            // Elapsed time comes from the clock, not from summed tick intervals, so late ticks do
            // not slow the animation.
            TimeSpan tsDelta = DateTime.Now - m_startTime;
            // With CDuration.forever the end is TimeSpan.MaxValue, so this branch is never
            // reached.
            if (tsDelta >= timeline.duration.timeSpan)
            {
                // Clamped to the end: with a 1 s duration and a tick at 1.03 s, currentTime is 1 s
                // and progress is 1.0.
                m_currentTime = timeline.duration.timeSpan;
                if (timeline.fillBehavior == FillBehavior.Stop)
                {
                    // doStop switches to Stopped and raises currentStateInvalidated before
                    // completed fires.
                    doStop();
                    if (completed != null)
                        completed(this, EventArgs.Empty);
                }
                else
                {
                    // Under hold fill the end value is applied once more, then the clock switches
                    // to Filling and stops ticking, so that value remains.
                    if (currentTimeInvalidated != null)
                        currentTimeInvalidated(this, EventArgs.Empty);
                    currentState = ClockState.Filling;
                    m_timer.tick -= tick;
                    m_timer.stop();
                }
            }
            else
            {
                // A pending stop request is honoured only on a tick before the end; at the end the
                // fill behavior decides.
                if (m_bStopRequest)
                    doStop();
                else
                {
                    m_currentTime = tsDelta;
                    if (currentTimeInvalidated != null)
                        currentTimeInvalidated(this, EventArgs.Empty);
                }
            }
        }

        private void doStop()
        {
            currentState = ClockState.Stopped;
            // The tick handler is unhooked only while the timer reports itself active.
            if (m_timer.isActive)
            {
                m_timer.tick -= tick;
                m_timer.stop();
            }
            m_bStopRequest = false;
        }

        public TimeSpan? currentTime
        {
            get
            {
                // A stopped clock has no current time.
                if (m_currentState == ClockState.Stopped)
                    return null;
                return m_currentTime;
            }
        }

        public double? currentProgress
        {
            get
            {
                if (m_currentState == ClockState.Stopped)
                    return null;
                // A clock with a forever duration reports zero progress.
                if (timeline.duration == CDuration.forever)
                    return 0.0;
                // A zero duration (also the default) has nothing to run through, so it is at its end.
                if (timeline.duration.timeSpan == TimeSpan.Zero)
                    return 1.0;
                // Elapsed over duration: 250 ms of a 1000 ms duration gives 0.25.
                return m_currentTime.TotalMilliseconds / timeline.duration.timeSpan.TotalMilliseconds;
            }
        }

        public CAnimationTimeline<T> timeline { get; private set; }

        public ClockState currentState
        {
            get
            {
                return m_currentState;
            }
            private set
            {
                // Assigning the same state raises nothing, so restarting an Active clock raises no
                // state event.
                if (m_currentState != value)
                {
                    m_currentState = value;
                    if (currentStateInvalidated != null)
                        currentStateInvalidated(this, EventArgs.Empty);
                }
            }
        }

        private IDispatcherTimer m_timer = null;
        private bool m_bStopRequest = false;

        private TimeSpan m_currentTime = new TimeSpan();
        private DateTime m_startTime;
        /// <summary>
        /// Starts as Stopped, so the first start raises a state change to Active.
        /// </summary>
        private ClockState m_currentState = ClockState.Stopped;
    }
}
