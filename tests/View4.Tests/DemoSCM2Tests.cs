using System.Collections.Generic;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.DemoSCM2;
using IXRIRIO.GenericSCM2;
using Xunit;

namespace View4.Tests
{
	public class DemoSCM2Tests
	{
		// Runs one async action and waits for its last progress report (one before the list, one per item).
		static List<string> run(bool a_bWrite, ISCM a_scm, IList<CReadWriteParameter> a_list, bool a_bCancel = false)
		{
			List<string> actions = new List<string>();
			CountdownEvent done = new CountdownEvent(a_bCancel ? 1 : a_list.Count + 1);
			ProgressDelegate progress = (sender, args) => { lock (actions) actions.Add(args.actionName); args.cancel = a_bCancel; done.Signal(); };
			if (a_bWrite)
				a_scm.writeParametersToDeviceAsync("W", a_list, progress);
			else
				a_scm.readParametersFromDeviceAsync("R", a_list, progress);
			Assert.True(done.Wait(5000));
			return actions;
		}

		[Fact]
		public void connectWriteReadReportsProgress()
		{
			CDemoSCM2 scm = new CDemoSCM2();
			try
			{
				ISCM iscm = scm;
				iscm.connectToDevice();
				Assert.True(iscm.isDeviceConnected());
				List<CReadWriteParameter> write = new List<CReadWriteParameter>
				{
					new CReadWriteParameter { id = "101", data = "7" },
					new CReadWriteParameter { id = "200", data = "0A0B" },
				};
				Assert.Equal(new[] { "W", "W", "W" }, run(true, iscm, write));

				List<CReadWriteParameter> read = new List<CReadWriteParameter>
				{
					new CReadWriteParameter { id = "101" },
					new CReadWriteParameter { id = "200" },
				};
				Assert.Equal(new[] { "R", "R", "R" }, run(false, iscm, read));
				Assert.Equal("7", read[0].data);
				Assert.Equal("0A0B", read[1].data);
				Assert.False(read[0].error.hasError);
			}
			finally
			{
				scm.Dispose();
			}
		}

		[Fact]
		public void unknownItemInAsyncWriteIsMarkedAndTheNextIsWritten()
		{
			CDemoSCM2 scm = new CDemoSCM2();
			try
			{
				List<CReadWriteParameter> write = new List<CReadWriteParameter>
				{
					new CReadWriteParameter { id = "999", data = "1" },
					new CReadWriteParameter { id = "101", data = "8" },
				};
				run(true, scm, write);
				Assert.True(write[0].error.hasError);
				List<CReadWriteParameter> read = new List<CReadWriteParameter> { new CReadWriteParameter { id = "101" } };
				run(false, scm, read);
				Assert.Equal("8", read[0].data);
			}
			finally
			{
				scm.Dispose();
			}
		}

		[Fact]
		public void cancelInFirstProgressLeavesListUnread()
		{
			CDemoSCM2 scm = new CDemoSCM2();
			try
			{
				List<CReadWriteParameter> read = new List<CReadWriteParameter> { new CReadWriteParameter { id = "101", data = "old" } };
				run(false, scm, read, true);
				Thread.Sleep(100);
				Assert.Equal("old", read[0].data);
			}
			finally
			{
				scm.Dispose();
			}
		}
	}
}
