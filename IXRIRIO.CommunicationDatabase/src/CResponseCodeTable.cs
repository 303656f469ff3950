/*
 * Holds a named, ordered list of response codes built from a data table, one code per row. It
 * finds the code that fits a reply and saves itself back to a data set or a binary stream. When
 * saving, the ID column is set to each code's position in the list, not to any ID the table held
 * before.
 */
using System.Collections.Generic;
using System.IO;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CommunicationDatabase
{
    public class CResponseCodeTable
    {
        private string m_strName;
        private List<CResponseCode> m_responseCodes =
            new List<CResponseCode>();

        public CResponseCodeTable()
        {
        }

        public CResponseCodeTable(CTurboDataTable a_table, CTurboDataTable a_languageTable)
        {
            m_strName = a_table.name;

            m_responseCodes = new List<CResponseCode>(a_table.getRowCount());

            for (int nPos = 0; nPos < a_table.getRowCount(); ++nPos)
            {
                m_responseCodes.Add(new CResponseCode(a_table, nPos, a_languageTable));
            }
        }

        public string name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }

        public List<CResponseCode> responseCodes
        {
            get { return m_responseCodes; }
            set { m_responseCodes = value; }
        }

        /// <summary>
        /// Returns the first code in list order whose ranges match the reply, so an earlier,
        /// broader code wins over a later one. Returns null when no code matches.
        /// </summary>
        public CResponseCode getMatchingResponseCode(int[] a_nResponse)
        {
            foreach (CResponseCode rcCheck in m_responseCodes)
            {
                if (rcCheck.isMatching(a_nResponse))
                {
                    return rcCheck;
                }
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the table with the columns ID, Value and Class, and named codes add a Name
        /// column. The language table is added to the data set only if some code wrote a row into
        /// it.
        /// </summary>
        public void save(CTurboDataSet a_dataSet, CTurboDataTable a_languageTable)
        {
            CTurboDataTable table = new CTurboDataTable(m_strName);
            table.addColumn("ID");
            table.addColumn("Value");
            table.addColumn("Class");

            int nPos = 0;
            foreach (CResponseCode respx in m_responseCodes)
            {
                respx.saveRow(nPos, table, a_languageTable);
                ++nPos;
            }

            a_dataSet.addTable(table);

            if (a_languageTable.rowCount > 0)
            {
                a_dataSet.addTable(a_languageTable);
            }
        }

        /// <summary>
        /// Writes the table name and the code count, followed by each code. Any named code makes
        /// this throw.
        /// </summary>
        internal void saveBinary(BinaryWriter a_binaryWriter)
        {
            a_binaryWriter.Write(m_strName);
            a_binaryWriter.Write(m_responseCodes.Count);
            foreach (CResponseCode rcResponseCode in m_responseCodes)
            {
                rcResponseCode.saveBinary(a_binaryWriter);
            }
        }

        /// <summary>
        /// Replaces the current list with the codes read in the order saveBinary wrote them.
        /// </summary>
        internal void loadBinary(BinaryReader a_binaryReader)
        {
            name = a_binaryReader.ReadString();
            int nCnt = a_binaryReader.ReadInt32();
            m_responseCodes = new List<CResponseCode>(nCnt);
            for (int nPos = 0; nPos < nCnt; ++nPos)
            {
                CResponseCode rcCode = new CResponseCode();
                rcCode.loadBinary(a_binaryReader);
                m_responseCodes.Add(rcCode);
            }
        }
    }
}
