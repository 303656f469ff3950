using System;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.BasicSerialComm;
using Xunit;

namespace View4.Tests
{
	public class WindowsBasicSerialCommTests
	{
		/// <summary>
		/// The protocol side of a connection (SSP, HART) as far as the factory reads it
		/// </summary>
		class CProtocol : ISerialProtocol
		{
			public CProtocol(string a_strConnection)
			{
				connection = a_strConnection;
			}

			public string connection { get; private set; }
			public CBaseLanguageResourceManager rm { get { return null; } }
			public int baud { get { return 9600; } }
			public ParityType parity { get { return ParityType.NONE; } }
			public FlowControl flowControl { get { return FlowControl.NONE; } }
			public event EventHandler baudChanged { add { } remove { } }
			public void onMonitorTimeout() { }
			public void onMonitorError(string a_strError) { }
			public void onNoiseData(byte[] a_nData) { }
			public void addLogLine(string a_strMessage, int a_nPriority) { }
		}

		[Fact]
		public void connectionIsCreatedFromAssemblyAndTypeOrFromItsHeader()
		{
			CWindowsBasicSerialCommProvider provider = new CWindowsBasicSerialCommProvider(new[] { "EMULATOR", "COM" });

			CSerialConnection byName = provider.createNewConnectionInstance(new CProtocol("ReflectionLoad:WindowsBasicSerialComm:CUSBSerialConnection;USB0"));
			Assert.IsType<CUSBSerialConnection>(byName);
			Assert.False(byName.isOpen);

			Assert.IsType<CRS232SerialConnection>(provider.createNewConnectionInstance(new CProtocol("COM3")));
			Assert.IsType<CEmulatorSerialConnection>(provider.createNewConnectionInstance(new CProtocol("EMULATOR0")));
		}

		[Fact]
		public void unknownOrNotAllowedConnectionGivesNoInstance()
		{
			CWindowsBasicSerialCommProvider provider = new CWindowsBasicSerialCommProvider(new[] { "EMULATOR", "COM" });

			Assert.Null(provider.createNewConnectionInstance(new CProtocol("ReflectionLoad:WindowsBasicSerialComm:CNoSuchConnection;USB0")));
			Assert.Null(provider.createNewConnectionInstance(new CProtocol("XYZ1")));
			// allowed headers only: USB is not among them
			Assert.Null(provider.createNewConnectionInstance(new CProtocol("USB0")));
		}
	}
}
