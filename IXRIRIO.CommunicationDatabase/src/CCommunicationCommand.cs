/*
 * Holds one communication command and moves it between a table row, a binary stream and the
 * in-memory object, in both directions. The CmdType flags decide whether a read half, a write half
 * or both exist, and only those halves get delays, timeouts and a generic command object that
 * parses or writes its own part. Each load resolves the Details name through the shared struct and
 * parameter dictionaries. When the name is a parameter, the load wraps it in a new item struct and
 * adds that to the struct dictionary, so the dictionaries change as rows are loaded. The load step
 * also sets the back-reference from the struct to this command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CommunicationDatabase
{
    /// <summary>
    /// The generic read and write command types must be creatable with new(), because the loaders
    /// build them before calling their parse or binary-load methods.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{id}, isReadable:{isReadable}, isWriteable:{isWriteable}")]
    public class CCommunicationCommand<TReadCommand, TWriteCommand> 
        where TReadCommand: IReadWriteCommand<TReadCommand, TWriteCommand>, new() 
        where TWriteCommand : IReadWriteCommand<TReadCommand, TWriteCommand>, new()
    {
        public string id { get; set; }
        public bool isGenerated { get; set; }

        public CResponseCodeTable respCodeTable { get; set; }

        /// <summary>
        /// The struct or wrapped parameter named in the Details column; the load methods set its
        /// command back-reference to this object.
        /// </summary>
        public CStruct<TReadCommand, TWriteCommand> Struct { get; set; }
        public TReadCommand readCommand { get; set; }
        public TWriteCommand writeCommand { get; set; }
        /// <summary>
        /// The load methods only ever set the flags to true, so they hold the constructor or
        /// default false unless CmdType or the stream enables them.
        /// </summary>
        public bool isReadable { get; set;    }
        public bool isWriteable { get; set; }

        /// <summary>
        /// Delays and timeouts stay 0 when the matching flag is false or the column is absent.
        /// </summary>
        public int readDelay { get; set; }
        public int writeDelay { get; set; }

        public int readTimeout { get; set; }
        public int writeTimeout { get; set; }

        public string nameD { get; set; }

        public bool isFixed { get; set; }

        public CCommunicationCommand()
        {
            isGenerated = false;
            isFixed = false;
        }

        /// <summary>
        /// Reads row a_nRow of the commands table and builds this command from it. Any failure is
        /// rethrown as a plain Exception that carries the command ID and the inner message.
        /// </summary>
        public void loadCommandXML(CTurboDataTable a_commandsTable, int a_nRow, 
            Dictionary<string,CStruct<TReadCommand,TWriteCommand>> a_structDict,
            Dictionary<string,CParameter<TReadCommand,TWriteCommand>> a_ParameterDict,
            IEnumerable<CResponseCodeTable> a_responseCodeTables)
        {
            id = a_commandsTable.getItem("ID", a_nRow);
            try
            {
                string s = a_commandsTable.getItem("CmdType", a_nRow);
                // The match ignores case and surrounding spaces, so " rw " is treated as RW; any
                // other value throws.
                switch (s.ToUpperInvariant().Trim())
                {
                    case "R":
                        isReadable = true;
                        break;
                    case "W":
                        isWriteable = true;
                        break;
                    case "RW":
                        isReadable = true;
                        isWriteable = true;
                        break;
                    default:
                        throw new System.ArgumentException("CmdType " + s + " unknown.");
                }

                if (isReadable && a_commandsTable.containsColumn("ReadDelay"))
                {
                    string strReadDelay = a_commandsTable.getItem("ReadDelay", a_nRow);
                    // An empty delay cell becomes 0, but an empty timeout cell below reaches
                    // Int32.Parse and fails.
                    if( string.IsNullOrEmpty(strReadDelay))
                    {
                        readDelay = 0;
                    }
                    else
                    {
                        readDelay = Int32.Parse(strReadDelay);
                    }
                }

                if (isWriteable && a_commandsTable.containsColumn("WriteDelay"))
                {
                    string strWriteDelay = a_commandsTable.getItem("WriteDelay", a_nRow);
                    if (string.IsNullOrEmpty(strWriteDelay))
                    {
                        writeDelay = 0;
                    }
                    else
                    {
                        writeDelay = Int32.Parse(strWriteDelay);
                    }
                }

                if (isReadable && a_commandsTable.containsColumn("ReadTimeout"))
                {
                    readTimeout = Int32.Parse(a_commandsTable.getItem("ReadTimeout", a_nRow));
                }
                if (isWriteable && a_commandsTable.containsColumn("WriteTimeout"))
                {
                    writeTimeout = Int32.Parse(a_commandsTable.getItem("WriteTimeout", a_nRow));
                }

                // Each half is created only for the direction its flag allows, so readCommand or
                // writeCommand stays null for a one-way command.
                if (isReadable)
                {
                    readCommand = new TReadCommand();
                    readCommand.parse(a_commandsTable, a_nRow, a_ParameterDict);
                }

                if (isWriteable)
                {
                    writeCommand = new TWriteCommand();
                    writeCommand.parse(a_commandsTable, a_nRow, a_ParameterDict);
                }

                string struct_name = a_commandsTable.getItem("Details", a_nRow);

                // Struct names are checked before parameter names, so a name found in both
                // resolves to the struct.
                if (a_structDict.ContainsKey(struct_name))
                {
                    // A struct can serve only one command; a second command naming the same struct
                    // is rejected.
                    if (a_structDict[struct_name].command != null)
                    {
                        throw new ArgumentException("Mehr als ein COMMAND benutzt die STRUCT_/CMD_ Tabelle " + struct_name);
                    }

                    Struct = a_structDict[struct_name];
                    Struct.command = this;
                }
                else if (a_ParameterDict.ContainsKey(struct_name))
                {
                    // A VOID parameter may back a write-only command but not a readable one.
                    if (a_ParameterDict[struct_name].type == CParameter<TReadCommand,TWriteCommand>.EType.VOID && isReadable)
                    {
                        throw new ArgumentException("Es ist nicht möglich, einen Parameter vom Typ VOID zu lesen.");
                    }
                    CItemStruct<TReadCommand, TWriteCommand> itemStruct = new CItemStruct<TReadCommand, TWriteCommand>(a_ParameterDict[struct_name]);
                    // Dictionary.Add throws on a duplicate key, and the catch below wraps that
                    // error.
                    a_structDict.Add(itemStruct.name, itemStruct);
                    itemStruct.command = this;
                    Struct = itemStruct;
                }
                else
                {
                    throw new ArgumentException("Wert '" + struct_name + "' in Details-Spalte konnte nicht zugeordnet werden.");
                }

                if(a_commandsTable.containsColumn("ResponseCodes"))
                {
                    string strRespCodeTableName = a_commandsTable.getItem("ResponseCodes", a_nRow);
                    assignRespCodeTable(a_responseCodeTables, strRespCodeTableName);
                }

                if(a_commandsTable.containsColumn("NameD"))
                {
                    nameD = a_commandsTable.getItem("NameD", a_nRow);
                }

                // Boolean.Parse accepts "True" or "false" in any letter case, which matches the
                // isFixed.ToString() output written by saveCommandXML.
                if(a_commandsTable.containsColumn("Fixed"))
                {
                    isFixed = Boolean.Parse(a_commandsTable.getItem("Fixed", a_nRow));
                }

            }
            catch(Exception ex)
            {
                // Only the message is carried over; the original exception is not attached as an
                // inner exception.
                throw new Exception("Command ID "+id+" Fehler:"+ex.Message);
            }
            

        }
        /// <summary>
        /// Picks the first table whose name equals the given name exactly, and leaves respCodeTable
        /// null if none matches.
        /// </summary>
        private void assignRespCodeTable(IEnumerable<CResponseCodeTable> a_responseCodeTables, string a_strRespCodeTableName)
        {
            respCodeTable = null;
            foreach (var cResponseCodeTable in a_responseCodeTables)
            {
                if (cResponseCodeTable.name == a_strRespCodeTableName)
                {
                    respCodeTable = cResponseCodeTable;
                    break;
                }
            }
        }

        /// <summary>
        /// Writes this command back into row a_nRow. The half commands write their own columns, and
        /// the delay and timeout columns are written only for directions that are enabled.
        /// </summary>
        public void saveCommandXML(CTurboDataTable a_CommandsTable, int a_nRow)
        {
            a_CommandsTable.setItem("ID", a_nRow, id);  
            if (isReadable)
            {
                readCommand.setTableRowItems(a_CommandsTable, a_nRow);
            }
            if (isWriteable)
            {
                writeCommand.setTableRowItems(a_CommandsTable, a_nRow);
            }

            // Builds the CmdType text from the flags: both flags give "RW", which is one of the
            // values loadCommandXML accepts.
            string s = "";
            if( isReadable )
            {
                s += "R";
            }
            if (isWriteable)
            {
                s += "W";
            }

            a_CommandsTable.setItem("CmdType", a_nRow, s);

            // Needs Struct to be set, which the load methods do or throw.
            a_CommandsTable.setItem("Details", a_nRow, Struct.name);

            if (isReadable)
            {
                a_CommandsTable.setItem("ReadDelay", a_nRow, readDelay.ToString());
                a_CommandsTable.setItem("ReadTimeout", a_nRow, readTimeout.ToString());
            }

            if (isWriteable)
            {
                a_CommandsTable.setItem("WriteDelay", a_nRow, writeDelay.ToString());
                a_CommandsTable.setItem("WriteTimeout", a_nRow, writeTimeout.ToString());
            }

            if(respCodeTable != null)
            {
                a_CommandsTable.setItem("ResponseCodes", a_nRow, respCodeTable.name);
            }

            // NameD is written only when it has text, while Fixed is always written.
            if (string.IsNullOrEmpty(nameD) == false)
            {
                a_CommandsTable.setItem("NameD", a_nRow, nameD);
            }
            a_CommandsTable.setItem("Fixed", a_nRow, isFixed.ToString());
        }

        /// <summary>
        /// Writes the fields in a fixed order that loadCommandBinary reads back step for step: id,
        /// then the read flag with its delay, timeout and command, then the same for write, then
        /// the struct name, the response code table name and isFixed. The flags come before their
        /// fields, so a disabled half takes no bytes. nameD is not part of this layout.
        /// </summary>
        public void saveCommandBinary(BinaryWriter a_binaryWriter)
        {
            a_binaryWriter.Write(id);
            a_binaryWriter.Write(isReadable);
            if (isReadable)
            {
                a_binaryWriter.Write(readDelay);
                a_binaryWriter.Write(readTimeout);
                readCommand.saveCommandBinary(a_binaryWriter);
            }
            a_binaryWriter.Write(isWriteable);
            if (isWriteable)
            {
                a_binaryWriter.Write(writeDelay);
                a_binaryWriter.Write(writeTimeout);
                writeCommand.saveCommandBinary(a_binaryWriter);
            }

            a_binaryWriter.Write(Struct.name);

            // An empty name stands in for a missing table, so the reader always finds a string at
            // this position.
            if(respCodeTable != null)
            {
                a_binaryWriter.Write(respCodeTable.name);
            }
            else
            {
                a_binaryWriter.Write("");
            }

            a_binaryWriter.Write(isFixed);
        }

        /// <summary>
        /// Reads exactly what saveCommandBinary wrote, in the same order, and resolves the struct
        /// name through the same two dictionaries. Unlike the table load, this method has no check
        /// for a struct that already has a command and no VOID check.
        /// </summary>
        internal void loadCommandBinary(BinaryReader a_binaryReader,
            Dictionary<string, CStruct<TReadCommand, TWriteCommand>> a_structDict,
            Dictionary<string, CParameter<TReadCommand, TWriteCommand>> a_ParameterDict,
            IEnumerable<CResponseCodeTable> a_responseCodeTables)
        {
            id = a_binaryReader.ReadString();
            isReadable = a_binaryReader.ReadBoolean();
            if( isReadable )
            {
                readDelay = a_binaryReader.ReadInt32();
                readTimeout = a_binaryReader.ReadInt32();
                readCommand = new TReadCommand();
                readCommand.loadCommandBinary(a_binaryReader, a_ParameterDict);
            }
            isWriteable = a_binaryReader.ReadBoolean();
            if (isWriteable)
            {
                writeDelay = a_binaryReader.ReadInt32();
                writeTimeout = a_binaryReader.ReadInt32();
                writeCommand = new TWriteCommand();
                writeCommand.loadCommandBinary(a_binaryReader, a_ParameterDict);
            }
            string struct_name = a_binaryReader.ReadString();
            if (a_structDict.ContainsKey(struct_name))
            {
                Struct = a_structDict[struct_name];
                Struct.command = this;
            }
            else if (a_ParameterDict.ContainsKey(struct_name))
            {
                // As in the table load, the wrapped parameter is added to the shared struct
                // dictionary, and Add throws if the key is already present.
                CItemStruct<TReadCommand, TWriteCommand> s = new CItemStruct<TReadCommand, TWriteCommand>(a_ParameterDict[struct_name]);
                a_structDict.Add(s.name, s);
                s.command = this;
                Struct = s;
            }
            else
            {
                throw new ArgumentException("Wert '" + struct_name + "' konnte nicht zugeordnet werden.");
            }
            // An empty name from the stream leaves respCodeTable null unless some table carries
            // that exact name.
            assignRespCodeTable(a_responseCodeTables, a_binaryReader.ReadString());
            isFixed = a_binaryReader.ReadBoolean();
        }
    }
}
