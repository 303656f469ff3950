/*
 * Command the group poller uses to fetch one group's current results. It sends the group name and
 * reads back arrays of ids, optional data, error codes, error texts and timestamps, all indexed
 * alike. The reads must follow the order in which the server writes these fields.
 */
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.SbcSCSClient.TCPCommands
{
  class CGetGroupUpdateCommand : CTCPCommand
  {
    internal string groupName { private get; set; }
    internal string[] id { get; private set; }
    internal string[] data { get; private set; }
    internal RWParameterErrorEnum[] errorEnum { get; private set; }
    internal string[] errorText { get; private set; }
    internal long[] timeStamp { get; private set; }

    protected override byte commandCode
    {
      get
      {
        return (byte)ETCPCommandCodes.eGetGroupUpdate;
      }
    }

    protected override void send()
    {
      base.send();
      m_tcpClientConnection.sbc.writeStringToSendBuffer(groupName, "groupName");
    }

    protected override void read()
    {
      base.read();
      bool bDataSend = m_tcpClientConnection.sbc.readBOOLFromInputBuffer("dataSend");
      id = m_tcpClientConnection.sbc.readStringArrayFromInputBuffer("parameterIDs");

      // data is left null when the server sent none, which the poller takes as keeping the old
      // values.
      if (bDataSend)
      {
        data = m_tcpClientConnection.sbc.readStringArrayFromInputBuffer("data");
      }
      else
      {
        data = null;
      }

      byte[] tmpErrorEnum = m_tcpClientConnection.sbc.readBYTEArrayFromInputBuffer("errorEnum");
      errorEnum = new RWParameterErrorEnum[tmpErrorEnum.Length];
      for (int i = 0; i < errorEnum.Length; i++)
      {
        // Each byte is cast straight to the enum, so a code with no named member yields an unnamed
        // enum value.
        errorEnum[i] = (RWParameterErrorEnum)tmpErrorEnum[i];
      }
      errorText = m_tcpClientConnection.sbc.readStringArrayFromInputBuffer("errorText");
      int[] timeStampLow = m_tcpClientConnection.sbc.readInt32ArrayFromInputBuffer("timeStampLow");
      int[] timeStampHigh = m_tcpClientConnection.sbc.readInt32ArrayFromInputBuffer("timeStampHigh");
      timeStamp = new long[timeStampLow.Length];
      for (int i = 0; i < timeStamp.Length; i++)
      {
        // Each 64-bit timestamp is rebuilt from two 32-bit halves read as unsigned, so a low half
        // with its top bit set is not sign-extended: low -1 and high 1 give 4294967295 +
        // 4294967296 = 8589934591.
        timeStamp[i] = (uint)timeStampLow[i] + (((long)(uint)timeStampHigh[i]) << 32);
      }
    }
  }
}
