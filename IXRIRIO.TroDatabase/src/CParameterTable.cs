/*
 * Holds one version's parameter table and converts it to and from a CTurboDataSet table. loadFrom
 * checks the table name and required columns, sorts the column names into controller, mapping,
 * known and pass-through groups, reads each row into a CParameter keyed by ID, and removes the
 * table from the data set once every row has been read. saveTo works the other way round: a first
 * pass over the parameters decides which optional columns are needed, then the header and every
 * row are built in the same column order. Both methods use state held by the grandparent database,
 * such as the saveWithHex flag that loadFrom sets and convertIDtoString reads, and the version
 * check that decides State and the dependency columns. copyFrom and the copy constructor give a
 * new version table a copy with its own parameter objects and column lists.
 */
#region using 
using System;
using IXRIRIO.TurboDataSet;
using System.Collections.Generic;
#endregion

namespace IXRIRIO.TroDatabase
{
    /// <summary>
    /// Parameter table of one version: rows keyed by ID, plus the column layout needed to write
    /// them back in the same shape.
    /// </summary>
    public class CParameterTable : CTroDBObject, ITroTable, IParameterTable
    {
        #region ITroDBObject Methods

        /// <summary>
        /// Resolves the owning database through the version table that holds this table.
        /// </summary>
        public override CTroDatabase database
        {
            get
            {
                // Depends on parent being set, which both constructors do before anything else.
                return parent.parent;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Columns this class reads and writes itself. Any other column that is not prefixed
        /// "Controller" or "Mapping" is kept in otherColumnNames and passed through unchanged.
        /// </summary>
        private readonly string[] KNOWN_COLUMNS = {
        "ID",
        "Name",
        "ShortName",
        "DeviceName",
        "Comment",
        "Help",
        "Unit",
        "Default",
        "DependencyDefault",
        "Range",
        "DependencyRange",
        "Class",
        "Edit",
        "State",
        "Conversion",
        "PostEdit",
        "NameD",
        "ShortNameD",
        "DeviceNameD",
        "CommentD",
        "UnitD",
        "Type",
        "PreRead",
        "PreEdit",
        "PreWrite",
        "PostRead",
        "PostWrite",
        "ParamIndexDescription",
        "DependencyParams",
        "DataType",
        "ReferenceParam",
        "Persistence",
        "ConfigParam",
        "ChangeInfoParam",
        "BaseDataStorage",
        "DataAccessTime",
        "DelayedTransfer",
        "Consultation",
        "Aspects"};



        // parameters
        public string name
        {
            // Starts as "_PARAMETER". loadFrom replaces it with the loaded table's name, and
            // saveTo uses it as the name of the table it writes.
            get;
            set;
        } = "_PARAMETER";

        /// <summary>
        /// Names of columns whose names start with "Mapping", in file order. mappingColumnNames
        /// hands out this same list.
        /// </summary>
        private List<string> m_mappingColumnNames = new List<string>();

        /// <summary>
        /// Sorted by ID, so saveTo writes rows in ascending ID order whatever the input order was.
        /// A duplicate ID makes SortedList.Add throw.
        /// </summary>
        public SortedList<int, IParameter> parameters { get; } = new SortedList<int, IParameter>();

        /// <summary>
        /// Names of columns starting with "Controller", in file order. The order matters, because
        /// saveTo uses persistentControllerIndex as an index into this list.
        /// </summary>
        public List<string> controllerColumnNames { get; } = new List<string>();

        /// <summary>
        /// Columns this class does not recognise, in file order. saveTo writes them after all other
        /// columns.
        /// </summary>
        public List<string> otherColumnNames { get; } = new List<string>();

        #endregion

        #region Constructor / CopyConstructor

        /// <summary>
        /// Leaves every list empty, keeps the default name, and leaves hexStringSize at 0 until a
        /// load.
        /// </summary>
        public CParameterTable(CVersionTable a_parent)
        {
            parent = a_parent;
        }

        /// <summary>
        /// parent is assigned first because copyFrom never sets it, so the copy belongs to a_parent
        /// and not to the source table's version.
        /// </summary>
        public CParameterTable(CVersionTable a_parent, CParameterTable a_TableToCopy)
        {
            parent = a_parent;
            copyFrom(a_TableToCopy);
        }

        #endregion

        #region CopyConstructor Helper Methods

        /// <summary>
        /// Deep-copies the parameters, each re-parented to this table, and the pass-through column
        /// names. Controller and mapping column names are copied as well.
        /// </summary>
        public void copyFrom(CParameterTable a_TableToCopy)
        {
            // The copy keeps the source name, so saving both writes tables with the same name.
            name = a_TableToCopy.name;
            // Clearing first makes copyFrom replace the current rows instead of merging with them,
            // and keeps SortedList.Add from throwing on IDs that are already present.
            parameters.Clear();
            // The explicit CParameter cast throws InvalidCastException if the source holds some
            // other IParameter implementation.
            foreach (CParameter value in a_TableToCopy.parameters.Values)
            {
                var copy = new CParameter(this, value);
                // The key is the id of the new copy, not the key from the source list.
                parameters.Add(copy.id, copy);
            }
            // Strings are immutable, so sharing the column names between the two tables is
            // harmless. hexStringSize is not part of the copy and stays 0 in a new table.
            otherColumnNames.Clear();
            foreach (string columnName in a_TableToCopy.otherColumnNames)
            {
                otherColumnNames.Add(columnName);
            }
            controllerColumnNames.Clear();
            // AddRange copies the entries into this table's own list, so later changes to the
            // source list do not reach this one.
            controllerColumnNames.AddRange(a_TableToCopy.controllerColumnNames);
            m_mappingColumnNames.Clear();
            m_mappingColumnNames.AddRange(a_TableToCopy.m_mappingColumnNames);
        }

        #endregion

        #region Load / Save


        /// <summary>
        /// Digit count used when writing IDs in hex. It is only set while loading.
        /// </summary>
        public int hexStringSize
        {
            // Starts at 0 and only loadFrom changes it.
            get;
            // The private setter means callers can only change the width by loading a table.
            private set;
        }

        /// <summary>
        /// The version table that owns this table. parent.parent is the database that holds
        /// saveWithHex and _STATIC.
        /// </summary>
        public CVersionTable parent
        {
            get;
            set;
        }

        public override string ToString()
        {
            // Returns the table name, which is "_PARAMETER" until a table has been loaded or
            // copied.
            return name;
        }

        public List<string> mappingColumnNames
        {
            get
            {
                // Returns the live list, not a copy. Changes made by callers change the columns
                // saveTo writes.
                return m_mappingColumnNames;
            }
        }

        /// <summary>
        /// Reads the table named a_strTableName from the data set, then removes that table from the
        /// data set. If the table is not present, this table is left empty.
        /// </summary>
        public void loadFrom(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, string a_strTableName)
        {
            // The prefix check runs before any state is cleared, so a bad name leaves the current
            // contents intact.
            if (!a_strTableName.StartsWith("_PARAMETER"))
            {
                // The exception text is in German, like all messages in this class, and callers
                // may show it as it is.
                throw new Exception("Tabelle " + a_strTableName + ": PARAMETER Tabellen müssen mit _PARAMETER beginnen !");
            }
            // The name is set before the lists are cleared so that the lookup and the error
            // messages below use the requested name.
            name = a_strTableName;
            // The four collections are cleared so that loading again replaces the earlier
            // contents.
            parameters.Clear();
            otherColumnNames.Clear();
            m_mappingColumnNames.Clear();
            controllerColumnNames.Clear();

            // getTable gives null for a missing table, and that case is handled next.
            CTurboDataTable table = a_DataSet.getTable(name);
            if (table == null)
            {
                // This early return happens before hexStringSize is reset, so a missing table
                // keeps whatever width an earlier load set. Nothing is removed from the data set
                // in this case.
                return;
            }
            // Required columns are only checked when there are rows, so an empty table with any
            // header loads.
            if (table.getRowCount() != 0)
            {
                // The columns are checked in this order, so only the first missing one is
                // reported.
                if (!table.containsColumn("ID"))
                {
                    throw new Exception(name + " Tabelle muss eine Spalte ID haben.");
                }
                if (!table.containsColumn("Name"))
                {
                    throw new Exception(name + " Tabelle muss eine Spalte Name haben.");
                }
                if (!table.containsColumn("Unit"))
                {
                    throw new Exception(name + " Tabelle muss eine Spalte Unit haben.");
                }
                if (!table.containsColumn("Default"))
                {
                    throw new Exception(name + " Tabelle muss eine Spalte Default haben.");
                }
                if (!table.containsColumn("Range"))
                {
                    throw new Exception(name + " Tabelle muss eine Spalte Range haben.");
                }
                if (!table.containsColumn("Class"))
                {
                    throw new Exception(name + " Tabelle muss eine Spalte Class haben.");
                }
                if (!table.containsColumn("Edit"))
                {
                    throw new Exception(name + " Tabelle muss eine Spalte Edit haben.");
                }
                // From version 4.2 on, State is optional. Older databases must have it.
                if (!parent.parent._STATIC.isVersion42OrNewer && !table.containsColumn("State"))
                {
                    // With an older database, a table that has rows but no State column fails
                    // here.
                    throw new Exception(name + " Tabelle muss eine Spalte State haben.");
                }
                if (!table.containsColumn("Conversion"))
                {
                    throw new Exception(name + " Tabelle muss eine Spalte Conversion haben.");
                }
            }

            // columns
            for (int i = 0; i < table.getColumnCount(); i++)
            {
                // Prefixes are matched case-sensitively. Controller is tested first, so a name
                // that also contains "Mapping" after that prefix is still a controller column.
                string columnString = table.getColumnName(i);
                if (columnString.StartsWith("Controller"))
                {
                    // The position in this list is what persistentControllerIndex refers to on
                    // save.
                    controllerColumnNames.Add(columnString);
                }
                else if (columnString.StartsWith("Mapping"))
                {
                    // Mapping columns skip the known-name check, so they never end up in
                    // otherColumnNames.
                    m_mappingColumnNames.Add(columnString);
                }
                else
                {
                    // This is always false at this point. The known-name search below is what sets
                    // it.
                    bool bAlreadyHandled = false;
                    // The check runs every time, because the flag was just set to false.
                    if (!bAlreadyHandled)
                    {
                        // This is a linear search over about forty names for each column. That is
                        // fine for typical header sizes.
                        foreach (string knownName in KNOWN_COLUMNS)
                        {
                            // The match is exact and case-sensitive, so a column named "id" counts
                            // as an unknown column.
                            if (knownName == columnString)
                            {
                                bAlreadyHandled = true;
                                break;
                            }
                        }
                    }
                    if (!bAlreadyHandled)
                    {
                        // An unknown column is written back under its own name, after every known
                        // column.
                        otherColumnNames.Add(columnString);
                    }
                }
            }

            // values
            hexStringSize = 0;
            // Rows are read in file order. The SortedList then reorders them by ID.
            for (int iRow = 0; iRow < table.getRowCount(); iRow++)
            {
                // ID is only read when there are rows, and then the check above has made sure the
                // ID column exists.
                string id = table.getItem("ID", iRow);
                // One hex ID anywhere switches the whole database to hex output. The width is the
                // widest hex ID seen, and never less than 4. For example, "0x1A" gives 2, which is
                // raised to 4, so the ID is saved as "0x001a".
                if (id.StartsWith("0x"))
                {
                    // This flag belongs to the database and is shared by every table. Nothing in
                    // this class clears it.
                    parent.parent.saveWithHex = true;
                    // Trim strips spaces from the ends before the "0x" is subtracted. For example,
                    // "0x00FF" gives 6 - 2 = 4, and "0x12345" gives 5, which becomes the width if
                    // it is the largest.
                    hexStringSize = Math.Max(hexStringSize, (id.Trim().Length - 2));
                    if (hexStringSize < 4)
                    {
                        // The minimum width of 4 is applied after each hex ID, so a table of short
                        // hex IDs still pads to four digits.
                        hexStringSize = 4;
                    }
                }
                // The new parameter is owned by this table before its row is read.
                var parameter = new CParameter(this);
                // A -1 marks the ID as not yet read, so the error text only adds an ID once
                // readFromRow has parsed one.
                parameter.id = -1;
                try
                {
                    // readFromRow is expected to set id. If it throws before doing so, id stays at
                    // -1.
                    parameter.readFromRow(table, iRow, a_LanguageTable);
                    // A duplicate ID throws here after id has been set, so the message below names
                    // the ID that clashed.
                    parameters.Add(parameter.id, parameter);
                }
                catch (Exception e)
                {
                    // Re-throws with the table name and, if known, the parameter ID. The original
                    // exception type and stack are not kept.
                    string Message = "Tabelle " + name + "," + e.Message;
                    // IDs of 0 or more are added to the message. The -1 marker and any negative ID
                    // are left out.
                    if (parameter.id >= 0)
                    {
                        Message += " ID:" + parameter.id;
                    }
                    // Rows added before the failure stay in parameters. The table is also not
                    // removed from the data set, because the throw skips removeTable.
                    throw new Exception(Message);
                }
            }

            // The table is removed only after every row has loaded, so a failed load leaves it in
            // the data set.
            a_DataSet.removeTable(name);
        }

        /// <summary>
        /// In hex mode the ID is written lowercase and zero-padded to hexStringSize, for example 26
        /// with width 4 gives "0x001a".
        /// </summary>
        private string convertIDtoString(int a_nID)
        {
            // saveWithHex applies to the whole database, so a table whose own IDs were decimal is
            // also written in hex if another table had hex IDs.
            if (parent.parent.saveWithHex)
            {
                // With hexStringSize 0 the format is "x0", which pads nothing, so 26 becomes
                // "0x1a". A negative ID is formatted as its 32-bit two's complement, so -1 becomes
                // "0xffffffff".
                return ("0x" + a_nID.ToString("x" + hexStringSize));
            }
            // Without hex mode, the ID uses the current culture's default integer formatting.
            return (a_nID.ToString());
        }

        /// <summary>
        /// Writes the table with the 11 fixed columns. Optional columns are added only if at least
        /// one parameter uses them, and *D explain columns only when a_bExplain is set. The column
        /// order here must match the order in which values are filled below.
        /// </summary>
        public void saveTo(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, bool a_bExplain)
        {
            // Each optional-column flag starts false and is set by the pass below if any parameter
            // needs that column.
            bool bUseDeviceName = false;
            // From version 4.2 on, DependencyDefault and DependencyRange are written even when
            // every parameter leaves them empty.
            bool bUseDependencyDefault = parent.parent._STATIC.isVersion42OrNewer;
            bool bUseDependencyRange = parent.parent._STATIC.isVersion42OrNewer;
            bool bUsePreRead = false;
            bool bUsePreEdit = false;
            bool bUsePreWrite = false;
            bool bUsePostRead = false;
            bool bUsePostEdit = false;
            bool bUsePostWrite = false;
            bool bUseParamIndexDescription = false;
            bool bUseDependencyParams = false;
            bool bUseDataType = false;
            bool bUseReferenceParam = false;
            bool bUsePersistence = false;
            bool bConfigParam = false;
            bool bUseChangeInfoParam = false;
            bool bUseSlowTransfer = false;
            bool bBaseDataStorage = false;
            bool bUseDataAccessTime = false;
            bool bUseConsultation = false;
            bool bUseAspects = false;
            bool bUseHelp = false;

            // With more than one parameter, the first parameter's consultation is the baseline.
            // The Consultation column is written if any parameter differs from it,
            // case-insensitively. With one parameter or none, the baseline stays empty.
            string lastConsultation = "";

            if (parameters.Count > 1)
            {
                // Values[0] is the parameter with the lowest ID, because the list is sorted.
                lastConsultation = parameters.Values[0].consultation.ToLowerInvariant();
            }
            // If the version has several PARAMETER tables, Consultation is always written.
            if (parent.PARAMETERTables.Count > 1)
            {
                // parent.PARAMETERTables is the set of parameter tables in this version, so this
                // table's decision depends on its sibling tables.
                bUseConsultation = true;
            }

            // One pass over every parameter collects the flags. The flags only change from false
            // to true.
            foreach (CParameter parameter in parameters.Values)
            {
                if (!parameter.preRead.isEmpty)
                {
                    bUsePreRead = true;
                }
                if (!parameter.preEdit.isEmpty)
                {
                    bUsePreEdit = true;
                }
                if (!parameter.preWrite.isEmpty)
                {
                    bUsePreWrite = true;
                }
                if (!parameter.postRead.isEmpty)
                {
                    bUsePostRead = true;
                }
                if (!parameter.postEdit.isEmpty)
                {
                    bUsePostEdit = true;
                }
                if (!parameter.postWrite.isEmpty)
                {
                    bUsePostWrite = true;
                }
                // DeviceName is left out only if every parameter's device name gives an empty
                // string.
                if (parameter.deviceName.ToString() != "")
                {
                    bUseDeviceName = true;
                }
                if (parameter.dependencyDefault.ToString() != "")
                {
                    bUseDependencyDefault = true;
                }
                if (parameter.dependencyRange.ToString() != "")
                {
                    bUseDependencyRange = true;
                }
                if (parameter.paramIndexDescription != "")
                {
                    bUseParamIndexDescription = true;
                }
                if (parameter.dependencyParams.Count > 0)
                {
                    bUseDependencyParams = true;
                }
                if (parameter.dataType.ToString() != "")
                {
                    bUseDataType = true;
                }
                if (parameter.referenceParam.ToString() != "")
                {
                    bUseReferenceParam = true;
                }
                // Any persistence value other than FALSE causes the column to be written.
                if (parameter.persistence != PersistenceType.FALSE)
                {
                    bUsePersistence = true;
                }
                if (parameter.configParam)
                {
                    bConfigParam = true;
                }
                if (parameter.changeInfoParam)
                {
                    bUseChangeInfoParam = true;
                }
                if (parameter.delayedTransfer)
                {
                    bUseSlowTransfer = true;
                }
                if (parameter.baseDataStorage)
                {
                    bBaseDataStorage = true;
                }
                // A zero or negative access time does not cause the column to be written.
                if (parameter.dataAccessTime > 0)
                {
                    bUseDataAccessTime = true;
                }
                // Examples: a baseline of "abc" matches "ABC", so the column is not needed for it.
                // With a single parameter whose consultation is "X", "x" differs from the empty
                // baseline, so the column is written. With no parameters, the loop does not run.
                if (parameter.consultation.ToLowerInvariant() != lastConsultation)
                {
                    bUseConsultation = true;
                }
                if (parameter.aspects != "")
                {
                    bUseAspects = true;
                }
                if (parameter.help.ToString() != "")
                {
                    bUseHelp = true;
                }
            }

            // The new table is created under the current name, so loading and then saving writes
            // back to the same table name.
            var m_DataSetTable = new CTurboDataTable(name);
            // 11 is the count of the columns that are always written: ID, Name, ShortName,
            // Comment, Unit, Default, Range, Class, Edit, State and Conversion. Each optional
            // column added below must also increase this count, or the row array is too short.
            int columnMax = 11;
            // Example: with a_bExplain set and no optional column needed, the row width is 11 + 4
            // explain columns = 15.
            m_DataSetTable.addColumn("ID");
            m_DataSetTable.addColumn("Name");
            // Each explain column sits right after the column it explains.
            if (a_bExplain)
            {
                m_DataSetTable.addColumn("NameD");
                columnMax++;
            }

            m_DataSetTable.addColumn("ShortName");
            if (a_bExplain)
            {
                m_DataSetTable.addColumn("ShortNameD");
                columnMax++;
            }
            if (bUseDeviceName)
            {
                m_DataSetTable.addColumn("DeviceName");
                columnMax++;
                // DeviceNameD is only written together with DeviceName.
                if (a_bExplain)
                {
                    m_DataSetTable.addColumn("DeviceNameD");
                    columnMax++;
                }
            }
            if (bUseParamIndexDescription)
            {
                m_DataSetTable.addColumn("ParamIndexDescription");
                columnMax++;
            }
            m_DataSetTable.addColumn("Comment");
            if (a_bExplain)
            {
                m_DataSetTable.addColumn("CommentD");
                columnMax++;
            }
            if (bUseHelp)
            {
                m_DataSetTable.addColumn("Help");
                columnMax++;
            }
            m_DataSetTable.addColumn("Unit");
            m_DataSetTable.addColumn("Default");
            if (bUseDependencyDefault)
            {
                m_DataSetTable.addColumn("DependencyDefault");
                columnMax++;
            }
            m_DataSetTable.addColumn("Range");
            if (bUseDependencyRange)
            {
                m_DataSetTable.addColumn("DependencyRange");
                columnMax++;
            }
            m_DataSetTable.addColumn("Class");
            m_DataSetTable.addColumn("Edit");
            // State is written even from version 4.2 on, where loading treats it as optional.
            m_DataSetTable.addColumn("State");
            m_DataSetTable.addColumn("Conversion");
            if (bUsePreRead)
            {
                m_DataSetTable.addColumn("PreRead");
                columnMax++;
            }
            if (bUsePreEdit)
            {
                m_DataSetTable.addColumn("PreEdit");
                columnMax++;
            }
            if (bUsePreWrite)
            {
                m_DataSetTable.addColumn("PreWrite");
                columnMax++;
            }
            if (bUsePostRead)
            {
                m_DataSetTable.addColumn("PostRead");
                columnMax++;
            }
            if (bUsePostEdit)
            {
                m_DataSetTable.addColumn("PostEdit");
                columnMax++;
            }
            if (bUsePostWrite)
            {
                m_DataSetTable.addColumn("PostWrite");
                columnMax++;
            }
            if (bUseDependencyParams)
            {
                m_DataSetTable.addColumn("DependencyParams");
                columnMax++;
            }
            if (bUseReferenceParam)
            {
                m_DataSetTable.addColumn("ReferenceParam");
                columnMax++;
            }
            if (bUseDataType)
            {
                m_DataSetTable.addColumn("DataType");
                columnMax++;
            }
            if (bUsePersistence)
            {
                m_DataSetTable.addColumn("Persistence");
                columnMax++;
            }
            if (bConfigParam)
            {
                m_DataSetTable.addColumn("ConfigParam");
                columnMax++;
            }
            if (bUseChangeInfoParam)
            {
                m_DataSetTable.addColumn("ChangeInfoParam");
                columnMax++;
            }
            if (bUseSlowTransfer)
            {
                m_DataSetTable.addColumn("DelayedTransfer");
                columnMax++;
            }
            if (bBaseDataStorage)
            {
                m_DataSetTable.addColumn("BaseDataStorage");
                columnMax++;
            }
            if (bUseDataAccessTime)
            {
                m_DataSetTable.addColumn("DataAccessTime");
                columnMax++;
            }
            // Controller columns keep their loaded order, so saved persistence references still
            // match these positions.
            foreach (var sColumnName in controllerColumnNames)
            {
                m_DataSetTable.addColumn(sColumnName);
                columnMax++;
            }
            foreach (var sColumnName in m_mappingColumnNames)
            {
                m_DataSetTable.addColumn(sColumnName);
                columnMax++;
            }
            // Consultation and Aspects come after the controller and mapping columns and before
            // the pass-through columns.
            if (bUseConsultation)
            {
                m_DataSetTable.addColumn("Consultation");
                columnMax++;
            }
            if (bUseAspects)
            {
                m_DataSetTable.addColumn("Aspects");
                columnMax++;
            }

            // Pass-through columns come last, in the order they were read.
            foreach (string sColumnName in otherColumnNames)
            {
                m_DataSetTable.addColumn(sColumnName);
                columnMax++;
            }

            foreach (CParameter parameter in parameters.Values)
            {
                // Each row is filled in exactly the column order above. Every value assignment and
                // columnCounter increment must stay under the same condition as its addColumn.
                var sValues = new string[columnMax];
                // columnCounter walks along sValues in step with the header order.
                int columnCounter = 0;
                // The ID always goes in the first column, in hex or decimal as convertIDtoString
                // decides.
                sValues[columnCounter] = convertIDtoString(parameter.id);
                columnCounter++;
                sValues[columnCounter] = parameter.name.saveTolken(a_LanguageTable);
                columnCounter++;
                if (a_bExplain)
                {
                    // The explain columns hold getComment output, not the tokens used by loadFrom.
                    sValues[columnCounter] = parameter.name.getComment();
                    columnCounter++;
                }
                sValues[columnCounter] = parameter.shortName.saveTolken(a_LanguageTable);
                columnCounter++;
                if (a_bExplain)
                {
                    sValues[columnCounter] = parameter.shortName.getComment();
                    columnCounter++;
                }
                if (bUseDeviceName)
                {
                    // DeviceName is tokenised through the language table's own saveTolken, unlike
                    // its neighbours, which call saveTolken on the value.
                    sValues[columnCounter] = a_LanguageTable.saveTolken(parameter.deviceName);
                    columnCounter++;
                    if (a_bExplain)
                    {
                        sValues[columnCounter] = parameter.deviceName.getComment();
                        columnCounter++;
                    }
                }
                if (bUseParamIndexDescription)
                {
                    sValues[columnCounter] = parameter.paramIndexDescription;
                    columnCounter++;
                }
                sValues[columnCounter] = parameter.comment.saveTolken(a_LanguageTable);
                columnCounter++;
                if (a_bExplain)
                {
                    sValues[columnCounter] = parameter.comment.getComment();
                    columnCounter++;
                }
                if (bUseHelp)
                {
                    sValues[columnCounter] = parameter.help.saveTolken(a_LanguageTable);
                    columnCounter++;
                }
                sValues[columnCounter] = parameter.unit.saveTolken(a_LanguageTable);
                columnCounter++;
                sValues[columnCounter] = parameter.Default.saveTolken(a_LanguageTable);
                columnCounter++;
                if (bUseDependencyDefault)
                {
                    sValues[columnCounter] = parameter.dependencyDefault.saveTolken(a_LanguageTable);
                    columnCounter++;
                }
                sValues[columnCounter] = parameter.range.saveTolken(a_LanguageTable);
                columnCounter++;
                if (bUseDependencyRange)
                {
                    sValues[columnCounter] = parameter.dependencyRange.saveTolken(a_LanguageTable);
                    columnCounter++;
                }
                // Class and state are written with ToString, not through the language table.
                sValues[columnCounter] = parameter.Class.ToString();
                columnCounter++;
                sValues[columnCounter] = parameter.edit.saveTolken(a_LanguageTable);
                columnCounter++;
                sValues[columnCounter] = parameter.state.ToString();
                columnCounter++;
                // Saving has a side effect: it forces a table link on the conversion of COMBO
                // and TOGGLE parameters.
                if (parameter.Class.classtype == CClass.CLASSES.COMBO
                    || parameter.Class.classtype == CClass.CLASSES.TOGGLE)
                {
                    if (!parameter.conversion.tableLink)
                    {
                        // The change stays on the parameter after saving, so the saved tokens and
                        // the object in memory agree.
                        parameter.conversion.tableLink = true;
                    }
                }
                // The conversion is saved after the table-link change above, so the written token
                // includes it.
                sValues[columnCounter] = parameter.conversion.saveTolken(a_LanguageTable);
                columnCounter++;
                if (bUsePreRead)
                {
                    sValues[columnCounter] = parameter.preRead.saveTolken(a_LanguageTable);
                    columnCounter++;
                }
                if (bUsePreEdit)
                {
                    sValues[columnCounter] = parameter.preEdit.saveTolken(a_LanguageTable);
                    columnCounter++;
                }
                if (bUsePreWrite)
                {
                    sValues[columnCounter] = parameter.preWrite.saveTolken(a_LanguageTable);
                    columnCounter++;
                }
                if (bUsePostRead)
                {
                    sValues[columnCounter] = parameter.postRead.saveTolken(a_LanguageTable);
                    columnCounter++;
                }
                if (bUsePostEdit)
                {
                    sValues[columnCounter] = parameter.postEdit.saveTolken(a_LanguageTable);
                    columnCounter++;
                }
                if (bUsePostWrite)
                {
                    sValues[columnCounter] = parameter.postWrite.saveTolken(a_LanguageTable);
                    columnCounter++;
                }
                if (bUseDependencyParams)
                {
                    sValues[columnCounter] = parameter.dependencyParams.ToString();
                    columnCounter++;
                }
                if (bUseReferenceParam)
                {
                    sValues[columnCounter] = parameter.referenceParam.ToString();
                    columnCounter++;
                }
                if (bUseDataType)
                {
                    sValues[columnCounter] = parameter.dataType.ToString();
                    columnCounter++;
                }
                if (bUsePersistence)
                {
                    // Persistence is written as the enum member's name.
                    sValues[columnCounter] = parameter.persistence.ToString();
                    // A persistence tied to a controller is written as
                    // "value:ControllerColumnName". The index must be valid within
                    // controllerColumnNames.
                    if (parameter.persistentControllerIndex >= 0)
                    {
                        // Example: if persistentControllerIndex is 0 and controllerColumnNames is
                        // ["ControllerA"], the cell becomes the persistence name followed by
                        // ":ControllerA".
                        sValues[columnCounter] += ":" + controllerColumnNames[parameter.persistentControllerIndex];
                    }
                    columnCounter++;
                }
                if (bConfigParam)
                {
                    // bool.ToString gives "True" or "False", with a capital letter.
                    sValues[columnCounter] = parameter.configParam.ToString();
                    columnCounter++;
                }
                if (bUseChangeInfoParam)
                {
                    sValues[columnCounter] = parameter.changeInfoParam.ToString();
                    columnCounter++;
                }
                if (bUseSlowTransfer)
                {
                    sValues[columnCounter] = parameter.delayedTransfer.ToString();
                    columnCounter++;
                }
                if (bBaseDataStorage)
                {
                    sValues[columnCounter] = parameter.baseDataStorage.ToString();
                    columnCounter++;
                }
                if (bUseDataAccessTime)
                {
                    // The access time is written in the current culture's integer format.
                    sValues[columnCounter] = parameter.dataAccessTime.ToString();
                    columnCounter++;
                }
                // This assumes each parameter holds exactly one entry per controller, mapping and
                // other column of the table. A parameter with more entries overruns sValues.
                foreach (ControllerColumnType controllerColumn in parameter.controllerColumns)
                {
                    // Each controller value goes into the position of the controller column with
                    // the same index.
                    sValues[columnCounter] = controllerColumn.ToString();
                    columnCounter++;
                }
                foreach (string mappingColumn in parameter.mappingColumns)
                {
                    // Mapping values are written as they are stored, without any token conversion.
                    sValues[columnCounter] = mappingColumn;
                    columnCounter++;
                }
                if (bUseConsultation)
                {
                    // consultation is written with its original case, even though the check above
                    // ignores case.
                    sValues[columnCounter] = parameter.consultation;
                    columnCounter++;
                }
                if (bUseAspects)
                {
                    sValues[columnCounter] = parameter.aspects;
                    columnCounter++;
                }
                foreach (string column in parameter.otherColumns)
                {
                    // Pass-through values are copied unchanged, so columns this class does not
                    // know keep their data across a load and a save.
                    sValues[columnCounter] = column;
                    columnCounter++;
                }
                // The row is added once all of its cells are filled. A cell for which the
                // parameter has no value stays null.
                m_DataSetTable.addRow(sValues);
            }
            // The finished table is added to the data set under this table's name.
            a_DataSet.addTable(m_DataSetTable);
        }

        #endregion
    }
}
