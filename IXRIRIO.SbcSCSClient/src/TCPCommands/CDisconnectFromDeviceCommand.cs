/*
 * Command asking the server to disconnect from the device, with a wait timeout of 20000 instead of
 * the base value.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
  class CDisconnectFromDeviceCommand : CTCPCommand
  {
    protected override byte commandCode
    {
      get
      {
        return (byte)ETCPCommandCodes.eDisconnectFromDevice;
      }
    }

    protected override int getWaitTimeout()
    {
      return 20000;
    }
  }
}
