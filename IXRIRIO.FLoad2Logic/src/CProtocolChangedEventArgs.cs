/*
 * Event data for protocolChanged, carrying the device manager created for the newly selected
 * protocol.
 */
using System;
using IXRIRIO.FLoad2BaseLib;

namespace IXRIRIO.FLoad2Logic
{
    public class CProtocolChangedEventArgs : EventArgs
    {
        //Properties
        public IBaseDeviceManager deviceManager { get; private set; }
        
        public CProtocolChangedEventArgs(IBaseDeviceManager a_deviceManager)
        {
            this.deviceManager = a_deviceManager;
        }
    }
}
