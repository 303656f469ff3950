/*
 * Base for files kept as a TurboDataSet whose "_Main" table holds ID/Value pairs: a required Guid,
 * a FileVersion and, when checksum protection is on, a Crc entry. Load reads that table into a
 * dictionary, checks the Guid, verifies any stored Crc, reads the version and then passes the
 * dictionary to OnMainTableContentLoading. Save builds the same dictionary, lets
 * OnMainTableContentSaving change or extend it, and writes it back. OnLoaded and OnSaved clear
 * IsModified, and IsModifiedChanged fires only when the flag actually changes.
 */
using IXRIRIO.Common.TypeExtensions;
using IXRIRIO.TurboDataSet;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace IXRIRIO.Common.SolutionOrProject
{
    [DebuggerDisplay("{FileName}")]
    public abstract class ExplorerTurboDataSetFile : TurboDataSetFileBase, IExplorerTurboDataSetFile
    {
        public const string MAIN_TABLE_NAME = "_Main";
        public const string COMMENT_COLUMN_NAME = "Comment";
        public const string ID_COLUMN_NAME = "ID";
        public const string VALUE_COLUMN_NAME = "Value";
        private const string CRC_TOKEN = "Crc";
        protected const string GUID_TOKEN = "Guid";
        private const string FILE_VERSION_TOKEN = "FileVersion";
        /// <summary>
        /// Backing field for IsModified; change it only through the property so that
        /// IsModifiedChanged is raised.
        /// </summary>
        private bool m_isModified = false;

        #region IExplorerTurboDataSetFile

        /// <summary>
        /// Written to _Main on save. On load it is replaced only when the file has a FileVersion
        /// entry; otherwise it keeps 1.0.0 or its previous value.
        /// </summary>
        public Version FileVersion { get; set; } = new Version(1, 0, 0);

        /// <summary>
        /// DateTime.MinValue means the file has never been loaded; IsLoaded compares against it.
        /// </summary>
        public DateTime LastLoadedDateTime { get; private set; } = DateTime.MinValue;

        #region Constructors

        public ExplorerTurboDataSetFile(string a_fileName, bool a_isChecksumProtectionEnabled = false)
        {
            if (string.IsNullOrEmpty(a_fileName))
            {
                throw new ArgumentNullException("The name may not be null or empty!");
            }

            // Path.GetExtension includes the dot and is empty for a bare name. For example,
            // "Plant" has no extension, so only Name, Guid and the checksum flag are set, and
            // FileName and AbsoluteFileName stay unset.
            string extension = Path.GetExtension(a_fileName);
            if (string.IsNullOrEmpty(extension) == false)
            {
                // Compares case-insensitively against the FileExtension of the concrete type.
                if (string.Compare(extension, this.FileExtension, true) != 0)
                {
                    throw new ArgumentException(string.Format("The file name '{0}' has the wrong file extension (expected: '{1}')!", a_fileName, this.FileExtension));
                }

                // FileName holds only the name with its extension; AbsoluteFileName holds the full
                // path, resolved against the current directory.
                this.FileName = Path.GetFileName(a_fileName);
                this.AbsoluteFileName = Path.GetFullPath(a_fileName);
            }

            this.Name = Path.GetFileNameWithoutExtension(a_fileName);
            // A fresh Guid identifies an instance that has not been loaded; Load replaces it with
            // the stored one.
            this.Guid = Guid.NewGuid();
            this.IsChecksumProtectionEnabled = a_isChecksumProtectionEnabled;
        }

        #endregion

        #region File Handling

        public abstract string GetFileDialogFilterString();

        protected override void Load(CTurboDataSet a_turboDataSet)
        {
            CTurboDataTable mainDataTable = a_turboDataSet.getTable(MAIN_TABLE_NAME);
            if (mainDataTable == null)
            {
                throw new InvalidDataException("Cannot load '_Main' table!");
            }

            // The dictionary holds every _Main row keyed by ID, including Crc when it is present.
            IDictionary<string, string> mainTableContent = mainDataTable.loadContentToDictionary(ID_COLUMN_NAME, VALUE_COLUMN_NAME);

            // check Guid value which is required
            if (mainTableContent.ContainsKey(GUID_TOKEN) == false)
            {
                throw new Exception("The file '" + this.AbsoluteFileName + "' must contain a 'Guid' entry in the main table!");
            }
            // new Guid throws FormatException when the stored text is not in a Guid format.
            this.Guid = new Guid(mainTableContent[GUID_TOKEN]);

            // check checksum value
            if (mainTableContent.ContainsKey(CRC_TOKEN) == true)
            {
                // A stored Crc switches protection on. A file without one leaves the flag as it
                // was.
                this.IsChecksumProtectionEnabled = true;
                ushort storedChecksum = CHexEncoding.toUInt16(mainTableContent[CRC_TOKEN]);
                // CalculateChecksum deletes the Crc row from the loaded data set before computing.
                // After the check that data set no longer contains the row, while mainTableContent
                // still does.
                if (ExplorerTurboDataSetFile.CalculateChecksum(a_turboDataSet) != storedChecksum)
                {
                    throw new InvalidDataException("The checksum of file '" + this.AbsoluteFileName + "' is corrupt!");
                }
            }

            // load file version
            if (mainTableContent.ContainsKey(FILE_VERSION_TOKEN) == true)
            {
                this.FileVersion = new Version(mainTableContent[FILE_VERSION_TOKEN]);
            }

            // The subclass hook runs last, after the Guid, the checksum check and the version have
            // been applied.
            this.OnMainTableContentLoading(mainTableContent);
        }

        protected override void OnBeforeSavingToFile(CTurboDataSet a_newTurboDataSet)
        {
            base.OnBeforeSavingToFile(a_newTurboDataSet);

            // CalculateChecksum first deletes any Crc row, so a row that Save has already added is
            // replaced here rather than duplicated.
            if (this.IsChecksumProtectionEnabled)
            {
                ushort checksum = ExplorerTurboDataSetFile.CalculateChecksum(a_newTurboDataSet);
                CTurboDataTable mainTable = a_newTurboDataSet.getTable(MAIN_TABLE_NAME);
                mainTable.addRow(CRC_TOKEN, CHexEncoding.toHexString(checksum));
                // Re-sorts by ID, because addRow appends the Crc row at the end.
                mainTable.sort(ID_COLUMN_NAME);
            }
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();

            this.IsModified = false;
            // Setting a time here makes IsLoaded return true.
            this.LastLoadedDateTime = DateTime.Now;
        }

        protected override void OnSaved()
        {
            base.OnSaved();

            this.IsModified = false;
        }

        protected override void Save(CTurboDataSet a_newTurboDataSet)
        {
            // prepare main table
            CTurboDataTable mainDataTable = new CTurboDataTable(MAIN_TABLE_NAME);
            mainDataTable.addColumn(ID_COLUMN_NAME);
            mainDataTable.addColumn(VALUE_COLUMN_NAME);

            // The Guid is stored in upper case with hyphens, and FileVersion as dotted text such
            // as "1.0.0".
            IDictionary<string, string> mainTableContent = new Dictionary<string, string>() {
                { GUID_TOKEN, this.Guid.ToString().ToUpperInvariant() },
                { FILE_VERSION_TOKEN, this.FileVersion.ToString() },
            };

            // take over values from inheriting class so that it can modify/add values
            this.OnMainTableContentSaving(mainTableContent);
            // Entries added by the subclass hook are saved alongside Guid and FileVersion.
            mainDataTable.saveContentFromDictionary(mainTableContent, ID_COLUMN_NAME, VALUE_COLUMN_NAME);

            a_newTurboDataSet.addTable(mainDataTable);

            if (this.IsChecksumProtectionEnabled)
            {
                // The checksum covers the tables present in the data set at this point, including
                // the main table added just above.
                ExplorerTurboDataSetFile.UpdateCrc(a_newTurboDataSet);
            }
        }

        #endregion

        #region IIdentifiableSolutionMember

        public Guid Guid { get; protected set; }

        #endregion

        #region IModifiable

        public bool IsChecksumProtectionEnabled { get; private set; }

        public bool IsLoaded
        {
            get => this.LastLoadedDateTime != DateTime.MinValue;
        }

        public bool IsModified
        {
            get
            {
                return m_isModified;
            }
            protected set
            {
                // The event is raised only on a real change; setting true twice raises it once.
                if (value != m_isModified)
                {
                    m_isModified = value;
                    IsModifiedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler IsModifiedChanged;

        #endregion

        public string Name { get; }

        public virtual void ResetModifiedFlag()
        {
            this.IsModified = false;
        }
        #endregion

        public static ushort CalculateChecksum(CTurboDataSet a_newTurboDataSet)
        {
            // A null data set throws ArgumentNullException. The data set must contain _Main, or
            // the row lookup below fails.
            a_newTurboDataSet = a_newTurboDataSet ?? throw new ArgumentNullException();

            // project files may contain the CRC within the file according to its configuration
            // before calculating the checksum the corresponding entry needs to be removed
            CTurboDataTable mainTable = a_newTurboDataSet.getTable(MAIN_TABLE_NAME);
            // findRowIndex returns -1 when there is no Crc row.
            int crcEntryIndex = mainTable.findRowIndex(mainTable.indexOfColumn(ID_COLUMN_NAME), CRC_TOKEN);
            if (crcEntryIndex > -1)
            {
                // This changes the caller's data set, not a copy.
                mainTable.deleteRow(crcEntryIndex);
            }

            return a_newTurboDataSet.calculateCrc();
        }

        protected virtual void OnMainTableContentLoading(IDictionary<string, string> a_mainTableContent)
        {
        }

        protected virtual void OnMainTableContentSaving(IDictionary<string, string> a_mainTableContent)
        {
        }

        /// <summary>
        /// updates the CRC of a TurboDataSet object
        /// </summary>
        public static void UpdateCrc(CTurboDataSet a_turboDataSet)
        {
            // CalculateChecksum removes any old Crc row first, so repeated calls leave exactly one
            // Crc row.
            ushort checksum = ExplorerTurboDataSetFile.CalculateChecksum(a_turboDataSet);
            CTurboDataTable mainTable = a_turboDataSet.getTable(MAIN_TABLE_NAME);
            mainTable.addRow(CRC_TOKEN, CHexEncoding.toHexString(checksum));
            mainTable.sort(ID_COLUMN_NAME);
        }

        /// <summary>
        /// updates the CRC in the given IXRIRIO project file
        /// </summary>
        /// <param name="a_projectFileName">name of the IXRIRIO project file</param>
        public static void UpdateCrc(string a_projectFileName)
        {
            CTurboDataSet turboDataSet = new CTurboDataSet();
            // Reads the file, requires _Main, adds or replaces the Crc row and writes the result
            // back to the same path.
            turboDataSet.readXml(a_projectFileName);

            // test for project file (should always exist)
            if (turboDataSet.getTable(MAIN_TABLE_NAME) == null)
            {
                throw new Exception("Die Datei enthält nicht die benötigte '_Main'-Tabelle");
            }

            ExplorerTurboDataSetFile.UpdateCrc(turboDataSet);
            turboDataSet.saveXml(a_projectFileName);
        }
    }
}
