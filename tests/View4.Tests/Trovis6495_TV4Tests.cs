using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.Trovis6495_TV4;
using Xunit;

namespace View4.Tests
{
	/// <summary>
	/// The 6495 module's database functions, called with the parameter lists their comments describe.
	/// </summary>
	public class Trovis6495_TV4Tests
	{
		private static bool disabled(ITreeItem a_item)
		{
			return (a_item.treeItemFlags & TTreeItemFlags.TIF_DISABLED) == TTreeItemFlags.TIF_DISABLED;
		}

		private static string[] values(IList<ITreeItem> a_data)
		{
			return a_data.Select(i => i.Value).ToArray();
		}

		[Fact]
		public void rangeInputUnit_followsTheSignalType()
		{
			Assert.Equal("1..2", CRange.RangeInputUnit(CTestTreeItem.list(6), null));   // PT100
			Assert.Equal("", CRange.RangeInputUnit(CTestTreeItem.list(1), null));       // 4..20 mA
			Assert.Equal("0..0", CRange.RangeInputUnit(CTestTreeItem.list(0), null));
		}

		[Fact]
		public void postEditInputType_setsTheCompensationAndDisablesForInterfaceInput()
		{
			IList<ITreeItem> data = CTestTreeItem.list(5, 0, 0);                       // via interface
			CEdit.PostEditInputType(data, null, null);
			Assert.True(disabled(data[2]));

			data[0].intValue = 7;                                                       // PT1000
			CEdit.PostEditInputType(data, null, null);
			Assert.False(disabled(data[2]));
			Assert.Equal("1", data[1].Value);

			data[0].intValue = 0;
			CEdit.PostEditInputType(data, null, null);
			Assert.Equal("0", data[1].Value);
		}

		[Fact]
		public void convertOperatingAO_voltageAndCurrentRanges_convertBothWays()
		{
			// output range 3 and 4 are the voltage ranges: raw 0.2..1.0 is 0..100
			Assert.Equal("0.0", CConvert.ConvertOperatingAOToProcessed(CTestTreeItem.list(0.2, "0.0", 3), null));
			Assert.Equal("100.0", CConvert.ConvertOperatingAOToProcessed(CTestTreeItem.list(1.0, "0.0", 4), null));
			Assert.Equal("1", CConvert.ConvertOperatingAOToRaw(CTestTreeItem.list(100, "0.0", 3), null));
			Assert.Equal("0.2", CConvert.ConvertOperatingAOToRaw(CTestTreeItem.list(0, "0.0", 4), null));

			// current ranges: raw times 100
			Assert.Equal("20.0", CConvert.ConvertOperatingAOToProcessed(CTestTreeItem.list(0.2, "0.0", 1), null));
			Assert.Equal("0.2", CConvert.ConvertOperatingAOToRaw(CTestTreeItem.list(20, "0.0", 1), null));
		}

		/// <summary>The control loops and the ratio control of an operating control, as the ranges offer them.</summary>
		[Fact]
		public void operatingControl_loopsAndRatio()
		{
			// list: operating control, general display already chosen
			Assert.Equal("0", CRange.RangeGeneralDisplay(CTestTreeItem.list(0, 0), null));
			Assert.Equal("0;2", CRange.RangeGeneralDisplay(CTestTreeItem.list(1, 1), null));
			Assert.Equal("0;1;3;4", CRange.RangeGeneralDisplay(CTestTreeItem.list(3, 2), null));
			Assert.Equal("0;1", CRange.RangeGeneralDisplay(CTestTreeItem.list(5, 2), null));
			Assert.Equal("0..3", CRange.RangeGeneralDisplay(CTestTreeItem.list(6, 4), null));

			Assert.Equal("0..4", CRange.RangeControllerDisplayLine1(CTestTreeItem.list(5), null));
			Assert.Equal("0..3", CRange.RangeControllerDisplayLine1(CTestTreeItem.list(2), null));
		}

		/// <summary>Which controllers an output serves follows its assignment: 1 controller 1, 22 controller 2, 37 both, 0 none.</summary>
		[Fact]
		public void outputAssignment_controllersServed()
		{
			// list: controller mask, then the five outputs' assignments
			Assert.Equal("0;1;3;5;6", CRange.RangeInputManual(CTestTreeItem.list(1, 1, 22, 37, 0, 5), null));
			Assert.Equal("0;2;3;6", CRange.RangeInputManual(CTestTreeItem.list(2, 1, 22, 37, 0, 5), null));
			Assert.Equal("0;1;2;3;4;5;6", CRange.RangeInputManual(CTestTreeItem.list(0, 1, 22, 37, 0, 5), null));

			// an output that serves only controller 2 drops controller 1's references to it (even
			// rows and row 10, where 8 names output 3)
			IList<ITreeItem> data = CTestTreeItem.list(22, 3, 3, 3, 1, 3, 3, 0, 2, 3, 8, 8);
			CEdit.PostEditOutputAssignmentDependancy(data, null, null);
			Assert.Equal(new[] { "22", "3", "0", "3", "1", "3", "0", "0", "2", "3", "0", "8" }, values(data));
		}

		/// <summary>Monitoring rows: interface input or setpoint, and the control limit rows locked with two loops.</summary>
		[Fact]
		public void postEditMonitoring_disablesByTypeLoopsAndOrigin()
		{
			// 0 input, 1 operating control, 2 signal type or setpoint origin, 3 monitoring type,
			// 4 monitoring, 5 monitoring via interface, 6 control point, 7..12 control limit rows
			IList<ITreeItem> data = CTestTreeItem.list(2, 3, 5, 1, 0, 0, 2, 0, 0, 0, 0, 0, 0);
			CEdit.PostEditInputMonitoring(data, null, null);
			Assert.Equal(new[] { 5, 7, 9 }, Enumerable.Range(0, 13).Where(i => disabled(data[i])));

			data[1].intValue = 1;                                                       // one loop
			CEdit.PostEditInputMonitoring(data, null, null);
			Assert.Equal(new[] { 5 }, Enumerable.Range(0, 13).Where(i => disabled(data[i])));

			data[2].intValue = 2;                                                       // setpoint via interface
			data[3].intValue = 2;                                                       // default monitoring
			CEdit.PostEditSetPointMonitoring(data, null, null);
			Assert.Equal(new[] { 4, 5 }, Enumerable.Range(0, 13).Where(i => disabled(data[i])));

			data[3].intValue = 3;
			Assert.Throws<ArgumentOutOfRangeException>(() => CEdit.PostEditInputMonitoring(data, null, null));
		}

		/// <summary>The digital outputs' functions and signals reset or set their dependent assignments.</summary>
		[Fact]
		public void digitalOutputs_functionsSetTheirAssignments()
		{
			IList<ITreeItem> data = CTestTreeItem.list(2, 2);                           // three-point step, DO5 on DO2
			CEdit.PostEditDO5Function(data, null, null);
			Assert.Equal("0", data[1].Value);

			data = CTestTreeItem.list(2, 1);                                            // DO6 on DO1
			CEdit.PostEditDO6Function(data, null, null);
			Assert.Equal("0", data[1].Value);

			data = CTestTreeItem.list(7, 0);                                            // increase permitted
			CEdit.PostEditDO5Function(data, null, null);
			Assert.Equal("8", data[1].Value);

			data = CTestTreeItem.list(8, 0);                                            // decrease permitted
			CEdit.PostEditDO6Function(data, null, null);
			Assert.Equal("9", data[1].Value);

			data = CTestTreeItem.list(1, 5);                                            // limit violation
			CEdit.PostEditDOSignal(data, null, null);
			Assert.Equal("0", data[1].Value);

			data = CTestTreeItem.list(0, 1, 1);                                         // switching output in use
			CEdit.PostEditDigitalausgangOderSchaltausgang(data, null, null);
			Assert.Equal("2", data[2].Value);
		}
	}
}
