/*
 * Command with no request payload of its own that reads back the names of the communication
 * parameters as a string array.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
  class CGetCommunicationParameterNamesCommand : CTCPCommand
  {
    internal string[] parameterNames { get; private set; }

    protected override byte commandCode
    {
      get
      {
        return (byte)ETCPCommandCodes.eGetCommunicationParameterNames;
      }
    }

    protected override void read()
    {
      base.read();

      parameterNames = m_tcpClientConnection.sbc.readStringArrayFromInputBuffer("parameterNames");
    }
  }
}
