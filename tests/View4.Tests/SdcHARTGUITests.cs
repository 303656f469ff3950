using System;
using System.Globalization;
using System.IO;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreSCS;
using IXRIRIO.HART;
using IXRIRIO.TurboDataSet;
using SerialDevice;
using Xunit;

namespace View4.Tests
{
	/// <summary>
	/// Beneath CHARTAddressingDlg: the HART module of the in-process server scans the bus when
	/// "$$BUSSCAN" is written and answers "$$BUSSCAN_RESULT" with the tables the dialog lists.
	/// </summary>
	[Collection("SerialDevices")]
	public class SdcHARTGUITests
	{
		/// <summary>
		/// The stand-in HART device behind a line that takes time per frame as a modem does: over a
		/// line that answers at once the whole scan ends before CBusScan.start first looks whether
		/// it is connected, and start then waits for ever.
		/// </summary>
		public class CModemLine : CDeviceLink
		{
			public CModemLine(IXRIRIO.BasicSerialComm.ISerialProtocol a_protocol) : base(a_protocol)
			{
			}

			protected override byte[] answer(byte[] a_frame)
			{
				Thread.Sleep(20);
				return CHARTDeviceConnection.device.answer(a_frame);
			}
		}

		private static CReadWriteParameter execute(IRemoteClientConnection a_connection, bool a_bWrite, string a_strId, string a_strData)
		{
			CReadWriteParameter[] parameters = { new CReadWriteParameter() { id = a_strId, data = a_strData } };
			if (a_bWrite)
				a_connection.writeGroupAsync("$$BusScanGroup", parameters);
			else
				a_connection.readGroupAsync("$$BusScanGroup", parameters);
			CDeviceTestTools.waitFor(parameters);
			a_connection.clearGroup("$$BusScanGroup");
			Assert.False(parameters[0].error.hasError, parameters[0].error.errorText);
			return parameters[0];
		}

		[Fact]
		public void busScanFindsTheDeviceWithTheAddressTheDialogReads()
		{
			CDeviceTestTools.useLanguageFilesOf(typeof(CHART));
			// as the static constructor of CSdcBaseGUI sets it
			CCoreSCS.provider = new CWindowsCoreSCSProvider();
			CHARTDeviceConnection.device = new CHARTDevice() { pollingAddress = 3 };

			CDirectConnectionWrapper connection = new CDirectConnectionWrapper(2);
			connection.connectToServer(null);
			connection.setScmTypeName("HART");
			connection.connection = "COM1;ReflectionLoad:View4.Tests:CModemLine";
			try
			{
				execute(connection, true, "$$BUSSCAN", "1");
				CTurboDataSet result = new CTurboDataSet();
				DateTime end = DateTime.Now.AddSeconds(30);
				do
				{
					Thread.Sleep(100);
					result = new CTurboDataSet();
					result.readXml(new StringReader(execute(connection, false, "$$BUSSCAN_RESULT", null).data));
				}
				while (bool.Parse(result.getTable("_Info").getItem("IsRunning", 0)) && DateTime.Now < end);
				Assert.False(bool.Parse(result.getTable("_Info").getItem("IsRunning", 0)));
				Assert.Equal("100", result.getTable("_Info").getItem("Progress", 0));

				CTurboDataTable devices = result.getTable("_Devices");
				Assert.Equal(1, devices.rowCount);
				Assert.Equal("6699", devices.getItem("ExpandedDeviceType", 0));
				Assert.Equal(0xC0DE01.ToString(), devices.getItem("DeviceID", 0));
				Assert.Equal("STAND-IN DEVICE", devices.getItem("LongTag", 0).Trim());
				// the dialog takes the device type from characters 2 to 5 and the ID from 6 to 11 of the address
				string strAddress = devices.getItem("Address", 0);
				Assert.Equal(0x1A2B, ushort.Parse(strAddress.Substring(2, 4), NumberStyles.HexNumber));
				Assert.Equal(0xC0DE01, int.Parse(strAddress.Substring(6, 6), NumberStyles.HexNumber));

				execute(connection, true, "$$BUSSCAN", "0");
			}
			finally
			{
				connection.Dispose();
			}
		}
	}
}
