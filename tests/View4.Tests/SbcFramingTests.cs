using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIO.allSbcModules;
using IXRIRIO.BaseInterfaces;
using IXRIRIO.CommunicationTools;
using IXRIRIO.SbcSELF;
using IXRIRIO.SbcXML;
using IXRIRIO.sbcTcp;
using Xunit;

namespace View4.Tests
{
	public class SbcFramingTests
	{
		static CFormatter formatter(string a_strName)
		{
			return a_strName == "SELF" ? (CFormatter)new CSELFFormatter() : new CXmlFormatter();
		}

		static byte[] writeDataFrame(CFormatter a_formatter)
		{
			CDataNode n1 = a_formatter.createNode();
			n1.name = "nValue";
			n1.objectInt32 = -123456;
			CDataNode n2 = a_formatter.createNode();
			n2.name = "strNames";
			n2.objectStringArray = new[] { "a<b", "", "Öl" };
			CDataNode n3 = a_formatter.createNode();
			n3.name = "data";
			n3.objectByteArray = new byte[] { 0, 1, 255 };
			a_formatter.data = new CDataNodeCollection { };
			a_formatter.data.Add(n1);
			a_formatter.data.Add(n2);
			a_formatter.data.Add(n3);
			a_formatter.streamType = "1";
			a_formatter.ack = new[] { new CAck(1, 300) };
			return a_formatter.write();
		}

		[Theory]
		[InlineData("SELF")]
		[InlineData("XML")]
		public void dataFrameDecodesBackEqual(string a_strFormatter)
		{
			byte[] frame = writeDataFrame(formatter(a_strFormatter));
			CFormatter reader = formatter(a_strFormatter);
			reader.read(frame);
			Assert.Equal("1", reader.streamType);
			Assert.Equal(1, reader.ack[0].stream);
			Assert.Equal(300, reader.ack[0].unsendCount);
			Assert.Equal("nValue", reader.data[0].name);
			Assert.Equal(-123456, reader.data[0].objectInt32);
			Assert.Equal(new[] { "a<b", "", "Öl" }, reader.data[1].objectStringArray);
			Assert.Equal(new byte[] { 0, 1, 255 }, reader.data[2].objectByteArray);
		}

		[Theory]
		[InlineData("SELF")]
		[InlineData("XML")]
		public void damagedFrameIsRejected(string a_strFormatter)
		{
			byte[] frame = writeDataFrame(formatter(a_strFormatter));
			byte[] damaged = new byte[frame.Length - 3];
			Array.Copy(frame, damaged, damaged.Length);
			Assert.ThrowsAny<Exception>(() => formatter(a_strFormatter).read(damaged));
		}

		[Fact]
		public void droppingAfterAFullyReadBlockDropsTheNextBlock()
		{
			CSELFFormatter formatter = new CSELFFormatter();
			CInputBuffer buffer = new CInputBuffer(null, 0);
			for (int i = 0; i < 3; i++)
			{
				CDataNode node = formatter.createNode();
				node.objectInt32 = i;
				buffer.addCollection(new CDataNodeCollection { node });
			}
			Assert.Equal(0, buffer.readNode().objectInt32);
			buffer.dropCurrentBlock();
			Assert.Equal(2, buffer.readNode().objectInt32);
		}

		[Fact]
		public void sizeOfAnIntegerArrayNodeIsItsByteCount()
		{
			CDataNode node = new CSELFFormatter().createNode();
			node.objectInt16Array = new short[] { 1, 2, 3 };
			Assert.Equal(node.getBytes().Length, node.getSize());
			node.objectInt32Array = new[] { 1, 2 };
			Assert.Equal(node.getBytes().Length, node.getSize());
		}

		internal static int freePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int nPort = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return nPort;
		}

		/// <summary>
		/// Protocol 0: SELF frames over TCP (CBinaryFramer); 1: XML frames over HTTP (CHTTPFramer).
		/// </summary>
		[Theory]
		[InlineData(0)]
		[InlineData(1)]
		public void framerCarriesValuesAndDropsWronglySignedFrames(int a_nProtocol)
		{
			CGenericServer server = new CGenericServer();
			int nPort = freePort();
			server.startServer(nPort, true, "test server");
			IfSbc client = null, served = null;
			try
			{
				Task<IfSbc> connect = Task.Run(() => CGenericClient.connectToServer("127.0.0.1", nPort, a_nProtocol, 5000, false, "test client"));
				DateTime end = DateTime.Now.AddSeconds(10);
				while (served == null && DateTime.Now < end)
				{
					served = server.getServerConnection(false);
					Thread.Sleep(20);
				}
				Assert.NotNull(served);
				Assert.True(connect.Wait(10000));
				client = connect.Result;

				client.writeInt32ToOutputBuffer(0, 42, "n");
				client.writeStringToOutputBuffer(0, "text", "s");
				client.writeBuffer(0);
				Assert.True(served.isDataAvailable(0, 5000));
				Assert.Equal(42, served.readInt32FromInputBuffer(0, "n"));
				Assert.Equal("text", served.readStringFromInputBuffer(0, "s"));

				client.setSharedSecrect(0, "secret");
				served.setSharedSecrect(0, "other");
				client.writeInt32ToOutputBuffer(0, 1, "n");
				client.writeBuffer(0);
				Assert.False(served.isDataAvailable(0, 1000));

				served.setSharedSecrect(0, "secret");
				client.writeInt32ToOutputBuffer(0, 2, "n");
				client.writeBuffer(0);
				Assert.True(served.isDataAvailable(0, 5000));
				Assert.Equal(2, served.readInt32FromInputBuffer(0, "n"));
			}
			finally
			{
				if (client != null)
					client.closeAll();
				if (served != null)
					served.closeAll();
				server.stopServer();
			}
		}

		/// <summary>
		/// A request header that stops before its end makes the HTTP server thread give up; the framer
		/// must then report the connection as lost.
		/// </summary>
		[Fact]
		public void httpServerFramerReportsTheLossWhenARequestHeaderStalls()
		{
			int nPort = freePort();
			CScTCP listener = new CScTCP();
			listener.server("127.0.0.1:" + nPort);
			CScTCP client = new CScTCP();
			client.client("127.0.0.1:" + nPort);
			CHTTPFramer framer = null;
			try
			{
				IfSc connection = null;
				DateTime end = DateTime.Now.AddSeconds(5);
				while ((connection == null || !client.isConnected) && DateTime.Now < end)
				{
					if (connection == null)
						connection = listener.getServerConnection();
					Thread.Sleep(20);
				}
				client.writeBytes(Encoding.ASCII.GetBytes("POST /" + Guid.NewGuid().ToString("N") + "0 HTTP/1.1\r\n"));
				framer = new CHTTPFramer(new CXmlFormatter(), connection, "", 0, "test server");
				end = DateTime.Now.AddSeconds(45);
				while (framer.isConnected && DateTime.Now < end)
					Thread.Sleep(100);
				Assert.False(framer.isConnected);
			}
			finally
			{
				if (framer != null)
					framer.closeAll();
				client.close();
				listener.close();
			}
		}
	}
}
