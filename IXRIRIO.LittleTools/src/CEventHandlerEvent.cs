using System;
using IXRIRIO.Common.Diagnostics;

namespace IXRIRIO.LittleTools
{
    /// <summary>
    /// Event object encapsulating an EventHandler interface implementation
    /// for use with the named events system
    /// </summary>
    public class CEventHandlerEvent : CBaseEvent
    {
        #region Fields

        private readonly EventHandler m_eventHandler;
        private readonly object m_sender;

        /// <summary>
        /// Fallback id used when the two-argument constructor is chosen; the three-argument
        /// constructor overwrites it after chaining.
        /// </summary>
        private readonly string m_strId = "CEventHandlerEvent";

        #endregion Fields

        #region ID property

        public override string id
        {
            get { return this.m_strId; }
        }

        #endregion ID property

        #region Constructor

        /// <summary>
        /// Constructor for an EventHandler interface event object based
        /// on the EventHandler object for use with the named events system
        /// </summary>
        /// <param name="a_sender">Object emitting the event</param>
        /// <param name="a_eventHandler">EventHandler object</param>
        public CEventHandlerEvent(object a_sender, EventHandler a_eventHandler)
        {
            this.m_sender = a_sender;
            this.m_eventHandler = a_eventHandler;
        }

        /// <summary>
        /// Constructor for an EventHandler interface event object based
        /// on the EventHandler object for use with the named events system
        /// </summary>
        /// <param name="a_sender">Object emitting the event</param>
        /// <param name="a_eventHandler">EventHandler interface object</param>
        /// <param name="a_strId">textual event ID</param>
        public CEventHandlerEvent(object a_sender, EventHandler a_eventHandler, string a_strId)
            : this(a_sender, a_eventHandler)
        {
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
            // A null handler makes raising a silent no-op, with no begin or end trace written.
            if (this.m_eventHandler == null)
            {
                return;
            }

            CTracer.traceMethodBegin("CEventHandlerEvent.raise", new[] { "Raising EventHandlerEvent \"" + this.id + "\" ..." });

            // The finally block writes the end trace even when the handler throws; the exception
            // still propagates to CBaseEvent.process, which traces it.
            try
            {
                // The handler always receives EventArgs.Empty, so handlers get no payload through
                // this event type.
                this.m_eventHandler.Invoke(this.m_sender, EventArgs.Empty);
            }
            finally
            {
                CTracer.traceMethodEnd("CEventHandlerEvent.raise", new[] { "EventHandlerEvent \"" + this.id + "\" raised" });
            }
        }

        #endregion Methods
    }

    /// <summary>
    /// Event object encapsulating a strongly typed EventHandler interface implementation
    /// for use with the named events system
    /// </summary>
    /// <typeparam name="TEventArgs">EventArgs derived class</typeparam>
    public class CEventHandlerEvent<TEventArgs> : CBaseEvent
        where TEventArgs : EventArgs
    {
        #region Fields

        private readonly TEventArgs m_eventArgs;
        private readonly EventHandler<TEventArgs> m_eventHandler;
        private readonly object m_sender;

        /// <summary>
        /// Shares the same default id as the non-generic event, so trace output cannot tell the two
        /// apart unless an id is passed in.
        /// </summary>
        private readonly string m_strId = "CEventHandlerEvent";

        #endregion Fields

        #region ID property

        public override string id
        {
            get { return this.m_strId; }
        }

        #endregion ID property

        #region Constructor

        /// <summary>
        /// Constructor for a strongly typed EventHandler interface event object
        /// based on the TEventHandler object for use with the named events system
        /// </summary>
        /// <param name="a_sender">Object emitting the event</param>
        /// <param name="a_eventHandler">EventHandler interface object</param>
        /// <param name="a_eventArgs">Linked user data</param>
        public CEventHandlerEvent(object a_sender,
                                  EventHandler<TEventArgs> a_eventHandler,
                                  TEventArgs a_eventArgs)
        {
            this.m_sender = a_sender;
            this.m_eventHandler = a_eventHandler;
            this.m_eventArgs = a_eventArgs;
        }

        /// <summary>
        /// Constructor for a strongly typed EventHandler interface event object
        /// based on the TEventHandler object for use with the named events system
        /// </summary>
        /// <param name="a_sender">Object emitting the event</param>
        /// <param name="a_eventHandler">EventHandler interface object</param>
        /// <param name="a_eventArgs">Linked user data</param>
        /// <param name="a_strId">textual event ID</param>
        public CEventHandlerEvent(object a_sender,
                                  EventHandler<TEventArgs> a_eventHandler,
                                  TEventArgs a_eventArgs,
                                  string a_strId)
            : this(a_sender, a_eventHandler, a_eventArgs)
        {
            this.m_strId = a_strId;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// <para>[For internal use only]</para>
        /// <para>
        /// Invokes the desired interface event handler.
        /// </para>
        /// </summary>
        protected override void raise()
        {
            // A null handler returns without tracing; the stored arguments are then never
            // delivered.
            if (this.m_eventHandler == null)
            {
                return;
            }

            CTracer.traceMethodBegin("CEventHandlerEvent.raise", new[] { "Raising EventHandlerEvent \"" + this.id + "\" ..." });

            // End trace is written in finally so begin and end traces stay paired even when the
            // handler throws.
            try
            {
                // The arguments object captured at construction is passed as is, so a change made
                // to it before the queue runs the event is seen by the handler.
                this.m_eventHandler.Invoke(this.m_sender, this.m_eventArgs);
            }
            finally
            {
                CTracer.traceMethodEnd("CEventHandlerEvent.raise", new[] { "EventHandlerEvent \"" + this.id + "\" raised" });
            }
        }

        #endregion Methods
    }
}
