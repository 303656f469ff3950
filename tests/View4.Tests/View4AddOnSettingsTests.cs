using System;
using System.IO;
using System.Linq;
using System.Reflection;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using Xunit;

namespace View4.Tests
{
    public class View4AddOnSettingsTests
    {
        /// <summary>
        /// The add-ons stand in the program's View4Config.xml, each with an assembly and
        /// a type implementing ITV4AddOn, found the way the kernel loads them (Assembly.Load,
        /// GetType); creating one needs WPF.
        /// </summary>
        [Fact]
        public void programAddOns_nameCreatableAddOnTypes()
        {
            CTurboDataSet ds = new CTurboDataSet();
            ds.readXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Program", "View4Config.xml"));

            CAddOnDesc[] addOns = CAddOnDesc.loadAddOnConfigs(ds).ToArray();

            foreach (string strName in new[] { "TrendViewer", "FileCompare", "DatabaseDeveloper", "EmulatorIOCommunication", "TestDevice" })
            {
                CAddOnDesc addOn = addOns.Single(desc => desc.name == strName);
                Type type = Assembly.Load(addOn.assembly).GetType(addOn.type);
                Assert.True(type != null, addOn.name);
                Assert.Contains(typeof(ITV4AddOn).FullName, type.GetInterfaces().Select(i => i.FullName));
            }
        }
    }
}
