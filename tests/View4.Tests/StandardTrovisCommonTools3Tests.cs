using System;
using IXRIRIO.StandardTrovisCommonTools3;
using Xunit;

namespace View4.Tests
{
	public class StandardTrovisCommonTools3Tests
	{
		static System.Collections.Generic.IList<IXRIRIO.CoreObjects.ITreeItem> ba2Args(string a_strValue, int a_nIcon)
		{
			// value, icon, format, factor 0.5, one mapping (200 -> "off"), two icons: status 1 -> icon 7, status 0 -> blank (default)
			var data = CTestTreeItem.list(a_strValue, "", "%.1f", 0.5, 1, 200, "off", 2, 1, "7", 0, " ");
			data[1].iconIndex = a_nIcon;
			return data;
		}

		[Fact]
		public void ba2ValueWithStatusIconRoundTrips()
		{
			var processed = CConvert.ConvertBA2ToValueIconToProcessed(ba2Args("3201", -1), null);
			Assert.Equal("25.0", processed.Value);
			Assert.Equal(7, processed.iconIndex);
			Assert.Equal("3201", CConvert.ConvertBA2ToValueIconToRaw(ba2Args("25.0", 7), null));
			// a mapped raw value shows its text; no icon selected takes the blank entry's status
			Assert.Equal("off", CConvert.ConvertBA2ToValueIconToProcessed(ba2Args("C800", 3), null).Value);
			Assert.Equal("3200", CConvert.ConvertBA2ToValueIconToRaw(ba2Args("25.0", -1), null));
		}

		[Fact]
		public void ba2MappedTextIsWrittenAsItsRawValue()
		{
			Assert.Equal("C800", CConvert.ConvertBA2ToValueIconToRaw(ba2Args("off", -1), null));
		}

		[Fact]
		public void ba2RefusesTooFewIconEntries()
		{
			var data = CTestTreeItem.list("3201", "", "%.1f", 0.5, 0, 2, 1, "7");
			Assert.Throws<ArgumentException>(() => CConvert.ConvertBA2ToValueIconToProcessed(data, null));
		}

		[Fact]
		public void scaleMapsBothWaysAndKeepsEmptyRange()
		{
			Assert.Equal("50.0", CConvert.ConvertScaleToProcessed(CTestTreeItem.list(2000, "%.1f", 0, 4000, 0, 100), null));
			Assert.Equal("2000", CConvert.ConvertScaleToRaw(CTestTreeItem.list(50, "%.1f", 0, 4000, 0, 100), null));
			Assert.Equal("17", CConvert.ConvertScaleToProcessed(CTestTreeItem.list(17, "%.1f", 5, 5, 0, 100), null));
		}

		[Fact]
		public void deviceScaleRoundsHalfAwayFromZeroAndPadsDecimals()
		{
			Assert.Equal("-0.05", CConvert.convertScaleDevToProcessed(CTestTreeItem.list(-0.05, 2, 0, 100, 0, 100), null));
			Assert.Equal("-3", CConvert.convertScaleDevToRaw(CTestTreeItem.list(-2.5, 0, 0, 100, 0, 100), null));
			Assert.Equal("11", CConvert.convertLinearFunctionDevToProcessed(CTestTreeItem.list(2, 0, 5, 100, 10), null));
			Assert.Equal("", CConvert.convertLinearFunctionDevToRaw(CTestTreeItem.list(11, 0, 0, 100, 10), null));
		}

		[Fact]
		public void linearFunctionInvertsAndRefusesZeroSlope()
		{
			Assert.Equal("7.00", CConvert.ConvertLinearFunctionToProcessed(CTestTreeItem.list(3, "%.2f", 2, 1), null));
			Assert.Equal("3", CConvert.ConvertLinearFunctionToRaw(CTestTreeItem.list(7, "%.2f", 2, 1), null));
			Assert.Null(CConvert.ConvertLinearFunctionToRaw(CTestTreeItem.list(7, "%.2f", 0, 1), null));
		}

		[Fact]
		public void secondsToTimeUsesDivisor()
		{
			var processed = CConvert.ConvertSecondsToTimeToProcessed(CTestTreeItem.list(36615, 10), null);
			Assert.Equal("01:01:01", processed.Value);
			Assert.Equal("36610", CConvert.ConvertSecondsToTimeToRaw(CTestTreeItem.list("01:01:01", 10), null));
		}
	}
}
