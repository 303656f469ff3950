using System;
using System.IO;
using System.Threading;
using IXRIRIO.BaseInterfaces;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommunicationTools;
using IXRIRIO.CommunicationUtils.Exceptions;
using IXRIRIO.CoreSCS;
using IXRIRIO.SbcSCS;
using IXRIRIO.SbcSCSClient;
using Xunit;

namespace View4.Tests
{
	/// <summary>
	/// The SCS link: the TCP client (SbcSCSClient) talks to a server connection (SbcSCS) that
	/// executes its commands on a client connection of the core (CoreSCS), over 127.0.0.1.
	/// </summary>
	public class SbcSCSTests
	{
		public SbcSCSTests()
		{
			CBaseLanguageResourceManager.provider = new CWindowsBaseResourceManagerProvider();
			CBaseLanguageResourceManager.addLanguagePath(Path.GetDirectoryName(typeof(CTCPClientConnection).Assembly.Location));
		}

		[Fact]
		public void clientGetsServerPropertiesAndServerErrors()
		{
			int nPort = SbcFramingTests.freePort();
			CGenericServer server = new CGenericServer();
			server.startServer(nPort, true, "SCS test server");
			CCoreSCS core = new CCoreSCS();
			CTCPConnectionThread served = null;
			// the server host: each accepted connection gets its thread on a client connection of the core
			Thread accept = new Thread(() =>
			{
				DateTime end = DateTime.Now.AddSeconds(10);
				while (served == null && DateTime.Now < end)
				{
					IfSbc sbc = server.getServerConnection(false);
					if (sbc == null)
					{
						Thread.Sleep(20);
						continue;
					}
					served = new CTCPConnectionThread(sbc, core.createNewClientConnection(), true);
					served.startThread();
				}
			});
			accept.Start();
			CTCPClientConnection client = new CTCPClientConnection();
			try
			{
				client.connectToServer(new object[] { "127.0.0.1", nPort, 0 });
				Assert.True(client.isServerConnected);

				TServerProperties properties = client.getServerProperties();
				Assert.Equal("CoreSCS", properties.strServer);
				Assert.Equal(21474835, properties.nMaxItems);
				Assert.True(properties.bReadOnly);
				Assert.Equal(Environment.UserName, served.connectionInfo.clientUserName);

				// a command the server cannot execute comes back as the server's exception
				Assert.Throws<NotSupportedException>(() => client.getCommunicationParameterNames());
				Assert.True(client.isServerConnected);

				client.disconnectFromServer();
				Assert.False(client.isServerConnected);
			}
			finally
			{
				accept.Join();
				if (served != null)
				{
					served.stopThread();
					served.waitForTerminate();
				}
				server.stopServer();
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
