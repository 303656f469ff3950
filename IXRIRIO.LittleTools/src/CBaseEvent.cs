using System;
using IXRIRIO.Common.Diagnostics;

namespace IXRIRIO.LittleTools
{
    /// <summary>
    /// Base class for event objects used by the named events system
    /// </summary>
    public abstract class CBaseEvent : IAsyncProcessingQueueCommand
    {
        #region ID property

        /// <summary>
        /// ID (name) of the event - this is a unique identifier,
        /// <para>not to be confused with a system numerical event ID</para>.
        /// </summary>
        public abstract string id { get; }

        #endregion ID property

        #region Methods

        /// <summary>
        /// <para>[For internal use only]</para>
        /// <para>
        /// Builds the done event list and the event statistics list based on an event object
        /// and invokes the desired interface event handler.
        /// </para>
        /// </summary>
        protected abstract void raise();

        #endregion Methods

        #region Constructors

        /// <summary>
        /// <para>Constructor for an event object used by the named events system</para>
        /// </summary>
        public CBaseEvent()
        {
            // Events and commands default to asynchronous, so a queue hands them to its background
            // thread unless a caller clears this flag first.
            this.isAsync = true;
        }

        #endregion Constructors

        #region AdvancedEvent interface

        /// <summary>
        /// Delay in ms
        /// </summary>
        public int asyncDelay { get; set; }

        public bool isAsync { get; set; }

        public bool isCancelled { get; set; }

        /// <summary>
        /// Process the command in asynchronous mode
        /// </summary>
        public void process()
        {
            // Any exception from raise() is traced under the event id and swallowed, so one
            // failing handler never stops the queue that calls process().
            try
            {
                this.raise();
            }
            catch (Exception exception)
            {
                CTracer.traceException(this.id, exception);
            }
        }

        #endregion AdvancedEvent interface
    }
}
