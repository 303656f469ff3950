using IXRIRIO.StandardTrovis379x_TV4;
using Xunit;

namespace View4.Tests
{
	public class StandardTrovis379x_TV4Tests
	{
		[Fact]
		public void secondModuleTakesDestinationValueOnlyWhenFirstModuleIsSource()
		{
			Assert.Equal("7", CMain.getDefaultRegulationModeSecondModule(CTestTreeItem.list(1, 1, 2, 2, 4, 7), null));
			Assert.Equal("4", CMain.getDefaultRegulationModeSecondModule(CTestTreeItem.list(1, 1, 2, 3, 4), null));
			Assert.Equal("4", CMain.getDefaultRegulationModeSecondModule(CTestTreeItem.list(1, 2, 2, 2, 4), null));
		}
	}
}
