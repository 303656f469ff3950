/*
 * Command asking the server to connect to the device, with a wait timeout of 20000 instead of the
 * base value.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
  class CConnectToDeviceCommand : CTCPCommand
  {
    protected override byte commandCode
    {
      get
      {
        return (byte)ETCPCommandCodes.eConnectToDevice;
      }
    }

    protected override int getWaitTimeout()
    {
      return 20000;
    }
  }
}
