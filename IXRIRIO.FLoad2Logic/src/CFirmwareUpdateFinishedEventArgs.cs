using System;

namespace IXRIRIO.FLoad2Logic
{
    /// <summary>
    /// Carries the result of the firmware update that has finished.
    /// </summary>
    public class CFirmwareUpdateFinishedEventArgs : EventArgs
    {
        public bool wasSuccessful { get; private set; }

        public CFirmwareUpdateFinishedEventArgs(bool a_bWasSuccessful)
        {
            wasSuccessful = a_bWasSuccessful;
        }
    }
}
