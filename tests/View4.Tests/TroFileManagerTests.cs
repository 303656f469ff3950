using System;
using System.IO;
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;
using Xunit;

namespace View4.Tests
{
    public class TroFileManagerTests : IDisposable
    {
        private readonly string m_strDir = Path.Combine(Path.GetTempPath(), "trofile_" + Guid.NewGuid().ToString("N"));

        public TroFileManagerTests()
        {
            Directory.CreateDirectory(m_strDir);
        }

        public void Dispose()
        {
            Directory.Delete(m_strDir, true);
        }

        [Fact]
        public void savedFile_opensWithHeaderProjectValuesAndModuleTables()
        {
            DateTime created = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Local);
            CTroProjectData project = new CTroProjectData("Plant 4", "Hall B", "Smith", "after service", created, created.AddHours(1)) { consistentDataSet = true };
            CTroParameterData values = new CTroParameterData();
            values.add(new CTroParameter { troItem = "2", Value = "12.5", state = 4 });
            values.add(new CTroParameter { troItem = "1", Value = "", state = 0 });
            CTroFile file = new CTroFile(project, new CTroHeaderData("SmallDevice", "100", 330, false, "View4"), values);
            CTurboDataTable histogram = new CTurboDataTable("Histogram");
            histogram.addColumn("Count");
            histogram.addRow("17");
            file.dataSet.addTable(histogram);
            string strPath = Path.Combine(m_strDir, "device.tro");
            file.writeToFile(strPath);

            CTroFile opened = new CTroFile();
            opened.readFromFile(strPath);

            Assert.Equal("SmallDevice", opened.headerData.database);
            Assert.Equal("100", opened.headerData.version);
            Assert.Equal(330, opened.headerData.fileVersion);
            Assert.Equal("View4", opened.headerData.creator);
            Assert.Equal("Plant 4", opened.projectData.project);
            Assert.Equal("Hall B", opened.projectData.where);
            Assert.Equal("Smith", opened.projectData.who);
            Assert.Equal("after service", opened.projectData.more);
            Assert.Equal(created, opened.projectData.creationTime);
            Assert.Equal(created.AddHours(1), opened.projectData.lastModifiedTime);
            Assert.True(opened.projectData.consistentDataSet);
            Assert.Equal(2, opened.parameterData.count);
            Assert.Equal("2", opened.parameterData.getAt(0).troItem);
            Assert.Equal("12.5", opened.parameterData.getAt(0).Value);
            Assert.Equal(4, opened.parameterData.getAt(0).state);
            Assert.Equal("", opened.parameterData.getAt(1).Value);
            Assert.Equal("17", opened.dataSet.getTable("Histogram").getItem("Count", 0));
            Assert.Equal(1, opened.dataSet.getTableCount());
        }

        [Fact]
        public void fileWithoutHeader_isRefused()
        {
            string strPath = Path.Combine(m_strDir, "other.xml");
            CTurboDataSet ds = new CTurboDataSet("Other");
            ds.addTable(new CTurboDataTable("Something"));
            ds.saveXml(strPath);

            Assert.Throws<FormatException>(() => new CTroFile().readFromFile(strPath));
        }
    }
}
