using System;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.Trovis5007_TV4;
using Xunit;

namespace View4.Tests
{
	public class Trovis5007_TV4Tests
	{
		// Online mode, then a standing cylinder with flat ends: diameter 2 m, height 5 m,
		// permissible height 2.5 m, and a characteristic of two grid points.
		static System.Collections.Generic.IList<IXRIRIO.CoreObjects.ITreeItem> parameters(EOnlineMode a_mode)
		{
			return CTestTreeItem.list((int)a_mode,
				(int)EKnownParameters.DIAMETER_HEIGHT, (int)EContainerType.VERTICAL_CYLINDER, (int)EContainerBottomShape.FLAT,
				0, 0, 2000, 5000, 0, 0, 2.5, 0, 0, 0,
				2, 0, 0, 0, 0);
		}

		[Fact]
		public void permissibleHeightGivesVolumeAndFillingLimitOffline()
		{
			var data = parameters(EOnlineMode.offline);

			Assert.True(CMain.updateContainerDataByPermissibleHeight(data, null, null));

			Assert.Equal(5 * Math.PI, data[8].doubleValue, 6);
			Assert.Equal(2.5 * Math.PI, data[11].doubleValue, 6);
			Assert.Equal(5000, data[12].doubleValue, 6);
		}

		[Fact]
		public void containerDataStayUnchangedOnline()
		{
			var data = parameters(EOnlineMode.online);

			Assert.False(CMain.updateContainerData(data, null, null));
			Assert.False(CMain.updateContainerDataByPermissibleHeight(data, null, null));

			Assert.Equal(0, data[8].doubleValue);
			Assert.Equal(0, data[11].doubleValue);
		}

		[Fact]
		public void containerDataAndCharacteristicAreComputedOffline()
		{
			var data = parameters(EOnlineMode.offline);

			Assert.True(CMain.updateContainerDataByHeight(data, null, null));

			Assert.Equal(5 * Math.PI, data[8].doubleValue, 6);
			Assert.Equal(500000, data[17].doubleValue, 3);
			Assert.Equal(5 * Math.PI * 1e5, data[18].doubleValue, 3);
		}
	}
}
