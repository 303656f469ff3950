using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using IXRIRIO.BaseInterfaces;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommunicationTools;
using IXRIRIO.CommunicationUtils.Exceptions;
using IXRIRIO.CoreSCS;
using IXRIRIO.RenrozoScm2;
using IXRIRIO.SbcSCS;
using IXRIRIO.SbcSCSClient;
using IXRIRIO.SSP;
using SerialDevice;
using Xunit;

namespace View4.Tests
{
	/// <summary>
	/// The SCS link: the TCP client (SbcSCSClient) talks to a server connection (SbcSCS) that
	/// executes its commands on a client connection of the core (CoreSCS), over 127.0.0.1.
	/// </summary>
	[Collection("SerialDevices")]
	public class SbcSCSTests
	{
		public SbcSCSTests()
		{
			CBaseLanguageResourceManager.provider = new CWindowsBaseResourceManagerProvider();
			CBaseLanguageResourceManager.addLanguagePath(Path.GetDirectoryName(typeof(CTCPClientConnection).Assembly.Location));
		}

		/// <summary>
		/// The server host: the first connection accepted within 10 s gets its thread on a client
		/// connection of the core.
		/// </summary>
		internal sealed class CTestServer : IDisposable
		{
			private readonly CGenericServer m_server = new CGenericServer();
			private readonly Thread m_accept;

			internal int port { get; } = SbcFramingTests.freePort();

			internal CTCPConnectionThread served { get; private set; }

			internal CTestServer(bool a_bReadOnly)
			{
				m_server.startServer(port, true, "SCS test server");
				CCoreSCS core = new CCoreSCS();
				m_accept = new Thread(() =>
				{
					DateTime end = DateTime.Now.AddSeconds(10);
					while (served == null && DateTime.Now < end)
					{
						IfSbc sbc = m_server.getServerConnection(false);
						if (sbc == null)
						{
							Thread.Sleep(20);
							continue;
						}
						served = new CTCPConnectionThread(sbc, core.createNewClientConnection(), a_bReadOnly);
						served.startThread();
					}
				});
				m_accept.Start();
			}

			public void Dispose()
			{
				m_accept.Join();
				if (served != null)
				{
					served.stopThread();
					served.waitForTerminate();
				}
				m_server.stopServer();
			}
		}

		[Fact]
		public void clientGetsServerPropertiesAndServerErrors()
		{
			CTCPClientConnection client = new CTCPClientConnection();
			using (CTestServer server = new CTestServer(true))
			{
				client.connectToServer(new object[] { "127.0.0.1", server.port, 0 });
				Assert.True(client.isServerConnected);

				TServerProperties properties = client.getServerProperties();
				Assert.Equal("CoreSCS", properties.strServer);
				Assert.Equal(21474835, properties.nMaxItems);
				Assert.True(properties.bReadOnly);
				Assert.Equal(Environment.UserName, server.served.connectionInfo.clientUserName);

				// what the server refuses comes back as the server's exception: this connection is read-only
				Assert.Throws<InvalidOperationException>(() => client.writeGroupAsync("write", new[] { new CReadWriteParameter { id = "SETPOINT", data = "1" } }));
				Assert.True(client.isServerConnected);

				client.disconnectFromServer();
				Assert.False(client.isServerConnected);
			}
		}

		/// <summary>
		/// A remote client writes, reads and reads cyclically through the server's SSP module, as
		/// the kernel does in online mode.
		/// </summary>
		[Fact]
		public void clientWritesReadsAndReadsCyclicallyThroughTheServer()
		{
			CDeviceTestTools.useLanguageFilesOf(typeof(CSSP));
			CCoreSCS.provider = new CWindowsCoreSCSProvider();
			byte[] setpointAddress = { 0x00, 0x05, 0x00, 0x01, 0x03, 0x00 };
			CSSPDevice device = new CSSPDevice();
			device.setValue(setpointAddress, new byte[] { 0x01, 0x2C });
			CSSPDeviceConnection.device = device;
			string strDatabase = CDeviceTestTools.writeDatabase("0,5,0,1,3,0", "0,9,0,1,1,0");
			CTCPClientConnection client = new CTCPClientConnection();
			try
			{
				using (CTestServer server = new CTestServer(false))
				{
					client.connectToServer(new object[] { "127.0.0.1", server.port, 0 });
					client.setScmTypeName("SSP");
					client.connection = "COM1;ReflectionLoad:SerialDevice:CSSPDeviceConnection";
					client.setCommunicationParameters(new SortedList<string, string>() { { "databasefilename", strDatabase } });
					client.connectToDevice();

					CReadWriteParameter write = new CReadWriteParameter { id = "SETPOINT", data = "1234" };
					client.writeGroupAsync("write", new[] { write });
					CDeviceTestTools.waitFor(write);
					Assert.False(write.error.hasError, write.error.errorText);
					Assert.Equal(new byte[] { 0x04, 0xD2 }, device.getValue(setpointAddress));

					CReadWriteParameter read = new CReadWriteParameter { id = "SETPOINT" };
					client.readGroupAsync("read", new[] { read });
					CDeviceTestTools.waitFor(read);
					Assert.Equal("1234", read.data);

					CReadWriteParameter cyclic = new CReadWriteParameter { id = "SETPOINT" };
					client.readGroupCyclicRegister("cyclic", new[] { cyclic });
					CDeviceTestTools.waitFor(cyclic);
					device.setValue(setpointAddress, new byte[] { 0x02, 0x9A });
					DateTime end = DateTime.Now.AddSeconds(20);
					while (cyclic.data != "666" && DateTime.Now < end)
						Thread.Sleep(10);
					Assert.Equal("666", cyclic.data);

					client.clearAllGroups();
					client.disconnectFromDevice();
					client.disconnectFromServer();
				}
			}
			finally
			{
				File.Delete(strDatabase);
			}
		}

		/// <summary>
		/// A read that the server's device module refuses (Renrozo's has no read thread before it is
		/// connected) leaves the group in the core; the client's clear after the failure removes it
		/// there, so the same read fails again for the same reason, not for a group already there.
		/// </summary>
		[Fact]
		public void groupWhoseReadFailed_isClearedInTheCoreAndReadAgain()
		{
			CCoreSCS.provider = new CWindowsCoreSCSProvider();
			CTCPClientConnection client = new CTCPClientConnection();
			using (CTestServer server = new CTestServer(false))
			{
				client.connectToServer(new object[] { "127.0.0.1", server.port, 0 });
				client.setScmTypeName(typeof(CRenrozoScm2).AssemblyQualifiedName);

				Assert.Throws<NullReferenceException>(() => client.readGroupAsync("read", new[] { new CReadWriteParameter { id = "VALUE" } }));
				Assert.Throws<NullReferenceException>(() => client.readGroupAsync("read", new[] { new CReadWriteParameter { id = "VALUE" } }));
				client.disconnectFromServer();
			}
		}

		[Fact]
		public void refusedConnectionIsReported()
		{
			CTCPClientConnection client = new CTCPClientConnection();
			Assert.Throws<CNoAnswerException>(() => client.connectToServer(new object[] { "127.0.0.1", SbcFramingTests.freePort(), 0 }));
			Assert.False(client.isServerConnected);
		}
	}
}
