using System.Linq;
using IXRIRIO.TrovisView4SettingsManager;
using Xunit;

namespace View4.Tests
{
    // The settings files lie in the test's output folder, which stands for the program's folder.
    public class TrovisView4SettingsManagerTests
    {
        private const string MODULE = "Test\\SmallModule";

        [Fact]
        public void installedModule_andItsAddOns_comeFromTheSettingsFiles()
        {
            Assert.Contains(MODULE, CSettingsManager.installedModulesKeys);
            Assert.Equal("SmallDatabase", CSettingsManager.getModuleDatabaseName(MODULE));
            Assert.EndsWith("SmallModule", CSettingsManager.getModuleDirectory(MODULE, false));

            CAddOnDesc[] addOns = CSettingsManager.getInstalledAddOns(MODULE).OrderBy(a => a.name).ToArray();

            // The family disables TrendViewer; the module adds Scripting and overrides settings of Search.
            Assert.Equal(new[] { "Scripting", "Search" }, addOns.Select(a => a.name));
            Assert.Equal("ScriptingAddOn", addOns[0].assembly);
            CAddOnDesc search = addOns[1];
            Assert.Equal("SearchAddOn", search.assembly);
            Assert.Equal("IXRIRIO.View4.SearchAddOn.CSearchAddOn", search.type);
            Assert.Equal("100", search.versionFilter);
            Assert.Equal("Right", search.otherSettings["Dock"]);
        }
    }
}
