/*
 * Holds one parameter record of a parameter table and its data-type descriptor, loading them from
 * rows of a CTurboDataTable. CParameter gets its database, language table and the ordered
 * controller, mapping and other column name lists from its owning CParameterTable. It sizes its
 * per-column lists to match those lists, so a column's position in the table's list is its index
 * in the parameter's list. readFromRow first resets the per-row fields, then parses ID, Class,
 * Range, DependencyRange and Edit, then walks every cell of the row by column name.
 * CParameterDataType parses and prints the token of the DataType column and compares instances by
 * that printed form.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TroDatabase
{
    /// <summary>
    /// One parameter row of a CParameterTable; its linked strings, range, class, state and
    /// conversion objects are bound to the owning database or to this parameter.
    /// </summary>
    public class CParameter : CTroDBObject, IParameter
    {
        /// <summary>
        /// Backing field for dataAccessTime; set from the DataAccessTime cell and 0 when that cell
        /// is absent or not an integer.
        /// </summary>
        private int m_nDataAccessTime = 0;

        /// <summary>
        /// Owning table; every database, language table and column-name lookup goes through it, so
        /// constructors need it to be non-null.
        /// </summary>
        private CParameterTable m_parent;
        public override CTroDatabase database
        {
            get
            {
                // Parameter table, then its parent, then the database; the constructor writes out
                // the same chain as a_parent.parent.parent.
                return this.m_parent.parent.parent;
            }
        }

        public string paramIndexDescription { get; set; } = string.Empty;
        /// <summary>
        /// -1 means no controller is assigned; otherwise this is a position in the table's
        /// controllerColumnNames, set only from a Persistence cell with a ':' part.
        /// </summary>
        public int persistentControllerIndex { get; set; } = -1;
        /// <summary>
        /// One entry per controller column name of the owning table, at the same position as in
        /// that list.
        /// </summary>
        public List<ControllerColumnType> controllerColumns { get; private set; } = new List<ControllerColumnType>();
        public List<string> mappingColumns { get; private set; } = new List<string>();

        /// <summary>
        /// Starts as the current OS user name; a Consultation cell replaces it.
        /// </summary>
        public string consultation { get; set; } = Environment.UserName;
        public string aspects { get; set; } = string.Empty;
        public List<string> otherColumns { get; private set; } = new List<string>();

        public CParameter(CParameterTable a_parent)
        {
            m_parent = a_parent;

            range = new CRange(this);
            dependencyRange = new CRange(this);
            Class = new CClass(this);
            state = new CState(this);
            conversion = new CConversion(this);
            // Pads with one empty string per other-column name, so positions returned by
            // getOtherColumnIndex are valid indices into this list.
            otherColumns.AddRange(Enumerable.Repeat("",m_parent.otherColumnNames.Count));


            // The linked strings are bound to the database, while deviceName is a plain lstring
            // created on the database's language table.
            name = new CFunctionLinkedString(a_parent.parent.parent, lstring.Source.ParameterName);
            deviceName = new lstring(a_parent.parent.parent._LANGUAGE, lstring.Source.ParameterDeviceName);
            shortName = new CLinkedString(a_parent.parent.parent, lstring.Source.ParameterShortName);
            comment = new CFunctionLinkedString(a_parent.parent.parent, lstring.Source.ParameterComment);
            help = new CFunctionLinkedString(a_parent.parent.parent, lstring.Source.ParameterHelp);
            unit = new CFunctionLinkedString(a_parent.parent.parent, lstring.Source.ParameterUnit);
            Default = new CFunctionLinkedString(a_parent.parent.parent, lstring.Source.ParameterDefault);
            dependencyDefault = new CFunctionLinkedString(a_parent.parent.parent, lstring.Source.ParameterDefault);
            edit = new CFunctionLinkedString(a_parent.parent.parent, lstring.Source.ParameterEdit);
            paramIndexDescription = string.Empty;
            // Starts empty; readFromRow later clears and fills this same collection in place.
            dependencyParams = new CLinkCollection(a_parent.database);
            dataType = new CParameterDataType(this);
            referenceParam = new CLink(parent.parent.parent);
            persistence = PersistenceType.FALSE;
            persistentControllerIndex = -1;
            delayedTransfer = false;
            changeInfoParam = false;
            baseDataStorage = false;
            configParam = false;
            m_nDataAccessTime = 0;

            // Adds one default(ControllerColumnType) entry per controller column name, keeping
            // positions aligned with the table's list.
            controllerColumns.AddRange(new ControllerColumnType[m_parent.controllerColumnNames.Count]);
            mappingColumns.AddRange(Enumerable.Repeat("", m_parent.mappingColumnNames.Count));

            consultation = Environment.UserName;
            aspects = string.Empty;

            // The six hook descriptors start from an empty function text in the database's
            // language table.
            this.preRead = CFunctionDesc.getFunctionDesc("", a_parent.parent.parent._LANGUAGE);
            this.preEdit = CFunctionDesc.getFunctionDesc("", a_parent.parent.parent._LANGUAGE);
            this.preWrite = CFunctionDesc.getFunctionDesc("", a_parent.parent.parent._LANGUAGE);
            this.postRead = CFunctionDesc.getFunctionDesc("", a_parent.parent.parent._LANGUAGE);
            this.postEdit = CFunctionDesc.getFunctionDesc("", a_parent.parent.parent._LANGUAGE);
            this.postWrite = CFunctionDesc.getFunctionDesc("", a_parent.parent.parent._LANGUAGE);
        }

        /// <summary>
        /// Sets the owner before calling copyFrom, because copyFrom binds Class, range, state and
        /// conversion to this; the new owner may differ from the source's owner.
        /// </summary>
        public CParameter(CParameterTable a_parent, CParameter a_ParameterToCopy)
        {
            m_parent = a_parent;

            copyFrom(a_ParameterToCopy);
        }

        /// <summary>
        /// Overwrites every field with values from a_ParameterToCopy; wrapper objects and lists are
        /// rebuilt, so later edits to the lists of one parameter do not change the other.
        /// </summary>
        public void copyFrom(CParameter a_ParameterToCopy)
        {
            id = a_ParameterToCopy.id;
            name = new CFunctionLinkedString(a_ParameterToCopy.name);
            deviceName = new lstring(a_ParameterToCopy.deviceName);
            shortName = new CLinkedString(a_ParameterToCopy.shortName);
            comment = new CFunctionLinkedString(a_ParameterToCopy.comment);
            help = new CFunctionLinkedString(a_ParameterToCopy.help);
            unit = new CFunctionLinkedString(a_ParameterToCopy.unit);
            Default = new CFunctionLinkedString(a_ParameterToCopy.Default);
            dependencyDefault = new CFunctionLinkedString(a_ParameterToCopy.dependencyDefault);
            // These four parts are rebuilt with this as their owner instead of sharing the
            // source's objects.
            Class = new CClass(this, a_ParameterToCopy.Class);
            range = new CRange(this, a_ParameterToCopy.range);
            dependencyRange = new CRange(this, a_ParameterToCopy.dependencyRange);
            edit = new CFunctionLinkedString(a_ParameterToCopy.edit);
            state = new CState(this, a_ParameterToCopy.state);
            conversion = new CConversion(this, a_ParameterToCopy.conversion);
            preRead = new CFunctionDesc(a_ParameterToCopy.preRead);
            preEdit = new CFunctionDesc(a_ParameterToCopy.preEdit);
            preWrite = new CFunctionDesc(a_ParameterToCopy.preWrite);
            postRead = new CFunctionDesc(a_ParameterToCopy.postRead);
            postEdit = new CFunctionDesc(a_ParameterToCopy.postEdit);
            postWrite = new CFunctionDesc(a_ParameterToCopy.postWrite);
            paramIndexDescription = a_ParameterToCopy.paramIndexDescription;
            // Created against the source's database, then filled with a new CLink for each source
            // link, so adding or removing links on either side leaves the other alone.
            dependencyParams = new CLinkCollection(a_ParameterToCopy.database);
            foreach(CLink link in a_ParameterToCopy.dependencyParams)
            {
                dependencyParams.Add(new CLink(link));
            }
            // CParameterDataType's copy constructor keeps the source's owning parameter, so this
            // dataType reaches its database through the source parameter.
            dataType = new CParameterDataType(a_ParameterToCopy.dataType);
            referenceParam = new CLink(a_ParameterToCopy.referenceParam);
            persistence = a_ParameterToCopy.persistence;
            persistentControllerIndex = a_ParameterToCopy.persistentControllerIndex;
            // Copied through the private field directly, which is allowed because both objects are
            // CParameter.
            m_nDataAccessTime = a_ParameterToCopy.m_nDataAccessTime;
            baseDataStorage = a_ParameterToCopy.baseDataStorage;
            changeInfoParam = a_ParameterToCopy.changeInfoParam;
            delayedTransfer = a_ParameterToCopy.delayedTransfer;
            configParam = a_ParameterToCopy.configParam;
            // New lists with the same entries, keeping the positions that line up with the owning
            // table's column name lists.
            controllerColumns = new List<ControllerColumnType>(a_ParameterToCopy.controllerColumns);
            mappingColumns = new List<string>(a_ParameterToCopy.mappingColumns);
            consultation = a_ParameterToCopy.consultation;
            aspects = a_ParameterToCopy.aspects;
            otherColumns = new List<string>(a_ParameterToCopy.otherColumns);
        }

        public IParameterTable parent
        {
            get { return m_parent; }
        }

        public int id { get; set; }
        public CFunctionLinkedString name { get; set; }
        public lstring deviceName { get; set; }
        public CLinkedString shortName { get; set; }
        public CFunctionLinkedString comment { get; set; }
        public CFunctionLinkedString help { get; set; }
        public CFunctionLinkedString unit { get; set; }
        public CFunctionLinkedString Default { get; set; }
        public CFunctionLinkedString dependencyDefault { get; set; }
        public CRange range { get; set; }
        public CRange dependencyRange { get; set; }
        public CClass Class { get; set; }
        public CFunctionLinkedString edit { get; set; }
        public CState state { get; set; }
        public CConversion conversion { get; set; }
        public CFunctionDesc preRead { get; set; }
        public CFunctionDesc preEdit { get; set; }
        public CFunctionDesc preWrite { get; set; }
        public CFunctionDesc postRead { get; set; }
        public CFunctionDesc postEdit { get; set; }
        public CFunctionDesc postWrite { get; set; }
        public CLinkCollection dependencyParams { get; set; }
        public CParameterDataType dataType { get; set; }
        public CLink referenceParam { get; set; }

        public PersistenceType persistence { get; set; }
        public bool configParam { get; set; }
        public bool delayedTransfer { get; set; }
        public bool changeInfoParam { get; set; }
        public bool baseDataStorage { get; set; }
        public int dataAccessTime { get { return m_nDataAccessTime; } set { m_nDataAccessTime = value; } }

        /// <summary>
        /// Position of a controller column name in the owning table's list, which is also the index
        /// into controllerColumns; -1 if the name is not listed, as for an unknown controller name
        /// in a Persistence cell.
        /// </summary>
        public int getControllerColumnIndex(string a_strControllerColumn)
        {
            return m_parent.controllerColumnNames.IndexOf(a_strControllerColumn);
        }

        /// <summary>
        /// Position in the table's mappingColumnNames and so in mappingColumns; -1 if the name is
        /// not listed.
        /// </summary>
        public int getMappingColumnIndex(string a_strMappingColumn)
        {
            return m_parent.mappingColumnNames.IndexOf(a_strMappingColumn);
        }


        /// <summary>
        /// Position in the table's otherColumnNames and so in otherColumns; -1 if the name is not
        /// listed.
        /// </summary>
        public int getOtherColumnIndex(string a_strOtherColumn)
        {
            return m_parent.otherColumnNames.IndexOf(a_strOtherColumn);
        }

        /// <summary>
        /// Loads this parameter from row a_nRowIndex. Per-row fields are reset first, so values
        /// from an earlier row do not carry over into cells this row leaves empty or lacks. Any
        /// failure is reported with the row's id.
        /// </summary>
        public void readFromRow(CTurboDataTable a_table, int a_nRowIndex, CLanguageTable a_LanguageTable)
        {
            // Fresh empty linked strings, replaced below only when the row has a matching column.
            name = new CFunctionLinkedString(m_parent.parent.parent, lstring.Source.ParameterName);
            deviceName = new lstring(a_LanguageTable, lstring.Source.ParameterDeviceName);
            shortName = new CLinkedString(m_parent.parent.parent, lstring.Source.ParameterShortName);
            comment = new CFunctionLinkedString(m_parent.parent.parent, lstring.Source.ParameterComment);
            help = new CFunctionLinkedString(m_parent.parent.parent, lstring.Source.ParameterHelp);
            unit = new CFunctionLinkedString(m_parent.parent.parent, lstring.Source.ParameterUnit);
            Default = new CFunctionLinkedString(m_parent.parent.parent, lstring.Source.ParameterDefault);
            dependencyDefault = new CFunctionLinkedString(m_parent.parent.parent, lstring.Source.ParameterDefault);
            state = new CState(this);
            conversion = new CConversion(this);

            postEdit = CFunctionDesc.getFunctionDesc("", m_parent.parent.parent._LANGUAGE);
            otherColumns.Clear();
            // Entries start as null here, so a column the row lacks leaves null rather than an
            // empty string.
            otherColumns.AddRange(new string[m_parent.otherColumnNames.Count]);
            controllerColumns.Clear();
            controllerColumns.AddRange(new ControllerColumnType[m_parent.controllerColumnNames.Count]);
            mappingColumns.Clear();
            mappingColumns.AddRange(new string[m_parent.mappingColumnNames.Count]);
            // Cleared in place, so the collection must already exist, as both constructors ensure.
            dependencyParams.Clear();
            referenceParam = new CLink(parent.parent.parent);
            persistence = PersistenceType.FALSE;
            persistentControllerIndex = -1;
            changeInfoParam = false;
            delayedTransfer = false;
            configParam = false;
            m_nDataAccessTime = 0;
            baseDataStorage = false;
            consultation = Environment.UserName;
            aspects = string.Empty;


            try
            {
                string strID = a_table.getItem("ID", a_nRowIndex);
                // Example: '0x1F' parses as base 16 to 31 and marks the whole database for hex
                // saving, and '31' parses as decimal. Convert.ToUInt32 with base 16 accepts the 0x
                // prefix. The check is case-sensitive, so '0X1F' goes to uint.Parse and throws.
                // The uint is cast to int, so ids up to 0xFFFFFFFF are accepted.
                if(strID.StartsWith("0x"))
                {
                    parent.parent.parent.saveWithHex = true;
                    //Hex Database
                    id = (int)Convert.ToUInt32(strID, 16);
                }
                else
                {
                    //dec Database
                    id = (int)uint.Parse(strID);
                }

                // Class is parsed before the cell loop because the Conversion case passes it on.
                Class = new CClass(this);
                Class.parse(a_table.getItem("Class", a_nRowIndex));
                range = new CRange(this);
                range.parse(a_table.getItem("Range", a_nRowIndex), a_LanguageTable);
                
                dependencyRange = new CRange(this);
                // DependencyRange is optional; without that column dependencyRange stays a fresh,
                // unparsed CRange.
                if (a_table.containsColumn("DependencyRange"))
                {
                    dependencyRange.parse(a_table.getItem("DependencyRange", a_nRowIndex), a_LanguageTable);
                }
                edit = new CFunctionLinkedString(a_table.getItem("Edit", a_nRowIndex), a_LanguageTable, lstring.Source.ParameterEdit, null, false);

                // Each cell is dispatched by its column name; the row array and the table's column
                // indices share positions.
                string[] data = a_table.getRow(a_nRowIndex);
                for (int j = 0; j < data.Length; j++)
                {
                    string strColumnName = a_table.getColumnName(j);
                    // A column whose name starts with Controller is looked up in
                    // controllerColumnNames. A name missing from that list gives -1, the list
                    // indexer throws, and the catch reports it. An empty cell keeps the reset
                    // default entry.
                    if (strColumnName.StartsWith("Controller"))
                    {
                        int nControllerColumIndex = m_parent.controllerColumnNames.IndexOf(a_table.getColumnName(j));

                        if (!string.IsNullOrEmpty(data[j]))
                        {
                            // The text is upper-cased before Enum.Parse, so 'no_access' matches
                            // NO_ACCESS; an unknown name throws.
                            controllerColumns[nControllerColumIndex] = (ControllerColumnType)Enum.Parse(typeof(ControllerColumnType), data[j].ToUpperInvariant());
                        }
                    }
                    else
                    if (strColumnName.StartsWith("Mapping"))
                    {
                        int mappingControllerColumIndex = m_parent.mappingColumnNames.IndexOf(a_table.getColumnName(j));

                        // Stored as raw text, with empty cells kept as empty strings.
                        mappingColumns[mappingControllerColumIndex] = data[j];
                    }
                    else
                    {
                        switch (strColumnName)
                        {
                            // These columns are either read before the loop or not read here at
                            // all; listing them keeps them out of the default branch, which would
                            // throw for names missing from otherColumnNames.
                            case "ID":
                                break;
                            case "NameD":
                                break;
                            case "DeviceNameD":
                                break;
                            case "ShortNameD":
                                break;
                            case "CommentD":
                                break;
                            case "UnitD":
                                break;
                            case "Range":
                                break;
                            case "DependencyRange":
                                break;
                            case "Class":
                                break;
                            case "Edit":
                                break;
                            case "Type":
                                break;

                            case "Name":
                                name = new CFunctionLinkedString(data[j], a_LanguageTable, lstring.Source.ParameterName, null, false);
                                break;
                            case "DeviceName":
                                // deviceName comes from a language table lookup rather than from a
                                // new wrapper.
                                deviceName = a_LanguageTable.getLString(data[j], lstring.Source.ParameterDeviceName);
                                break;
                            case "ShortName":
                                shortName = new CLinkedString(data[j], a_LanguageTable, lstring.Source.ParameterShortName, false);
                                break;
                            case "Comment":
                                comment = new CFunctionLinkedString(data[j], a_LanguageTable, lstring.Source.ParameterComment, null, false);
                                break;
                            case "Help":
                                help = new CFunctionLinkedString(data[j], a_LanguageTable, lstring.Source.ParameterHelp, null, false);
                                break;
                            case "Unit":
                                unit = new CFunctionLinkedString(data[j], a_LanguageTable, lstring.Source.ParameterUnit, null, false);
                                break;
                            case "Default":
                                Default = new CFunctionLinkedString(data[j], a_LanguageTable, lstring.Source.ParameterDefault, null, false);
                                break;
                            case "DependencyDefault":
                                dependencyDefault = new CFunctionLinkedString(data[j], a_LanguageTable, lstring.Source.ParameterDefault, null, false);
                                break;
                            case "State":
                                state = new CState(this, data[j]);
                                break;
                            case "Conversion":
                                // Conversion receives the Class parsed earlier in this call.
                                conversion = new CConversion(this, Class ,data[j], a_LanguageTable);
                                break;
                            case "ParamIndexDescription":
                                paramIndexDescription = data[j];
                                break;
                            case "PreRead":
                                preRead = CFunctionDesc.getFunctionDesc(data[j], a_LanguageTable);
                                break;
                            case "PreEdit":
                                preEdit = CFunctionDesc.getFunctionDesc(data[j], a_LanguageTable);
                                break;
                            case "PreWrite":
                                preWrite = CFunctionDesc.getFunctionDesc(data[j], a_LanguageTable);
                                break;
                            case "PostRead":
                                postRead = CFunctionDesc.getFunctionDesc(data[j], a_LanguageTable);
                                break;
                            case "PostEdit":
                                postEdit = CFunctionDesc.getFunctionDesc(data[j], a_LanguageTable);
                                break;
                            case "PostWrite":
                                postWrite = CFunctionDesc.getFunctionDesc(data[j], a_LanguageTable);
                                break;
                            case "DependencyParams":
                                // Appends to the collection cleared at the top of the method.
                                dependencyParams.parse(data[j], parent.parent.parent);
                                break;
                            case "DataType":
                                // Parses into the existing dataType object, which readFromRow does
                                // not replace; an empty cell sets TYPE_NDEF.
                                dataType.parse(data[j]);
                                break;
                            case "ReferenceParam":
                                referenceParam.parse(data[j], false, false);
                                break;
                            case "Persistence":
                                // An empty cell means FALSE. Otherwise text such as
                                // 'X:ControllerB' splits at the colon into the persistence name
                                // 'X' and the controller part 'ControllerB'. Only the text between
                                // the first and second colon is kept as the controller part.
                                if (string.IsNullOrEmpty(data[j]))
                                {
                                    persistence = PersistenceType.FALSE;
                                    break;
                                }
                                string str = data[j];
                                string strControllerPartOfPersistence = "";
                                if (str.Contains(":"))
                                {
                                    strControllerPartOfPersistence = str.Split(new char[] { ':' })[1];
                                    str = str.Split(new char[] { ':' })[0];
                                }

                                // Upper-cased before Enum.Parse; an unknown name throws and is
                                // reported with the row id.
                                persistence = (PersistenceType)Enum.Parse(typeof(PersistenceType), str.ToUpperInvariant());
                                // The controller part is ignored when persistence is FALSE, so the
                                // index stays at the -1 set by the reset above.
                                if (persistence != PersistenceType.FALSE)
                                {
                                    // Sets the index to the controller's position in
                                    // controllerColumnNames, or to -1 if that name is not listed.
                                    if (strControllerPartOfPersistence != "")
                                        persistentControllerIndex = getControllerColumnIndex(strControllerPartOfPersistence);
                                }
                                break;
                            case "ConfigParam":
                                // Only 'true', in any letter case, sets the flag; empty or other
                                // text leaves it false.
                                string strupper = data[j].ToUpperInvariant();
                                configParam = strupper.ToUpperInvariant() == "TRUE";
                                break;
                            case "ChangeInfoParam":
                                // Same rule as ConfigParam: only 'true' in any case gives true.
                                string strUpper = data[j].ToUpperInvariant();
                                changeInfoParam = strUpper.ToUpperInvariant() == "TRUE";
                                break;

                            case "DataAccessTime":
                                m_nDataAccessTime = 0;
                                // TryParse writes 0 on failure, so empty or non-numeric text gives
                                // 0.
                                Int32.TryParse(data[j], out m_nDataAccessTime);
                                break;

                            case "BaseDataStorage":
                                // Same true-only rule as ConfigParam.
                                string strUpperBaseData = data[j].ToUpperInvariant();
                                baseDataStorage = strUpperBaseData.ToUpperInvariant() == "TRUE";
                                break;

                            case "DelayedTransfer":
                                // Same true-only rule as ConfigParam.
                                string strUpperDelayedT = data[j].ToUpperInvariant();
                                delayedTransfer = strUpperDelayedT.ToUpperInvariant() == "TRUE";
                                break;

                            case "Consultation":
                                consultation = data[j];
                                break;

                            case "Aspects":
                                aspects = data[j];
                                break;
                            default:
                                // Any remaining column goes into otherColumns at its position in
                                // otherColumnNames; a column missing from that list gives -1 and
                                // the list indexer throws.
                                int nOtherColumnIndex = m_parent.otherColumnNames.IndexOf(a_table.getColumnName(j));
                                otherColumns[nOtherColumnIndex] = data[j];
                                break;
                        }
                    }
                }
            }
            catch(Exception e)
            {
                // Rethrows every failure as a plain Exception whose message starts with the id. If
                // the ID cell itself failed, that id is the value id held before this call. Only
                // the inner message is carried over.
                throw new Exception("Zeile ID:" + this.id + ": " + e.Message);
            }
        }

        public override string ToString()
        {
            // Uses the name's own ToString.
            return name.ToString();
        }

        public bool isInDevice
        {
            // True when at least one controller column holds something other than NO_ACCESS; false
            // when the table has no controller columns.
            get { return controllerColumns.Exists((cct) => cct != ControllerColumnType.NO_ACCESS); }
        }
    }

    /// <summary>
    /// Type descriptor parsed from the DataType column: a base type, a size and, for strings, a
    /// string mode; ToString writes the form that parse reads back.
    /// </summary>
    public class CParameterDataType : CTroDBObject
    {
        /// <summary>
        /// ToString prints these names without the TYPE_ prefix; TYPE_NDEF is the unset state and
        /// prints as an empty string.
        /// </summary>
        public enum DataType
        {
            TYPE_NDEF = 0,
            TYPE_BYTE,
            TYPE_INT16,
            TYPE_INT32,
            TYPE_WORD,
            TYPE_DWORD,
            TYPE_FLOAT32,
            TYPE_STRING,
            TYPE_BYTEARRAY,
        }
        private CParameter m_parent;
        public override CTroDatabase database
        {
            get
            {
                // Reaches the database through the owning parameter, its table and the table's
                // parents.
                return this.m_parent.parent.parent.parent;
            }
        }

        /// <summary>
        /// Starts unset, with size -1 meaning no declared length and AZ as the string mode.
        /// </summary>
        public CParameterDataType(CParameter a_parent)
        {
            m_parent = a_parent;
            dataType = CParameterDataType.DataType.TYPE_NDEF;
            stringType = CParameterDataType.StringType.STRING_TYPE_AZ;
            size = -1;
        }

        /// <summary>
        /// Copies every field, including the owning parameter reference.
        /// </summary>
        public CParameterDataType(CParameterDataType a_typeToCopy)
        {
            this.m_parent = a_typeToCopy.m_parent;
            this.dataType = a_typeToCopy.dataType;
            this.stringType = a_typeToCopy.stringType;
            this.size = a_typeToCopy.size;
        }
        public enum StringType
        {
            STRING_TYPE_FZ = 0, // feststehend geschrieben
            STRING_TYPE_AZ, // auf Null endende Zeichenkette geschrieben
            STRING_TYPE_FS, // Feststehend geschrieben, Semantik gegen rückgelesenen Wert geprüft (TRQ612->TQC612)
        }

        public DataType dataType { get; set; }
        public StringType stringType { get; set; }
        /// <summary>
        /// Byte width for numeric types, the declared length for STRING and BYTEARRAY, or -1 when
        /// no length was given; set only by parse and the constructors.
        /// </summary>
        public int size { get; private set; }

        /// <summary>
        /// Numeric types are always fixed; STRING and BYTEARRAY are fixed only when a length was
        /// parsed, so 'STRING:16' is fixed and 'STRING' is not. TYPE_NDEF throws
        /// NotSupportedException.
        /// </summary>
        public bool isFixedSize
        {
            get
            {
                switch (dataType)
                {
                    case DataType.TYPE_BYTE:
                    case DataType.TYPE_FLOAT32:
                    case DataType.TYPE_INT16:
                    case DataType.TYPE_INT32:
                    case DataType.TYPE_DWORD:
                    case DataType.TYPE_WORD:
                        return true;

                    case DataType.TYPE_STRING:
                    case DataType.TYPE_BYTEARRAY:
                        return this.size >= 0;
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// The type name is the text before the first ':' and then before the first space, matched
        /// case-insensitively; the rest of the original token supplies length and string mode.
        /// </summary>
        public void parse(string a_strToken)
        {
            // Empty input sets TYPE_NDEF and leaves size and stringType unchanged.
            if (string.IsNullOrEmpty(a_strToken))
            {
                dataType = CParameterDataType.DataType.TYPE_NDEF;
                return;
            }

            // Example: 'STRING:20 FZ' is cut at ':' to 'STRING', which lower-cases to 'string'.
            string strToken = a_strToken;
            if (strToken.Contains(":"))
                strToken = strToken.Substring(0, strToken.IndexOf(":"));
            if (strToken.Contains(" "))
                strToken = strToken.Substring(0, strToken.IndexOf(" "));
            switch (strToken.ToLowerInvariant())
            {
                case "byte":
                    this.size = 1;
                    dataType = CParameterDataType.DataType.TYPE_BYTE;
                    break;
                case "int16":
                    this.size = 2;
                    dataType = CParameterDataType.DataType.TYPE_INT16;
                    break;
                case "int32":
                    this.size = 4;
                    dataType = CParameterDataType.DataType.TYPE_INT32;
                    break;
                case "word":
                    this.size = 2;
                    dataType = CParameterDataType.DataType.TYPE_WORD;
                    break;
                case "dword":
                    this.size = 4;
                    dataType = CParameterDataType.DataType.TYPE_DWORD;
                    break;
                case "float32":
                    this.size = 4;
                    dataType = CParameterDataType.DataType.TYPE_FLOAT32;
                    break;
                case "string":
                    this.stringType = CParameterDataType.StringType.STRING_TYPE_AZ;
                    // Suffixes are checked against the full token in the order AZ, FZ, FS,
                    // case-sensitively, and each match trims two characters; with no suffix the
                    // mode stays AZ. For 'STRING:20 FZ' the FZ check trims the token to 'STRING:20
                    // '.
                    if (a_strToken.EndsWith("AZ"))
                    {
                        this.stringType = CParameterDataType.StringType.STRING_TYPE_AZ;
                        a_strToken = a_strToken.Substring(0, a_strToken.Length - 2);
                    }
                    if (a_strToken.EndsWith("FZ"))
                    {
                        this.stringType = CParameterDataType.StringType.STRING_TYPE_FZ;
                        a_strToken = a_strToken.Substring(0, a_strToken.Length - 2);
                    }
                    if (a_strToken.EndsWith("FS"))
                    {
                        this.stringType = CParameterDataType.StringType.STRING_TYPE_FS;
                        a_strToken = a_strToken.Substring(0, a_strToken.Length - 2);
                    }
                    this.size = -1;
                    dataType = CParameterDataType.DataType.TYPE_STRING;
                    // The length is the text after the first ':'. int.Parse accepts the trailing
                    // space left by the suffix trim, so 'STRING:20 ' gives 20. Non-numeric text
                    // throws.
                    if (a_strToken.Contains(":"))
                        size = int.Parse(a_strToken.Substring(a_strToken.IndexOf(":") + 1));

                    break;
                case "bytearray":
                    this.size = -1;
                    dataType = CParameterDataType.DataType.TYPE_BYTEARRAY;
                    // 'BYTEARRAY:8' gives size 8; without a colon size stays -1.
                    if (a_strToken.Contains(":"))
                        size = int.Parse(a_strToken.Substring(a_strToken.IndexOf(":") + 1));
                    break;
                default:
                    // Unknown type names throw, with the full token in the message.
                    throw new System.Exception("Unbekannter Datentyp:" + a_strToken);
            }
        }

        /// <summary>
        /// Writes the form parse reads back: 'STRING:20 FZ' prints the same, 'STRING' prints
        /// 'STRING AZ', and numeric types print their name without a size.
        /// </summary>
        public override string ToString()
        {

            switch (dataType)
            {
                case DataType.TYPE_NDEF:
                    // Empty output matches the empty token that parse maps to TYPE_NDEF.
                    return "";
                case DataType.TYPE_BYTE:
                    return "BYTE";
                case DataType.TYPE_INT16:
                    return "INT16";
                case DataType.TYPE_INT32:
                    return "INT32";
                case DataType.TYPE_WORD:
                    return "WORD";
                case DataType.TYPE_DWORD:
                    return "DWORD";
                case DataType.TYPE_FLOAT32:
                    return "FLOAT32";
                case DataType.TYPE_STRING:
                    {
                        string strString = "STRING";
                        if (size >= 0)
                            strString += ":" + size;
                        switch (stringType)
                        {
                            case StringType.STRING_TYPE_AZ:
                                strString += " AZ";
                                break;
                            case StringType.STRING_TYPE_FZ:
                                strString += " FZ";
                                break;
                            case StringType.STRING_TYPE_FS:
                                strString += " FS";
                                break;
                            default:
                                throw new NotSupportedException();
                        }
                        return strString;
                    }
                case DataType.TYPE_BYTEARRAY:
                    {
                        string strString = "BYTEARRAY";
                        if (size >= 0)
                            strString += ":" + size;
                        return strString;
                    }
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Hash and equality both come from ToString, so two instances that print the same are
        /// equal whatever their owning parameter; two TYPE_NDEF instances are equal even when their
        /// sizes differ.
        /// </summary>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if(obj is CParameterDataType)
            {
                return ((CParameterDataType)obj).ToString() == this.ToString();
            }
            // Objects that are not CParameterDataType fall back to the base class Equals.
            return base.Equals(obj);
        }
    }
}
