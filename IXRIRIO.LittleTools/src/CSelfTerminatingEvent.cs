using IXRIRIO.Common.Diagnostics;

namespace IXRIRIO.LittleTools
{
    /// <summary>
    /// <para>
    /// Self-terminating event object which represents a self-terminating, generic event
    /// which implicitly requires no interface or event handler object.
    /// </para>
    /// <para>
    /// <para>Note:</para>
    /// <para>
    /// The number of CSelfTerminatingEvents is comparatively small,
    /// they often associate action but seldom data. Other than that,
    /// they behave like any other event and greatly profit from the
    /// systems numerous perks.
    /// </para>
    /// </para>
    /// </summary>
    public class CSelfTerminatingEvent : CBaseEvent
    {
        #region Properties

        public override string id
        {
            get { return "CSelfTerminatingEvent"; }
        }

        #endregion Properties

        #region CBaseEvent interface

        /// <summary>
        /// Raising only writes a trace of the async flag and delay; no handler or data is involved,
        /// which is why no interface is required.
        /// </summary>
        protected override void raise()
        {
            CTracer.traceInfo(this.id, new[] { this.isAsync.ToString(), this.asyncDelay.ToString() });
        }

        #endregion CBaseEvent interface

        #region Constructor

        /// <summary>
        /// Inherits isAsync = true from CBaseEvent, so the event is queued unless told otherwise.
        /// </summary>
        public CSelfTerminatingEvent()
        {
        }

        #endregion Constructor
    }
}
