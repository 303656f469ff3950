/*
 * Declares the callback signature used to report that a device function has finished.
 */
namespace IXRIRIO.FLoad2RenrozoLib.DeviceFunctions
{
    public delegate void DeviceFunctionFinishedEventHandler(object a_sender,
        CDeviceFunctionFinishedEventArgs a_deviceFunctionFinishedEventArgs);
}
