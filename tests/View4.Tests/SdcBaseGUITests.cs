using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using IXRIRIO.BaseInterfaces;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommunicationTools;
using IXRIRIO.CoreSCS;
using IXRIRIO.DemoSCM2;
using IXRIRIO.SbcSCS;
using IXRIRIO.SdcBaseGUI;
using IXRIRIO.SdcCeTECGUI;
using IXRIRIO.SbcSCSClient;
using IXRIRIO.SSP;
using SerialDevice;
using Xunit;

namespace View4.Tests
{
	/// <summary>
	/// Beneath the server and connection dialogs of CSdcBaseGUI: its static constructor gives the
	/// core the Windows module provider; a server hosts client connections of that core, and the
	/// SCS client that CServerDlg sets up on 127.0.0.1 lists the server's devices and connects to
	/// the one chosen in CCOMConnectionDlg.
	/// </summary>
	[Collection("SerialDevices")]
	public class SdcBaseGUITests
	{
		/// <summary>DemoSCM2 as the device module, telling when the core releases it.</summary>
		public class CReleasedDemoSCM2 : CDemoSCM2, IDisposable
		{
			public static bool released;

			void IDisposable.Dispose()
			{
				released = true;
				base.Dispose();
			}
		}

		[Fact]
		public void disposeReleasesTheInProcessConnectionAndItsScm()
		{
			// the GUI's assembly loads CommonWPFControls, whose attributes need WPF
			BaseToolsTests.runInOwnDomain(disposeGUI);
		}

		private static void disposeGUI()
		{
			// as the static constructor of CSdcBaseGUI sets it
			CCoreSCS.provider = new CWindowsCoreSCSProvider();
			// the connection that showServerDialog opens for the in-process server
			CDirectConnectionWrapper connection = new CDirectConnectionWrapper(2);
			connection.connectToServer(null);
			connection.setScmTypeName(typeof(CReleasedDemoSCM2).AssemblyQualifiedName);
			// the GUI's constructor loads its texts through WPF, which Mono lacks: the GUI is taken
			// without it, holding that connection
			CSdcBaseGUI gui = (CSdcBaseGUI)FormatterServices.GetUninitializedObject(typeof(CSdcCeTECGUI));
			typeof(CSdcBaseGUI).GetField("m_remoteClientConnection", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(gui, connection);

			gui.Dispose();
			Assert.True(CReleasedDemoSCM2.released);
		}

		[Fact]
		public void serverListsItsDevicesAndConnectsTheChosenOne()
		{
			CDeviceTestTools.useLanguageFilesOf(typeof(CSSP));
			CDeviceTestTools.useLanguageFilesOf(typeof(CTCPClientConnection));
			// as the static constructor of CSdcBaseGUI sets it
			CCoreSCS.provider = new CWindowsCoreSCSProvider();
			CSSPDevice device = new CSSPDevice();
			CSSPDeviceConnection.device = device;

			string strDatabase = CDeviceTestTools.writeDatabase("0,5,0,1,3,0", "0,9,0,1,1,0");
			CTCPClientConnection client = new CTCPClientConnection();
			using (SbcSCSTests.CTestServer server = new SbcSCSTests.CTestServer(false))
			try
			{
				client.connectToServer(new object[] { "127.0.0.1", server.port, 0 });
				client.setScmTypeName("SSP");

				// the server's SSP module lists the serial ports of its machine
				IList<CConnectionInfo> devices = client.getPossibleConnections();
				Assert.Contains(devices, d => d.connectionString == "COM1");

				// the port chosen leads to the device stand-in; the device file comes with the parameters
				client.connection = "COM1;ReflectionLoad:SerialDevice:CSSPDeviceConnection";
				client.setCommunicationParameters(new SortedList<string, string>() { { "databasefilename", strDatabase } });
				client.connectToDevice();
				Assert.True(client.isDeviceConnected);
				Assert.NotEqual(0, device.frameCount);
				client.disconnectFromDevice();
				Assert.False(client.isDeviceConnected);
				client.disconnectFromServer();
			}
			finally
			{
				File.Delete(strDatabase);
			}
		}
	}
}
