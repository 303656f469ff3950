/*
 * Command that asks the server to abort one group's asynchronous action; its request adds only the
 * group name to what the base command writes.
 */
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.SbcSCSClient.TCPCommands
{
  class CAbortAsyncGroupActionCommand : CTCPCommand
  {
    internal string groupName { private get; set; }

    protected override byte commandCode
    {
      get
      {
        return (byte)ETCPCommandCodes.eAbortAsyncGroupAction;
      }
    }

    protected override void send()
    {
      base.send();
      m_tcpClientConnection.sbc.writeStringToSendBuffer(groupName, "groupName");
    }
  }
}
