using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace IXRIRIO.TurboDataSet
{
    /// <summary>
    /// A named set of CTurboDataTables, stored as plain XML:
    /// &lt;TurboDataSet name=".."&gt;&lt;Table name=".."&gt;&lt;Column&gt;..&lt;/Column&gt;..
    /// &lt;Row&gt;&lt;Cell&gt;..&lt;/Cell&gt;..&lt;/Row&gt;..&lt;/Table&gt;..&lt;/TurboDataSet&gt;.
    /// A file read with the cache on is also written as a binary cache beside it; later reads take
    /// the cache, and its large tables are loaded only when first used (CTurboDataTable.setDelayLoad).
    /// </summary>
    public class CTurboDataSet
    {
        private const string XML_DATASET = "TurboDataSet";
        private const string XML_TABLE = "Table";
        private const string XML_COLUMN = "Column";
        private const string XML_ROW = "Row";
        private const string XML_CELL = "Cell";
        private const string XML_NAME = "name";

        private static readonly ITurboDataSetProvider s_provider = new CWindowsTurboDataSetProvider();

        private string m_strName = "";
        private List<CTurboDataTable> m_tables = new List<CTurboDataTable>();
        private Dictionary<string, CTurboDataTable> m_tablesDict = new Dictionary<string, CTurboDataTable>();
        /// <summary>
        /// Source file of the binary cache the delayed tables are loaded from.
        /// </summary>
        private string m_strCacheFilename;
        /// <summary>
        /// Position of each delayed table's rows in the binary cache.
        /// </summary>
        private Dictionary<CTurboDataTable, long> m_delayLoadPositions = new Dictionary<CTurboDataTable, long>();

        public CTurboDataSet()
        {
        }

        public CTurboDataSet(string a_strName)
        {
            m_strName = a_strName;
        }

        public string name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }

        public static bool isFileAvailable(string a_strFile)
        {
            return s_provider.isFileAvailable(a_strFile);
        }

        public int tableCount
        {
            get { return m_tables.Count; }
        }

        public int getTableCount()
        {
            return m_tables.Count;
        }

        public IEnumerable<CTurboDataTable> tables
        {
            get { return m_tables; }
        }

        /// <summary>
        /// Returns null when the set holds no table of that name.
        /// </summary>
        public CTurboDataTable getTable(string name)
        {
            CTurboDataTable table;
            m_tablesDict.TryGetValue(name, out table);
            return table;
        }

        public CTurboDataTable getTable(int a_nIndex)
        {
            return m_tables[a_nIndex];
        }

        public void addTable(CTurboDataTable a_table)
        {
            if (m_tablesDict.ContainsKey(a_table.name))
                throw new ArgumentException("Tabelle " + a_table.name + " existiert bereits.");
            m_tablesDict.Add(a_table.name, a_table);
            m_tables.Add(a_table);
        }

        /// <summary>
        /// A name the set does not hold is ignored.
        /// </summary>
        public void removeTable(string a_strName)
        {
            CTurboDataTable table = getTable(a_strName);
            if (table == null)
                return;
            m_tablesDict.Remove(a_strName);
            m_tables.Remove(table);
        }

        private void clear()
        {
            m_tables.Clear();
            m_tablesDict.Clear();
            m_delayLoadPositions.Clear();
            m_strCacheFilename = null;
        }

        #region XML

        public void readXml(string a_strFilename)
        {
            readXml(a_strFilename, true);
        }

        /// <param name="a_bUseCache">true: read the binary cache if it is up to date, else read the
        /// XML and write the cache for the next time.</param>
        public void readXml(string a_strFilename, bool a_bUseCache)
        {
            if (a_bUseCache && s_provider.isFileCached(a_strFilename))
            {
                readBinaryCache(a_strFilename);
                return;
            }
            long nLength;
            using (Stream stream = s_provider.openStreamForReading(a_strFilename))
            {
                nLength = stream.Length;
                readXml(stream);
            }
            if (a_bUseCache && nLength >= s_provider.cacheItemSizeLimit)
            {
                writeBinaryCache(a_strFilename);
            }
        }

        public void readXml(Stream a_stream)
        {
            using (XmlReader reader = XmlReader.Create(a_stream, createReaderSettings()))
            {
                readXml(reader);
            }
        }

        public void readXml(TextReader a_reader)
        {
            using (XmlReader reader = XmlReader.Create(a_reader, createReaderSettings()))
            {
                readXml(reader);
            }
        }

        private static XmlReaderSettings createReaderSettings()
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            settings.IgnoreComments = true;
            settings.CloseInput = false;
            return settings;
        }

        private void readXml(XmlReader a_reader)
        {
            clear();
            a_reader.MoveToContent();
            if (a_reader.LocalName != XML_DATASET)
                throw new FormatException("Keine TurboDataSet-Datei: " + a_reader.LocalName);
            m_strName = a_reader.GetAttribute(XML_NAME) ?? "";
            if (a_reader.IsEmptyElement)
                return;
            a_reader.ReadStartElement();
            while (a_reader.MoveToContent() == XmlNodeType.Element)
            {
                if (a_reader.LocalName != XML_TABLE)
                {
                    a_reader.Skip();
                    continue;
                }
                CTurboDataTable table = new CTurboDataTable(a_reader.GetAttribute(XML_NAME) ?? "");
                if (a_reader.IsEmptyElement)
                {
                    a_reader.Read();
                    addTable(table);
                    continue;
                }
                a_reader.ReadStartElement();
                while (a_reader.MoveToContent() == XmlNodeType.Element)
                {
                    if (a_reader.LocalName == XML_COLUMN)
                    {
                        table.addColumn(a_reader.ReadElementContentAsString());
                    }
                    else if (a_reader.LocalName == XML_ROW)
                    {
                        table.addRow(readRow(a_reader));
                    }
                    else
                    {
                        a_reader.Skip();
                    }
                }
                a_reader.ReadEndElement();
                addTable(table);
            }
        }

        private static string[] readRow(XmlReader a_reader)
        {
            List<string> cells = new List<string>();
            if (a_reader.IsEmptyElement)
            {
                a_reader.Read();
                return cells.ToArray();
            }
            a_reader.ReadStartElement();
            while (a_reader.MoveToContent() == XmlNodeType.Element)
            {
                if (a_reader.LocalName == XML_CELL)
                    cells.Add(a_reader.ReadElementContentAsString());
                else
                    a_reader.Skip();
            }
            a_reader.ReadEndElement();
            return cells.ToArray();
        }

        public void saveXml(string a_strFilename)
        {
            using (Stream stream = s_provider.openStreamForWriting(a_strFilename))
            {
                saveXml(stream);
            }
        }

        public void saveXml(Stream a_stream)
        {
            using (XmlWriter writer = XmlWriter.Create(a_stream, createWriterSettings()))
            {
                saveXml(writer);
            }
        }

        public void saveXml(TextWriter a_writer)
        {
            using (XmlWriter writer = XmlWriter.Create(a_writer, createWriterSettings()))
            {
                saveXml(writer);
            }
        }

        private static XmlWriterSettings createWriterSettings()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            // UTF-8 with its byte order mark: the clipboard copy of the database developer add-on
            // skips those three bytes.
            settings.Encoding = Encoding.UTF8;
            settings.Indent = true;
            settings.IndentChars = "\t";
            // Keeps "\r\n" and "\r" inside cells as they are; the parser would turn them into "\n".
            settings.NewLineHandling = NewLineHandling.Entitize;
            settings.CloseOutput = false;
            return settings;
        }

        private void saveXml(XmlWriter a_writer)
        {
            a_writer.WriteStartDocument();
            a_writer.WriteStartElement(XML_DATASET);
            a_writer.WriteAttributeString(XML_NAME, m_strName ?? "");
            foreach (CTurboDataTable table in m_tables)
            {
                a_writer.WriteStartElement(XML_TABLE);
                a_writer.WriteAttributeString(XML_NAME, table.name);
                foreach (string column in table.columns)
                {
                    a_writer.WriteElementString(XML_COLUMN, column);
                }
                int nColumns = table.columnCount;
                // rowCount does not force a delayed table to load; getItem does.
                int nRows = table.rowCount;
                for (int iRow = 0; iRow < nRows; iRow++)
                {
                    a_writer.WriteStartElement(XML_ROW);
                    for (int iCol = 0; iCol < nColumns; iCol++)
                    {
                        a_writer.WriteElementString(XML_CELL, table.getItem(iCol, iRow));
                    }
                    a_writer.WriteEndElement();
                }
                a_writer.WriteEndElement();
            }
            a_writer.WriteEndElement();
            a_writer.WriteEndDocument();
        }
        #endregion

        #region Binary cache

        /// <summary>
        /// Layout: name, table count; per table: name, column count, column names, row count,
        /// byte length of the rows, then the rows, each with one string per column.
        /// </summary>
        private void writeBinaryCache(string a_strFilename)
        {
            try
            {
                using (Stream stream = s_provider.openBinaryCacheStreamForWriting(a_strFilename))
                using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8))
                {
                    writer.Write(m_strName ?? "");
                    writer.Write(m_tables.Count);
                    foreach (CTurboDataTable table in m_tables)
                    {
                        writer.Write(table.name);
                        writer.Write(table.columnCount);
                        foreach (string column in table.columns)
                        {
                            writer.Write(column);
                        }
                        writer.Write(table.rowCount);
                        using (MemoryStream rows = new MemoryStream())
                        {
                            BinaryWriter rowWriter = new BinaryWriter(rows, Encoding.UTF8);
                            for (int iRow = 0; iRow < table.rowCount; iRow++)
                            {
                                for (int iCol = 0; iCol < table.columnCount; iCol++)
                                {
                                    rowWriter.Write(table.getItem(iCol, iRow));
                                }
                            }
                            rowWriter.Flush();
                            writer.Write(rows.Length);
                            rows.WriteTo(stream);
                        }
                    }
                }
                s_provider.closeBinaryCacheStreamForWriting(a_strFilename);
            }
            catch (IOException)
            {
                // No cache (e.g. a write protected folder): the next read takes the XML again.
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        private void readBinaryCache(string a_strFilename)
        {
            clear();
            using (Stream stream = s_provider.openBinaryCacheStreamForReading(a_strFilename))
            using (BinaryReader reader = new BinaryReader(stream, Encoding.UTF8))
            {
                m_strName = reader.ReadString();
                int nTables = reader.ReadInt32();
                for (int iTable = 0; iTable < nTables; iTable++)
                {
                    CTurboDataTable table = new CTurboDataTable(reader.ReadString());
                    int nColumns = reader.ReadInt32();
                    for (int iCol = 0; iCol < nColumns; iCol++)
                    {
                        table.addColumn(reader.ReadString());
                    }
                    int nRows = reader.ReadInt32();
                    long nRowBytes = reader.ReadInt64();
                    if (nRowBytes > s_provider.delayLoadCacheSizeLimit)
                    {
                        m_delayLoadPositions[table] = stream.Position;
                        table.addEmptyRows(nRows);
                        table.setDelayLoad(this);
                        stream.Seek(nRowBytes, SeekOrigin.Current);
                    }
                    else
                    {
                        readRows(reader, table, nRows, nColumns);
                    }
                    addTable(table);
                }
            }
            m_strCacheFilename = a_strFilename;
        }

        private static void readRows(BinaryReader a_reader, CTurboDataTable a_table, int a_nRowCount, int a_nColumnCount)
        {
            for (int iRow = 0; iRow < a_nRowCount; iRow++)
            {
                string[] row = new string[a_nColumnCount];
                for (int iCol = 0; iCol < a_nColumnCount; iCol++)
                {
                    row[iCol] = a_reader.ReadString();
                }
                a_table.addRow(row);
            }
        }

        /// <summary>
        /// Called by a delayed table on its first use: reads its rows from the binary cache.
        /// </summary>
        internal void loadTable(CTurboDataTable a_table, int a_nRowCount, int a_nColumnCount)
        {
            long nPosition = m_delayLoadPositions[a_table];
            m_delayLoadPositions.Remove(a_table);
            using (Stream stream = s_provider.openBinaryCacheStreamForReading(m_strCacheFilename))
            using (BinaryReader reader = new BinaryReader(stream, Encoding.UTF8))
            {
                stream.Seek(nPosition, SeekOrigin.Begin);
                readRows(reader, a_table, a_nRowCount, a_nColumnCount);
            }
        }
        #endregion
    }
}
