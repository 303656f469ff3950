using System;
using System.IO;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.StandardTrovis5007_TV4;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.StandardTrovis5007_TV4.UserDatabase;
using IXRIRIO.TurboDataSet;
using Xunit;

namespace View4.Tests
{
	public class StandardTrovis5007_TV4Tests
	{
		// Online mode, then a standing cylinder with flat ends: diameter 2 m, height 5 m,
		// permissible filling limit 90 %, and a characteristic of three grid points.
		static System.Collections.Generic.IList<ITreeItem> cylinderParameters()
		{
			return CTestTreeItem.list(0,
				(int)EKnownParameters.DIAMETER_HEIGHT, (int)EContainerType.VERTICAL_CYLINDER, (int)EContainerBottomShape.FLAT,
				0, 0, 2000, 5000, 0, 0, 0, 0, 9000, 0,
				3, 0, 0, 0, 0, 0, 0);
		}

		[Fact]
		public void containerDataAndFillLevelTableAreComputedFromTheDimensions()
		{
			var parameters = cylinderParameters();

			Assert.True(CMediaFactory.updateContainerData(parameters, null));

			Assert.Equal(5 * Math.PI, parameters[8].doubleValue, 6);
			Assert.Equal(5.0, parameters[9].doubleValue, 6);
			Assert.Equal(4.5, parameters[10].doubleValue, 6);
			Assert.Equal(4.5 * Math.PI, parameters[11].doubleValue, 6);
			Assert.Equal(9000, parameters[12].doubleValue, 6);
			// level / volume pairs at 0, 2.5 and 5 m, in units of 1e-5
			Assert.Equal(250000, parameters[17].doubleValue, 3);
			Assert.Equal(2.5 * Math.PI * 1e5, parameters[18].doubleValue, 3);
			Assert.Equal(500000, parameters[19].doubleValue, 3);
			Assert.Equal(5 * Math.PI * 1e5, parameters[20].doubleValue, 3);
		}

		[Fact]
		public void permissibleHeightGivesPermissibleVolumeAndFillingLimit()
		{
			var parameters = cylinderParameters();
			parameters[10].doubleValue = 2.5;

			CMediaFactory.updateContainerDataByPermissibleValue(parameters, null, EPermissibleParameter.HEIGHT_CHANGED, 1);

			Assert.Equal(2.5 * Math.PI, parameters[11].doubleValue, 6);
			Assert.Equal(5000, parameters[12].doubleValue, 6);
		}

		[Fact]
		public void levelForVolumeIsFoundInHorizontalContainerByBisection()
		{
			CContainer container = new CContainer(EContainerType.HORIZONTAL_CYLINDER, EKnownParameters.DIAMETER_HEIGHT, 0, 0, 2, 2, 5, 0, EContainerBottomShape.FLAT);
			container.init();

			// half the volume of a lying cylinder stands at half its diameter
			Assert.Equal(1.0, container.getLevelForVolume(container.volume / 2), 5);
		}

		[Fact]
		public void valueInPercentIsThatShareOfTheRelativeVolume()
		{
			Assert.Equal(10.0, new IXRIRIO.StandardTrovis5007_TV4.Media.CMedium().convertFromUnitToCubicMeters(50, IXRIRIO.StandardTrovis5007_TV4.Media.EMediumUnit.PERCENT, 20), 6);
		}

		[Fact]
		public void tankDensityFollowsTheTankDensityFactorAlone()
		{
			// manual calculation for argon at 2000 mbar above atmosphere, gas column correction off
			Func<int, int, int> tankDensity = (a_liquidFactor, a_tankFactor) =>
			{
				var calculation = new IXRIRIO.StandardTrovis5007_TV4.Media.DensityCalculation.CDensityCalculation(false, 0, a_liquidFactor, 0, a_tankFactor, 0, 1000, true, IXRIRIO.StandardTrovis5007_TV4.Media.EDensityMedium.AR, 3013, 0, 20, IXRIRIO.StandardTrovis5007_TV4.Media.EGasColumnCorrection.Off, IXRIRIO.StandardTrovis5007_TV4.Media.EGasColumnCorrection.Off, 20, 100);
				calculation.CalculateDensities();
				return calculation.TankDensity;
			};

			Assert.NotEqual(0, tankDensity(500, 500));
			Assert.Equal(tankDensity(500, 500), tankDensity(1000, 500));
		}

		// The cylinder, a vehicle (40 t allowed, 30 t own weight, 10 t payload, nominal capacity
		// MAX), and a medium of shrink factor 1 with the given fluid density (kg/m³).
		static System.Collections.Generic.IList<ITreeItem> mediumParameters(int a_fluidDensity)
		{
			return CTestTreeItem.list(0,
				(int)EKnownParameters.DIAMETER_HEIGHT, (int)EContainerType.VERTICAL_CYLINDER, (int)EContainerBottomShape.FLAT,
				0, 0, 2000, 5000, 0, 0, 0, 0, 9000, 0,
				1, 40000, 30000, 10000, 0,
				"N2", 0, 100000, a_fluidDensity * 10000, 12500, 100000, 100000, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0);
		}

		[Fact]
		public void payloadOfVehicleLimitsTheFillingUpToThePermissibleLimit()
		{
			var light = mediumParameters(1000);
			var heavy = mediumParameters(500);

			CMediaFactory.updateMediumData(light, null, IXRIRIO.StandardTrovis5007_TV4.Media.EMediumFlags.NONE);
			CMediaFactory.updateMediumData(heavy, null, IXRIRIO.StandardTrovis5007_TV4.Media.EMediumFlags.NONE);

			// 100 * 10000 kg / (1000 kg/m³ * 5π m³) = 63.7 %; with 500 kg/m³ it is above the 90 % limit
			Assert.Equal(64, light[27].intValue);
			Assert.Equal(90, heavy[27].intValue);
		}

		static CUserDatabaseMediumInfo medium()
		{
			return new CUserDatabaseMediumInfo { manufacturer = "M", gas = "N2", mediaId = "7", containerDensity = 1.5, fluidDensity = 808.6, measuringLineDensity = 2, mixedDensity = 3, operatingPressure = 16, standardGasDensity = 1.25, shrinkFactor = 0.5 };
		}

		static CUserDatabaseTankInfo tank()
		{
			return new CUserDatabaseTankInfo { label = "T1", mediaId = "7", diameter = 2000, length = 5000, angle = 90, bottomShape = EContainerBottomShape.DISHED_END, bottomRadius = 1, bottomCornerRadius = 0.5, fillingLimit = 95, ownWeight = 15000, permissibleTotalWeight = 40000, isTransportVehicle = true, totalVolume = 15.7, volumeAt20MA = EVolumeAt20MA.MCN_TOTAL_VOLUME };
		}

		[Fact]
		public void userDatabaseOfMediaAndTanksIsWrittenAndReadAsDataSet()
		{
			string fileName = Path.Combine(Path.GetTempPath(), "View4Tests_UserDatabase5007.xml");
			try
			{
				CUserDatabaseFile file = new CUserDatabaseFile();
				file.addMediumInfo(medium());
				file.addMediumInfo(medium());
				file.addTankInfo(tank());
				file.Save(fileName, CUserDatabaseFile.MEDIA7_TURBO_DATASET_NAME);

				CUserDatabaseFile loaded = CUserDatabaseFile.LoadFromXml(fileName);

				Assert.Equal(medium(), loaded.mediaInfo.Single());
				Assert.Equal(tank(), loaded.tanksInfo.Single());
			}
			finally
			{
				File.Delete(fileName);
			}
		}

		[Fact]
		public void olderUserDatabaseWithoutMainTableIsReadWithDefaults()
		{
			string fileName = Path.Combine(Path.GetTempPath(), "View4Tests_UserDatabase5006.xml");
			try
			{
				CTurboDataSet dataSet = new CTurboDataSet("_Media_5006_Data");
				CTurboDataTable gas = new CTurboDataTable("Gas");
				foreach (string column in new[] { "Hersteller", "Gas", "Druck", "DichteGN", "DichteFL", "DichteGB", "DichteGL", "Mischdichte" })
					gas.addColumn(column);
				gas.addRow(new[] { "M", "N2", "16", "1,25", "808.6", "1.5", "2", "3" });
				dataSet.addTable(gas);
				CTurboDataTable tankTable = new CTurboDataTable("Tank");
				foreach (string column in new[] { "Kennzeichen", "Durchmesser", "Laenge", "Winkel", "Bodenform", "Radius_R", "Radius_rho", "Zul_Fuellgrad(%)" })
					tankTable.addColumn(column);
				tankTable.addRow(new[] { "T1", "2000", "5000", "90", "1", "1", "0.5", "95" });
				dataSet.addTable(tankTable);
				dataSet.saveXml(fileName);

				CUserDatabaseFile loaded = CUserDatabaseFile.LoadFromXml(fileName);

				Assert.Equal(1.25, loaded.mediaInfo.Single().standardGasDensity);
				CUserDatabaseTankInfo tankInfo = loaded.tanksInfo.Single();
				Assert.Equal(EContainerBottomShape.DISHED_END, tankInfo.bottomShape);
				Assert.Equal(40000, tankInfo.permissibleTotalWeight);
				Assert.False(tankInfo.isTransportVehicle);
			}
			finally
			{
				File.Delete(fileName);
			}
		}
	}
}
