/*
 * Command that registers a group on the server. After the base request it writes the group name,
 * the sendData flag and the parameter ids in list order. The parameter data follows in the same
 * order only when sendData is set, and the reply is read by the base command.
 */
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.SbcSCSClient.TCPCommands
{
  class CAddGroupCommand : CTCPCommand
  {
    internal string groupName { private get; set; }
    internal bool sendData { private get; set; }
    internal IList<CReadWriteParameter> parameters { get; set; }

    protected override byte commandCode
    {
      get
      {
        return (byte)ETCPCommandCodes.eAddGroup;
      }
    }

    protected override void send()
    {
      base.send();
      m_tcpClientConnection.sbc.writeStringToSendBuffer(groupName, "groupName");
      m_tcpClientConnection.sbc.writeBOOLToSendBuffer(sendData, "sendData");

      // Parallel arrays, so index i in both refers to the same parameter.
      string[] parameterIDs = new string[parameters.Count];
      string[] data = new string[parameters.Count];

      int nID = 0;
      foreach (CReadWriteParameter paramRW in parameters)
      {
        parameterIDs[nID] = paramRW.id;
        data[nID] = paramRW.data;
        nID++;
      }

      m_tcpClientConnection.sbc.writeStringArrayToSendBuffer(parameterIDs, "parameterIDs");
      if (sendData)
      {
        m_tcpClientConnection.sbc.writeStringArrayToSendBuffer(data, "data");
      }
    }
  }

}
