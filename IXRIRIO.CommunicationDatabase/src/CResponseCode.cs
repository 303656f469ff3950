/*
 * Describes one response code as a list of integer ranges, an OK or ERROR class, and texts keyed
 * by three-letter language codes. The codes are built from rows of a data table, and the texts
 * come either from that row or from a separate language table found through a Name column. A reply
 * is matched position by position against the ranges. A code can be written back to tables, or to
 * a binary stream and read again from it. The binary path exists only for codes that have no name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CommunicationDatabase
{
    public enum TResponseCodeClass
    {
        OK,
        ERROR
    }

    public class CResponseCode
    {
        private List<TMinMax> m_Ranges;
        private TResponseCodeClass m_ResponseCodeClass;
        private SortedList<string, string> m_strLangText;

        private string m_strName;
        
        /// <summary>
        /// One inclusive integer range. Its text form "min..max", or a single number, is both what
        /// the constructor parses and what ToString produces.
        /// </summary>
        public struct TMinMax
        {
            public int nMin;
            public int nMax;

            /// <summary>
            /// For example, "3..7" splits at the first ".." into nMin 3 and nMax 7, and "5" gives 5
            /// for both. A text that is not an integer makes int.Parse throw.
            /// </summary>
            public TMinMax(string a_strRange)
            {
                if (a_strRange.Contains(".."))
                {
                    int nPos = a_strRange.IndexOf("..");
                    nMin = int.Parse(a_strRange.Substring(0, nPos));
                    nMax = int.Parse(a_strRange.Substring(nPos + 2));
                }
                else
                {
                    nMin = int.Parse(a_strRange);
                    nMax = nMin;
                }
            }

            public bool isValueInRange(int a_nValue)
            {
                // Both ends are inclusive: with the range 3..7, the values 3 and 7 match, but 8
                // does not.
                return (a_nValue >= nMin) && (!(a_nValue > nMax));
            }

            public override string ToString()
            {
                if (nMin == nMax)
                {
                    return "" + nMax;
                }
                else
                {
                    return "" + nMin + ".." + nMax;
                }
            }
        }

        public CResponseCode()
        {
        }

        /// <summary>
        /// The Value cell holds comma-separated ranges, one for each position of a reply. For
        /// example, "1..3,0" means the reply has two values: the first is 1 to 3 and the second is
        /// 0.
        /// </summary>
        public CResponseCode(CTurboDataTable a_table, int a_nRow, CTurboDataTable a_languageTable)
        {
            string[] strRange = a_table.getItem("Value", a_nRow).Split(',');

            m_Ranges = new List<TMinMax>(strRange.Length);

            foreach (String strRangeCheck in strRange)
            {
                m_Ranges.Add(new TMinMax(strRangeCheck));
            }

            // With a Name column, the texts come from the language-table row whose ID equals the
            // name, and a missing row throws. Without it, the texts are read from this row. In
            // both cases only columns with three-letter names count as languages.
            if (a_table.containsColumn("Name"))
            {
                m_strName = a_table.getItem("Name", a_nRow);
                m_strLangText = new SortedList<string, string>();

                int nLangPos = a_languageTable.findRowIndex("ID", m_strName);

                if (nLangPos < 0)
                {
                    throw new Exception("Missing " + m_strName + " in ResponseCode Table.");
                }

                foreach (string strLang in a_languageTable.columns)
                {
                    if (strLang.Length == 3)
                    {
                        m_strLangText.Add(strLang, a_languageTable.getItem(strLang, nLangPos));
                    }
                }
            }
            else
            {
                m_strName = null;
                m_strLangText = new SortedList<string, string>();

                foreach (string strLang in a_table.columns)
                {
                    if (strLang.Length == 3)
                    {
                        m_strLangText.Add(strLang, a_table.getItem(strLang, a_nRow));
                    }
                }
            }

            // The Class cell is parsed ignoring case, so "ok" and "OK" both work. Any other text
            // makes Enum.Parse throw.
            m_ResponseCodeClass = (TResponseCodeClass)Enum.Parse(typeof(TResponseCodeClass), a_table.getItem("Class", a_nRow), true);
        }

        public List<TMinMax> ranges
        {
            get { return m_Ranges; }
            set { m_Ranges = value; }
        }

        public TResponseCodeClass responseCodeClass
        {
            get { return m_ResponseCodeClass; }
            set { m_ResponseCodeClass = value; }
        }

        public SortedList<string, string> langText
        {
            get { return m_strLangText; }
            set { m_strLangText = value; }
        }

        /// <summary>
        /// Falls back from the requested language to "eng", then to the value of the alphabetically
        /// first key. If there are no texts at all, Values[0] throws.
        /// </summary>
        public string getText(string a_strLang)
        {
            if (m_strLangText.ContainsKey(a_strLang))
            {
                return m_strLangText[a_strLang];
            }
            else if (m_strLangText.ContainsKey("eng"))
            {
                return m_strLangText["eng"];
            }
            else
            {
                return m_strLangText.Values[0];
            }
        }

        /// <summary>
        /// The reply must have exactly as many values as there are ranges. Value i is tested only
        /// against range i, so the reply [2,0] matches "1..3,0" but not "0,1..3".
        /// </summary>
        public bool isMatching(int[] a_nResponse)
        {
            if (a_nResponse.Length != m_Ranges.Count)
            {
                return false;
            }

            int nCnt = 0;
            foreach (TMinMax mmRange in m_Ranges)
            {
                if (!mmRange.isValueInRange(a_nResponse[nCnt]))
                {
                    return false;
                }
                ++nCnt;
            }
            return true;
        }

        /// <summary>
        /// Appends one row at the end of the table and writes the ranges back in the same comma and
        /// ".." form the constructor reads.
        /// </summary>
        public void saveRow(int a_nID, CTurboDataTable a_table, CTurboDataTable a_languageTable)
        {
            string strRanges = "";
            foreach (TMinMax mmRange in m_Ranges)
            {
                if (strRanges != "")
                {
                    strRanges += ",";
                }
                strRanges += mmRange;
            }

            int nRow = a_table.getRowCount();
            a_table.addRow();
            a_table.setItem("ID", nRow, a_nID.ToString());
            a_table.setItem("Value", nRow, strRanges);
            a_table.setItem("Class", nRow, m_ResponseCodeClass.ToString());

            // A named code puts its name in the Name column and writes its texts into a new row of
            // the language table, keyed by the name. Missing columns are added first. An unnamed
            // code writes its texts into language columns of its own row.
            if (m_strName != null)
            {
                if (!a_table.containsColumn("Name"))
                {
                    a_table.addColumn("Name");
                }
                a_table.setItem("Name", nRow, m_strName);

                foreach (KeyValuePair<string,string> pair in m_strLangText)
                {
                    if (!a_languageTable.containsColumn(pair.Key))
                    {
                        a_languageTable.addColumn(pair.Key);
                    }
                }
                int nRowLang = a_languageTable.rowCount;
                a_languageTable.addRow();
                a_languageTable.setItem("ID", nRowLang, m_strName);

                foreach (KeyValuePair<string, string> pair in m_strLangText)
                {
                    a_languageTable.setItem(pair.Key, nRowLang, pair.Value);
                }
            }
            else
            {
                foreach (KeyValuePair<string, string> pair in m_strLangText)
                {
                    if (!a_table.containsColumn(pair.Key))
                    {
                        a_table.addColumn(pair.Key);
                    }
                    a_table.setItem(pair.Key, nRow, pair.Value);
                }
            }
        }

        /// <summary>
        /// Layout: range count, then a min and max for each range, then the class as one byte, then
        /// the text count, then each key and value. Named codes throw instead, so only codes
        /// without a name can be written this way.
        /// </summary>
        internal void saveBinary(BinaryWriter a_binaryWriter)
        {
            if (m_strName != null)
            {
                throw new NotImplementedException("Das neue Dateiformat unterstützt das binäre Laden/Speichern nicht mehr.");
            }

            a_binaryWriter.Write(m_Ranges.Count);
            foreach (TMinMax mmRange in m_Ranges)
            {
                a_binaryWriter.Write(mmRange.nMin);
                a_binaryWriter.Write(mmRange.nMax);
            }
            a_binaryWriter.Write((byte)m_ResponseCodeClass);
            a_binaryWriter.Write(m_strLangText.Count);
            foreach (KeyValuePair<string, string> pair in m_strLangText)
            {
                a_binaryWriter.Write(pair.Key);
                a_binaryWriter.Write(pair.Value);
            }
        }

        /// <summary>
        /// Reads the layout written by saveBinary in the same order. The name stays unset, and a
        /// repeated language key makes SortedList.Add throw.
        /// </summary>
        internal void loadBinary(BinaryReader a_binaryReader)
        {
            int nCnt = a_binaryReader.ReadInt32();
            m_Ranges = new List<TMinMax>(nCnt);
            for (int nPos = 0; nPos < nCnt; ++nPos)
            {
                TMinMax mmRange = new TMinMax();
                mmRange.nMin = a_binaryReader.ReadInt32();
                mmRange.nMax = a_binaryReader.ReadInt32();
                m_Ranges.Add(mmRange);
            }
            m_ResponseCodeClass = (TResponseCodeClass)a_binaryReader.ReadByte();
            int nTextCnt = a_binaryReader.ReadInt32();
            m_strLangText = new SortedList<string, string>(nTextCnt);
            for (int nPos = 0; nPos < nTextCnt; ++nPos)
            {
                m_strLangText.Add(a_binaryReader.ReadString(), a_binaryReader.ReadString());
            }
        }
    }
}
