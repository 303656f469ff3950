using System;
using System.IO;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TroFileManager;
using IXRIRIO.View4.FileCompareAddOn;
using Xunit;

namespace View4.Tests
{
    [Collection("TroDatabaseCompiler")]
    public class FileCompareAddOnTests : IDisposable
    {
        private readonly string m_strDir = Path.Combine(Path.GetTempPath(), "filecompare_" + Guid.NewGuid().ToString("N"));

        public FileCompareAddOnTests()
        {
            Directory.CreateDirectory(m_strDir);
        }

        public void Dispose()
        {
            try { Directory.Delete(m_strDir, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        /// <summary>
        /// A .tro file of the small database with the given parameter ids and values.
        /// </summary>
        private string writeTroFile(string a_strName, params string[] a_idsAndValues)
        {
            CTroParameterData values = new CTroParameterData();
            for (int i = 0; i < a_idsAndValues.Length; i += 2)
            {
                values.add(new CTroParameter { troItem = a_idsAndValues[i], Value = a_idsAndValues[i + 1] });
            }
            string strPath = Path.Combine(m_strDir, a_strName);
            new CTroFile(new CTroProjectData(), new CTroHeaderData("SmallDevice", "100", 330, false, "View4"), values).writeToFile(strPath);
            return strPath;
        }

        [Fact]
        public void compareWithCurrentFile_findsTheChangedParameter_andClearEndsIt()
        {
            CBaseDatabase db = TestDeviceAddOnTests.createDatabase(m_strDir);
            IBaseParameter setpoint = db.currentParameterTable.parameters[1];
            IBaseParameter limit = db.currentParameterTable.parameters[2];
            string strFile = writeTroFile("other.tro", "1", setpoint.Value + "1", "2", limit.Value);
            CTroFileComparer comparer = new CTroFileComparer(db);

            comparer.loadCompareFiles(new[] { strFile }, false);

            Assert.True(comparer.isDifferent(setpoint));
            Assert.False(comparer.isDifferent(limit));
            Assert.True(comparer.includeInExport);
            Assert.Equal("other.tro", comparer.columnExportName);
            comparer.clear();
            Assert.False(comparer.includeInExport);
        }

        [Fact]
        public void compareFilesWithEachOther_ignoresCurrentValues_missingValuesDiffer_commentsMayBeIgnored()
        {
            CBaseDatabase db = TestDeviceAddOnTests.createDatabase(m_strDir);
            IBaseParameter setpoint = db.currentParameterTable.parameters[1];
            IBaseParameter limit = db.currentParameterTable.parameters[2];
            IBaseParameter tag = db.currentParameterTable.parameters[4];
            string strFile1 = writeTroFile("a.tro", "1", "77.0", "2", "5.0", "4", "ONE");
            string strFile2 = writeTroFile("b.tro", "1", "77.0", "4", "TWO");
            CTroFileComparer comparer = new CTroFileComparer(db);

            comparer.loadCompareFiles(new[] { strFile1, strFile2 }, true);

            Assert.False(comparer.isDifferent(setpoint));
            Assert.True(comparer.isDifferent(limit));
            Assert.True(comparer.isDifferent(tag));
            comparer.ignoreComments = true;
            Assert.False(comparer.isDifferent(tag));
        }
    }
}
