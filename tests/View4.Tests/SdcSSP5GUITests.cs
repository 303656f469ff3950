using System;
using System.Collections.Generic;
using System.IO;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreSCS;
using IXRIRIO.SSP;
using SerialDevice;
using Xunit;

namespace View4.Tests
{
	/// <summary>
	/// Beneath the SSP5 addressing wizard, on the in-process server: the number page sends its
	/// command to all devices (serial number -2) without awaiting an answer, and the serial number
	/// the wizard hands back then addresses that one device alone.
	/// </summary>
	[Collection("SerialDevices")]
	public class SdcSSP5GUITests
	{
		private static readonly byte[] SETPOINT_ADDRESS = { 0x00, 0x05, 0x00, 0x01, 0x03, 0x00 };

		private static CReadWriteParameter execute(IRemoteClientConnection a_connection, bool a_bWrite, string a_strData)
		{
			CReadWriteParameter[] parameters = { new CReadWriteParameter() { id = "SETPOINT", data = a_strData } };
			if (a_bWrite)
				a_connection.writeGroupAsync("showNumberGroup", parameters);
			else
				a_connection.readGroupAsync("showNumberGroup", parameters);
			CDeviceTestTools.waitFor(parameters);
			a_connection.clearGroup("showNumberGroup");
			return parameters[0];
		}

		[Fact]
		public void numberPageSendsToAllDevicesAndTheAddressWrittenReachesOnlyItsOwn()
		{
			CDeviceTestTools.useLanguageFilesOf(typeof(CSSP));
			// as the static constructor of CSdcBaseGUI sets it
			CCoreSCS.provider = new CWindowsCoreSCSProvider();
			CSSPDevice device = new CSSPDevice() { serialNumber = 4711 };
			device.setValue(SETPOINT_ADDRESS, new byte[] { 0x01, 0x2C });
			CSSPDeviceConnection.device = device;
			string strDatabase = CDeviceTestTools.writeDatabase("0,5,0,1,3,0", "0,9,0,1,1,0");

			CDirectConnectionWrapper connection = new CDirectConnectionWrapper(2);
			connection.connectToServer(null);
			connection.setScmTypeName("SSP");
			connection.connection = "COM1;ReflectionLoad:SerialDevice:CSSPDeviceConnection";
			connection.setCommunicationParameters(new SortedList<string, string>() { { "databasefilename", strDatabase } });
			try
			{
				// the number page: any device, no detection and no lock to the first answer
				string strOldSerialNumber = connection.getCommunicationParameter("SerialNumber");
				connection.setCommunicationParameters(new SortedList<string, string>() {
					{ "SerialNumber", "-2" }, { "DisableAutoCommunicationParameterDetection", "true" }, { "DisableSerialNumberLock", "true" } });
				connection.connectToDevice();
				// sent to all devices, so no answer is awaited
				CReadWriteParameter show = execute(connection, true, "512");
				Assert.False(show.error.hasError, show.error.errorText);
				connection.disconnectFromDevice();
				connection.setCommunicationParameters(new SortedList<string, string>() { { "SerialNumber", strOldSerialNumber } });

				// the address the wizard hands back
				connection.setCommunicationParameters(new SortedList<string, string>() { { "SerialNumber", "4711" } });
				connection.connectToDevice();
				CReadWriteParameter setpoint = execute(connection, false, null);
				Assert.False(setpoint.error.hasError, setpoint.error.errorText);
				Assert.Equal("300", setpoint.data);
				connection.disconnectFromDevice();

				connection.setCommunicationParameters(new SortedList<string, string>() { { "SerialNumber", "4712" } });
				connection.connectToDevice();
				Assert.Equal(RWParameterErrorEnum.TIMEOUT, execute(connection, false, null).error.errorEnum);
				connection.disconnectFromDevice();
			}
			finally
			{
				connection.Dispose();
				File.Delete(strDatabase);
			}
		}
	}
}
