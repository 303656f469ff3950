using System;
using IXRIRIO.Common.Diagnostics;

namespace IXRIRIO.LittleTools
{
    internal class CAsyncEvent<SenderType, EventArgsType> : CBaseEvent
    {
        #region Fields

        private readonly EventArgsType m_eventArgs;

        private readonly AsyncEventHandler<SenderType, EventArgsType> m_eventHandler;

        private readonly SenderType m_sender;
        private readonly String m_strId;

        #endregion Fields

        #region ID property

        public override string id
        {
            get { return this.m_strId; }
        }

        #endregion ID property

        #region Constructor

        /// <summary>
        /// <para>Constructor for an event object used by the named events system</para>
        /// </summary>
        public CAsyncEvent(AsyncEventHandler<SenderType, EventArgsType> a_eventHandler,
                           SenderType a_sender,
                           EventArgsType a_eventArgs,
                           String a_strId)
        {
            this.m_eventHandler = a_eventHandler;
            this.m_sender = a_sender;
            this.m_eventArgs = a_eventArgs;
            this.m_strId = a_strId;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// <para>[For internal use only]</para>
        /// <para>
        /// Builds the done event list and the event statistics list based on an event object
        /// and invokes the desired interface event handler.
        /// </para>
        /// </summary>
        protected override void raise()
        {
            // A null handler makes this event a no-op without trace output.
            if (this.m_eventHandler == null)
            {
                return;
            }

            // The trace label names process although it is written from raise; search traces under
            // "CAsyncEvent.process".
            CTracer.traceMethodBegin("CAsyncEvent.process", new[] { "Raising asynchronous Event \"" + this.m_strId + "\" ..." });

            try
            {
                // The handler runs on whichever thread calls process(), usually the queue thread;
                // its exceptions reach CBaseEvent.process after the end trace.
                this.m_eventHandler(this.m_sender, this.m_eventArgs);
            }
            finally
            {
                CTracer.traceMethodEnd("CAsyncEvent.process", new[] { "Asynchronous Event \"" + this.m_strId + "\" raised" });
            }
        }

        #endregion Methods
    }
}
