using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRIRIO.CommunicationDatabase;
using IXRIRIO.Communication.Modules;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.RenrozoCommunicationDatabase
{
    /// <summary>
    /// A Renrozo command: its command id followed by fixed bytes, read from a comma separated
    /// command column ("0x" hex or decimal); "$[virtual]$" marks a command that is never sent.
    /// </summary>
    public abstract class CRenrozoCommand : CReadWriteCommandBase<CRenrozoReadCommand, CRenrozoWriteCommand>
    {
        private byte[] m_commandBytes = new byte[] { };

        protected abstract string columnName { get; }

        public byte[] commandBytes
        {
            get { return m_commandBytes; }
            set { m_commandBytes = value; }
        }

        public override int size
        {
            get { return m_commandBytes.Length; }
        }

        public override void parse(CTurboDataTable a_CommandTable, int a_nRow, Dictionary<string, CParameter<CRenrozoReadCommand, CRenrozoWriteCommand>> a_parameterDict)
        {
            string strValue = a_CommandTable.getItem(columnName, a_nRow);
            m_commandBytes = new byte[] { };
            if (string.IsNullOrEmpty(strValue))
                return;
            if (strValue.Trim().ToLowerInvariant() == "$[virtual]$")
            {
                isVirtualCommand = true;
                return;
            }
            m_commandBytes = strValue.Split(',').Select(s => s.Trim()).Select(s => s.StartsWith("0x") ? Convert.ToByte(s.Substring(2), 16) : byte.Parse(s)).ToArray();
        }

        public override void addTableColumns(CTurboDataTable a_commandTable)
        {
            a_commandTable.addColumn(columnName);
        }

        public override void setTableRowItems(CTurboDataTable a_commandTable, int a_nRow)
        {
            a_commandTable.setItem(columnName, a_nRow, isVirtualCommand ? "$[Virtual]$" : string.Join(",", m_commandBytes.Select(b => b.ToString())));
        }

        public override void saveCommandBinary(BinaryWriter a_binaryWriter)
        {
            a_binaryWriter.Write(isVirtualCommand);
            if (!isVirtualCommand)
            {
                a_binaryWriter.Write((byte)m_commandBytes.Length);
                a_binaryWriter.Write(m_commandBytes);
            }
        }

        public override void loadCommandBinary(BinaryReader a_binaryReader, Dictionary<string, CParameter<CRenrozoReadCommand, CRenrozoWriteCommand>> a_parameterDict)
        {
            isVirtualCommand = a_binaryReader.ReadBoolean();
            if (!isVirtualCommand)
                m_commandBytes = a_binaryReader.ReadBytes(a_binaryReader.ReadByte());
        }
    }

    /// <summary>
    /// Reads the device's reply; its data bytes are filled by the module.
    /// </summary>
    public class CRenrozoReadCommand : CRenrozoCommand
    {
        protected override string columnName
        {
            get { return "CommandRead"; }
        }
    }

    /// <summary>
    /// Sends a request telegram: the command id and its fixed bytes, then the data bytes.
    /// </summary>
    public class CRenrozoWriteCommand : CRenrozoCommand
    {
        private const byte STARTTOKEN = 0x68;
        private const byte STOPTOKEN = 0x16;
        /// <summary>
        /// A request goes from the PC (0x80) to the process (0x00); replies carry the two the other
        /// way round.
        /// </summary>
        private const byte DA_PROCESS = 0x00;
        private const byte SA_PC = 0x80;

        protected override string columnName
        {
            get { return "CommandWrite"; }
        }

        /// <summary>
        /// The telegram as the replies are built: start token, the data length twice, start token,
        /// DA, SA, command id, data, the byte sum of DA, SA, command id and data, stop token.
        /// </summary>
        public byte[] convertToByteArray()
        {
            if (commandBytes.Length == 0)
                throw new InvalidOperationException("The Renrozo command has no command id.");
            byte[] data = commandBytes.Skip(1).Concat(dataBytes ?? new byte[0]).ToArray();
            if (data.Length > 255)
                throw new ArgumentException("The Renrozo command was too long:" + data.Length + " data bytes (max. 255)");

            List<byte> telegram = new List<byte>() { STARTTOKEN, (byte)data.Length, (byte)data.Length, STARTTOKEN, DA_PROCESS, SA_PC, commandBytes[0] };
            telegram.AddRange(data);
            byte nChecksum = 0;
            for (int i = 4; i < telegram.Count; i++)
                nChecksum += telegram[i];
            telegram.Add(nChecksum);
            telegram.Add(STOPTOKEN);
            return telegram.ToArray();
        }
    }
}
