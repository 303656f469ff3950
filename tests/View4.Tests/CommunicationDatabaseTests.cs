using System.IO;
using System.Linq;
using IXRIRIO.CommunicationDatabase;
using IXRIRIO.CommunicationDatabase.SSP;
using IXRIRIO.TurboDataSet;
using Xunit;

namespace View4.Tests
{
    public class CommunicationDatabaseTests
    {
        internal static CTurboDataTable table(string a_strName, string[] a_columns, params string[][] a_rows)
        {
            CTurboDataTable t = new CTurboDataTable(a_strName);
            foreach (string column in a_columns)
                t.addColumn(column);
            foreach (string[] row in a_rows)
                t.addRow(row);
            return t;
        }

        /// <summary>
        /// A protocol file: a Motorola word with conversion 0.1, two bit fields around a constant
        /// dummy, a zero-filled text and an Intel dword, read and written by one command.
        /// </summary>
        private static CTurboDataSet protocol()
        {
            CTurboDataSet ds = new CTurboDataSet("SSP");
            ds.addTable(table("PARAM_TYPE", new[] { "ID", "Type", "Conversion" },
                new[] { "TEMP", "MOTOROLA WORD", "0.1" },
                new[] { "MODE", "BIT:3", "" },
                new[] { "NAME", "ASCII STRING:6 FZ", "" },
                new[] { "COUNT", "INTEL DWORD", "" }));
            ds.addTable(table("STRUCT_STATE", new[] { "ID", "Parameter" },
                new[] { "0", "TEMP" }, new[] { "1", "MODE" }, new[] { "2", "BIT:5=17" },
                new[] { "3", "NAME" }, new[] { "4", "COUNT" }));
            ds.addTable(table("COMMANDS", new[] { "ID", "CommandRead", "CommandWrite", "CmdType", "Details", "ReadTimeout", "WriteTimeout" },
                new[] { "STATE", "1,2", "1,3", "RW", "STRUCT_STATE", "100", "100" }));
            return ds;
        }

        private static readonly byte[] STATE_BYTES = { 0x01, 0x2C, 0x51, (byte)'A', (byte)'<', (byte)'&', 0, 0, 0, 0x04, 0x03, 0x02, 0x01 };

        [Fact]
        public void structIsDecodedAndEncodedByItsParameterTypes()
        {
            CCommunicationDatabase<CSSPReadCommand, CSSPWriteCommand> db = new CCommunicationDatabase<CSSPReadCommand, CSSPWriteCommand>();
            db.loadXML(protocol());
            CStruct<CSSPReadCommand, CSSPWriteCommand> state = db.commandsDict["STATE"].Struct;
            Assert.Equal(13, state.size.totalBytes);

            Assert.True(state.setParameterValuesFromByteArray(STATE_BYTES, 0, STATE_BYTES.Length));
            Assert.Equal("30", db.parameterDict["TEMP"].parameterValue);
            Assert.Equal("300", db.parameterDict["TEMP"].parameterCommunicationValue);
            Assert.Equal("2", db.parameterDict["MODE"].parameterValue);
            Assert.Equal("A<&", db.parameterDict["NAME"].parameterValue);
            Assert.Equal("16909060", db.parameterDict["COUNT"].parameterValue);
            Assert.Equal(STATE_BYTES, state.getByteArrayFromParameterValues());

            db.parameterDict["TEMP"].parameterValue = "0.5";
            db.parameterDict["NAME"].parameterValue = "ABCDEFGH";
            byte[] written = state.getByteArrayFromParameterValues();
            Assert.Equal(new byte[] { 0x00, 0x05, 0x51, (byte)'A', (byte)'B', (byte)'C', (byte)'D', (byte)'E', (byte)'F' }, written.Take(9).ToArray());

            // A fixed-size struct rejects an answer of another length.
            Assert.False(state.setParameterValuesFromByteArray(STATE_BYTES, 0, STATE_BYTES.Length - 1));
        }

        [Fact]
        public void savedDatabaseLoadsBackWithTheSameTypesAndCommands()
        {
            CCommunicationDatabase<CSSPReadCommand, CSSPWriteCommand> db = new CCommunicationDatabase<CSSPReadCommand, CSSPWriteCommand>();
            db.loadXML(protocol());
            string strFile = Path.Combine(Path.GetTempPath(), "comm_" + System.Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                db.saveXML(strFile, false, "SSP");
                CCommunicationDatabase<CSSPReadCommand, CSSPWriteCommand> read = new CCommunicationDatabase<CSSPReadCommand, CSSPWriteCommand>();
                read.loadXML(strFile);
                foreach (string strID in new[] { "TEMP", "MODE", "NAME", "COUNT" })
                {
                    Assert.Equal(db.parameterDict[strID].typeToString(), read.parameterDict[strID].typeToString());
                    Assert.Equal(db.parameterDict[strID].conversion, read.parameterDict[strID].conversion);
                }
                Assert.True(read.commandsDict["STATE"].isReadable && read.commandsDict["STATE"].isWriteable);
                Assert.True(read.commandsDict["STATE"].Struct.setParameterValuesFromByteArray(STATE_BYTES, 0, STATE_BYTES.Length));
                Assert.Equal("A<&", read.parameterDict["NAME"].parameterValue);
            }
            finally
            {
                File.Delete(strFile);
                File.Delete(Path.ChangeExtension(strFile, "tmp"));
            }
        }
    }
}
