/*
 * Command that sends one parameter name and reads one string value back; getCommunicationParameter
 * on the connection sets parameterName, executes it and returns parameterValue.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
  class CGetCommunicationParameterCommand : CTCPCommand
  {
    internal string parameterName { private get; set; }
    internal string parameterValue { get; private set; }

    protected override byte commandCode
    {
      get
      {
        return (byte)ETCPCommandCodes.eGetCommunicationParameter;
      }
    }

    protected override void send()
    {
      base.send();
      m_tcpClientConnection.sbc.writeStringToSendBuffer(parameterName, "parameterName");
    }

    protected override void read()
    {
      base.read();

      parameterValue = m_tcpClientConnection.sbc.readStringFromInputBuffer("parameterValue");
    }
  }
}
