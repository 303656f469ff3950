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
}
