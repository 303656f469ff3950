using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using IXRIRIO.EmulatorIOCommunication;
using IXRIRIO.PureBaseTools;
using Xunit;

namespace View4.Tests
{
	public class EmulatorIOCommunicationTests
	{
		class CDevice : IDevice
		{
			public bool isDeviceRunning { get; set; } = true;
			public string title { get; set; } = "Emulator äöü";
			public IList<IIOInfo> io { get; } = new List<IIOInfo>();
			public bool isConfigChanged { get; set; }
			public void resetChanged() { isConfigChanged = false; }
		}

		static int getFreePort()
		{
			using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
				return ((IPEndPoint)udp.Client.LocalEndPoint).Port;
		}

		static IIOInfo io(string a_strName, bool a_bInput, double a_fValue = 0)
		{
			return new CIOInfo { name = a_strName, unit = "mA", min = 4, max = 20, decimalPlaces = 2, isInput = a_bInput, Value = a_fValue };
		}

		static void exchange(CDevice a_device, System.Action<CDeviceCommunication> a_client)
		{
			CUDPServerThread server = new CUDPServerThread(new CDirectExecuteInvokeWrapper()) { emulator = a_device, port = getFreePort() };
			server.startThread();
			CDeviceCommunication client = new CDeviceCommunication(new IPEndPoint(IPAddress.Loopback, server.port), new CDirectExecuteInvokeWrapper(), 1000, true);
			try
			{
				a_client(client);
			}
			finally
			{
				client.Dispose();
				server.stopThread();
				server.waitForTerminate(true);
			}
		}

		[Fact]
		public void clientReadsDeviceAndWritesItsInputs()
		{
			CDevice device = new CDevice();
			device.io.Add(io("In1", true));
			device.io.Add(io("Out1", false, 12.5));
			device.io.Add(io("In2", true));

			exchange(device, client =>
			{
				int nIOsChanged = 0;
				client.deviceIOsChangedEvent += (s, e) => nIOsChanged++;
				client.sendReceive(0, true, null);

				Assert.True(client.isConnected);
				Assert.Equal("Emulator äöü", client.serverTitle);
				Assert.Equal(new[] { "In1", "In2", "Out1" }, client.IOs.Select(x => x.name));
				IIOInfo clientOut = client.IOs[2];
				Assert.Equal(12.5, clientOut.Value);
				Assert.Equal(new object[] { "mA", 4.0, 20.0, (byte)2, false }, new object[] { clientOut.unit, clientOut.min, clientOut.max, clientOut.decimalPlaces, clientOut.isInput });

				IIOInfo clientIn2 = client.IOs[1];
				clientIn2.Value = 7.25;
				device.io[1].Value = 3.5;
				client.sendReceive(1, true, new[] { clientIn2 });

				Assert.Equal(7.25, device.io[2].Value);
				Assert.Equal(0.0, device.io[0].Value);
				Assert.Same(clientOut, client.IOs[2]);
				Assert.Equal(3.5, clientOut.Value);
				Assert.Equal(1, nIOsChanged);

				// an input that the device did not report has no index to be sent under
				Assert.Throws<System.ArgumentException>(() => client.sendReceive(2, true, new[] { new CIOInfo() }));
			});
		}

		[Fact]
		public void changedDeviceLayoutReplacesClientIOs()
		{
			CDevice device = new CDevice();
			device.io.Add(io("In1", true));

			exchange(device, client =>
			{
				client.sendReceive(0, false, null);
				List<IIOInfo> first = client.IOs;

				lock (device)
				{
					device.io.Add(io("Out1", false, 1));
					device.isConfigChanged = true;
				}
				client.IOs[0].Value = 9;
				client.sendReceive(0, true, null);

				// the value was sent for the old layout, so the device drops it
				Assert.Equal(0.0, device.io[0].Value);
				Assert.NotSame(first, client.IOs);
				Assert.Equal(new[] { "In1", "Out1" }, client.IOs.Select(x => x.name));
				Assert.False(device.isConfigChanged);

				device.isDeviceRunning = false;
				client.sendReceive(0, false, null);
				Assert.Empty(client.IOs);
			});
		}

		[Fact]
		public void asyncClientExchangesCyclicallyOnItsOwnThread()
		{
			CDevice device = new CDevice();
			device.io.Add(io("Out1", false, 2));
			CUDPServerThread server = new CUDPServerThread(new CDirectExecuteInvokeWrapper()) { emulator = device, port = getFreePort() };
			server.startThread();
			try
			{
				using (CDeviceCommunication client = new CDeviceCommunication(new IPEndPoint(IPAddress.Loopback, server.port), new CDirectExecuteInvokeWrapper(), 10, false))
				{
					int nCycles = 0;
					client.deviceIOsValuesChangedEvent += (s, e) => Interlocked.Increment(ref nCycles);
					client.init();
					Thread.Sleep(50);
					Assert.Equal(0, nCycles);

					client.start();
					Stopwatch sw = Stopwatch.StartNew();
					while (nCycles < 5 && sw.ElapsedMilliseconds < 5000)
						Thread.Sleep(5);

					Assert.True(nCycles >= 5);
					Assert.True(client.isConnected);
					Assert.True(client.calculateAverageCycleTime() > 0);
				}
			}
			finally
			{
				server.stopThread();
				server.waitForTerminate(true);
			}
		}

		[Fact]
		public void clientReconnectsOnceTheServerAnswers()
		{
			int nPort = getFreePort();
			CDevice device = new CDevice();
			device.io.Add(io("In1", true));
			using (CDeviceCommunication client = new CDeviceCommunication(new IPEndPoint(IPAddress.Loopback, nPort), new CDirectExecuteInvokeWrapper(), 1000, true))
			{
				// no server yet: refused here (Linux), a receive timeout on Windows
				Record.Exception(() => client.sendReceive(0, true, null));
				Assert.False(client.isConnected);

				CUDPServerThread server = new CUDPServerThread(new CDirectExecuteInvokeWrapper()) { emulator = device, port = nPort };
				server.startThread();
				try
				{
					// the server thread binds its socket once it runs: ask again until it answers
					for (int i = 0; i < 20 && !client.isConnected; ++i)
						Record.Exception(() => client.sendReceive(0, true, null));
					Assert.True(client.isConnected);
					Assert.Equal("In1", client.IOs.Single().name);
				}
				finally
				{
					server.stopThread();
					server.waitForTerminate(true);
				}
			}
		}
	}
}
