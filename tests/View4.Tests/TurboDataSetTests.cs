using System;
using System.IO;
using System.Linq;
using IXRIRIO.TurboDataSet;
using Xunit;

namespace View4.Tests
{
    public class TurboDataSetTests : IDisposable
    {
        private readonly string m_strDir = Path.Combine(Path.GetTempPath(), "tds_" + Guid.NewGuid().ToString("N"));

        public TurboDataSetTests()
        {
            Directory.CreateDirectory(m_strDir);
        }

        public void Dispose()
        {
            Directory.Delete(m_strDir, true);
        }

        private static void assertEqual(CTurboDataTable a_expected, CTurboDataTable a_actual)
        {
            Assert.Equal(a_expected.columns, a_actual.columns);
            Assert.Equal(a_expected.rowCount, a_actual.rowCount);
            for (int iRow = 0; iRow < a_expected.rowCount; iRow++)
                for (int iCol = 0; iCol < a_expected.columnCount; iCol++)
                    Assert.Equal(a_expected.getItem(iCol, iRow), a_actual.getItem(iCol, iRow));
        }

        [Fact]
        public void savedSetReadsBackEqual_AlsoFromCacheWithDelayedTable()
        {
            CTurboDataSet ds = new CTurboDataSet("Settings");
            CTurboDataTable addOns = new CTurboDataTable("_AddOns");
            addOns.addColumn("Name");
            addOns.addColumn("Value");
            addOns.addRow(new string[] { "<a href=\"x\">&amp;</a>", "it's \"quoted\" & <b>" });
            addOns.addRow(new string[] { "line1\r\nline2\rline3\n", "  spaced\t" });
            addOns.addRow(new string[] { "short row" });
            ds.addTable(addOns);
            CTurboDataTable big = new CTurboDataTable("_PARAMETER");
            big.addColumn("ID");
            big.addColumn("Text");
            for (int i = 0; i < 1000; i++)
                big.addRow(new string[] { i.ToString(), "Parameter <" + i + "> & more" });
            ds.addTable(big);

            string strFile = Path.Combine(m_strDir, "set.xml");
            ds.saveXml(strFile);
            // The cache is valid while its time equals the file's; Mono sets times to the
            // microsecond only, so the file gets a time both can hold.
            File.SetLastWriteTime(strFile, new DateTime(2020, 1, 1, 12, 0, 0));

            // The first read takes the XML and writes the cache, the second takes the cache, where
            // the big table waits to be loaded until it is used.
            for (int iRead = 0; iRead < 2; iRead++)
            {
                CTurboDataSet read = new CTurboDataSet();
                read.readXml(strFile);
                Assert.True(File.Exists(Path.ChangeExtension(strFile, "tmp")));
                Assert.Equal("Settings", read.name);
                Assert.Equal(2, read.tableCount);
                Assert.Null(read.getTable("_Missing"));
                assertEqual(addOns, read.getTable("_AddOns"));
                Assert.Equal(1000, read.getTable(1).rowCount);
                // Enumerating the rows loads a delayed table too.
                Assert.Equal("999", read.getTable(1).rows.Last()["ID"]);
                Assert.Equal("999", read.getTable("_PARAMETER").findRow("ID", "999")[0]);
                assertEqual(big, read.getTable("_PARAMETER"));
            }
        }

        [Fact]
        public void columnCheckLoadsDelayedTableFromCache()
        {
            CTurboDataSet ds = new CTurboDataSet("Set");
            CTurboDataTable big = new CTurboDataTable("_PARAMETER");
            big.addColumn("Text");
            for (int i = 0; i < 1000; i++)
                big.addRow(new string[] { "Parameter " + i });
            ds.addTable(big);
            string strFile = Path.Combine(m_strDir, "set.xml");
            ds.saveXml(strFile);
            File.SetLastWriteTime(strFile, new DateTime(2020, 1, 1, 12, 0, 0));
            new CTurboDataSet().readXml(strFile);

            // The second read takes the cache, where the table waits to be loaded.
            CTurboDataSet read = new CTurboDataSet();
            read.readXml(strFile);
            Assert.False(read.getTable(0).isEmptryColumn(0));
        }

        [Fact]
        public void textColumnWithNullCellSortsItFirst()
        {
            CTurboDataTable table = new CTurboDataTable("T");
            table.addColumn("Name");
            table.addRow(new string[] { "b" });
            table.addRow(new string[] { "c" });
            table.addRow(new string[] { "a" });
            table.setItem(0, 1, null);
            table.sort(0);
            Assert.Equal("", table.getItem(0, 0));
            Assert.Equal("a", table.getItem(0, 1));
        }

        [Fact]
        public void missingFileIsNotAvailable()
        {
            string strFile = Path.Combine(m_strDir, "missing.xml");
            Assert.False(CTurboDataSet.isFileAvailable(strFile));
            new CTurboDataSet("x").saveXml(strFile);
            Assert.True(CTurboDataSet.isFileAvailable(strFile));
        }
    }
}
