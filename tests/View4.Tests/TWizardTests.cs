using System;
using System.IO;
using System.Linq;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.CommonAddOn.LinksTable;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TWizard.DataModel;
using Xunit;

namespace View4.Tests
{
    public class TWizardTests
    {
        private static readonly string WIZARD = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "TWizard", "Wizard.xml");

        private static CTWizardDataModel load(CTurboDataSet a_dataset, string a_strFamily)
        {
            CTWizardDataModel dataModel = new CTWizardDataModel();
            dataModel.loadFromDataset(a_dataset, a_strFamily);
            return dataModel;
        }

        private static CTurboDataSet readWizard()
        {
            CTurboDataSet dataset = new CTurboDataSet();
            dataset.readXml(WIZARD);
            return dataset;
        }

        [Fact]
        public void dataModel_loadsWizardDefinition()
        {
            CTWizardDataModel dataModel = load(readWizard(), "Small");

            Assert.Equal("$strTitle", dataModel.mainTable.title.rawValue);
            Assert.Equal("2", dataModel.mainTable.order);
            Assert.Equal("StartUp", dataModel.mainTable.commandName);
            Assert.Equal("&2", dataModel.linksTable.linksDict["Setpoint"].link.rawLink);

            CPageTable startPage = dataModel.mainTable.startPage.link;
            Assert.IsType<CUserPageTable>(startPage);
            Assert.Equal(10, startPage.getLayoutEntryByType(CTWizardLayoutEntryType.PageID).Value.entryValue);
            CChoiceTable choice = (CChoiceTable)startPage.getLayoutEntryByType(CTWizardLayoutEntryType.Choice).Value.entryValue;
            Assert.Same(dataModel.getChoiceFromName("CHOICE_Mode"), choice);
            Assert.Equal(2, choice.currentValue);
            Assert.Equal(2, choice.table.rowCount);

            CLayoutTableEntry nextPage = startPage.getLayoutEntryByType(CTWizardLayoutEntryType.NextPage);
            Assert.Equal("CHOICE_Mode==2", nextPage.condition.condition);
            CPageTable onlinePage = ((CPageTableLink)nextPage.Value.entryValue).link;
            Assert.IsType<COnlinePageTable>(onlinePage);
            Assert.Equal(true, onlinePage.getLayoutEntryByType(CTWizardLayoutEntryType.Online).Value.entryValue);

            // Without a links table of its own a family gets the common one.
            Assert.Equal("&1", load(readWizard(), "Other").linksTable.linksDict["Setpoint"].link.rawLink);
        }

        [Fact]
        public void dataModel_savedDefinitionLoadsAgain()
        {
            CTWizardDataModel dataModel = load(readWizard(), "Small");
            dataModel.getChoiceFromName("CHOICE_Mode").defaultValue = 1;
            CTurboDataSet saved = new CTurboDataSet();
            dataModel.saveToDataset(saved);

            CTWizardDataModel reloaded = load(saved, "Small");
            Assert.Equal(1, reloaded.getChoiceFromName("CHOICE_Mode").currentValue);
            Assert.IsType<COnlinePageTable>(reloaded.getPageFromName("PAGE_Online"));
            Assert.Equal("PAGE_Start", reloaded.mainTable.startPage.link.name);
            Assert.Equal("&2", reloaded.linksTable.linksDict["Setpoint"].link.rawLink);
            Assert.Equal("&1", load(saved, "Other").linksTable.linksDict["Setpoint"].link.rawLink);
        }

        /// <summary>
        /// The shipped TROVIS 379x module enables the wizard: its settings give the wizard's folder
        /// and file in the module's folder (the add-on's own type is WPF; the tests' family settings
        /// put the recorder in its place), and the definition loads for the module's family, its
        /// links naming parameters and tree nodes of the module's database.
        /// </summary>
        [Fact]
        public void moduleSettings_nameAWizardOfTheModule()
        {
            const string MODULE = "TROVIS\\Trovis379x";
            CAddOnDesc wizard = CSettingsManager.getInstalledAddOns(MODULE).Single(a => a.name == "TWizard");
            CTurboDataSet dataset = new CTurboDataSet();
            dataset.readXml(Path.Combine(CSettingsManager.getModuleDirectory(MODULE, false), wizard.otherSettings["WizardDir"], wizard.otherSettings["WizardFile"]));
            CTWizardDataModel dataModel = load(dataset, "TROVIS");
            Assert.IsType<CUserPageTable>(dataModel.mainTable.startPage.link);

            CTurboDataSet database = new CTurboDataSet();
            database.readXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Program", "Databases", "Trovis379xDatabase.xml"));
            Assert.NotEmpty(dataModel.linksTable.linksDict);
            foreach (CLinksTableEntry entry in dataModel.linksTable.linksDict.Values)
            {
                Assert.True(database.getTable(entry.link.isTreeLink ? "_TREE" : "_PARAMETER").findRowIndex("ID", entry.link.linkID.ToString()) >= 0, entry.link.rawLink);
            }
        }

        [Fact]
        public void dataModel_refusesUnknownPageClassAndEntriesOutsideThePageKind()
        {
            CTurboDataSet dataset = readWizard();
            dataset.getTable("PAGE_Online").setItem("ElementValue", 0, "CNoSuchPage");
            Assert.ThrowsAny<Exception>(() => load(dataset, "Small"));

            dataset = readWizard();
            dataset.getTable("PAGE_Online").setItem("ElementType", 2, "Choice");
            Assert.ThrowsAny<Exception>(() => load(dataset, "Small"));
        }
    }
}
