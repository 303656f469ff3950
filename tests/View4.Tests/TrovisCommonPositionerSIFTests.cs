using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using IXRIRIO.PureBaseTools;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisCommonPositionerSIF;
using IXRIRIO.TrovisCommonPositionerSIF.DynamicTestReport;
using IXRIRIO.TrovisCommonPositionerSIF.Histogram;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TurboDataSet;
using Xunit;

namespace View4.Tests
{
	public class TrovisCommonPositionerSIFTests
	{
		public TrovisCommonPositionerSIFTests()
		{
			CBaseLanguageResourceManager.provider = new CWindowsBaseResourceManagerProvider();
			CBaseLanguageResourceManager.addLanguagePath(Path.GetDirectoryName(typeof(IXRIRIO.TrovisCommonPositionerSIF.CStaticLanguage).Assembly.Location));
		}

		static progressDelegate noProgress = (p, e, s) => { };

		/// <summary>The last value written to the named parameter before the current read.</summary>
		static int lastWrite(CSifHost a_host, string a_strName) => int.Parse(a_host.writes.Last(w => w.StartsWith(a_strName + "=")).Split('=')[1]);

		/// <summary>
		/// Histograms of 3 intervals in 8 sets (object 5): interval n of the object holds n + 1, sent
		/// as a WORD in Intel byte order.
		/// </summary>
		static CHistogramSIF createHistogramSif(CSifHost a_host)
		{
			a_host.protocolTableParameters["HistogramObjectID"] = "5";
			for (int i = 0; i < 24; i++)
				a_host.parameters[5 << 16 | i] = CSifHost.parameter();
			CHistogramSIF sif = new CHistogramSIF();
			sif.setCommunication(a_host.connection);
			sif.create(CTestTreeItem.list("Travel", "TravelExp", 3, 8,
				"Travel", "%", "low", "mid", "high",
				"Count", "", 0, 100, 0, 100, 1, "%.0f",
				"comment", 0, "Gray", 1, 1, "Travel", "T", "Blue",
				"HistObj", "HistFirst", "HistLast", "HistData"), a_host);
			return sif;
		}

		static CSifHost histogramDevice()
		{
			CSifHost host = null;
			host = new CSifHost(strID =>
			{
				Assert.Equal("HistData", strID);
				Assert.Equal(5, lastWrite(host, "HistObj"));
				return string.Concat(Enumerable.Range(lastWrite(host, "HistFirst"), lastWrite(host, "HistLast") - lastWrite(host, "HistFirst") + 1).Select(n => (n + 1).ToString("X2") + "00"));
			});
			return host;
		}

		[Fact]
		public void floatReportValueIsReadFromItsHexBytes()
		{
			Assert.Equal("-2", new CDataDescriptor(0, CDataDescriptor.ReportDataType.FLOAT32).extractData("000000C0"));
		}

		[Fact]
		public void histogramSifReadsEverySetAndExportsSingleAndMultipleHistograms()
		{
			CSifHost host = histogramDevice();
			CHistogramSIF sif = createHistogramSif(host);

			Assert.Equal(24, sif.getReadItemCount());
			Assert.False(sif.read(new List<ITreeItem>(), host, noProgress).hasError);
			// 8 sets: a lifetime archive of one set and a days archive of seven, each set read in one request
			Assert.Equal(new[] { "HistObj=5", "HistFirst=3", "HistLast=5" }, host.writes.Skip(3).Take(3));
			Assert.Equal(2, sif.archivCount);
			Assert.Equal(new[] { 1.0, 2.0, 3.0 }, sif.barGraphData.values.Select(v => v.y));
			sif.setArchivIndex(1);
			Assert.Equal(7, sif.archivSetCount);
			sif.setArchivSetIndex(6);
			Assert.Equal(new[] { 22.0, 23.0, 24.0 }, sif.barGraphData.values.Select(v => v.y));
			Assert.True(sif.checkModified());

			CTurboDataSet dataSet = new CTurboDataSet();
			sif.exportToDataSet(dataSet);
			CTurboDataTable table = dataSet.getTable("TravelExp");
			Assert.Equal(3, table.rowCount);
			Assert.Equal("24", table.getItem(8, 2));

			IList<IExportSingleHistogramData> histograms = sif.getExportInterface<IMultiHistogramExportData>().histograms;
			Assert.Equal(8, histograms.Count);
			Assert.Equal("Travel: Day 1", histograms[1].histogramName);
			Assert.Equal("high", histograms[1].values[2].Key);
			Assert.Equal(6, histograms[1].values[2].Value.intValue);
			Assert.Equal("Travel", histograms[1].xAxeName);

			// the saved table reads back into the sets
			CSifHost host2 = histogramDevice();
			CHistogramSIF sif2 = createHistogramSif(host2);
			IXRIRIO.TroFileManager.CTroFile file = new IXRIRIO.TroFileManager.CTroFile();
			file.dataSet.addTable(table);
			sif2.readFromFile(file);
			sif2.setArchivIndex(1);
			sif2.setArchivSetIndex(6);
			Assert.Equal(new[] { 22.0, 23.0, 24.0 }, sif2.barGraphData.values.Select(v => v.y));
			Assert.False(sif2.checkModified());
		}

		/// <summary>
		/// Two full stroke test reports of ten WORD values each (value k of report r is 100 r + k,
		/// at 100 (k + 1) + r); report 0 is valid, report 1 write protected; the one diagram (three
		/// WORD samples 10, 20, 30 of parameter 600) belongs to report 1.
		/// </summary>
		static CSifHost reportDevice()
		{
			CSifHost host = null;
			host = new CSifHost(strID =>
			{
				switch (strID)
				{
					case "RepData":
						int nReport = lastWrite(host, "RepIdx");
						return string.Concat(Enumerable.Range(0, 10).Select(k => (100 * nReport + k).ToString("X4")).Select(h => h.Substring(2) + h.Substring(0, 2)));
					case "FlagValid": return "0100";
					case "FlagWP": return "0001";
					case "FlagRef": return "0000";
					case "Related": return "0100";
					case "CourseData": return "0A0014001E00";
					case "CourseRef": return "58020000";
					default: throw new ArgumentException(strID);
				}
			});
			for (int k = 0; k < 10; k++)
				for (int r = 0; r < 2; r++)
					host.parameters[100 * (k + 1) + r] = CSifHost.parameter("Value" + k);
			foreach (int nID in new[] { 2000, 2001, 2100, 2101, 2200, 2201, 3000, 3010, 3020, 3030, 4000, 4100, 20480, 20481, 20482, 24560, 600 })
				host.parameters[nID] = CSifHost.parameter();
			return host;
		}

		static CFSTReportSIF createReportSif(CSifHost host)
		{
			CFSTReportSIF sif = new CFSTReportSIF();
			sif.setCommunication(host.connection);
			sif.create(CTestTreeItem.list("FST", "Full stroke test", "", 2, 2, "RepIdx", "RepData",
				"FlagValid", 2000, "FlagWP", 2100, "FlagRef", 2200, "RepWP", "Related",
				1, 3, "DiagIdx", 4000, 4100, 32767,
				10, 100, "WORD", 200, "WORD", 300, "WORD", 400, "WORD", 500, "WORD", 600, "WORD", 700, "WORD", 800, "WORD", 900, "WORD", 1000, "WORD",
				4, 3000, "WORD", 3010, "WORD", 3020, "WORD", 3030, "WORD",
				1, 20480, "WORD", "CourseData", "CourseRef",
				0, 0, "t", "s", 0, 10, 1, "x", "%", 0, 100,
				1, 0, 600, "WORD", "FF0000FF", 1, 1), host);
			return sif;
		}

		[Fact]
		public void reportSifBuildsTheReportsAndTheirDiagramFromTheTestData()
		{
			CSifHost host = reportDevice();
			CFSTReportSIF sif = createReportSif(host);

			Assert.Equal(7, sif.getReadItemCount());
			Assert.False(sif.read(new List<ITreeItem>(), host, noProgress).hasError);

			Assert.Equal("102", sif.reports[1].getCurrentValueAsObject("paramDeltaP"));
			Assert.Equal("9", sif.reports[0].getCurrentValueAsObject("paramBreakawayMomentum"));
			Assert.Equal(new[] { true, false }, sif.reports.Select(r => r.getIsValid()));
			Assert.Equal(new[] { false, true }, sif.reports.Select(r => r.getIsWriteProtected()));
			Assert.Null(sif.reports[0].diagram);
			CValueCourse course = sif.reports[1].diagram.courses[0];
			Assert.Equal(new[] { 10, 20, 30 }, Enumerable.Range(0, 3).Select(course.getRawData));
			Assert.Equal(600, course.getReferenceParameterID());
			Assert.Equal(new[] { "DiagIdx=0", "DiagIdx=0" }, host.writes.Skip(host.writes.Count - 2));
			// the report view resolves its variables against the active reports
			Assert.Equal("2", sif.ReportViewLinkResolver.getCurrentValueAsObject("&paramDeltaP1", null));

			CTurboDataSet dataSet = new CTurboDataSet();
			sif.exportToDataSet(dataSet);
			CTurboDataTable table = dataSet.getTable("FST");
			Assert.Equal(2, table.rowCount);
			Assert.Equal("102", table.getItem(3, 1));
			Assert.Equal("1", table.getItem(12, 1));
		}

		[Fact]
		public void histogramSifReadsTheShownSetOnlineWhileItsViewIsVisible()
		{
			CSifHost host = histogramDevice();
			CHistogramSIF sif = createHistogramSif(host);
			// the third day: set 3 of the object, intervals 9 to 11
			sif.setArchivIndex(1);
			sif.setArchivSetIndex(2);
			sif.SIFGui = CStub<IIGf_GUI_SIFBase>.create(new Dictionary<string, Func<object[], object>> { { "get_isVisible", a => true } });

			sif.setOperatingMode(true);
			try
			{
				DateTime end = DateTime.Now.AddSeconds(10);
				while (sif.barGraphData.values.ToArray().All(v => v.y == 0) && DateTime.Now < end)
					Thread.Sleep(20);
			}
			finally
			{
				sif.setOperatingMode(false);
			}

			Assert.Equal(new[] { 10.0, 11.0, 12.0 }, sif.barGraphData.values.Select(v => v.y));
			Assert.Contains("HistFirst=9", host.writes);
			Assert.NotEmpty(host.clearedGroups);
		}

		[Fact]
		public void reportSifReadsFlagsAndARequestedReportOnline()
		{
			CSifHost host = reportDevice();
			CFSTReportSIF sif = createReportSif(host);
			sif.SIFGui = CStub<IReportSIF_GUI>.create(new Dictionary<string, Func<object[], object>>
			{
				{ "get_isVisible", a => true },
				{ "get_invokeObject", a => new CDirectExecuteInvokeWrapper() },
			});

			sif.setOperatingMode(true);
			try
			{
				// the cyclic read brings the flags and the diagrams' reports
				DateTime end = DateTime.Now.AddSeconds(10);
				while (sif.reports[1].diagram == null && DateTime.Now < end)
					Thread.Sleep(20);
				Assert.True(sif.reports[0].getIsValid());
				sif.setLastActiveReport(1);
				sif.requestReadReport(1);
				Assert.True(sif.readingReportData);
				end = DateTime.Now.AddSeconds(10);
				while (sif.readingReportData && DateTime.Now < end)
					Thread.Sleep(20);
			}
			finally
			{
				sif.setOperatingMode(false);
			}

			Assert.False(sif.readingReportData);
			Assert.Equal("102", sif.reports[1].getCurrentValueAsObject("paramDeltaP"));
			Assert.Equal(20, sif.reports[1].diagram.courses[0].getRawData(1));
			Assert.Equal(1, sif.currentReportIndex);
		}
	}
}
