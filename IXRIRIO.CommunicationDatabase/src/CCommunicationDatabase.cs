/*
 * Holds a communication database of parameters, structs, response code tables and commands, each
 * kept by ID or name, and moves it between these in-memory collections and either an XML dataset
 * or an obsolete binary stream. Loading runs in a fixed order: parameter types, then structs, then
 * response code tables, then commands. Structs resolve parameters from parameterDict, and commands
 * receive the struct, parameter and response code collections. Binary saving writes the same four
 * sections in that order, each as a count followed by records, so the reader must consume fields
 * exactly as the writer emits them. Debug helpers prune commands that are not flagged fixed and
 * rebuild which structs reference each parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using IXRIRIO.TurboDataSet;
using System.IO;
using System.Xml.Linq;

namespace IXRIRIO.CommunicationDatabase
{
    /// <summary>
    /// TReadCommand and TWriteCommand are only passed through to the command, parameter and struct
    /// types. Both must be default-constructible and implement the shared read/write command
    /// interface over the same pair.
    /// </summary>
    public class CCommunicationDatabase<TReadCommand, TWriteCommand>
        where TReadCommand : IReadWriteCommand<TReadCommand, TWriteCommand>, new()
        where TWriteCommand : IReadWriteCommand<TReadCommand, TWriteCommand>, new()
    {

        /// <summary>
        /// Language column names taken from the XML 'Strings' table on load; saveRespCodeTablesXML
        /// turns them back into that table's columns after 'ID'.
        /// </summary>
        List<string> m_strLanguages = new List<string>();
        /// <summary>
        /// Passed to every command while it loads, so commands can resolve response codes against
        /// these tables; the responseCodeTables property exposes this same list instance.
        /// </summary>
        List<CResponseCodeTable> m_responseCodeTables  = new List<CResponseCodeTable>();


        /// <summary>
        /// Creates empty dictionaries so the loaders can clear them and removeUnfixed can run on a
        /// database that was never loaded.
        /// </summary>
        public CCommunicationDatabase()
        {
            commandsDict = new Dictionary<string, CCommunicationCommand<TReadCommand, TWriteCommand>>();
            parameterDict = new Dictionary<string, CParameter<TReadCommand, TWriteCommand>>();
            structDict = new Dictionary<string, CStruct<TReadCommand, TWriteCommand>>();
            return;
        }

        /// <summary>
        /// Commands by ID. loadCommandsTableXML replaces this instance with a new dictionary while
        /// the binary loader clears it in place, so a caller holding the old reference sees
        /// different results depending on the format.
        /// </summary>
        public Dictionary<string, CCommunicationCommand<TReadCommand, TWriteCommand>> commandsDict
        {
            get;
            set;
        }

        /// <summary>
        /// Parameters by ID. Besides the PARAM_TYPE entries, the binary struct loader adds inline
        /// dummy parameters here under their struct entry names.
        /// </summary>
        public Dictionary<string, CParameter<TReadCommand, TWriteCommand>> parameterDict
        {
            get;
            set;
        }

        /// <summary>
        /// Structs by name; in XML they come from tables whose names start with CMD_ or STRUCT_.
        /// </summary>
        public Dictionary<string, CStruct<TReadCommand, TWriteCommand>> structDict
        {
            get;
            set;
        }

        // loads this table's contents from binary file
        [Obsolete()]
        public void loadBinary(string a_strFilename)
        {
            // Opens the file read-only and hands the stream to the overload below, which reads the
            // whole database from it.
            FileStream f;
            f = File.OpenRead(a_strFilename);
            loadBinary(f);
            f.Close();

        }
        [Obsolete()]
        public virtual void loadBinary(FileStream a_fileStream)
        {
            // The BinaryReader is not disposed, so the caller keeps ownership of the stream.
            // Parameters must be read before structs because non-dummy struct entries are looked
            // up in parameterDict, and commands come last because they resolve against all three
            // earlier sections.
            BinaryReader br = new BinaryReader(a_fileStream);
            this.loadParamTypeTableBinary(br);
            this.loadStructTablesBinary(br);
            this.loadRespCodeTablesBinary(br);
            this.loadCommandsTableBinary(br);
            return;
        }


        #region XML serialization functions


        private void loadCommandsTableBinary(BinaryReader a_binaryReader)
        {
            // Section layout is an Int32 count, then that many command records. Each command reads
            // itself and resolves its references against the already loaded collections; a
            // repeated ID makes Add throw.
            int cnt = a_binaryReader.ReadInt32();
            this.commandsDict.Clear();
            for (int i = 0; i < cnt; i++)
            {
                CCommunicationCommand<TReadCommand, TWriteCommand> cmd = new CCommunicationCommand<TReadCommand, TWriteCommand>();
                cmd.loadCommandBinary(a_binaryReader, this.structDict, this.parameterDict, m_responseCodeTables);
                this.commandsDict.Add(cmd.id, cmd);
            }
            return;
        }

        private void loadRespCodeTablesBinary(BinaryReader a_binaryReader)
        {
            int cnt = a_binaryReader.ReadInt32();
            // Clears the shared list in place through the property, so a caller already holding
            // the list sees the newly read tables.
            this.responseCodeTables.Clear();
            for (int tbl = 0; tbl < cnt; tbl++)
            {
                CResponseCodeTable table = new CResponseCodeTable();
                table.loadBinary(a_binaryReader);
                this.responseCodeTables.Add(table);
            }
        }

        /// <summary>
        /// Each struct record is a name, a parameter count and, per parameter, its name and a dummy
        /// flag. Dummy entries carry full type info inline plus an optional constant value; other
        /// entries refer to PARAM_TYPE parameters by name.
        /// </summary>
        private void loadStructTablesBinary(BinaryReader a_binaryReader)
        {
            // read all table infos and parameters
            int structCnt = a_binaryReader.ReadInt32();

            this.structDict.Clear();
            for (int structsIndex = 0; structsIndex < structCnt; structsIndex++)
            {
                CStruct<TReadCommand, TWriteCommand> cstruct = new CStruct<TReadCommand, TWriteCommand>();
                string structName = a_binaryReader.ReadString();
                cstruct.name = structName;
                int paramCnt = a_binaryReader.ReadInt32();
                for (int paramIndex = 0; paramIndex < paramCnt; paramIndex++)
                {
                    string paramName = a_binaryReader.ReadString();
                    CParameter<TReadCommand, TWriteCommand> param;
                    bool isDummy = a_binaryReader.ReadBoolean();
                    if (isDummy)
                    {
                        param = new CParameter<TReadCommand, TWriteCommand>();
                        param.isDummyValue = true;
                        this.loadTypeInfoBinary(param, a_binaryReader);
                        bool isConst = a_binaryReader.ReadBoolean();
                        if (isConst)
                        {
                            param.parameterValue = a_binaryReader.ReadString();
                        }
                        param.isConstParameter = isConst;
                        // Inline dummy parameters are registered under their struct entry name;
                        // Add throws ArgumentException if that name already exists, whether from
                        // PARAM_TYPE or from another struct.
                        parameterDict.Add(paramName, param);
                    }
                    else
                    {
                        // Non-dummy entries must already exist from loadParamTypeTableBinary, or
                        // the indexer throws KeyNotFoundException. The same parameter object is
                        // then shared by every struct that references it.
                        param = this.parameterDict[paramName];
                    }

                    // For a looked-up parameter this is already its key, so only new dummy
                    // parameters actually get their id here.
                    param.id = paramName;

                    cstruct.addParameter(param);
                }
                // A duplicate struct name makes Add throw.
                this.structDict.Add(cstruct.name, cstruct);
            }

            return;
        }

        private void loadParamTypeTableBinary(BinaryReader a_binaryReader)
        {
            int cnt = a_binaryReader.ReadInt32();
            // Clearing also discards dummy parameters from an earlier load, since they live in the
            // same dictionary.
            this.parameterDict.Clear();
            for (int i = 0; i < cnt; i++)
            {
                CParameter<TReadCommand, TWriteCommand> param = new CParameter<TReadCommand, TWriteCommand>();
                param.id = a_binaryReader.ReadString();
                this.loadTypeInfoBinary(param, a_binaryReader);

                this.parameterDict.Add(param.id, param);
            }
            return;
        }

        /// <summary>
        /// Reads six fields whose order and widths must mirror saveTypeInfoBinary: three
        /// single-byte enum values, a UInt16 size, a one-byte fixed-size flag and an eight-byte
        /// Double conversion factor, 14 bytes in all.
        /// </summary>
        private void loadTypeInfoBinary(CParameter<TReadCommand, TWriteCommand> a_parameter, BinaryReader a_binaryReader)
        {
            a_parameter.type = (TParameterType)a_binaryReader.ReadByte();
            a_parameter.byteOrder = (TByteOrder)a_binaryReader.ReadByte();
            a_parameter.stringType = (TStringType)a_binaryReader.ReadByte();
            // Receives the value the writer took from size.totalBits.
            a_parameter.size = new TBitByteSize(a_binaryReader.ReadUInt16());
            a_parameter.isFixedSize = a_binaryReader.ReadBoolean();
            a_parameter.conversion = a_binaryReader.ReadDouble();
            return;
        }


        // XML i/o
        public void loadXML(string a_strFilename)
        {
            // load xml data
            CTurboDataSet ds = new CTurboDataSet();
            ds.readXml(a_strFilename, true);
            this.loadXML(ds);
        }

        /// <summary>
        /// PARAM_TYPE is mandatory and its absence throws ArgumentException before anything is
        /// changed. A missing COMMANDS table is allowed and leaves commandsDict as it was.
        /// </summary>
        public virtual void loadXML(CTurboDataSet a_dataSet)
        {
            CTurboDataTable paramTypeTable;
            paramTypeTable = a_dataSet.getTable("PARAM_TYPE");

            if (paramTypeTable == null)
            {
                throw new ArgumentException("Communication Database must have a 'PARAM_TYPE' table!");
            }

            this.loadParamTypeTableXML(paramTypeTable);

            this.loadStructTablesXML(a_dataSet);

            this.loadRespCodeTablesXML(a_dataSet);

            CTurboDataTable commandsTable = a_dataSet.getTable("COMMANDS");
            if (commandsTable != null)
            {
                this.loadCommandsTableXML(commandsTable);
            }

            return;
        }

        /// <summary>
        /// Each row supplies ID and Type; NameD and Conversion are optional columns, and an empty
        /// Conversion cell keeps the parameter's default factor.
        /// </summary>
        private void loadParamTypeTableXML(CTurboDataTable a_paramTypeTable)
        {
            this.parameterDict.Clear();
            for (int rowIndex = 0; rowIndex < a_paramTypeTable.rowCount; rowIndex++)
            {
                CParameter<TReadCommand, TWriteCommand> param = new CParameter<TReadCommand, TWriteCommand>(
                    a_paramTypeTable.getItem("ID", rowIndex),
                    a_paramTypeTable.getItem("Type", rowIndex));
                if (a_paramTypeTable.containsColumn("NameD"))
                {
                    param.nameD = a_paramTypeTable.getItem("NameD", rowIndex);
                }

                if (a_paramTypeTable.containsColumn("Conversion"))
                {
                    string convVal = a_paramTypeTable.getItem("Conversion", rowIndex);
                    if (!String.IsNullOrEmpty(convVal))
                    {
                        // Parsing with the invariant culture reads '0.5' as 0.5 on any system
                        // locale, matching how saveParamTypeTableXML writes the value; text that
                        // is not a number throws FormatException.
                        param.conversion = Double.Parse(convVal, CultureInfo.InvariantCulture);
                    }
                }

                // Duplicates are rejected explicitly instead of through Add's ArgumentException,
                // so the message names the offending ID.
                if (this.parameterDict.ContainsKey(param.id))
                {
                    throw new Exception("Parameter mit gleicher ID kommt mind. 2 mal vor. ID:" + param.id);
                }
                this.parameterDict.Add(param.id, param);
            }
        }

        /// <summary>
        /// Scans every table in the dataset. A table becomes a struct only when its name starts
        /// with CMD_ or STRUCT_, and the CStruct constructor resolves its rows against
        /// parameterDict.
        /// </summary>
        private void loadStructTablesXML(CTurboDataSet a_dataSet)
        {
            this.structDict.Clear();
            for (int tblIndex = 0; tblIndex < a_dataSet.getTableCount(); tblIndex++)
            {
                if (a_dataSet.getTable(tblIndex).name.StartsWith("CMD_") || a_dataSet.getTable(tblIndex).name.StartsWith("STRUCT_"))
                {
                    // Any failure, including a duplicate struct name from Add, is rethrown as a
                    // plain Exception whose message starts with the table name; only the message
                    // text is carried over, not the original exception type or stack.
                    try
                    {
                        CStruct<TReadCommand, TWriteCommand> cstruct = new CStruct<TReadCommand, TWriteCommand>(a_dataSet.getTable(tblIndex), this.parameterDict);
                        this.structDict.Add(cstruct.name, cstruct);
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Fehler in " + a_dataSet.getTable(tblIndex).name + ": " + e.Message);
                    }
                }
            }
        }

        private void loadRespCodeTablesXML(CTurboDataSet a_dataSet)
        {
            // Replaces the list instead of clearing it, so a list obtained earlier from
            // responseCodeTables no longer reflects the database.
            m_responseCodeTables = new List<CResponseCodeTable>();

            for (int tblIndex = 0; tblIndex < a_dataSet.getTableCount(); tblIndex++)
            {
                if (a_dataSet.getTable(tblIndex).name.StartsWith("RESP_CODE"))
                {

		            // update language info
		            CTurboDataTable stringsTable = a_dataSet.getTable("Strings");
		            // The Strings lookup repeats for each RESP_CODE table but gives the same
		            // result each time. With no RESP_CODE table at all, m_strLanguages keeps its
		            // previous contents.
		            if(stringsTable != null)
		            {
			            m_strLanguages.Clear();
			            // Only columns whose names are exactly three characters long count as
			            // languages, which excludes the two-character 'ID' column.
			            foreach(String colStr in stringsTable.columns.Where(c=>c.Length == 3))
			            {
				            m_strLanguages.Add(colStr);
			            }
		            }

		            
                    // stringsTable is null here when the dataset has no Strings table, and it is
                    // passed on as is.
                    CResponseCodeTable table = new CResponseCodeTable(a_dataSet.getTable(tblIndex),
                                                                      stringsTable);
                    m_responseCodeTables.Add(table);
                }
            }
        }

        // requires param table and cmd_xxx tables to be loaded
        private void loadCommandsTableXML(CTurboDataTable a_commandsTable)
        {
            // Builds a fresh dictionary. Each row becomes a command that resolves its struct,
            // parameter and response code references through the collections loaded before, and a
            // repeated ID throws with that ID in the message.
            commandsDict = new Dictionary<string, CCommunicationCommand<TReadCommand, TWriteCommand>>();
            for (int rowIndex = 0; rowIndex < a_commandsTable.rowCount; rowIndex++)
            {
                CCommunicationCommand<TReadCommand, TWriteCommand> cmd = new CCommunicationCommand<TReadCommand, TWriteCommand>();
                cmd.loadCommandXML(a_commandsTable, rowIndex, this.structDict, this.parameterDict, m_responseCodeTables);
                if (commandsDict.ContainsKey(cmd.id))
                {
                    throw new Exception("Kommand mit gleicher ID kommt mind. 2 mal vor. ID:" + cmd.id);
                }
                commandsDict.Add(cmd.id, cmd);
            }
        }

        [Obsolete()]
        public void saveBinary(string a_strFilename)
        {
            FileStream f;
            // File.Create creates the file or truncates an existing one before the database is
            // written to it.
            f = File.Create(a_strFilename);
            saveBinary(f);
            f.Close();
        }
        [Obsolete()]
        public void saveBinary(FileStream a_fileStream)
        {
            // The BinaryWriter is flushed but not disposed, so the stream stays open for the
            // caller. Sections follow the same order loadBinary reads them.
            BinaryWriter bw = new BinaryWriter(a_fileStream);
            this.saveParamTypeTableBinary(bw);
            this.saveStructTablesBinary(bw);
            this.saveRespCodeTablesBinary(bw);
            this.saveCommandTableBinary(bw);
            bw.Flush();

            return;
        }

        private void saveRespCodeTablesBinary(BinaryWriter a_binaryWriter)
        {
            // The count is read through the property and the loop runs over the field; both are
            // the same list, so the count matches the tables written.
            a_binaryWriter.Write(responseCodeTables.Count);
            foreach (CResponseCodeTable tbl in m_responseCodeTables)
            {
                tbl.saveBinary(a_binaryWriter);
            }
        }

        private void saveCommandTableBinary(BinaryWriter a_binaryWriter)
        {
            // Two passes with the same isGenerated test: the count has to precede the records and
            // must equal the number written, or the loader would read past or short of this
            // section.
            int cnt = 0;
            foreach (CCommunicationCommand<TReadCommand, TWriteCommand> cmd in this.commandsDict.Values)
            {
                if (!cmd.isGenerated)
                {
                    cnt++;
                }
            }

            a_binaryWriter.Write(cnt);
            foreach (CCommunicationCommand<TReadCommand, TWriteCommand> cmd in this.commandsDict.Values)
            {
                if (!cmd.isGenerated)
                {
                    cmd.saveCommandBinary(a_binaryWriter);
                }
            }
            return;
        }

        private void saveStructTablesBinary(BinaryWriter a_binaryWriter)
        {

            int cnt = 0; // only top-level structs (no "Parameter Structs")
            foreach (CStruct<TReadCommand, TWriteCommand> t in structDict.Values)
            {
                if (!(t is CItemStruct<TReadCommand, TWriteCommand>))
                {
                    cnt++;
                }
            }
            // write number of tables to binary;
            a_binaryWriter.Write(cnt);

            // Each non-item struct is written as its name, its parameter count and, per parameter,
            // its id and dummy flag. Dummy parameters add their type info and const flag, and the
            // value only when constant, mirroring loadStructTablesBinary.
            foreach (CStruct<TReadCommand, TWriteCommand> cstruct in structDict.Values)
            {
                if (!(cstruct is CItemStruct<TReadCommand, TWriteCommand>))
                {
                    // write table name to binary
                    a_binaryWriter.Write(cstruct.name);

                    // write number of parameters to binary
                    a_binaryWriter.Write(cstruct.parameters.Count);

                    foreach (CParameter<TReadCommand, TWriteCommand> param in cstruct.parameters)
                    {
                        a_binaryWriter.Write(param.id);
                        a_binaryWriter.Write(param.isDummyValue);
                        if (param.isDummyValue)
                        {
                            this.saveTypeInfoBinary(param, a_binaryWriter);
                            a_binaryWriter.Write(param.isConstParameter);
                            if (param.isConstParameter)
                            {
                                a_binaryWriter.Write(param.parameterValue);
                            }
                        }
                    }
                }
            }
            return;
        }

        private void saveParamTypeTableBinary(BinaryWriter a_binaryWriter)
        {
            // Dummy parameters are left out because they travel inline with their structs, and
            // generated ones are not saved. The same test in both loops keeps the count in step
            // with the records.
            int cnt = 0;
            // get number of regular params
            foreach (CParameter<TReadCommand, TWriteCommand> param in this.parameterDict.Values)
            {
                if (!param.isDummyValue && !param.isGenerated)
                {
                    cnt++;
                }
            }

            // regular params
            a_binaryWriter.Write(cnt);
            foreach (CParameter<TReadCommand, TWriteCommand> param in this.parameterDict.Values)
            {
                if (!param.isDummyValue && !param.isGenerated)
                {
                    a_binaryWriter.Write(param.id);
                    this.saveTypeInfoBinary(param, a_binaryWriter);
                }
            }
            return;
        }

        private void saveTypeInfoBinary(CParameter<TReadCommand, TWriteCommand> a_parameter, BinaryWriter a_binaryWriter)
        {
            // Field order and widths must stay identical to loadTypeInfoBinary; the enums are
            // narrowed to a byte each and the size to a UInt16 bit count.
            a_binaryWriter.Write((byte)a_parameter.type);
            a_binaryWriter.Write((byte)a_parameter.byteOrder);
            a_binaryWriter.Write((byte)a_parameter.stringType);
            a_binaryWriter.Write((UInt16)a_parameter.size.totalBits);
            a_binaryWriter.Write(a_parameter.isFixedSize);
            a_binaryWriter.Write((Double)a_parameter.conversion);
            return;
        }

        public void saveXML(string a_strFilename, bool a_bWithNameD, String a_strDataSetName)
        {
            // Builds a fresh dataset and fills it, then names it just before writing it to the
            // file.
            CTurboDataSet ds = new CTurboDataSet();
            this.saveXML(ds, a_bWithNameD);
            ds.name = a_strDataSetName;
            ds.saveXml(a_strFilename);
        }

        /// <summary>
        /// a_bWithNameD only affects descriptions in PARAM_TYPE. The write order differs from the
        /// load order, but loading finds PARAM_TYPE and COMMANDS by name and the other tables by
        /// name prefix.
        /// </summary>
        public void saveXML(CTurboDataSet a_dataSet, bool a_bWithNameD)
        {
            // write params table
            this.saveParamTypeTableXML(a_dataSet, a_bWithNameD);

            // write struct tables
            this.saveStructTablesXML(a_dataSet);

            // write commands table
            this.saveCommandTableXML(a_dataSet);

            // write response code tables
            this.saveRespCodeTablesXML(a_dataSet);


            return;
        }


        private void saveCommandTableXML(CTurboDataSet a_dataSet)
        {

            // All columns are fixed before any row is written: ID, then NameD only if some
            // command, generated ones included, has a description, then read and write command
            // columns, then the shared trailing columns.
            CTurboDataTable table = new CTurboDataTable("COMMANDS");
            // construct column info
            table.addColumn("ID");// ID

            foreach (CCommunicationCommand<TReadCommand, TWriteCommand> cmd in this.commandsDict.Values)
            {
                if (!String.IsNullOrEmpty(cmd.nameD))
                {
                    table.addColumn("NameD"); // Description
                    break;
                }
            }

            // Only the first readable command's read command and the first writeable command's
            // write command add their columns, and the loop stops once both are done. With no
            // readable command, no read columns appear.
            bool readCommandWritten = false;
            bool writeCommandWritten = false;
            foreach (CCommunicationCommand<TReadCommand, TWriteCommand> cmd in this.commandsDict.Values)
            {
                if (cmd.isReadable && !readCommandWritten)
                {
                    cmd.readCommand.addTableColumns(table);
                    readCommandWritten = true;
                }
                if (cmd.isWriteable && !writeCommandWritten)
                {
                    cmd.writeCommand.addTableColumns(table);
                    writeCommandWritten = true;
                }
                if (readCommandWritten && writeCommandWritten)
                {
                    break;
                }
            }

            table.addColumn("CmdType");
            table.addColumn("Details");
            table.addColumn("ReadDelay");
            table.addColumn("ReadTimeout");
            table.addColumn("WriteDelay");
            table.addColumn("WriteTimeout");

            // add response code column
            table.addColumn("ResponseCodes");
            table.addColumn("Fixed");

            // rowIndex counts written rows only, so skipping generated commands leaves no gaps.
            // addRow must come first because saveCommandXML fills the row at that index.
            int rowIndex = 0;
            foreach (CCommunicationCommand<TReadCommand, TWriteCommand> cmd in this.commandsDict.Values)
            {
                if (!cmd.isGenerated)
                {
                    table.addRow();
                    cmd.saveCommandXML(table, rowIndex);
                    rowIndex++;
                }
            }

            // add result to dataset
            a_dataSet.addTable(table);

            return;
        }

        private void saveParamTypeTableXML(CTurboDataSet a_dataSet, bool a_bWithNameD)
        {
            // The column layout is ID at 0, Type at 1, then optional Conversion and NameD in that
            // order. With both present Conversion is column 2 and NameD column 3; with only NameD
            // it is column 2.
            CTurboDataTable table = new CTurboDataTable("PARAM_TYPE");
            // construct column info
            table.addColumn("ID");// ID
            table.addColumn("Type");// Type
            bool haveDesc = false;
            bool haveConversion = false;
            // The scan covers every parameter, including dummy and generated ones that get no row,
            // so a column can be added whose written cells all stay empty.
            foreach (CParameter<TReadCommand, TWriteCommand> param in this.parameterDict.Values)
            {
                if (null != param.nameD)
                {
                    haveDesc = true;
                }
                // Exact comparison: only a factor of exactly 1.0 counts as no conversion.
                if (param.conversion != 1.0)
                {
                    haveConversion = true;
                }
            }

            if (haveConversion)
            {
                table.addColumn("Conversion");
            }
            // Descriptions are written only when the caller asks for them and at least one
            // parameter has a non-null nameD.
            haveDesc = haveDesc && a_bWithNameD;
            if (haveDesc)
            {
                table.addColumn("NameD"); // Description
            }

            foreach (CParameter<TReadCommand, TWriteCommand> param in this.parameterDict.Values)
            {
                if (!param.isDummyValue && !param.isGenerated)
                {
                    int rowIndex = table.rowCount;
                    table.addRow();
                    table.setItem(0, rowIndex, param.id.ToString());
                    table.setItem(1, rowIndex, param.typeToString());
                    int colIndex = 2;
                    if (haveConversion)
                    {
                        // A factor of 1.0 leaves the cell empty, which loadParamTypeTableXML
                        // skips, keeping the parameter's default. Invariant formatting writes 0.25
                        // as '0.25', never '0,25'.
                        if (param.conversion != 1.0)
                        {
                            table.setItem(colIndex, rowIndex, param.conversion.ToString(CultureInfo.InvariantCulture));
                        }
                        colIndex++;
                    }
                    if (haveDesc)
                    {
                        table.setItem(colIndex, rowIndex, param.nameD);
                        colIndex++;
                    }
                }
            }

            // add result to dataset
            a_dataSet.addTable(table);

            return;
        }

        private void saveStructTablesXML(CTurboDataSet a_dataSet)
        {
            foreach (CStruct<TReadCommand, TWriteCommand> cstruct in this.structDict.Values)
            {
                // Item structs are skipped, as in the binary writer; every other struct becomes a
                // table named after the struct.
                if (!(cstruct is CItemStruct<TReadCommand, TWriteCommand>))
                {
                    CTurboDataTable table = new CTurboDataTable(cstruct.name);
                    // construct column info
                    table.addColumn("ID");// ID
                    table.addColumn("Parameter");// Parameter

                    // ParameterD is added only when some parameter of this struct has a non-empty
                    // description; rows then carry three cells, otherwise two.
                    bool isDesc = false;
                    foreach (CParameter<TReadCommand, TWriteCommand> param in cstruct.parameters)
                    {
                        if (!String.IsNullOrEmpty(param.nameD))
                        {
                            isDesc = true;
                            table.addColumn("ParameterD"); // ParameterDescription
                            break;
                        }
                    }

                    //write rows
                    int rowIndex = 0;
                    foreach (CParameter<TReadCommand, TWriteCommand> param in cstruct.parameters)
                    {
                        // Regular parameters are written by ID. Dummy parameters have no
                        // PARAM_TYPE row, so their type text goes into the cell instead, followed
                        // by '=' and the value when constant; a constant with value 5 ends in
                        // '=5'.
                        string paramInfo = param.id;
                        if (param.isDummyValue)
                        {
                            paramInfo = param.typeToString();
                            if (param.isConstParameter)
                            {
                                paramInfo = paramInfo + '=' + param.parameterValue;
                            }
                        }

                        if (isDesc)
                        {
                            table.addRow(new string[] { rowIndex.ToString(),
                                                        paramInfo, param.nameD});
                        }
                        else
                        {
                            table.addRow(new string[] { rowIndex.ToString(),
                                                        paramInfo});
                        }

                        rowIndex++;
                    }

                    // add result to dataset
                    a_dataSet.addTable(table);
                }
            }

            return;
        }

        private void saveRespCodeTablesXML(CTurboDataSet a_dataSet)
        {
            // write string table
            CTurboDataTable stringsTable;
            // Starts a Strings table with ID plus one column per language remembered from loading.
            // Each response code table then writes its own table into the dataset and its strings
            // into this shared table.
            stringsTable = new CTurboDataTable("Strings");
            stringsTable.addColumn("ID");
            foreach (String strLanguage in m_strLanguages)
            {
                stringsTable.addColumn(strLanguage);
            }

            foreach (CResponseCodeTable table in m_responseCodeTables)
            {
                table.save(a_dataSet, stringsTable);
            }

            return;
        }


        /// <summary>
        /// Returns the live list, not a copy; the setter replaces the list that later saves and
        /// command loads use.
        /// </summary>
        public List<CResponseCodeTable> responseCodeTables
        {
            get
            {
                return m_responseCodeTables;
            }
            set
            {
                m_responseCodeTables = value;
            }
        }


        #endregion XML serialization functions


        #region DEBUG functions

        /// <summary>
        /// Keeps only commands flagged as fixed, then drops structs whose command is gone, then
        /// parameters that no struct uses. Keys are copied with ToList before removal because a
        /// dictionary cannot change while its Values are being enumerated.
        /// </summary>
        public void removeUnfixed()
        {
            foreach (string id in this.commandsDict.Values.Where(c => !c.isFixed).Select(c => c.id).ToList())
            {
                commandsDict.Remove(id);
            }

            // Each struct's command is dereferenced here, so every struct must have one.
            foreach (string name in this.structDict.Values.Where(s => !this.commandsDict.ContainsKey(s.command.id)).Select(s => s.name).ToList())
            {
                structDict.Remove(name);
            }

            // Must run before the last step, since p.structs is what decides which parameters are
            // unused.
            this.updateParameterStructReferences();
            foreach (string id in this.parameterDict.Values.Where(p => p.structs.Count == 0).Select(p => p.id).ToList())
            {
                parameterDict.Remove(id);
            }
        }

        /// <summary>
        /// Rebuilds each parameter's structs list from scratch: one empty list per parameter, then
        /// each struct is appended for every parameter it contains, then the lists are sorted and
        /// assigned.
        /// </summary>
        public void updateParameterStructReferences()
        {
            Dictionary<string, List<CStruct<TReadCommand, TWriteCommand>>> refLists = new Dictionary<string, List<CStruct<TReadCommand, TWriteCommand>>>(this.parameterDict.Count);
            foreach (CParameter<TReadCommand, TWriteCommand> p in this.parameterDict.Values)
            {
                // Capacity 2 is only an initial size; the lists grow as needed.
                refLists[p.id] = new List<CStruct<TReadCommand, TWriteCommand>>(2);
            }
            foreach (CStruct<TReadCommand, TWriteCommand> s in this.structDict.Values)
            {
                foreach (CParameter<TReadCommand, TWriteCommand> p in s.parameters)
                {
                    // A parameter id missing from parameterDict makes the indexer throw
                    // KeyNotFoundException, and a struct that lists the same parameter twice
                    // appears twice in its list.
                    refLists[p.id].Add(s);
                }
            }
            foreach (CParameter<TReadCommand, TWriteCommand> p in this.parameterDict.Values)
            {
                refLists[p.id].Sort();
                p.structs = refLists[p.id];
            }
        }

        #endregion DEBUG functions
    }
}
