/*
 * Holds the byte templates of SSP read and write commands and turns them into complete frames. A
 * template is parsed from a comma-separated table cell in which $[id]$ tokens reserve bytes for a
 * parameter's value. The offsets of those placeholders are kept so the template can be written
 * back to the table, stored in binary form and filled in when a frame is built. getSSPCommandBase
 * adds the device header, command type and CRC; reads use type 0x01 with no data, writes 0x02, or
 * 0x03 with execute set, plus caller data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CommunicationDatabase.SSP
{
  public abstract class CSSPCommand : IReadWriteCommand<CSSPReadCommand, CSSPWriteCommand>
  {
    protected byte[] m_Command = new byte[] { };
    /// <summary>
    /// Maps a byte offset in m_Command to the parameter whose value goes there; SortedList keeps
    /// offsets ascending and throws on a duplicate offset.
    /// </summary>
    private SortedList<int, CParameter<CSSPReadCommand, CSSPWriteCommand>> m_parameterRepleaceList = new SortedList<int, CParameter<CSSPReadCommand, CSSPWriteCommand>>();


    public abstract void parse(CTurboDataTable a_CommandTable, int a_nRow, Dictionary<string, CParameter<CSSPReadCommand, CSSPWriteCommand>> a_parameterDict);
    public abstract void addTableColumns(CTurboDataTable a_commandTable);
    public abstract void setTableRowItems(CTurboDataTable a_commandTable, int a_nRow);

    public byte[] command
    {
      get { return m_Command; }
      set { m_Command = value; }
    }

    public bool hasIndexParameters
    {
      get { return (m_parameterRepleaceList.Count > 0); }
    }

    public bool isVirtualCommand { get; set; }

    public int size
    {
      get { return m_Command.Length; }
    }

    /// <summary>
    /// Layout: virtual flag, then for real commands a length byte, the bytes, a placeholder count
    /// byte and per placeholder its offset byte and id string. These lengths, counts and offsets
    /// are cast to byte, so values above 255 are truncated. loadCommandBinary reads the fields in
    /// this same order.
    /// </summary>
    public virtual void saveCommandBinary(BinaryWriter a_binaryWriter)
    {
      a_binaryWriter.Write(isVirtualCommand);

      if (!isVirtualCommand)
      {
        a_binaryWriter.Write((byte)command.Length);
        a_binaryWriter.Write(command);
        a_binaryWriter.Write((byte)m_parameterRepleaceList.Count);

        foreach (KeyValuePair<int, CParameter<CSSPReadCommand, CSSPWriteCommand>> repLpair in m_parameterRepleaceList)
        {
          a_binaryWriter.Write((byte)repLpair.Key);
          a_binaryWriter.Write(repLpair.Value.id);
        }
      }
    }

    public virtual void loadCommandBinary(BinaryReader a_binaryReader, Dictionary<string, CParameter<CSSPReadCommand, CSSPWriteCommand>> a_parameterDict)
    {
      isVirtualCommand = a_binaryReader.ReadBoolean();

      if (!isVirtualCommand)
      {
        command = a_binaryReader.ReadBytes(a_binaryReader.ReadByte());
        int numParams = a_binaryReader.ReadByte();
        m_parameterRepleaceList.Capacity = numParams;

        for (int paramRepNr = 0; paramRepNr < numParams; paramRepNr++)
        {
          int key = a_binaryReader.ReadByte();
          string paramID = a_binaryReader.ReadString();
          // An id missing from a_parameterDict throws KeyNotFoundException.
          CParameter<CSSPReadCommand, CSSPWriteCommand> param = a_parameterDict[paramID];
          m_parameterRepleaceList.Add(key, param);
        }
      }
    }


    /// <summary>
    /// Null or empty gives an empty command; "$[virtual]$" in any letter case marks it virtual and
    /// leaves the bytes untouched. Other tokens are 0x-prefixed hex, decimal, or a placeholder.
    /// Example: "0x10,$[P]$,5" with a two-byte P gives bytes 16, 0, 0, 5 and records P at offset 1.
    /// </summary>
    public void parseByteArray(string a_strValue, Dictionary<string, CParameter<CSSPReadCommand, CSSPWriteCommand>> a_parameterDict)
    {
      if (string.IsNullOrEmpty(a_strValue))
      {
        m_Command = new byte[] { };
        return;
      }
      else if (a_strValue.ToLowerInvariant() == "$[virtual]$")
      {
        isVirtualCommand = true;
        return;
      }

      string[] strBytes = a_strValue.Split(',');

      if (strBytes.Length == 0)
      {
        throw new Exception("Es wurden keine Kommandobytes für ein SSP Kommando angegeben. Was soll denn zum Gerät gesendet werden ?");
      }

      List<byte> byteList = new List<byte>(strBytes.Length);

      for (int i = 0; i < strBytes.Length; i++)
      {
        if (strBytes[i].StartsWith("$[") && strBytes[i].EndsWith("]$"))
        {
          string paramID = strBytes[i].Substring(2, strBytes[i].Length - 4);

          if (!a_parameterDict.ContainsKey(paramID))
          {
            throw new Exception("Der Parameter " + paramID + " konnte nicht gefunden werden.");
          }

          CParameter<CSSPReadCommand, CSSPWriteCommand> param = a_parameterDict[paramID];

          // A fixed whole-byte size is required so the reserved zero bytes match the value written
          // into them later.
          if (!param.isFixedSize)
          {
            throw new Exception("Es sind in einer SSP-Kommandospalte nur Parameter mit konstanter Größe erlaubt.");
          }
          if (param.isDummyValue)
          {
            throw new Exception("Es sind in einer SSP-Kommandospalte nur echte Parameter erlaubt.");
          }
          if (param.size.bits != 0)
          {
            throw new Exception("Es sind in einer SSP-Kommandospalte nur Parameter mit ganzen Bytelängen erlaubt.");
          }

          m_parameterRepleaceList.Add(byteList.Count, param);

          for (int j = 0; j < param.size.bytes; j++)
          {
            byteList.Add(0x00);
          }
        }
        else
        {
          if (strBytes[i].StartsWith("0x"))
          {
            byteList.Add(Convert.ToByte(strBytes[i].Substring(2), 16));
          }
          else
          {
            byteList.Add(byte.Parse(strBytes[i]));
          }
        }
      }

      m_Command = byteList.ToArray();
    }


    /// <summary>
    /// Inverse of parseByteArray: bytes come out decimal and each placeholder's bytes collapse back
    /// into $[id]$, so the example above yields "16,$[P]$,5".
    /// </summary>
    protected string generateCommandString()
    {
      if (isVirtualCommand)
      {
        return "$[Virtual]$";
      }

      int idx = 0;
      string cmdString = "";

      while (idx < m_Command.Length)
      {
        if (cmdString != "")
        {
          cmdString += ",";
        }

        if (m_parameterRepleaceList.ContainsKey(idx))
        {
          cmdString += "$[" + m_parameterRepleaceList[idx].id + "]$";
          idx += m_parameterRepleaceList[idx].size.bytes;
        }
        else
        {
          cmdString += m_Command[idx].ToString();
          idx++;
        }
      }

      return cmdString;
    }

    private static ushort makeCrc(byte[] a_Command)
    {
      return makeCrc(a_Command, 2);
    }

    /// <summary>
    /// Reflected CRC with start value 0xFFFF and no final XOR (the Modbus CRC), over every byte
    /// except the last a_nEnd, where the CRC itself sits.
    /// </summary>
    private static ushort makeCrc(byte[] a_Command, int a_nEnd)
    {
      ushort uCRC = 0xFFFF;
      ushort uPolynom = 0xA001; //CRC-16 with polynomial X^16+X^15+X^2+1

      for (ushort uByteIndex = 0; uByteIndex < (a_Command.Length - a_nEnd); uByteIndex++)
      {
        uCRC = (ushort)(a_Command[uByteIndex] ^ uCRC); // VOR dem CRC
        for (ushort uBitIndex = 0; uBitIndex < 8; uBitIndex++)
        {
          ushort uCarryFlag = uCRC;
          uCRC = (ushort)(uCRC >> 1);
          if ((ushort)(uCarryFlag & 0x0001) == 1)
            uCRC = (ushort)(uCRC ^ uPolynom);
        }
      }

      return uCRC;
    }

    public static bool checkCRC(byte[] a_command)
    {
      ushort uCRC = makeCrc(a_command, 2);
      // The stored CRC is read low byte first from the last two bytes.
      ushort uMsgCRC = a_command[a_command.Length - 1];
      uMsgCRC *= 256;
      uMsgCRC += a_command[a_command.Length - 2];

      return (uCRC == uMsgCRC);
    }

    protected byte[] getSSPCommandBase(ushort a_nDeviceType, int a_nSerialNumber, byte a_nCommandType, byte[] a_nData)
    {
      byte[] baSerialNumber;
      byte[] baDeviceType;

      // Frame is 8 header bytes, the template, the data and 2 CRC bytes; the length byte at index
      // 6 must hold it, hence the limit.
      byte[] cmdData = new byte[8 + m_Command.Length + a_nData.Length + 2];

      if (cmdData.Length > 255)
      {
        throw new ArgumentException("The SSP command was too long:" + cmdData.Length.ToString() + " (max. 255)");
      }

      // first part: command header
      baDeviceType = System.BitConverter.GetBytes(a_nDeviceType);
      // Reversing BitConverter's bytes puts the high byte first on little-endian hosts; the serial
      // number gets the same treatment.
      Array.Reverse(baDeviceType);
      baDeviceType.CopyTo(cmdData, 0);
      baSerialNumber = BitConverter.GetBytes(a_nSerialNumber);
      Array.Reverse(baSerialNumber);
      baSerialNumber.CopyTo(cmdData, 2);
      // Counts the bytes after this one: a six-byte read template gives 16 - 7 = 9, i.e. type, six
      // template bytes and two CRC bytes.
      cmdData[6] = (byte)(cmdData.Length - 7);
      cmdData[7] = a_nCommandType;

      // second part: command data
      foreach (KeyValuePair<int, CParameter<CSSPReadCommand, CSSPWriteCommand>> repLpair in m_parameterRepleaceList)
      {
        // The key is a byte offset but a bit position is passed, hence the factor 8; m_Command is
        // the target buffer and is filled before it is copied into the frame below.
        int index = repLpair.Key * 8;
        repLpair.Value.getByteArrayFromValue(m_Command, ref index);
      }

      m_Command.CopyTo(cmdData, 8);
      a_nData.CopyTo(cmdData, 8 + m_Command.Length);

      // third part: crc
      System.BitConverter.GetBytes(makeCrc(cmdData)).CopyTo(cmdData, cmdData.Length - 2);

      return cmdData;
    }

  }

  public class CSSPReadCommand : CSSPCommand
  {
    public override void parse(CTurboDataTable a_CommandTable, int a_nRow, Dictionary<string, CParameter<CSSPReadCommand, CSSPWriteCommand>> a_parameterDict)
    {
      parseByteArray(a_CommandTable.getItem("CommandRead", a_nRow), a_parameterDict);
    }

    public override void addTableColumns(CTurboDataTable a_commandTable)
    {
      a_commandTable.addColumn("CommandRead");
    }

    public override void setTableRowItems(CTurboDataTable a_commandTable, int a_nRow)
    {
      a_commandTable.setItem("CommandRead", a_nRow, generateCommandString());
    }



    public byte[] getSSPCommand(ushort a_nDeviceType, int a_nSerialNumber)
    {
      byte[] cmdData = getSSPCommandBase(a_nDeviceType, a_nSerialNumber, 0x01, new byte[] { });

      return cmdData;
    }
  }

  public class CSSPWriteCommand : CSSPCommand
  {
    private bool m_bExecute;

    public bool execute
    {
      get { return m_bExecute; }
      set { m_bExecute = value; }
    }

    private bool m_bNoWriteResponse;

    public bool noWriteResponse
    {
      get { return m_bNoWriteResponse; }
      set { m_bNoWriteResponse = value; }
    }

    public override void parse(CTurboDataTable a_CommandTable, int a_nRow, Dictionary<string, CParameter<CSSPReadCommand, CSSPWriteCommand>> a_parameterDict)
    {
      parseByteArray(a_CommandTable.getItem("CommandWrite", a_nRow), a_parameterDict);
      // When a column is absent the flag keeps its current value; a cell sets it only if it reads
      // true, ignoring case and surrounding spaces.
      if (a_CommandTable.containsColumn("NoWriteReponse"))
      {
        m_bNoWriteResponse = a_CommandTable.getItem("NoWriteReponse", a_nRow).ToLowerInvariant().Trim() == "true";
      }

      if (a_CommandTable.containsColumn("Execute"))
      {
        m_bExecute = a_CommandTable.getItem("Execute", a_nRow).ToLowerInvariant().Trim() == "true";
      }
      
    }

    public override void addTableColumns(CTurboDataTable a_commandTable)
    {
      a_commandTable.addColumn("CommandWrite");
    }

    public override void setTableRowItems(CTurboDataTable a_commandTable, int a_nRow)
    {
      a_commandTable.setItem("CommandWrite", a_nRow, generateCommandString());

      // Flag columns are added only for true flags, so a command with both flags false adds none.
      if (m_bExecute)
      {
        if (!a_commandTable.containsColumn("Execute"))
        {
          a_commandTable.addColumn("Execute");
        }
        a_commandTable.setItem("Execute", a_nRow, m_bExecute.ToString());
      }

      if (m_bNoWriteResponse)
      {
        if (!a_commandTable.containsColumn("NoWriteReponse"))
        {
          a_commandTable.addColumn("NoWriteReponse");
        }
        a_commandTable.setItem("NoWriteReponse", a_nRow, m_bNoWriteResponse.ToString());
      }
    }



    public byte[] getSSPCommand(ushort a_nDeviceType, int a_nSerialNumber, byte[] a_nData)
    {
      byte cmdType = 0x02;

      if (m_bExecute)
      {
        cmdType = 0x03;
      }

      byte[] cmdData = getSSPCommandBase(a_nDeviceType, a_nSerialNumber, cmdType, a_nData);

      return cmdData;
    }

    public override void saveCommandBinary(BinaryWriter a_binaryWriter)
    {
      base.saveCommandBinary(a_binaryWriter);

      // Both flags follow the base fields even for a virtual command; loadCommandBinary reads them
      // in the same order.
      a_binaryWriter.Write(execute);
      a_binaryWriter.Write(noWriteResponse);
    }

    public override void loadCommandBinary(BinaryReader a_binaryReader, Dictionary<string, CParameter<CSSPReadCommand, CSSPWriteCommand>> a_parameterDict)
    {
      base.loadCommandBinary(a_binaryReader, a_parameterDict);

      execute = a_binaryReader.ReadBoolean();
      noWriteResponse = a_binaryReader.ReadBoolean();
    }
  }
}
