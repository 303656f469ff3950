using System;
using System.IO;
using System.Windows.Forms;
using IXRIRIO.BaseTools;
using IXRIRIO.Win32Mapi;
using Xunit;

namespace View4.Tests
{
    public class BaseToolsTests
    {
        [Fact]
        public void mapiMail_CarriesTheReportAsHtml_AndReportsAFailedSend()
        {
            Assert.Equal("Call Stack: a&lt;b&gt; &amp; &quot;c&quot;<br>\r\nnext",
                CMapi.convertToHTMLString("Call Stack: a<b> & \"c\"\r\nnext"));

            // no Simple MAPI here: Send fails and Error() tells why, as the crash dialogs show it
            CMapi mapi = new CMapi();
            mapi.AddRecip("software_feedback@vendor.example");
            mapi.Attach("report.html");
            Assert.False(mapi.Send("Error Report"));
            Assert.StartsWith("MAPI error [2] General MAPI failure", mapi.Error());
        }

        /// <summary>
        /// Runs a test in a domain of its own: WPF assemblies it loads stay out of the test host's
        /// domain, where reading their attributes would need WPF, which Mono lacks. A program given
        /// runs there first and is then the domain's entry assembly.
        /// </summary>
        internal static void runInOwnDomain(CrossAppDomainDelegate a_test, string a_strProgram = null)
        {
            AppDomain domain = AppDomain.CreateDomain("test", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                if (a_strProgram != null)
                {
                    domain.ExecuteAssembly(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, a_strProgram));
                }
                domain.DoCallBack(a_test);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void crashDialog_OpensWithTheReportOfTheException()
        {
            // The report names the program (the entry assembly), which the test host's domain
            // lacks: the dialog opens in a domain where a program (the database compiler, given
            // no arguments) has run.
            runInOwnDomain(showCrashDialog, "TroDatabaseCompiler.exe");
        }

        private static void showCrashDialog()
        {
            Guid crashGuid = Guid.NewGuid();
            try
            {
                // continuing allowed: closing the dialog does not end the process
                using (CUnhandeldExceptionForm form = new CUnhandeldExceptionForm(new InvalidOperationException("test crash 4711"), true, null, crashGuid))
                {
                    form.Show();
                    Application.DoEvents();
                    Assert.True(form.Visible);
                    Assert.Contains("test crash 4711", form.Controls.Find("m_ctrlExceptionTextBox", true)[0].Text);
                    form.Close();
                }
            }
            finally
            {
                File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\Crash_" + crashGuid.ToString("N") + ".txt");
            }
        }
    }
}
