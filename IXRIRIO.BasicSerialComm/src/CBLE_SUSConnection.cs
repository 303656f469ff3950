/*
 * Carries a serial byte stream over a BLE device found by address through a static scanner, which
 * initScanner must set first. Opening enables notifications on the SUS receive characteristic.
 * dataReceived appends each payload to a shared, locked buffer and signals an event; receiveData
 * waits on that event while draining exactly the requested byte count. sendData writes to the
 * transmit characteristic in 20-byte chunks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BasicSerialComm.BLE;

namespace IXRIRIO.BasicSerialComm
{
	public class CBLE_SUSConnection : CSerialConnection, IDisposable
	{
		public const string CONNECTION_HEADER = "BLE_SUS:";
		public override bool isReopenRequired { get { return false; } }

		private static IBLEScanner m_BLEScanner;
		private IBLEDevice m_bleDevice;
		private int m_nTimeout = 1500; // last used timeout

		private AutoResetEvent m_receivedEvent = new AutoResetEvent(false);
		private List<byte> m_receiveBuffer = new List<byte>();
		private static readonly TimeSpan BLE_SCAN_TIME = TimeSpan.FromSeconds(3);
		private const int BLUETOOTH_LE_PACKET_SIZE = 20;

		/// <summary>
		/// Passes false, so a baud change only calls onBaudChanged and never closes and reopens the
		/// BLE link.
		/// </summary>
		public CBLE_SUSConnection(ISerialProtocol a_SerialProtocol)
			: base(a_SerialProtocol, false)
		{
		}

		protected override void openConnectionInternal()
		{
			// The protocol's connection string is the header followed by the device address, as
			// built by detectSUSDevices.
			string strAddress = m_SerialProtocol.connection.Substring(CONNECTION_HEADER.Length);
			m_bleDevice = m_BLEScanner.getDeviceFromBLEAddress(strAddress);
			m_bleDevice.characteristicNotify += dataReceived;

			m_bleDevice.open();
			m_bleDevice.registerCharacteristicNotify(CBLEServices.SUS_UUID, CBLECharacteristics.SUS_RX_UUID, false);
		}

		private void dataReceived(object sender, CNotifyEventArgs a_args)
		{
			if (a_args.characteristicUUID.Equals(CBLECharacteristics.SUS_RX_UUID)
				&& a_args.serviceUUID.Equals(CBLEServices.SUS_UUID))
			{
				lock (m_receiveBuffer)
				{
					m_receiveBuffer.AddRange(a_args.bytesValue);
				}

				m_receivedEvent.Set();
			}
		}

		protected override void closeConnectionInternal()
		{
			// Errors from unregistering are ignored so that the device is still closed and the
			// buffer emptied.
			try
			{
				m_bleDevice.unregisterCharacteristicNotify(CBLEServices.SUS_UUID, CBLECharacteristics.SUS_RX_UUID);
			}
			catch { }

			m_bleDevice.close();
			m_bleDevice = null;

			lock (m_receiveBuffer)
			{
				m_receiveBuffer.Clear();
			}
		}

		public override void setTimeout(int a_nTimeout)
		{
			m_nTimeout = a_nTimeout;
		}

		public override bool clearCommunication()
		{
			lock (m_receiveBuffer)
			{
				m_receiveBuffer.Clear();
			}

			return true;
		}

		public override bool sendData(byte[] a_nData)
		{
			try
			{
				Thread.Sleep(100);
				int nSent = 0;
				while (nSent < a_nData.Length)
				{
					// Example: 45 bytes go out as writes of 20, 20 and 5; a failed write returns
					// false after the earlier chunks were already sent.
					int nSendLength = Math.Min(BLUETOOTH_LE_PACKET_SIZE, a_nData.Length - nSent);
					ArraySegment<byte> arrSend = new ArraySegment<byte>(a_nData, nSent, nSendLength);
					if (!m_bleDevice.writeCharacteristic(CBLEServices.SUS_UUID, CBLECharacteristics.SUS_TX_UUID, arrSend.ToArray()))
						return false;

					nSent += nSendLength;
				}
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		private int getReadTimeout(int a_nCount)
		{
			// Grows by 100 ms per full 20-byte packet; for example, a timeout of 1500 and 45 bytes
			// give 1500 + 200 + 3500 = 5200 ms.
			return m_nTimeout + 100 * (a_nCount / BLUETOOTH_LE_PACKET_SIZE) + 3500;
		}

		public override bool receiveData(byte[] a_nArray, uint a_nCount)
		{
			DateTime timeStart = DateTime.Now;
			int nCurrentIndex = 0;
			while (nCurrentIndex < a_nCount)
			{
				if (m_receiveBuffer.Count == 0)
					m_receivedEvent.WaitOne(100);

				// Time counts from the start of the call, so data arriving in small pieces does
				// not extend the limit.
				if ((DateTime.Now - timeStart).TotalMilliseconds > getReadTimeout((int)a_nCount))
					return false;

				lock (m_receiveBuffer)
				{
					if (m_receiveBuffer.Count > 0)
					{
						int nNewDataCount = (int)a_nCount - nCurrentIndex;
						// Surplus bytes stay buffered for the next call; for example, needing 10
						// with 4 already copied and 8 buffered copies 6 and leaves 2.
						if (m_receiveBuffer.Count <= nNewDataCount)
						{
							m_receiveBuffer.CopyTo(a_nArray, nCurrentIndex);
							nCurrentIndex += m_receiveBuffer.Count;
							m_receiveBuffer.Clear();
						}
						else
						{
							m_receiveBuffer.CopyTo(0, a_nArray, nCurrentIndex, nNewDataCount);
							nCurrentIndex += nNewDataCount;
							m_receiveBuffer.RemoveRange(0, nNewDataCount);
						}
					}
				}
			}

			return true;
		}

		public static IEnumerable<CConnectionInfo> detectSUSDevices()
		{
			List<CConnectionInfo> listConnectionInfo = new List<CConnectionInfo>();
			foreach (IBLEDevice device in m_BLEScanner.getDevices(BLE_SCAN_TIME))
			{
				listConnectionInfo.Add(
					new CConnectionInfo(CONNECTION_HEADER + device.bleAddress, device.name));
			}

			return listConnectionInfo;
		}

		public static void initScanner(IBLEScanner a_BLEScanner)
		{
			m_BLEScanner = a_BLEScanner;
		}

		public void Dispose()
		{
			// Only drops the device reference; the link itself is closed through closeConnection.
			if (m_bleDevice != null)
				m_bleDevice = null;
		}
	}
}
