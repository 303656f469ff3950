using IXRIRIO.TurboDataSet;
using IXRIRIO.Common.TypeExtensions;
using System;
using System.Collections.Generic;
using System.IO;

namespace IXRIRIO.Common.SolutionOrProject
{
    [Obsolete("Use ExplorerProjectFile instead")]
    public abstract class ProjectFile : SolutionOrProjectFileBase, IProjectFile
    {
        /// <summary>
        /// All project files in IXRIRIO must contain at least a table with the following name.
        /// </summary>
        public const string PROJECT_TAG = "Project";

        /// <summary>
        /// The crc key is checked from all sub classes
        /// </summary>
        internal const string CRC_KEY = "Crc";

        public ProjectFile(string a_fileName)
            : base(a_fileName)
        {
        }

        #region Load

        protected override void OnBeforeSavingToFile(CTurboDataSet a_newTurboDataSet)
        {
            base.OnBeforeSavingToFile(a_newTurboDataSet);

            if (this.isChecksumProtectionEnabled)
            {
                // Computing first removes any existing Crc row, so exactly one Crc row is written,
                // covering the rest of the data set.
                ushort checksum = this.calculateChecksum(a_newTurboDataSet);
                CTurboDataTable mainTable = a_newTurboDataSet.getTable(SolutionOrProjectFileBase.MAIN_TABLE_NAME);
                mainTable.addRow(CRC_KEY, CHexEncoding.toHexString(checksum));
                mainTable.sort(SolutionOrProjectFileBase.ID_COLUMN_NAME);
            }
        }

        protected override void OnMainTableContentLoading(IDictionary<string, string> a_mainTableContent)
        {
            base.OnMainTableContentLoading(a_mainTableContent);

            // Called from SolutionOrProjectFileBase.Load after the Guid has been read. A Crc entry
            // turns protection on for later saves.
            if (a_mainTableContent.ContainsKey(CRC_KEY))
            {
                this.isChecksumProtectionEnabled = true;
                ushort storedChecksum = CHexEncoding.toUInt16(a_mainTableContent[CRC_KEY]);
                // Checks this.TurboDataSet and removes its Crc row as a side effect.
                if (this.calculateChecksum() != storedChecksum)
                {
                    throw new InvalidDataException("The checksum of the project file is corrupt!");
                }
            }
        }

        /// <summary>
        /// Calculates the checksum of the project file
        /// 
        /// WARNING: Calling this method should only occur if 
        /// the project is modified and the checksum is explicitly
        /// to be recalculated.
        /// </summary>
        public ushort calculateChecksum()
        {
            return this.calculateChecksum(this.TurboDataSet);
        }

        /// <summary>
        /// Set to true only when a loaded file contains a Crc entry, or by a derived class.
        /// </summary>
        public bool isChecksumProtectionEnabled { get; protected set; }

        /// <summary>
        /// only necessary for project files
        /// users may open project files and modify the content
        /// the crc entry therefore must be updated
        /// </summary>
        /// <param name="a_newTurboDataSet">instance of a project's turbo data set</param>
        private ushort calculateChecksum(CTurboDataSet a_newTurboDataSet)
        {
            // A null data set throws ArgumentNullException.
            a_newTurboDataSet = a_newTurboDataSet ?? throw new ArgumentNullException();

            // project files may contain the CRC within the file according to its configuration
            // before calculating the checksum the corresponding entry needs to be removed
            CTurboDataTable mainTable = a_newTurboDataSet.getTable(SolutionOrProjectFileBase.MAIN_TABLE_NAME);
            // The main table must exist; otherwise this fails on a null table.
            int crcEntryIndex = mainTable.findRowIndex(mainTable.indexOfColumn(SolutionOrProjectFileBase.ID_COLUMN_NAME), CRC_KEY);
            if (crcEntryIndex > -1)
            {
                mainTable.deleteRow(crcEntryIndex);
            }

            return a_newTurboDataSet.calculateCrc();
        }

        #endregion
    }
}
