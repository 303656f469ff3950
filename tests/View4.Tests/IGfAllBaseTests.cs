using System.Collections.Generic;
using System.Globalization;
using IXRIRIO.IGfAllBase;
using Xunit;

namespace View4.Tests
{
	public class IGfAllBaseTests
	{
		[Fact]
		public void scalesAreNiceIntervalsOverTheCurrentWindow()
		{
			CPureAxeCore axe = new CPureAxeCore() { currentMin = 0.3, currentRange = 9.9 };
			Assert.True(axe.calculateCurrentScale(5, true));
			Assert.Equal(new[] { 2.0, 4.0, 6.0, 8.0, 10.0 }, axe.calculatedScales);
			Assert.Equal(2.0.ToString("0", CultureInfo.CurrentCulture), axe.getScaleNumberString(2.0));
			Assert.False(axe.calculateCurrentScale(5, true));

			// 2.5 would need a decimal more than its decade, so 0.5 is taken; 25 is fine.
			int nFractionNr, nCount;
			Assert.Equal(0.5, axe.calculateScale(4, 1.0, out nFractionNr, out nCount), 9);
			Assert.Equal(25.0, axe.calculateScale(4, 100.0, out nFractionNr, out nCount), 9);
			Assert.Equal(2, nFractionNr);
			Assert.Equal(4, nCount);
		}

		[Fact]
		public void screenConversionFollowsTheWindowAndDirection()
		{
			CPureAxeCore axe = new CPureAxeCore() { absoluteMin = -50, absoluteRange = 200, currentMin = 10, currentRange = 40, inverseScreenDirection = true };
			Assert.Equal(200.0, axe.convertValueToScreenValue(10, 200), 9);
			Assert.Equal(50.0, axe.convertValueToScreenValue(40, 200), 9);
			Assert.Equal(40.0, axe.convertScreenValueToValue(50, 200), 9);
			Assert.Equal(110.0, axe.scrollMax, 9);

			List<string> changes = new List<string>();
			axe.axePropertyChanged += (s, e) => changes.Add(e.PropertyName);
			axe.setToDefault();
			Assert.Equal(-50.0, axe.currentMin);
			Assert.Equal(200.0, axe.currentRange);
			Assert.Equal(new[] { "currentMin", "currentMax", "currentRange", "currentMax", "scrollMax" }, changes);
		}

		[Fact]
		public void fixedAxeNamesItsItemsAndStepsWholeItems()
		{
			CPureFixedAxeCore axe = new CPureFixedAxeCore(new[] { "a", "b", "c", "d", "e" }, 1.0);
			Assert.Equal(5.0, axe.absoluteRange);
			Assert.Equal("c", axe.getScaleNumberString(2.0));
			Assert.Equal("", axe.getScaleNumberString(2.5));
			Assert.Equal("", axe.getScaleNumberString(5.0));
			axe.calculateCurrentScale(10, true);
			Assert.Equal(new[] { 0.0, 1.0, 2.0, 3.0, 4.0, 5.0 }, axe.calculatedScales);
		}

		[Fact]
		public void timeAxeStepsInClockUnitsAndWritesTimes()
		{
			CPureTimeAxeCore axe = new CPureTimeAxeCore() { currentMin = 0, currentRange = 3600 };
			axe.calculateCurrentScale(7, true);
			Assert.Equal(new[] { 0.0, 600.0, 1200.0, 1800.0, 2400.0, 3000.0, 3600.0 }, axe.calculatedScales);
			Assert.Equal("10:00", axe.getScaleNumberString(600));
			Assert.Equal("1:00:00", axe.getScaleNumberString(3600));
			Assert.Equal("1d 02:00:05", axe.getTimeString(93605, 1));
			Assert.Equal("-0:01" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "5", axe.getTimeString(-1.5, 0.5));
		}

		[Fact]
		public void metaDataRaisesOnlyRealChanges()
		{
			CGraphMetaData metaData = new CGraphMetaData();
			List<string> changes = new List<string>();
			metaData.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
			metaData.color = "0xFF000000";
			metaData.color = "0xFFFF0000";
			metaData.isVisible = false;
			Assert.Equal(new[] { "color", "isVisible" }, changes);
		}
	}
}
