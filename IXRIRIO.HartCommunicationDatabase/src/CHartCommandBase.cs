using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRIRIO.CommunicationDatabase;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.HartCommunicationDatabase
{
    /// <summary>
    /// The command part of a HART request: the command byte with any fixed data bytes
    /// (commandColumnBytes) and the parameters whose values are put between them
    /// (paramsReplaceList, keyed by their position in that sequence). getHARTCommand wraps it in
    /// a master-to-slave frame: preambles, delimiter, address, command, byte count, data and the
    /// XOR check byte.
    /// </summary>
    public abstract class CHartCommandBase : IReadWriteCommand<CHartReadCommand, CHartWriteCommand>
    {
        private const byte PREAMBLE = 0xFF;
        private const byte DELIMITER_SHORT_FRAME = 0x02;
        private const byte DELIMITER_LONG_FRAME = 0x82;
        private const byte PRIMARY_MASTER = 0x80;

        private byte[] m_commandColumnBytes = new byte[] { };
        private SortedList<int, CParameter<CHartReadCommand, CHartWriteCommand>> m_paramsReplaceList = new SortedList<int, CParameter<CHartReadCommand, CHartWriteCommand>>();

        public abstract void parse(CTurboDataTable a_CommandTable, int a_nRow, Dictionary<string, CParameter<CHartReadCommand, CHartWriteCommand>> a_parameterDict);
        public abstract void addTableColumns(CTurboDataTable a_commandTable);
        public abstract void setTableRowItems(CTurboDataTable a_commandTable, int a_nRow);

        public byte[] commandColumnBytes
        {
            get { return m_commandColumnBytes; }
            set { m_commandColumnBytes = value; }
        }

        public SortedList<int, CParameter<CHartReadCommand, CHartWriteCommand>> paramsReplaceList
        {
            get { return m_paramsReplaceList; }
        }

        public bool hasIndexParameters
        {
            get { return (m_paramsReplaceList.Count > 0); }
        }

        public bool isVirtualCommand { get; set; }

        /// <summary>
        /// Bytes of the command part: the command byte, its fixed bytes and the inserted
        /// parameters.
        /// </summary>
        public int size
        {
            get { return m_commandColumnBytes.Length + m_paramsReplaceList.Values.Sum(p => p.size.totalBytes); }
        }

        /// <summary>
        /// Check byte of a HART frame: the XOR of a_nLength bytes from a_nStart.
        /// </summary>
        public static byte makeCheckSum(byte[] a_bytes, int a_nStart, int a_nLength)
        {
            byte nCheck = 0;
            for (int i = a_nStart; i < a_nStart + a_nLength; i++)
                nCheck ^= a_bytes[i];
            return nCheck;
        }

        /// <summary>
        /// A frame without preambles is valid when its last byte is the XOR of all bytes before it.
        /// </summary>
        public static bool checkChecksum(byte[] a_frame)
        {
            if (a_frame == null || a_frame.Length < 2)
                return false;
            return makeCheckSum(a_frame, 0, a_frame.Length - 1) == a_frame[a_frame.Length - 1];
        }

        /// <summary>
        /// The command byte followed by the fixed bytes and parameter values in their order.
        /// </summary>
        protected byte[] getCommandBytes()
        {
            List<byte> bytes = new List<byte>();
            int nColumn = 0;
            for (int nPos = 0; nColumn < m_commandColumnBytes.Length || nPos <= m_paramsReplaceList.Keys.LastOrDefault(); nPos++)
            {
                CParameter<CHartReadCommand, CHartWriteCommand> param;
                if (m_paramsReplaceList.TryGetValue(nPos, out param))
                {
                    param.updateParameterSize();
                    byte[] value = new byte[param.size.totalBytes];
                    int nBitPos = 0;
                    param.getByteArrayFromValue(value, ref nBitPos);
                    bytes.AddRange(value);
                }
                else if (nColumn < m_commandColumnBytes.Length)
                {
                    bytes.Add(m_commandColumnBytes[nColumn++]);
                }
            }
            return bytes.ToArray();
        }

        protected byte[] getHARTCommandBase(byte a_nPreambles, byte[] a_address, byte[] a_nData)
        {
            byte[] command = getCommandBytes();
            int nDataLength = command.Length - 1 + a_nData.Length;
            if (nDataLength > 255)
                throw new ArgumentException("The HART command was too long:" + nDataLength.ToString() + " data bytes (max. 255)");

            List<byte> frame = new List<byte>();
            frame.AddRange(Enumerable.Repeat(PREAMBLE, a_nPreambles));
            int nStart = frame.Count;
            frame.Add(a_address.Length == 1 ? DELIMITER_SHORT_FRAME : DELIMITER_LONG_FRAME);
            frame.AddRange(a_address);
            frame.Add(command[0]);
            frame.Add((byte)nDataLength);
            frame.AddRange(command.Skip(1));
            frame.AddRange(a_nData);
            byte[] result = frame.ToArray();
            Array.Resize(ref result, result.Length + 1);
            result[result.Length - 1] = makeCheckSum(result, nStart, result.Length - 1 - nStart);
            return result;
        }

        /// <summary>
        /// One address byte: the primary master bit and the polling address.
        /// </summary>
        protected static byte[] getShortAddress(byte a_nPollingAddress)
        {
            return new byte[] { (byte)(PRIMARY_MASTER | (a_nPollingAddress & 0x3F)) };
        }

        /// <summary>
        /// Five address bytes: master bit with the expanded device type, then the 3-byte device id.
        /// </summary>
        protected static byte[] getLongAddress(ushort a_nExpandedDeviceType, int a_nDeviceID)
        {
            return new byte[] {
                (byte)(PRIMARY_MASTER | ((a_nExpandedDeviceType >> 8) & 0x3F)),
                (byte)(a_nExpandedDeviceType & 0xFF),
                (byte)((a_nDeviceID >> 16) & 0xFF),
                (byte)((a_nDeviceID >> 8) & 0xFF),
                (byte)(a_nDeviceID & 0xFF) };
        }

        public virtual void saveCommandBinary(BinaryWriter a_binaryWriter)
        {
            a_binaryWriter.Write(isVirtualCommand);
            if (!isVirtualCommand)
            {
                a_binaryWriter.Write((byte)m_commandColumnBytes.Length);
                a_binaryWriter.Write(m_commandColumnBytes);
                a_binaryWriter.Write((byte)m_paramsReplaceList.Count);
                foreach (KeyValuePair<int, CParameter<CHartReadCommand, CHartWriteCommand>> repLpair in m_paramsReplaceList)
                {
                    a_binaryWriter.Write((byte)repLpair.Key);
                    a_binaryWriter.Write(repLpair.Value.id);
                }
            }
        }

        public virtual void loadCommandBinary(BinaryReader a_binaryReader, Dictionary<string, CParameter<CHartReadCommand, CHartWriteCommand>> a_parameterDict)
        {
            isVirtualCommand = a_binaryReader.ReadBoolean();
            if (!isVirtualCommand)
            {
                m_commandColumnBytes = a_binaryReader.ReadBytes(a_binaryReader.ReadByte());
                int numParams = a_binaryReader.ReadByte();
                for (int paramRepNr = 0; paramRepNr < numParams; paramRepNr++)
                {
                    int key = a_binaryReader.ReadByte();
                    m_paramsReplaceList.Add(key, a_parameterDict[a_binaryReader.ReadString()]);
                }
            }
        }

        /// <summary>
        /// Reads a command column: comma separated bytes ("0x" hex or decimal) and $[id]$ tokens
        /// for parameters; "$[virtual]$" marks a command that is never sent.
        /// </summary>
        protected void parseByteArray(string a_strValue, Dictionary<string, CParameter<CHartReadCommand, CHartWriteCommand>> a_parameterDict)
        {
            m_commandColumnBytes = new byte[] { };
            m_paramsReplaceList.Clear();
            if (string.IsNullOrEmpty(a_strValue))
                return;
            if (a_strValue.Trim().ToLowerInvariant() == "$[virtual]$")
            {
                isVirtualCommand = true;
                return;
            }

            string[] strTokens = a_strValue.Split(',');
            List<byte> byteList = new List<byte>(strTokens.Length);
            for (int i = 0; i < strTokens.Length; i++)
            {
                string strToken = strTokens[i].Trim();
                if (strToken.StartsWith("$[") && strToken.EndsWith("]$"))
                {
                    string paramID = strToken.Substring(2, strToken.Length - 4);
                    if (!a_parameterDict.ContainsKey(paramID))
                        throw new Exception("Der Parameter " + paramID + " konnte nicht gefunden werden.");
                    m_paramsReplaceList.Add(i, a_parameterDict[paramID]);
                }
                else if (strToken.StartsWith("0x"))
                    byteList.Add(Convert.ToByte(strToken.Substring(2), 16));
                else
                    byteList.Add(byte.Parse(strToken));
            }
            m_commandColumnBytes = byteList.ToArray();
        }

        /// <summary>
        /// Inverse of parseByteArray.
        /// </summary>
        protected string generateCommandString()
        {
            if (isVirtualCommand)
                return "$[Virtual]$";

            List<string> tokens = new List<string>();
            int nColumn = 0;
            for (int nPos = 0; nColumn < m_commandColumnBytes.Length || nPos <= m_paramsReplaceList.Keys.LastOrDefault(); nPos++)
            {
                if (m_paramsReplaceList.ContainsKey(nPos))
                    tokens.Add("$[" + m_paramsReplaceList[nPos].id + "]$");
                else if (nColumn < m_commandColumnBytes.Length)
                    tokens.Add(m_commandColumnBytes[nColumn++].ToString());
            }
            return string.Join(",", tokens);
        }
    }

    public class CHartReadCommand : CHartCommandBase
    {
        public override void parse(CTurboDataTable a_CommandTable, int a_nRow, Dictionary<string, CParameter<CHartReadCommand, CHartWriteCommand>> a_parameterDict)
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

        public byte[] getHARTCommand(byte a_nPreambles, byte a_nPollingAddress)
        {
            return getHARTCommandBase(a_nPreambles, getShortAddress(a_nPollingAddress), new byte[] { });
        }

        public byte[] getHARTCommand(byte a_nPreambles, ushort a_nExpandedDeviceType, int a_nDeviceID)
        {
            return getHARTCommandBase(a_nPreambles, getLongAddress(a_nExpandedDeviceType, a_nDeviceID), new byte[] { });
        }
    }

    public class CHartWriteCommand : CHartCommandBase
    {
        public override void parse(CTurboDataTable a_CommandTable, int a_nRow, Dictionary<string, CParameter<CHartReadCommand, CHartWriteCommand>> a_parameterDict)
        {
            parseByteArray(a_CommandTable.getItem("CommandWrite", a_nRow), a_parameterDict);
        }

        public override void addTableColumns(CTurboDataTable a_commandTable)
        {
            a_commandTable.addColumn("CommandWrite");
        }

        public override void setTableRowItems(CTurboDataTable a_commandTable, int a_nRow)
        {
            a_commandTable.setItem("CommandWrite", a_nRow, generateCommandString());
        }

        /// <summary>
        /// The data of the write (the struct's values) follows the command part.
        /// </summary>
        public byte[] getHARTCommand(byte a_nPreambles, byte a_nPollingAddress, byte[] a_nData)
        {
            return getHARTCommandBase(a_nPreambles, getShortAddress(a_nPollingAddress), a_nData);
        }

        public byte[] getHARTCommand(byte a_nPreambles, ushort a_nExpandedDeviceType, int a_nDeviceID, byte[] a_nData)
        {
            return getHARTCommandBase(a_nPreambles, getLongAddress(a_nExpandedDeviceType, a_nDeviceID), a_nData);
        }
    }
}
