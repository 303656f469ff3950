/*
 * Carries one characteristic notification payload, with the service and characteristic it came
 * from and typed views of the raw bytes.
 */
using System;
using System.Text;

namespace IXRIRIO.BasicSerialComm.BLE
{
	public class CNotifyEventArgs : EventArgs
	{
		public CNotifyEventArgs(Guid a_serviceUUID, Guid a_characteristicUUID, byte[] a_bytesValue)
		{
			serviceUUID = a_serviceUUID;
			characteristicUUID = a_characteristicUUID;
			bytesValue = a_bytesValue;
		}

		public Guid serviceUUID { get; }

		public Guid characteristicUUID { get; }

		public byte[] bytesValue { get; }

		/// <summary>
		/// Reads from offset 0 in the platform's byte order, and throws if the payload is shorter
		/// than the type.
		/// </summary>
		public short int16Value => BitConverter.ToInt16(bytesValue, 0);
		public int int32Value => BitConverter.ToInt32(bytesValue, 0);
		public string stringValue => System.Text.Encoding.UTF8.GetString(bytesValue);
	}
}
