using System.Linq;
using IXRIRIO.TrovisView4SettingsManager;
using Microsoft.Win32;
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

        /// <summary>A module that only the registry installs, with the user's password stored for a level.</summary>
        [Fact]
        public void storedPassword_ofAModuleOutsideTheFamilyConfig_isReturned()
        {
            CWindowsSettingsManagerProvider.setUserLevelPassword("RegistryFamily\\RegistryModule", 1, "service");
            try
            {
                Assert.Equal("service", CWindowsSettingsManagerProvider.getUserLevelPassword("RegistryFamily\\RegistryModule", 1));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules\RegistryFamily");
            }
        }
    }
}
