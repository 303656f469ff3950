/*
 * Base for solution and project files stored as a TurboDataSet with a "_Main" ID/Value table. Load
 * requires that table and a Guid entry in it, then hands all main-table entries to
 * OnMainTableContentLoading; Save writes the Guid and lets OnMainTableContentSaving add or change
 * entries. OnLoaded and OnSaved clear IsModified, and IsModifiedChanged fires only when the flag
 * actually changes.
 */
using IXRIRIO.Common.TypeExtensions;
using IXRIRIO.TurboDataSet;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace IXRIRIO.Common.SolutionOrProject
{
    [DebuggerDisplay("{Name}")]
    [Obsolete]
    public abstract class SolutionOrProjectFileBase : TurboDataSetFileBase
    {
        protected const string MAIN_TABLE_NAME = "_Main";
        protected const string COMMENT_COLUMN_NAME = "Comment";
        protected const string ID_COLUMN_NAME = "ID";
        protected const string VALUE_COLUMN_NAME = "Value";
        protected const string GUID_TOKEN = "Guid";
        /// <summary>
        /// Backing field for IsModified; change it only through the property so that the event
        /// fires.
        /// </summary>
        private bool m_isModified = false;

        public abstract string GetFileDialogFilterString();

        public event EventHandler IsModifiedChanged;

        #region Implementation of TurboDataSetFile

        /// <summary>
        /// The directory of the file; it stays null when the constructor was given a name without
        /// an extension.
        /// </summary>
        public string FilePath { get; }

        #endregion

        /// <summary>
        /// The constructor assigns a fresh Guid, and Load replaces it with the stored value.
        /// </summary>
        public Guid Guid { get; protected set; }

        public bool IsModified
        {
            get
            {
                return m_isModified;
            }
            protected set
            {
                // The event is raised only when the value changes; setting the same value again
                // does nothing.
                if (value != m_isModified)
                {
                    m_isModified = value;
                    IsModifiedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public string Name { get; }

        #region Constructors

        public SolutionOrProjectFileBase(string a_fileName)
        {
            if (string.IsNullOrEmpty(a_fileName))
            {
                throw new ArgumentNullException("The name may not be null or empty!");
            }

            string extension = Path.GetExtension(a_fileName);
            if (string.IsNullOrEmpty(extension) == false)
            {
                if (string.Compare(extension, this.FileExtension, true) != 0)
                {
                    throw new ArgumentException(string.Format("The file name '{0}' has the wrong file extension (expected: '{1}')!", a_fileName, this.FileExtension));
                }

                // FileName receives the full path here, not just the file name.
                this.FileName = Path.GetFullPath(a_fileName);
                // Read from AbsoluteFileName immediately after FileName has been assigned.
                this.FilePath = Path.GetDirectoryName(this.AbsoluteFileName);
            }

            // Name has no extension: "Plant.abc" gives "Plant".
            this.Name = Path.GetFileNameWithoutExtension(a_fileName);
            this.Guid = Guid.NewGuid();
        }

        #endregion

        protected override void Load(CTurboDataSet a_turboDataSet)
        {
            CTurboDataTable mainDataTable = a_turboDataSet.getTable(MAIN_TABLE_NAME);
            if (mainDataTable == null)
            {
                throw new InvalidDataException("Cannot load '_Main' table!");
            }

            // The dictionary holds every _Main row keyed by ID, including entries that subclasses
            // add.
            IDictionary<string, string> mainTableContent = mainDataTable.loadContentToDictionary(ID_COLUMN_NAME, VALUE_COLUMN_NAME);

            if (mainTableContent.ContainsKey(GUID_TOKEN) == false)
            {
                throw new Exception("The solution or project file must contain a 'Guid' entry in the main table!");
            }
            this.Guid = new Guid(mainTableContent[GUID_TOKEN]);

            // Subclasses read their own entries here; ProjectFile, for example, checks its Crc
            // entry.
            this.OnMainTableContentLoading(mainTableContent);
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
            this.IsModified = false;
        }

        protected override void OnSaved()
        {
            base.OnSaved();

            this.IsModified = false;
        }

        protected override void Save(CTurboDataSet a_newTurboDataSet)
        {
            CTurboDataTable mainDataTable = new CTurboDataTable(MAIN_TABLE_NAME);
            mainDataTable.addColumn(ID_COLUMN_NAME);
            mainDataTable.addColumn(VALUE_COLUMN_NAME);

            // The Guid is saved in upper case with hyphens.
            IDictionary<string, string> mainTableContent = new Dictionary<string, string>() {
                { GUID_TOKEN, this.Guid.ToString().ToUpperInvariant() },
            };

            // The hook may overwrite the Guid entry or add entries before the table is written.
            this.OnMainTableContentSaving(mainTableContent);
            mainDataTable.saveContentFromDictionary(mainTableContent, ID_COLUMN_NAME, VALUE_COLUMN_NAME);

            a_newTurboDataSet.addTable(mainDataTable);
        }

        protected virtual void OnMainTableContentLoading(IDictionary<string, string> a_mainTableContent)
        {
        }

        protected virtual void OnMainTableContentSaving(IDictionary<string, string> a_mainTableContent)
        {
        }
    }
}
