using System;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.InfoWindowAddOn;
using IXRIRIO.TurboDataSet;
using Xunit;

namespace View4.Tests
{
    /// <summary>
    /// A layout data set read by BaseLayoutEngine.DataModel, through the info window's model.
    /// </summary>
    public class InfoWindowLayoutTests
    {
        private static CTurboDataSet layout()
        {
            CTurboDataSet ds = new CTurboDataSet("InfoWindow");
            ds.addTable(CommunicationDatabaseTests.table("_LANGUAGE", new[] { "ID", "eng" }, new[] { "TITLE", "Valve info" }));
            ds.addTable(CommunicationDatabaseTests.table("WINDOW", new[] { "ID", "Type", "Value" },
                new[] { "1", "Text{FontSize=14}", "$TITLE" },
                new[] { "2", "LinkButton", "&T12" },
                new[] { "3", "ifNot (&%OnlineMode%) LinkContainer else Hide", "PANEL" }));
            ds.addTable(CommunicationDatabaseTests.table("PANEL", new[] { "ID", "ElementType", "ElementValue" },
                new[] { "1", "Text", "inside" }));
            return ds;
        }

        [Fact]
        public void layoutTablesAreReadWithTextsPropertiesConditionsAndPanelLinks()
        {
            CBaseLanguageResourceManager.provider = new CWindowsBaseResourceManagerProvider();
            CInfoWindowDataModel model = new CInfoWindowDataModel();
            model.loadFromDataset(layout());

            Assert.Equal(2, model.layoutTables.Count);
            CLayoutTable window = model.getLayoutTableFromName("WINDOW");
            Assert.IsType<CInfoWindowWindowTable>(window);
            Assert.Equal(3, window.layoutEntries.Count);

            CLayoutTableEntry text = window.layoutEntries[0];
            Assert.Equal(CLayoutEntryType.Text, text.layoutEntryType);
            Assert.Equal("Valve info", ((CLString)text.Value.entryValue).displayValue);
            Assert.Equal(CPropertyType.FontSize, text.properties[0].propertyType);
            Assert.Equal("14", text.properties[0].Value);

            Assert.Equal(CInfoWindowLayoutEntryType.LinkButton, window.layoutEntries[1].layoutEntryType);
            Assert.Equal("&T12", ((CLString)window.layoutEntries[1].Value.entryValue).rawValue);

            CLayoutTableEntry container = window.layoutEntries[2];
            Assert.Equal(CInfoWindowLayoutEntryType.LinkContainer, container.layoutEntryType);
            Assert.Same(model.getPanelFromName("PANEL"), container.Value.entryValue);
            Assert.True(container.condition.isIfNot);
            Assert.Equal("&%OnlineMode%", container.condition.condition);
            Assert.Equal(ElseType.Hide, container.condition.elseType);
        }

        [Fact]
        public void aTypeThatTheTableDoesNotAllowIsRejected()
        {
            CBaseLanguageResourceManager.provider = new CWindowsBaseResourceManagerProvider();
            CTurboDataSet ds = layout();
            // Link kinds belong to info windows, not to panels.
            ds.getTable("PANEL").addRow(new[] { "2", "LinkButton", "x" });
            Exception ex = Assert.ThrowsAny<Exception>(() => new CInfoWindowDataModel().loadFromDataset(ds));
            Assert.Contains("PANEL", ex.Message);
        }
    }
}
