using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.Trovis5006_TV4;
using Xunit;

namespace View4.Tests
{
	public class Trovis5006_TV4Tests
	{
		const double G = 9.80665 / 100.0;

		// A standing container of 4 m and 40 m³ (10 m² cross section), mark height 3.6 m, volume
		// limit 90 %, its characteristic a straight line of 16 points; then, as the gas functions
		// read it, the medium's number and a medium in kg: liquid 500, mixed 450, norm gas 2, tank
		// gas 20, line gas 10 kg/m³, S factor 1; the items a 300 container or a 310 medium add
		// follow where they belong.
		static IList<ITreeItem> parameters(int a_nReference, bool a_bHs = false, double a_fMixed = 450, int a_nUnit = 1, double? a_fMediumLimit = null)
		{
			var values = new List<object> { 0, 0, 0, 2000, 0, 90, 0, 0, 0, 40, 3.6, a_nReference, 90, 0 };
			for (int i = 1; i <= 16; i++)
			{
				values.Add(0.25 * i);
				values.Add(2.5 * i);
			}
			if (a_bHs)
			{
				values.Add(0.5);
			}
			values.AddRange(new object[] { 1, "Propane", a_nUnit, 1, 8, 0, 0, 0, 0, 0, 0, 500, a_fMixed, 2, 20, 10 });
			if (a_fMediumLimit.HasValue)
			{
				values.Add(a_fMediumLimit.Value);
			}
			values.Add(0);
			return CTestTreeItem.list(values.ToArray());
		}

		// The medium's items after its number: MCN, SCN, UCW, operating limit, DP0, DP100, mixed density.
		static double[] mediumResults(IList<ITreeItem> a_params, int a_nMedium)
		{
			return new[] { 5, 6, 7, 8, 9, 10, 12 }.Select(i => a_params[a_nMedium + i].doubleValue).ToArray();
		}

		/// <summary>As the gas functions write a medium back: container, then the medium's contents and pressures.</summary>
		static void update(CObject5006 a_object, IList<ITreeItem> a_params)
		{
			int j = 0;
			a_object.container.extractData(a_params, ref j);
			a_object.ExtractMediumData(a_params, ref j);
			j = 0;
			a_object.container.updateData(a_params, ref j);
			a_object.updateMediumData(a_params, ref j);
		}

		[Fact]
		public void mediumContentsAndPressuresAreComputedFromTheContainer()
		{
			var data = parameters(0);

			update(new CObject5006_200(), data);

			// limit 90 * 450 / 500 = 81 %; MCN 40 m³ * 500 kg/m³; DP at 0 and at the full 4 m
			double[] result = mediumResults(data, 46);
			Assert.Equal(new[] { 20000, 18000, 16200, 81, 4 * 10 * G, (4 * 480 + 4 * 10) * G, 450 }, result, new CTolerance());
			// the container's height and the volume at its mark height
			Assert.Equal(4.0, data[0].doubleValue);
			Assert.Equal(36.0, data[13].doubleValue, 9);
		}

		[Fact]
		public void fillingHeightAndVolumeAreInterpolatedOnTheCharacteristic()
		{
			CContainer container = new CContainer();
			int j = 0;
			container.extractData(parameters(0), ref j);

			Assert.Equal(46, j);
			Assert.Equal(11.25, container.GetFilling(1.125), 9);
			Assert.Equal(1.125, container.GetFillingHeight(11.25), 9);
			// below the first point the line runs from the empty container; outside it stays at the ends
			Assert.Equal(1.25, container.GetFilling(0.125), 9);
			Assert.Equal(0.0, container.GetFilling(-1.0));
			Assert.Equal(40.0, container.GetFilling(5.0));
			Assert.Equal(4.0, container.GetFillingHeight(50.0));
		}

		[Fact]
		public void safeContentsReferToTheMarkHeight()
		{
			var data = parameters(1);

			update(new CObject5006_200(), data);

			// limit 100 * 450 / 500 = 90 %; UCW on the 36 m³ up to the mark; DP100 at the mark height
			Assert.Equal(new[] { 20000, 18000, 16200, 90, 4 * 10 * G, (3.6 * 480 + 4 * 10) * G, 450 }, mediumResults(data, 46), new CTolerance());
		}

		[Fact]
		public void operatingLimitIsTruncatedWithItsBiasAndCappedAtTheFullContainer()
		{
			// 90 * 449.9722 / 500 = 80.995: the 0.01 bias makes it 81, and the mixed density follows
			var data = parameters(0, false, 449.9722);
			update(new CObject5006_200(), data);
			Assert.Equal(81, data[46 + 8].intValue);
			Assert.Equal(450.0, data[46 + 12].doubleValue, 9);

			// a mixed density above the liquid's is capped at 100 % when the safe contents are the reference
			data = parameters(1, false, 600);
			update(new CObject5006_200(), data);
			Assert.Equal(100, data[46 + 8].intValue);
			Assert.Equal(500.0, data[46 + 12].doubleValue, 9);
		}

		[Theory]
		[InlineData(0, 100)]        // percent of the reference volume
		[InlineData(1, 20000)]      // kg
		[InlineData(2, 10000)]      // m³ of norm gas: 500 / 2 per m³ of liquid
		[InlineData(3, 40000)]      // liters of liquid
		[InlineData(4, 353146.67)]  // ft³
		[InlineData(5, 44092.452)]  // lb
		[InlineData(7, 20000)]      // kg/min counts as kg
		public void maximumContentsAreGivenInTheMediumsUnit(int a_nUnit, double a_fMCN)
		{
			var data = parameters(0, false, 450, a_nUnit);

			update(new CObject5006_200(), data);

			Assert.Equal(a_fMCN, data[46 + 5].doubleValue, 2);
		}

		[Fact]
		public void datumPlaneOfVersion300AddsToHeightAndPressures()
		{
			var data = parameters(0, true);

			update(new CObject5006_300(), data);

			// H + Hs goes into the height item, Hs stays after the characteristic
			Assert.Equal(4.5, data[0].doubleValue, 9);
			Assert.Equal(0.5, data[46].doubleValue);
			// DP0 and DP100 gain the liquid column of Hs over the line gas: 0.5 m * (500 - 10)
			Assert.Equal(4 * 10 * G + 0.5 * 490 * G, data[47 + 9].doubleValue, 9);
			Assert.Equal((4 * 480 + 4 * 10) * G + 0.5 * 490 * G, data[47 + 10].doubleValue, 9);
		}

		[Fact]
		public void mediumLimitOfVersion310CapsContentsAndReferenceHeight()
		{
			// the medium may be filled to 50 %, below the container's 90 %; safe contents are the reference
			var data = parameters(1, true, 200, 1, 50);
			CObject5006_310 objectData = new CObject5006_310();

			update(objectData, data);

			// SCN on 50 %; operating limit 100 * 90 * 200 / 50 / 500 = 72 % of it; DP100 at the height of 20 m³
			double[] result = mediumResults(data, 47);
			Assert.Equal(new[] { 20000, 10000, 7200, 72, 4 * 10 * G + 0.5 * 490 * G, (2 * 480 + 4 * 10) * G + 0.5 * 490 * G, 200 }, result, new CTolerance());
			Assert.Equal(50.0, data[47 + 16].doubleValue);
			Assert.Equal(2.0, objectData.getReferenceHeight(1), 9);
			Assert.Equal(180.0, objectData.getRate(1), 9);
		}

		[Fact]
		public void mediumLimitAboveTheContainersGivesUsableContentsAtTheStoredOperatingLimit()
		{
			// the medium may be filled to 100 %, above the container's 90 %: SCN on 90 %, operating limit 100 * 90 * 200 / 100 / 500 = 36 % of it
			var data = parameters(1, true, 200, 1, 100);

			update(new CObject5006_310(), data);

			double[] result = mediumResults(data, 47);
			Assert.Equal(new[] { 18000.0, 6480, 36 }, new[] { result[1], result[2], result[3] }, new CTolerance());
		}

		[Fact]
		public void solidsFactorIsShownAsRawFactorOrInSolidsAndBack()
		{
			Assert.Equal("1000", CMain.ConvertSFactorToProcessed(CTestTreeItem.list(0.99, 1), null));
			Assert.Equal("0.99000", CMain.ConvertSFactorToRaw(CTestTreeItem.list(1000, 1), null));
			Assert.Equal("0.99000", CMain.ConvertSFactorToProcessed(CTestTreeItem.list(0.99, 0), null));
			Assert.Equal("0.99000", CMain.ConvertSFactorToRaw(CTestTreeItem.list(0.99, 0), null));
		}

		class CTolerance : IEqualityComparer<double>
		{
			public bool Equals(double a_f1, double a_f2) { return System.Math.Abs(a_f1 - a_f2) < 1e-6 * System.Math.Max(1.0, System.Math.Abs(a_f1)); }
			public int GetHashCode(double a_f) { return 0; }
		}
	}
}
