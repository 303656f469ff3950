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
    }
}
