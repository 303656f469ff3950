/*
 * Command that asks the server to drop one group, named by the string written after the base
 * request.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
  class CClearGroupCommand : CTCPCommand
  {
    internal string groupName { private get; set; }

    protected override byte commandCode
    {
      get
      {
        return (byte)ETCPCommandCodes.eClearGroup;
      }
    }

    protected override void send()
    {
      base.send();
      m_tcpClientConnection.sbc.writeStringToSendBuffer(groupName, "groupName");
    }
  }
}
