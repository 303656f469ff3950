using IXRIRIO.StandardTrovisCommonPositioner;
using Xunit;

namespace View4.Tests
{
	public class StandardTrovisCommonPositionerTests
	{
		[Fact]
		public void uniqueIDSplitsIntoFieldsAndJoinsBack()
		{
			// year 3, company 6, reserved 0, number 12345, month 12
			long nRaw = (3L << 29) + (6L << 26) + (12345L << 8) + 12;

			string strProcessed = CConvert.convertUniqueIDHighToProcessed(CTestTreeItem.list(nRaw), null);

			Assert.Equal("3|6|0|12345|12, (" + nRaw + ")", strProcessed);
			Assert.Equal(nRaw.ToString(), CConvert.convertUniqueIDHighToRaw(CTestTreeItem.list(strProcessed), null));
		}

		[Fact]
		public void emptyUniqueIDStaysEmpty()
		{
			Assert.Equal("", CConvert.convertUniqueIDHighToProcessed(CTestTreeItem.list(""), null));
			Assert.Equal("", CConvert.convertUniqueIDHighToRaw(CTestTreeItem.list(""), null));
		}

		[Fact]
		public void rangeOptionPicksTextOfMatchingValueElseFallback()
		{
			Assert.Equal("4-20 mA", CRange.getRangeOption(CTestTreeItem.list(2, 3, 1, "0-20 mA", 2, "4-20 mA", 3, "0-10 V", "other"), null));
			Assert.Equal("other", CRange.getRangeOption(CTestTreeItem.list(9, 3, 1, "0-20 mA", 2, "4-20 mA", 3, "0-10 V", "other"), null));
		}
	}
}
