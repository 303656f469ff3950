using System.IO;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using System.Runtime.InteropServices.WindowsRuntime;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using IXRIRIO.BasicSerialComm.BLE;
using Windows.Devices.Bluetooth.Advertisement;
using System.Text;

namespace IXRIRIO.CommunicationDNA.WindowsBLE
{
	/**
	* \addtogroup WindowsBLE_group
	* \{
	*/
	/// <summary>
	/// Windows internal implementation of IBLEDevice
	/// </summary>
	internal partial class CWinBLEDevice : IBLEDevice
	{
		/** Device itself */
		private BluetoothLEDevice m_device;

		/** Current gatt services */
		private GattDeviceServicesResult m_gattServices;

		/** Needed to wait for successfull connect */
		private ManualResetEvent m_waitForConnect = new ManualResetEvent(false);

		/** Store configuration after disconnects */
		private Dictionary<Guid, Dictionary<Guid, GattCharacteristic>> m_servicesDict = new Dictionary<Guid, Dictionary<Guid, GattCharacteristic>>();

		/** Registered notifications */
		private Dictionary<CGuidPair, bool> m_registeredCharacteristicNotifies = new Dictionary<CGuidPair, bool>();

		/// <summary>
		/// Identifies one characteristic by its service and characteristic UUIDs so it can key the
		/// registered-notification dictionary; two instances with equal UUIDs are the same key.
		/// </summary>
		private class CGuidPair
		{
			public CGuidPair(Guid a_serviceUUID, Guid a_characteristicUUID)
			{
				serviceUUID = a_serviceUUID;
				characteristicUUID = a_characteristicUUID;
			}

			public override bool Equals(object obj)
			{
				// The cast throws InvalidCastException for a non-CGuidPair argument and
				// NullReferenceException for null, so only compare against other CGuidPair values.
				return ((CGuidPair)obj).serviceUUID == serviceUUID && ((CGuidPair)obj).characteristicUUID == characteristicUUID;
			}

			public override int GetHashCode()
			{
				// Must stay consistent with Equals: equal pairs give equal hashes because both
				// hash only the two UUIDs.
				return serviceUUID.GetHashCode() ^ characteristicUUID.GetHashCode();
			}

			public override string ToString()
			{
				return serviceUUID.ToString() + ":" + characteristicUUID.ToString();
			}

			public Guid serviceUUID { get; private set; }
			public Guid characteristicUUID { get; private set; }
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="a_advArgs">Required information about device</param>
		internal CWinBLEDevice(BluetoothLEAdvertisementReceivedEventArgs a_advArgs)
		{
			address = a_advArgs.BluetoothAddress;
			hasSUS = a_advArgs.Advertisement.ServiceUuids.Contains(CBLEServices.SUS_UUID);
			hasSDIS = a_advArgs.Advertisement.ServiceUuids.Contains(CBLEServices.SDIS_UUID);
			hasSDICS = a_advArgs.Advertisement.ServiceUuids.Contains(CBLEServices.SDICS_UUID);
			hasSNIS = a_advArgs.Advertisement.ServiceUuids.Contains(CBLEServices.SNIS_UUID);
			hasSNICS= a_advArgs.Advertisement.ServiceUuids.Contains(CBLEServices.SNICS_UUID);
			name = a_advArgs.Advertisement.LocalName;
			rssi = a_advArgs.RawSignalStrengthInDBm;
		}

		/// <summary>
		/// Refresh device infos with new advertisement parameters
		/// </summary>
		/// <param name="a_advArgs">New/current device advertisement info</param>
		internal void reparseAdvArgs(BluetoothLEAdvertisementReceivedEventArgs a_advArgs)
		{
			// Flags are OR-ed so a service seen in any earlier advertisement stays set even when a
			// later packet, such as a scan response, omits it.
			hasSUS |= a_advArgs.Advertisement.ServiceUuids.Contains(CBLEServices.SUS_UUID);
			hasSDIS |= a_advArgs.Advertisement.ServiceUuids.Contains(CBLEServices.SDIS_UUID);
			hasSDICS |= a_advArgs.Advertisement.ServiceUuids.Contains(CBLEServices.SDICS_UUID);
			hasSNIS |= a_advArgs.Advertisement.ServiceUuids.Contains(CBLEServices.SNIS_UUID);
			hasSNICS |= a_advArgs.Advertisement.ServiceUuids.Contains(CBLEServices.SNICS_UUID);
			// Keeps the first non-empty name, so a later advertisement without a local name does
			// not blank it out.
			if (string.IsNullOrEmpty(name))
				name = a_advArgs.Advertisement.LocalName;
			rssi = a_advArgs.RawSignalStrengthInDBm;
		}

		/// <summary>
		/// Opens the connection to a BLE device
		/// </summary>
		public void open()
		{
			lock (this)
			{
				if (m_device != null)
				{
					throw new InvalidOperationException("Device already open!");
				}

				// Blocks the calling thread on the WinRT operation while holding the lock, so a
				// second open() on another thread waits here.
				var operation = BluetoothLEDevice.FromBluetoothAddressAsync(address);
				m_device = operation.AsTask().Result;
				// FromBluetoothAddressAsync gives null rather than throwing when the device cannot
				// be obtained.
				if (m_device == null)
				{
					throw new System.Exception("Unable to open connection to BLE Device");
				}

				// The handler is attached before readServices(), because the GATT query is what
				// brings the link up and raises the Connected status that sets m_waitForConnect.
				m_device.ConnectionStatusChanged += device_ConnectionStatusChanged;
				try
				{
					readServices();
				}
				catch
				{
					close();
					throw;
				}
				// Waits up to 5 seconds for the Connected status. On timeout the device is
				// released and m_device is cleared, so open() can be called again.
				if (!m_waitForConnect.WaitOne(5000))
				{
					close();
					throw new System.Exception("Unable to connect to BLE Device");
				}
			}
		}

		/// <summary>
		/// read available services on the device
		/// </summary>
		private void readServices()
		{
            // Uncached forces a fresh query of the device instead of the Windows GATT cache, so
            // services changed since the last connection are seen.
            m_gattServices = m_device.GetGattServicesAsync(BluetoothCacheMode.Uncached).AsTask().Result;
			foreach (var service in m_gattServices.Services)
			{
				Dictionary<Guid, GattCharacteristic> dictCharacteristics = new Dictionary<Guid, GattCharacteristic>();
				var results = service.GetCharacteristicsAsync().AsTask().Result;
				foreach (var c in results.Characteristics)
				{
					// Dictionary.Add throws on a duplicate UUID, so a service that exposes the
					// same characteristic UUID twice aborts the read.
					dictCharacteristics.Add(c.Uuid, c);
				}
				// Also throws if the service UUID is already present, so m_servicesDict has to be
				// cleared before this runs again, as the reconnect path does.
				m_servicesDict.Add(service.Uuid, dictCharacteristics);
			}
			// An empty result, for example when the device does not answer, is treated as a failed
			// open.
			if (m_servicesDict.Count == 0)
			{
				throw new System.Exception("Failed to open the BLE Device. No valid answer.");
			}
		}

		/// <summary>
		/// (Re-)Connect handler
		/// </summary>
		/// <param name="a_sender"></param>
		/// <param name="a_args"></param>
		private void device_ConnectionStatusChanged(BluetoothLEDevice a_sender, object a_args)
		{
			// Runs on a WinRT thread whenever the status flips. Connected releases writers blocked
			// in open() or writeCharacteristic.
			if (a_sender.ConnectionStatus == BluetoothConnectionStatus.Connected)
			{
				m_waitForConnect.Set();
			}
			else
			{
				// when the connection is not up anymore clear all services and recreate them
				m_waitForConnect.Reset();
				// Snapshot taken before clearServices() so the notification registrations survive
				// the rebuild and can be applied to the new characteristic objects.
				var registered = m_registeredCharacteristicNotifies.ToArray();
				clearServices();
				try
				{
					readServices();
					//recreate all notifies
					foreach(var d in registered)
					  registerCharacteristicNotify(d.Key.serviceUUID, d.Key.characteristicUUID, d.Value);
				}
				catch (Exception)
				{
					// The device did not answer; leave the services empty instead of throwing on the WinRT thread.
				}
			}
		}

		/// <summary>
		/// Device is gone in Dispose!
		/// </summary>
		public void Dispose()
		{
			close();
		}

		/// <summary>
		/// Writes a buffer to a service characteristic
		/// </summary>
		/// <param name="a_serviceUUID">The service UUID</param>
		/// <param name="a_characteristicUUID">The service characteristic UUID</param>
		/// <param name="a_buffer">The data buffer that should be written</param>
		/// <returns>True in case of a success</returns>
		public bool writeCharacteristic(Guid a_serviceUUID, Guid a_characteristicUUID, byte[] a_buffer)
		{
			//sometimes we don't have gatt services yet - this takes 2-3 seconds... so wait a short while
			Thread.Sleep(10);
			try
			{
				// if connection was lost we wait n seconds for a reconnect
				if (m_device.ConnectionStatus != BluetoothConnectionStatus.Connected)
				{
					if (!m_waitForConnect.WaitOne(10 * 1000))
						return false;
				}

				// Throws KeyNotFoundException for an unknown service or characteristic UUID. The
				// catch below turns that, a null device or buffer, and any GATT exception into
				// false.
				var rv = m_servicesDict[a_serviceUUID][a_characteristicUUID].WriteValueAsync(a_buffer.AsBuffer()).AsTask().Result;
				return rv == GattCommunicationStatus.Success;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Writes a int16 value to a service characteristic
		/// </summary>
		/// <param name="a_serviceUUID">The service UUID</param>
		/// <param name="a_characteristicUUID">The service characteristic UUID</param>
		/// <param name="a_nValue">The value that should be written</param>
		/// <returns>True in case of a success</returns>
		public bool writeCharacteristic(Guid a_serviceUUID, Guid a_characteristicUUID, Int16 a_nValue)
		{
			// BitConverter uses the machine byte order, little-endian on Windows, so 0x0102 is
			// sent as bytes 02 01.
			return writeCharacteristic(a_serviceUUID, a_characteristicUUID, BitConverter.GetBytes(a_nValue));
		}

		/// <summary>
		/// Writes a int32 value to a service characteristic
		/// </summary>
		/// <param name="a_serviceUUID">The service UUID</param>
		/// <param name="a_characteristicUUID">The service characteristic UUID</param>
		/// <param name="a_nValue">The value that should be written</param>
		/// <returns>True in case of a success</returns>
		public bool writeCharacteristic(Guid a_serviceUUID, Guid a_characteristicUUID, Int32 a_nValue)
		{
			return writeCharacteristic(a_serviceUUID, a_characteristicUUID, BitConverter.GetBytes(a_nValue));
		}


		/// <summary>
		/// Writes a string value to a service characteristic
		/// </summary>
		/// <param name="a_serviceUUID">The service UUID</param>
		/// <param name="a_characteristicUUID">The service characteristic UUID</param>
		/// <param name="a_strValue">The value that should be written</param>
		/// <returns>True in case of a success</returns>
		public bool writeCharacteristic(Guid a_serviceUUID, Guid a_characteristicUUID, String a_strValue)
		{
			// Sent without a terminator or length prefix; "AB" becomes the two bytes 41 42.
			return writeCharacteristic(a_serviceUUID, a_characteristicUUID, Encoding.UTF8.GetBytes(a_strValue));
		}

		/// <summary>
		/// Reads a buffer from a service characteristic
		/// </summary>
		/// <param name="a_serviceUUID">The service UUID</param>
		/// <param name="a_characteristicUUID">The service characteristic UUID</param>
		/// <returns>The buffer read from the characteristic</returns>
		public byte[] readCharacteristic(Guid a_serviceUUID, Guid a_characteristicUUID)
		{
			// Unlike the write methods, there is no wait for reconnect here, and an unknown UUID
			// throws KeyNotFoundException to the caller.
			var operation = m_servicesDict[a_serviceUUID][a_characteristicUUID].ReadValueAsync();
			var gattResult = operation.AsTask().Result;
			if (gattResult.Status != GattCommunicationStatus.Success)
			{
				throw new IOException("BLE-GATT-Read failed:" + gattResult.Status.ToString());
			}

			return gattResult.Value.ToArray();
		}

		/// <summary>
		/// Reads a int16 value from a service characteristic
		/// </summary>
		/// <param name="a_serviceUUID">The service UUID</param>
		/// <param name="a_characteristicUUID">The service characteristic UUID</param>
		/// <returns>The int16 value from the characteristic</returns>
		public short readCharacteristicInt16(Guid a_serviceUUID, Guid a_characteristicUUID)
		{
			// Throws if fewer than 2 bytes were read; any extra bytes beyond the first two are
			// ignored.
			return BitConverter.ToInt16(readCharacteristic(a_serviceUUID, a_characteristicUUID), 0);
		}

		/// <summary>
		/// Reads a int32 value from a service characteristic
		/// </summary>
		/// <param name="a_serviceUUID">The service UUID</param>
		/// <param name="a_characteristicUUID">The service characteristic UUID</param>
		/// <returns>The int32 value from the characteristic</returns>
		public int readCharacteristicInt32(Guid a_serviceUUID, Guid a_characteristicUUID)
		{
			// Needs at least 4 bytes; reads the first four in the machine byte order.
			return BitConverter.ToInt32(readCharacteristic(a_serviceUUID, a_characteristicUUID), 0);
		}

		/// <summary>
		/// Reads a string value from a service characteristic
		/// </summary>
		/// <param name="a_serviceUUID">The service UUID</param>
		/// <param name="a_characteristicUUID">The service characteristic UUID</param>
		/// <returns>The string value from the characteristic</returns>
		public String readCharacteristicString(Guid a_serviceUUID, Guid a_characteristicUUID)
		{
			return Encoding.UTF8.GetString(readCharacteristic(a_serviceUUID, a_characteristicUUID));
		}

		/// <summary>
		/// C# characteristic notify event handler
		/// </summary>
		/// <param name="a_sender">The sender</param>
		/// <param name="a_args">The event data</param>
		private void gattCharacteristicValueChanged(GattCharacteristic a_sender, GattValueChangedEventArgs a_args)
		{
			// Copies the WinRT buffer into a managed array before raising the event, so
			// subscribers get their own byte[].
			onCharacteristicNotify(a_sender.Service.Uuid, a_sender.Uuid, a_args.CharacteristicValue.ToArray());
		}

		/// <summary>
		/// Raises the characteristicNotify event.
		/// </summary>
		/// <param name="a_serviceUUID">The service UUID on the BLE device</param>
		/// <param name="a_characteristicUUID">The characteristic UUID on the BLE device</param>
		/// <param name="a_bytesValue">The value of the characteristic</param>
		protected virtual void onCharacteristicNotify(Guid a_serviceUUID, Guid a_characteristicUUID, byte[] a_bytesValue)
		{
			// Raised on the WinRT callback thread, not on the thread that registered.
			characteristicNotify?.Invoke(this, new CNotifyEventArgs(a_serviceUUID, a_characteristicUUID, a_bytesValue));
		}

		// --- properteis ---

		/** The RSSI value of this device */
		public short rssi { get; internal set; }

		/** The name of this device */
		public string name { get; internal set; }

		/** The device supports the SUS service */
		public bool hasSUS { get; internal set; }

		/** The device supports the SDIS service */
		public bool hasSDIS { get; internal set; }

		/** The device supports the SDICS service */
		public bool hasSDICS { get; internal set; }

		/** The device supports the SNIS service */
		public bool hasSNIS { get; internal set; }

		/** The device supports the SNICS service */
		public bool hasSNICS { get; internal set; }

		/** The ble address of this device given as ulong */
		public ulong address { get; }

		/** The ble address of this device given as string */
		public string bleAddress
		{
			get
			{
				// The address holds 6 significant bytes in a 64-bit value. Reversing gives
				// big-endian order, and skipping the first 2 (always zero) bytes leaves 6;
				// 0x0000AABBCCDDEEFF becomes "AA:BB:CC:DD:EE:FF".
				var addr = BitConverter.GetBytes(address).Reverse().ToArray();
				return BitConverter.ToString(addr, 2, 6).Replace("-", ":");
			}
		}

		/// <summary>
		/// Event that can be registered to react on CharacteristicNotify events.
		/// </summary>
		public event EventHandler<CNotifyEventArgs> characteristicNotify;
	}

	/** \} */
}
