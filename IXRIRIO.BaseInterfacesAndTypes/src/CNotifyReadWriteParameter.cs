/*
 * Extends the read/write parameter so that storing a new time stamp raises
 * parameterProcessedEvent, letting listeners react each time the stamp changes.
 */
namespace IXRIRIO.BaseInterfacesAndTypes
{
    using System;
    public class CNotifyReadWriteParameter : CReadWriteParameter
    {
        public event EventHandler parameterProcessedEvent;

        #region CReadWriteParameter Members

        public override long timeStamp
        {
            get
            {
                return base.timeStamp;
            }
            set
            {
                // Assigning the same value again raises nothing, and the null check skips the call
                // when no handler is attached.
                if (base.timeStamp != value)
                {
                    base.timeStamp = value;
                    if (parameterProcessedEvent != null)
                    {
                        parameterProcessedEvent(this, EventArgs.Empty);
                    }
                }
            }
        }
        #endregion
    }
}
