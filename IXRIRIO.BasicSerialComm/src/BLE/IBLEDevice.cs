/*
 * Abstracts one BLE peripheral: its address, signal strength and name, and which of the known
 * services it offers. Values are read and written by service and characteristic GUID pair. Callers
 * open it, read or write values, and enable notifications whose payloads come back through
 * characteristicNotify.
 */
using System;

namespace IXRIRIO.BasicSerialComm.BLE
{
	public interface IBLEDevice
	{
		string bleAddress { get; }
		short rssi { get; }
		string name { get; }
		bool hasSUS { get; }
		bool hasSDIS { get; }
		bool hasSDICS { get; }
		bool hasSNIS { get; }
		bool hasSNICS { get; }

		void open();
		void close();

		/// <summary>
		/// CBLE_SUSConnection treats a false result as a failed send.
		/// </summary>
		bool writeCharacteristic(Guid a_serviceUUID, Guid a_characteristicUUID, byte[] a_buffer);
		bool writeCharacteristic(Guid a_serviceUUID, Guid a_characteristicUUID, Int16 a_nValue);
		bool writeCharacteristic(Guid a_serviceUUID, Guid a_characteristicUUID, Int32 a_nValue);
		bool writeCharacteristic(Guid a_serviceUUID, Guid a_characteristicUUID, string a_strValue);

		byte[] readCharacteristic(Guid a_serviceUUID, Guid a_characteristicUUID);
		Int16 readCharacteristicInt16(Guid a_serviceUUID, Guid a_characteristicUUID);
		Int32 readCharacteristicInt32(Guid a_serviceUUID, Guid a_characteristicUUID);
		string readCharacteristicString(Guid a_serviceUUID, Guid a_characteristicUUID);

		void registerCharacteristicNotify(Guid a_serviceUUID, Guid a_characteristicUUID, bool a_bIndicate); // if !a_bindicate : notify
		void unregisterCharacteristicNotify(Guid a_serviceUUID, Guid a_characteristicUUID);

		event EventHandler<CNotifyEventArgs> characteristicNotify;
	}
}
