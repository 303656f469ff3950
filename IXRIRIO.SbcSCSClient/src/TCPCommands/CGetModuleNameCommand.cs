/*
 * Command with no request payload of its own that reads back the module name as one string;
 * moduleName on the connection caches the result.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
  class CGetModuleNameCommand : CTCPCommand
  {
    internal string moduleName { get; private set; }

    protected override byte commandCode
    {
      get
      {
        return (byte)ETCPCommandCodes.eGetModuleName;
      }
    }

    protected override void read()
    {
      base.read();

      moduleName = m_tcpClientConnection.sbc.readStringFromInputBuffer("moduleName");
    }
  }
}
