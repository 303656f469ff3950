/*
 * Adapts the generic communication database manager to SSP devices. generateCELOptLookup scans the
 * loaded single-parameter reads of one fixed six-byte form and maps each parameter id to a packed
 * key, with the buffer id in the high 16 bits and the parameter id in the low 16.
 * createNewCELCommand takes a set of such keys and builds one generated, read-only command that
 * fetches them all.
 */
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CommunicationDatabase.SSP
{
  public class CCELSSPCommunicationDatabaseManager : CCELCommunicationDatabaseManager<CSSPReadCommand, CSSPWriteCommand>
  {
    private const int DEFAULT_READ_DELAY = 50;

    public CCELSSPCommunicationDatabaseManager()
    {
      maxDataAccessTime = 1000;
      maxCELCommandSize = 240;
      maxCELStructSize = 240;
    }


    /// <summary>
    /// Payload is 0x03 and a block count, then per block its id (low byte first), a parameter count
    /// and each parameter id (low byte first). A header starts whenever the block id differs from
    /// the previous key's. Example: keys 0x00010005, 0x00010007, 0x00020003 give 03 02 01 00 02 05
    /// 00 07 00 02 00 01 03 00.
    /// </summary>
    protected override CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> createNewCELCommand(SortedList<int, string> a_celOptDict, IEnumerable<int> a_parametersInThisStruct)
    {
      CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> communicationCommand = new CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>();
      communicationCommand.isGenerated = true;
      communicationCommand.isFixed = true;
      communicationCommand.isWriteable = false;
      communicationCommand.isReadable = true;

      List<byte> commandBytes = new List<byte>() { 0x03, 0x00 };
      int actBlockID = -1;
      int actBlockCountIndex = -1;

      CStruct<CSSPReadCommand, CSSPWriteCommand> paramStruct = new CStruct<CSSPReadCommand, CSSPWriteCommand>();

      foreach (int paramDescriptions in a_parametersInThisStruct)
      {
        int cmdBlockID = paramDescriptions >> 16;
        int cmdStartID = paramDescriptions & 0xFFFF;

        if (cmdBlockID != actBlockID)
        {
          commandBytes[1]++;
          commandBytes.Add((byte)(cmdBlockID & 0xFF));
          commandBytes.Add((byte)(cmdBlockID >> 8));
          actBlockID = cmdBlockID;
          // Keeps the position of this block's count byte so later parameters of the same block
          // can increment it.
          actBlockCountIndex = commandBytes.Count;
          commandBytes.Add(0x00);
        }

        commandBytes[actBlockCountIndex]++;
        commandBytes.Add((byte)(cmdStartID & 0xFF));
        commandBytes.Add((byte)(cmdStartID >> 8));

        // Parameters join the struct in payload order; each key maps to a name through
        // a_celOptDict and then to the parameter.
        paramStruct.addParameter(parameterDict[a_celOptDict[paramDescriptions]]);
      }

      communicationCommand.readCommand.isVirtualCommand = false;
      communicationCommand.readCommand.command = commandBytes.ToArray();
      communicationCommand.Struct = paramStruct;
      communicationCommand.readTimeout = 1500;
      // First throws if commandsDict is empty.
      communicationCommand.respCodeTable = commandsDict.First().Value.respCodeTable;

      return communicationCommand;
    }

    protected override void generateCELOptLookup()
    {
      m_celOptNameDict = new Dictionary<string, int>();
      m_celDataAccessTimeDict = new Dictionary<int, int>();

      //read cel-indizes
      foreach (CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> commCommand in commandsDict.Values)
      {
        //is this a single item read ?
        if (commCommand.isReadable && !commCommand.readCommand.isVirtualCommand && commCommand.Struct is CItemStruct<CSSPReadCommand, CSSPWriteCommand>)
        {
          CParameter<CSSPReadCommand, CSSPWriteCommand> curParam = commCommand.Struct.parameters[0];

          // The first qualifying command found for a parameter id wins.
          if (curParam.isFixedSize && !m_celOptNameDict.ContainsKey(curParam.id) && commCommand.readCommand.size == 0x06 && commCommand.readCommand.command[0] == 0x00 && commCommand.readCommand.command[3] == 0x01)
          {
            //create cel-idx from biffer id und paramter id, tncl grups
            int bufferId = commCommand.readCommand.command[1];
            bufferId |= (commCommand.readCommand.command[2] << 8);
            int paramID = commCommand.readCommand.command[4];
            paramID |= (commCommand.readCommand.command[5] << 8);

            // Example: 00 02 00 01 0A 00 gives buffer 2, parameter 10, key 0x0002000A, the form
            // createNewCELCommand splits apart again. Dictionary.Add throws if two parameters
            // yield the same key.
            m_celOptNameDict.Add(curParam.id, (bufferId << 16) | paramID);
            m_celDataAccessTimeDict.Add((bufferId << 16) | paramID, commCommand.readDelay - DEFAULT_READ_DELAY);
          }
        }
      }
    }
  }
}
