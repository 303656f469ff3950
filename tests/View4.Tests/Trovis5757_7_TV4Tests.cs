using System;
using System.Linq;
using System.Windows.Forms;
using IXRIRIO.Trovis5757_7_TV4;
using Xunit;

namespace View4.Tests
{
	public class Trovis5757_7_TV4Tests
	{
		[Fact]
		public void editFunctionsShowAMessageAndChangeNothing()
		{
			// WinForms needs a display (CI runs the tests under Xvfb).
			if (Environment.OSVersion.Platform == PlatformID.Unix && Environment.GetEnvironmentVariable("DISPLAY") == null)
				return;

			int nShown = 0;
			using (Timer timer = new Timer { Interval = 50 })
			{
				// closes the modal message box once it is up
				timer.Tick += (s, e) =>
				{
					foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
					{
						nShown++;
						form.Close();
					}
				};
				timer.Start();

				Assert.False(CEdit.EditBinaryOutput(CTestTreeItem.list(1), null));
				Assert.False(CEdit.EditTravelTime(null, null));
			}

			Assert.Equal(2, nShown);
		}
	}
}
