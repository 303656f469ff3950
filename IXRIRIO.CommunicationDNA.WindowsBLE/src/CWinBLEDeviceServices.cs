using System;
using System.IO;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace IXRIRIO.CommunicationDNA.WindowsBLE
{
	/**
	* \addtogroup WindowsBLE_group
	* \{
	*/
	/// <summary>
	/// Closing the device and the characteristic notifications of CWinBLEDevice
	/// </summary>
	internal partial class CWinBLEDevice
	{
		/// <summary>
		/// Closes the connection; open may be called again afterwards
		/// </summary>
		public void close()
		{
			lock (this)
			{
				if (m_device == null)
					return;
				m_device.ConnectionStatusChanged -= device_ConnectionStatusChanged;
				m_registeredCharacteristicNotifies.Clear();
				clearServices();
				m_device.Dispose();
				m_device = null;
				m_waitForConnect.Reset();
			}
		}

		/// <summary>
		/// Drops the services and characteristics read by readServices
		/// </summary>
		private void clearServices()
		{
			foreach (var characteristics in m_servicesDict.Values)
				foreach (var characteristic in characteristics.Values)
					characteristic.ValueChanged -= gattCharacteristicValueChanged;
			m_servicesDict.Clear();
			if (m_gattServices != null)
			{
				foreach (var service in m_gattServices.Services)
					service.Dispose();
				m_gattServices = null;
			}
		}

		/// <summary>
		/// Asks the device to send the characteristic's changes; they come as characteristicNotify events
		/// </summary>
		/// <param name="a_bIndicate">true: indications (acknowledged), false: notifications</param>
		public void registerCharacteristicNotify(Guid a_serviceUUID, Guid a_characteristicUUID, bool a_bIndicate)
		{
			GattCharacteristic characteristic = m_servicesDict[a_serviceUUID][a_characteristicUUID];
			var status = characteristic.WriteClientCharacteristicConfigurationDescriptorAsync(a_bIndicate ? GattClientCharacteristicConfigurationDescriptorValue.Indicate : GattClientCharacteristicConfigurationDescriptorValue.Notify).AsTask().Result;
			if (status != GattCommunicationStatus.Success)
				throw new IOException("BLE-GATT-Notify registration failed:" + status.ToString());
			characteristic.ValueChanged -= gattCharacteristicValueChanged;
			characteristic.ValueChanged += gattCharacteristicValueChanged;
			m_registeredCharacteristicNotifies[new CGuidPair(a_serviceUUID, a_characteristicUUID)] = a_bIndicate;
		}

		/// <summary>
		/// Stops the changes of the characteristic
		/// </summary>
		public void unregisterCharacteristicNotify(Guid a_serviceUUID, Guid a_characteristicUUID)
		{
			m_registeredCharacteristicNotifies.Remove(new CGuidPair(a_serviceUUID, a_characteristicUUID));
			GattCharacteristic characteristic = m_servicesDict[a_serviceUUID][a_characteristicUUID];
			characteristic.ValueChanged -= gattCharacteristicValueChanged;
			characteristic.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.None).AsTask().Wait();
		}
	}

	/** \} */
}
