using System.IO;
using System.Windows.Forms;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.ResourceManager;
using Xunit;

namespace View4.Tests
{
    public class ResourceManagerTests
    {
        [Fact]
        public void formIsTranslatedByControlNames()
        {
            CBaseLanguageResourceManager.provider = new CWindowsBaseResourceManagerProvider();
            string strFile = BaseResourceManagerTests.writeLanguageFile(
                new string[] { "lblName", "Name", "Bezeichnung" },
                new string[] { "mnuFile", "File", "Datei" });
            try
            {
                CLanguageResourceManager rm = new CLanguageResourceManager(strFile);
                rm.setLanguage("deu");
                using (Form form = new Form())
                {
                    Label label = new Label() { Name = "lblName", Text = "x" };
                    Label unknown = new Label() { Name = "lblOther", Text = "kept" };
                    MenuStrip menu = new MenuStrip();
                    menu.Items.Add(new ToolStripMenuItem("File") { Name = "mnuFile" });
                    form.Controls.Add(label);
                    form.Controls.Add(unknown);
                    form.Controls.Add(menu);
                    rm.initForm(form);
                    Assert.Equal("Bezeichnung", label.Text);
                    Assert.Equal("kept", unknown.Text);
                    Assert.Equal("Datei", menu.Items[0].Text);
                }
            }
            finally
            {
                File.Delete(strFile);
            }
        }
    }
}
