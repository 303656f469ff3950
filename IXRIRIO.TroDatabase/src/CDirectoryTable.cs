/*
 * Loads the _DIRECTORY table from a turbo dataset into directory entries keyed by ID, and writes
 * them back as a new _DIRECTORY table. loadFrom checks the columns, parses each row's ID as
 * decimal or "0x" hex, and fills the entry cell by cell, matching on column name. It removes the
 * source table from the dataset once every row has loaded. saveTo first scans the entries to
 * choose the optional columns, adds them in a fixed order, and then fills each row in that same
 * order. The parent database links the two directions: loading can set its saveWithHex flag, which
 * convertIDtoString reads on save, and its isVersion42OrNewer flag decides how State is handled
 * both ways.
 */
using System;
using System.Collections.Generic;

using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TroDatabase
{
    /// <summary>
    /// Reads and writes the _DIRECTORY table. Entries are kept sorted by ID, so they are saved in
    /// ascending ID order.
    /// </summary>
    public class CDirectoryTable : CTroDBObject, ITroTable
    {
        /// <summary>
        /// Returns the same object as parent, which the constructor sets.
        /// </summary>
        public override CTroDatabase database
        {
            get
            {
                return parent;
            }
        }
        /// <summary>
        /// Each key is the entry's id at the moment it was added. The list is not re-keyed if that
        /// id changes later, and adding a key that is already present throws.
        /// </summary>
        public SortedList<int, CDirectoryEntry> directoryEntries { get; } = new SortedList<int, CDirectoryEntry>();

        /// <summary>
        /// A new table starts with a single default entry with ID 0. loadFrom clears it.
        /// </summary>
        public CDirectoryTable(CTroDatabase a_parent)
        {
            // The parent is stored before the default entry is built, because the entry receives
            // this table as its owner.
            parent = a_parent;
            // The default entry, with ID 0 and its own language string, exists only until loadFrom
            // runs.
            CDirectoryEntry entry = new CDirectoryEntry(this)
            {
                id = 0,
                name = new CLinkedString(a_parent, lstring.Source.DirectoryName)
            };
            // The string is created against the database's language table and then put in place of
            // the lstring that the CLinkedString constructor made.
            lstring IXRIRIOString = new lstring(a_parent._LANGUAGE, lstring.Source.DirectoryName);
            IXRIRIOString.setString("IXRIRIO Gerät", 0);
            entry.name.lstring = IXRIRIOString;
            // The default entry is stored under key 0.
            directoryEntries.Add(entry.id, entry);
        }

        /// <summary>
        /// This is the database that supplies saveWithHex, _STATIC and _LANGUAGE to the rest of the
        /// class.
        /// </summary>
        public CTroDatabase parent { get; set; }

        /// <summary>
        /// The incoming table must have ID and Name columns and must have no Type column. Columns
        /// with other names are ignored. a_strTableName is not used; the table is always looked up
        /// as _DIRECTORY.
        /// </summary>
        public void loadFrom(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, string a_strTableName)
        {
            // The list is cleared before any check. If the table is missing or any row fails, the
            // default entry is already gone, and the rows loaded before the failure remain.
            directoryEntries.Clear();
            // The lookup always uses the literal name "_DIRECTORY".
            CTurboDataTable DirectoryTable = a_DataSet.getTable("_DIRECTORY");
            if (DirectoryTable == null)
            {
                // This check and the three column checks below are outside the try block, so their
                // messages do not get the "Tabelle _DIRECTORY, " prefix.
                throw new Exception("Tabelle _DIRECTORY wurde nicht gefunden.");
            }
            if (!DirectoryTable.containsColumn("ID"))
                throw new Exception("_DIRECTORY Tabelle muss eine Spalte ID haben.");
            if (!DirectoryTable.containsColumn("Name"))
                throw new Exception("_DIRECTORY Tabelle muss eine Spalte Name haben.");
            if (DirectoryTable.containsColumn("Type"))
                throw new Exception("_DIRECTORY Tabelle darf keine Spalte Type haben.");

            // Each error from a row is wrapped twice, for example "Tabelle _DIRECTORY, Zeile ID:5:
            // ...".
            try
            {
                // Rows are read in table order. The SortedList orders them by ID, whatever order
                // they appear in.
                for (int i = 0; i < DirectoryTable.getRowCount(); i++)
                {
                    // The entry starts with its defaults, such as a cyclic time of 10. Only cells
                    // with a matching column overwrite them.
                    CDirectoryEntry newEntry = new CDirectoryEntry(this);
                    // The "0x" check is case-sensitive. "0X1F" goes to uint.Parse, which throws a
                    // FormatException.
                    string sID=DirectoryTable.getItem("ID",i);
                    // A single hex ID switches the whole database to hex IDs on save, including
                    // the IDs of every other entry.
                    if(sID.StartsWith("0x"))
                    {
                        // loadFrom only ever sets this flag and never clears it, so it stays set
                        // for later saves of the same database.
                        this.parent.saveWithHex = true;
                        // The ID is parsed as unsigned and then cast, so values above int.MaxValue
                        // wrap to negative: 0xFFFFFFFF becomes -1.
                        newEntry.id = (int)Convert.ToUInt32(sID, 16);
                    }
                    else
                    {
                        // Decimal IDs are also read as unsigned. "-1" fails to parse, while
                        // "4294967295" is accepted and becomes -1 after the cast.
                        newEntry.id = (int)uint.Parse(sID);
                    }
                    // From version 4.2 on, all access flags are granted and a State column is
                    // rejected.
                    if(this.parent._STATIC.isVersion42OrNewer)
                    {
                        // These defaults could only be replaced by a State cell, and the switch
                        // below rejects that column for these versions.
                        newEntry.state.read = true;
                        newEntry.state.write = true;
                        newEntry.state.open = true;
                        newEntry.state.individual = true;
                    }
                    // A failure here is reported with the ID parsed above, or with -1 if parsing
                    // the ID itself threw.
                    try
                    {
                        // The cells of row i are in column order, so getColumnName(j) names the
                        // column of cols[j].
                        string[] cols = DirectoryTable.getRow(i);
                        for (int j = 0; j < cols.Length; j++)
                        {
                            switch (DirectoryTable.getColumnName(j))
                            {
                                // The ID was already parsed before this loop.
                                case "ID":
                                    break;
                                case "Name":
                                    // Whatever name the entry had is replaced by one linked
                                    // through the language table.
                                    newEntry.name = new CLinkedString(cols[j], a_LanguageTable, lstring.Source.DirectoryName, false);
                                    break;
                                case "State":
                                    // This check runs per row, so the first row fails as soon as
                                    // its State cell is reached.
                                    if(this.parent._STATIC.isVersion42OrNewer == true)
                                    {
                                        throw new Exception("Spalte State in _DIRECTORY wird in aktuellen Datenbank nicht mehr unterstützt.");
                                    }
                                    // In older versions the state is built entirely from the cell
                                    // text and replaces the default state of the new entry.
                                    newEntry.state = new CDirectoryState(newEntry, cols[j]);
                                    break;
                                case "View":
                                    // View is parsed with multi-call off, so only one call is
                                    // accepted. A blank cell gives an empty description, and
                                    // non-blank text not starting with '=' gives null.
                                    newEntry.view = CFunctionDesc.getFunctionDesc(cols[j], a_LanguageTable, true);
                                    break;
                                case "PreRead":
                                    // With multi-call on, one cell may hold several "=ID(...)"
                                    // calls, one per line. Every line must be a call, or parsing
                                    // throws.
                                    newEntry.preRead = CFunctionDesc.getFunctionDesc(cols[j], a_LanguageTable, true, true);
                                    break;
                                case "PreEdit":
                                    newEntry.preEdit = CFunctionDesc.getFunctionDesc(cols[j], a_LanguageTable, true, true);
                                    break;
                                case "PreWrite":
                                    newEntry.preWrite = CFunctionDesc.getFunctionDesc(cols[j], a_LanguageTable, true, true);
                                    break;
                                case "PostRead":
                                    newEntry.postRead = CFunctionDesc.getFunctionDesc(cols[j], a_LanguageTable, true, true);
                                    break;
                                case "PostEdit":
                                    newEntry.postEdit = CFunctionDesc.getFunctionDesc(cols[j], a_LanguageTable, true, true);
                                    break;
                                case "PostWrite":
                                    newEntry.postWrite = CFunctionDesc.getFunctionDesc(cols[j], a_LanguageTable, true, true);
                                    break;
                                case "SIF_DLL":
                                    // The text is stored unchanged. saveTo writes this column only
                                    // if some entry's value differs from "".
                                    newEntry.SIF_DLL = cols[j];
                                    break;
                                case "SIF_Create":
                                    // saveTo writes this list only when at least one entry has a
                                    // parameter in it.
                                    newEntry.SIF_Create = new CFunctionParameterList(cols[j], a_LanguageTable, lstring.Source.FunctionArgument);
                                    break;
                                case "SIF_UpdateFromSIF":
                                    newEntry.SIF_UpdateFromSIF = new CFunctionParameterList(cols[j], a_LanguageTable, lstring.Source.FunctionArgument);
                                    break;
                                case "SIF_UpdateToSIF":
                                    newEntry.SIF_UpdateToSIF = new CFunctionParameterList(cols[j], a_LanguageTable, lstring.Source.FunctionArgument);
                                    break;
                                case "SIF_Read":
                                    newEntry.SIF_Read = new CFunctionParameterList(cols[j], a_LanguageTable, lstring.Source.FunctionArgument);
                                    break;
                                case "SIF_Write":
                                    newEntry.SIF_Write = new CFunctionParameterList(cols[j], a_LanguageTable, lstring.Source.FunctionArgument);
                                    break;
                                case "CyclicAction":
                                    // Parsed with multi-call on, like the Pre and Post hooks.
                                    newEntry.cyclicAction = CFunctionDesc.getFunctionDesc(cols[j], a_LanguageTable, true, true);
                                    break;
                                case "CyclicTime":
                                    // A blank cell keeps the default of 10. "0" passes the parse
                                    // but is rejected by the cyclicTime setter.
                                    if (cols[j].Trim().Length > 0)
                                    {
                                        // uint.Parse accepts surrounding spaces but rejects a
                                        // sign, so "-5" throws here.
                                        newEntry.cyclicTime = (int)uint.Parse(cols[j]);
                                    }
                                    break;
                            }
                        }
                        // A duplicate ID makes SortedList.Add throw, so the load stops at the
                        // second row that uses that ID.
                        directoryEntries.Add(newEntry.id, newEntry);
                    }
                    catch (Exception ex)
                    {
                        // Only the message is kept. The original exception is not attached as
                        // InnerException.
                        throw new Exception("Zeile ID:" + newEntry.id.ToString() + ": " + ex.Message);
                    }
                }

                // The source table is removed only after every row has loaded.
                a_DataSet.removeTable("_DIRECTORY");
            }
            catch (Exception ex)
            {
                // This also catches the row errors wrapped above, which gives the two-level
                // message.
                throw new Exception("Tabelle _DIRECTORY, " + ex.Message);
            }
        }
        /// <summary>
        /// Hex IDs are written with 8 digits: 255 becomes "0x000000ff" and -1 becomes "0xffffffff",
        /// which loads back as -1.
        /// </summary>
        private string convertIDtoString(int a_nID)
        {
            // The flag can be set by loading a hex ID, or by anything else that changes
            // parent.saveWithHex.
            if(parent.saveWithHex==true)
            {
                // "x8" gives lowercase digits, padded to eight. Negative values appear in two's
                // complement, so they fit the unsigned hex parse in loadFrom.
                return "0x"+a_nID.ToString("x8");
            }
            // Without the hex flag, IDs are written as plain decimal.
            return a_nID.ToString();
        }


        /// <summary>
        /// An optional column is written only when at least one entry uses it. Columns must be
        /// added in the same order in which the row loop below fills them.
        /// </summary>
        public void saveTo(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, bool a_bExplain)
        {
            // A new table is built here, and nothing is added to the dataset until the last line.
            CTurboDataTable directoryTable = new CTurboDataTable("_DIRECTORY");
            // This counts the columns added so far, starting with ID and Name, and it sets the
            // width of each row.
            int nCurrentColumn = 2;
            directoryTable.addColumn("ID");
            directoryTable.addColumn("Name");
            // NameD holds the name comment only for reading. loadFrom ignores it, so an explained
            // table loads back the same way.
            if(a_bExplain)
            {
                directoryTable.addColumn("NameD");
                ++nCurrentColumn;
            }
            // From version 4.2 on, no State column is written, matching the loader, which rejects
            // that column.
            bool bSaveState = this.parent._STATIC.isVersion42OrNewer == false;
            // Each flag turns true if any entry uses that field. Together they decide the column
            // set for every row.
            bool bSaveView = false;
            bool bSavePreRead = false;
            bool bSavePreEdit = false;
            bool bSavePreWrite = false;
            bool bSavePostRead = false;
            bool bSavePostEdit = false;
            bool bSavePostWrite = false;
            bool bSaveSIF_DLL = false;
            bool bSaveSIF_Commands = false;
            bool bSaveSIF_Update2SIF = false;
            bool bSaveSIF_UpdateFromSIF = false;
            bool bSaveSIF_Read = false;
            bool bSaveSIF_Write = false;
            bool bSaveCyclicAction = false;
            // For example, if only one entry has a View, the View column is written and every
            // other entry gets the empty string there.
            foreach (CDirectoryEntry entry in directoryEntries.Values)
            {
                if (!entry.view.isEmpty) bSaveView = true;
                if (!entry.cyclicAction.isEmpty) bSaveCyclicAction = true;
                if (!entry.preRead.isEmpty) bSavePreRead = true;
                if (!entry.preEdit.isEmpty) bSavePreEdit = true;
                if (!entry.preWrite.isEmpty) bSavePreWrite = true;
                if (!entry.postRead.isEmpty) bSavePostRead = true;
                if (!entry.postEdit.isEmpty) bSavePostEdit = true;
                if (!entry.postWrite.isEmpty) bSavePostWrite = true;
                if (entry.SIF_DLL != "") bSaveSIF_DLL = true;
                // bSaveSIF_Commands guards the SIF_Create column.
                if (entry.SIF_Create.parameters.Count > 0) bSaveSIF_Commands = true;
                if (entry.SIF_UpdateFromSIF.parameters.Count > 0) bSaveSIF_UpdateFromSIF = true;
                // bSaveSIF_Update2SIF guards the SIF_UpdateToSIF column, which comes after
                // SIF_UpdateFromSIF in both the header and the rows.
                if (entry.SIF_UpdateToSIF.parameters.Count > 0) bSaveSIF_Update2SIF = true;
                if (entry.SIF_Read.parameters.Count > 0) bSaveSIF_Read = true;
                if (entry.SIF_Write.parameters.Count > 0) bSaveSIF_Write = true;

                // The scan stops early once every optional flag is true. bSaveState is left out
                // because it does not depend on the entries.
                if (bSavePreRead && bSavePreEdit && bSavePreWrite && bSavePostRead && bSavePostEdit && bSavePostWrite && bSaveView
                    && bSaveSIF_DLL && bSaveSIF_Commands && bSaveSIF_Update2SIF && bSaveSIF_UpdateFromSIF && bSaveSIF_Read && bSaveSIF_Write && bSaveCyclicAction)
                    break;
            }
            // State, when present, sits straight after Name, or after NameD when explaining.
            if (bSaveState)
            {
                directoryTable.addColumn("State");
                ++nCurrentColumn;
            }
            if (bSaveView)
            {
                directoryTable.addColumn("View");
                ++nCurrentColumn;
            }
            if (bSavePreRead)
            {
                directoryTable.addColumn("PreRead");
                ++nCurrentColumn;
            }
            if (bSavePreEdit)
            {
                directoryTable.addColumn("PreEdit");
                ++nCurrentColumn;
            }
            if (bSavePreWrite)
            {
                directoryTable.addColumn("PreWrite");
                ++nCurrentColumn;
            }
            if (bSavePostRead)
            {
                directoryTable.addColumn("PostRead");
                ++nCurrentColumn;
            }
            if (bSavePostEdit)
            {
                directoryTable.addColumn("PostEdit");
                ++nCurrentColumn;
            }
            if (bSavePostWrite)
            {
                directoryTable.addColumn("PostWrite");
                ++nCurrentColumn;
            }
            if (bSaveSIF_DLL)
            {
                directoryTable.addColumn("SIF_DLL");
                ++nCurrentColumn;
            }
            if (bSaveSIF_Commands)
            {
                directoryTable.addColumn("SIF_Create");
                ++nCurrentColumn;
            }
            if (bSaveSIF_UpdateFromSIF)
            {
                directoryTable.addColumn("SIF_UpdateFromSIF");
                ++nCurrentColumn;
            }
            if (bSaveSIF_Update2SIF)
            {
                directoryTable.addColumn("SIF_UpdateToSIF");
                ++nCurrentColumn;
            }
            if (bSaveSIF_Read)
            {
                directoryTable.addColumn("SIF_Read");
                ++nCurrentColumn;
            }
            if (bSaveSIF_Write)
            {
                directoryTable.addColumn("SIF_Write");
                ++nCurrentColumn;
            }
            // CyclicTime is always written together with CyclicAction, directly after it.
            if(bSaveCyclicAction)
            {
                directoryTable.addColumn("CyclicAction");
                directoryTable.addColumn("CyclicTime");
                nCurrentColumn += 2;
            }
            // nCurrentRow is increased once for each row added.
            int nCurrentRow = 0;
            foreach (CDirectoryEntry entry in directoryEntries.Values)
            {
                // Example: with explain off, version 4.2 or newer and only View in use, the
                // columns are ID, Name and View, so each row has 3 cells.
                string[] row = new string[nCurrentColumn];
                // This index walks the columns in the order they were added above, so each cell
                // lands under its header.
                int nColumn = 2;
                // IDs are written as hex or decimal, following the database's flag.
                row[0] = convertIDtoString(entry.id);
                // The name is saved as a token through the language table, and loadFrom reads it
                // back with CLinkedString.
                row[1] = entry.name.saveTolken(a_LanguageTable);
                
                if(a_bExplain)
                {
                    // The comment fills the NameD column added earlier.
                    row[nColumn] = entry.name.getComment();
                    ++nColumn;
                }
                if (bSaveState)
                {
                    // The state's own ToString gives the cell text, which loadFrom turns back into
                    // a state with CDirectoryState.
                    row[nColumn] = entry.state.ToString();
                    ++nColumn;

                }
                if (bSaveView)
                {
                    // Empty descriptions return "", so entries without a View leave their cell
                    // blank.
                    row[nColumn] = entry.view.saveTolken(a_LanguageTable);
                    ++nColumn;
                }
                if (bSavePreRead)
                {
                    row[nColumn] = entry.preRead.saveTolken(a_LanguageTable);
                    ++nColumn;
                }
                if (bSavePreEdit)
                {
                    row[nColumn] = entry.preEdit.saveTolken(a_LanguageTable);
                    ++nColumn;
                }
                if (bSavePreWrite)
                {
                    row[nColumn] = entry.preWrite.saveTolken(a_LanguageTable);
                    ++nColumn;
                }
                if (bSavePostRead)
                {
                    row[nColumn] = entry.postRead.saveTolken(a_LanguageTable);
                    ++nColumn;
                }
                if (bSavePostEdit)
                {
                    row[nColumn] = entry.postEdit.saveTolken(a_LanguageTable);
                    ++nColumn;
                }
                if (bSavePostWrite)
                {
                    row[nColumn] = entry.postWrite.saveTolken(a_LanguageTable);
                    ++nColumn;
                }
                if (bSaveSIF_DLL)
                {
                    row[nColumn] = entry.SIF_DLL;
                    ++nColumn;
                }
                if (bSaveSIF_Commands)
                {
                    row[nColumn] = entry.SIF_Create.saveTolken(a_LanguageTable);
                    ++nColumn;
                }
                if (bSaveSIF_UpdateFromSIF)
                {
                    row[nColumn] = entry.SIF_UpdateFromSIF.saveTolken(a_LanguageTable);
                    ++nColumn;
                }
                if (bSaveSIF_Update2SIF)
                {
                    row[nColumn] = entry.SIF_UpdateToSIF.saveTolken(a_LanguageTable);
                    ++nColumn;
                }
                if (bSaveSIF_Read)
                {
                    row[nColumn] = entry.SIF_Read.saveTolken(a_LanguageTable);
                    ++nColumn;
                }
                if (bSaveSIF_Write)
                {
                    row[nColumn] = entry.SIF_Write.saveTolken(a_LanguageTable);
                    ++nColumn;
                }
                if(bSaveCyclicAction)
                {
                    // A multi-call action is saved as its calls joined by "\r\n" in a single cell.
                    row[nColumn] = entry.cyclicAction.saveTolken(a_LanguageTable);
                    ++nColumn;
                    // The time is written only when it differs from the default, or when there is
                    // an action for it to apply to.
                    if (!entry.cyclicAction.isEmpty || entry.cyclicTime!=10)
                    {
                        // Example: with no action and a time of 30, "30" is written and loads back
                        // as 30. With no action and a time of 10, the cell is blank and loads back
                        // as the default of 10.
                        row[nColumn] = entry.cyclicTime.ToString();
                    }
                    else
                    {
                        row[nColumn] = "";
                    }
                    ++nColumn;
                }
                // Rows are added in ascending ID order, because directoryEntries.Values is sorted
                // by key.
                directoryTable.addRow(row);
                ++nCurrentRow;
            }
            // The table goes into the dataset only after every row is built, so an exception while
            // building rows leaves the dataset unchanged.
            a_DataSet.addTable(directoryTable);
        }

        public override string ToString()
        {
            // Returns the table name, the same name used when loading and saving.
            return "_DIRECTORY";
        }
    }
}
