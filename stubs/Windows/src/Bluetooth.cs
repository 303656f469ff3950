// Stand-in for Windows.Devices.Bluetooth, .Advertisement and .GenericAttributeProfile (WinRT): no Bluetooth adapter, so a scan receives nothing and no device opens.
using System;
using System.Collections.Generic;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Devices.Bluetooth
{
	public enum BluetoothConnectionStatus
	{
		Disconnected,
		Connected
	}

	public enum BluetoothCacheMode
	{
		Cached,
		Uncached
	}

	public class BluetoothLEDevice : IDisposable
	{
		private BluetoothLEDevice()
		{
		}

		/// <summary>
		/// null: no device with this address can be reached
		/// </summary>
		public static IAsyncOperation<BluetoothLEDevice> FromBluetoothAddressAsync(ulong bluetoothAddress)
		{
			return new CCompletedOperation<BluetoothLEDevice>(null);
		}

		public BluetoothConnectionStatus ConnectionStatus
		{
			get { return BluetoothConnectionStatus.Disconnected; }
		}

		public event TypedEventHandler<BluetoothLEDevice, object> ConnectionStatusChanged;

		public IAsyncOperation<GattDeviceServicesResult> GetGattServicesAsync(BluetoothCacheMode cacheMode)
		{
			return new CCompletedOperation<GattDeviceServicesResult>(new GattDeviceServicesResult());
		}

		public void Dispose()
		{
		}
	}
}

namespace Windows.Devices.Bluetooth.Advertisement
{
	public enum BluetoothLEScanningMode
	{
		Passive,
		Active
	}

	public class BluetoothLEAdvertisement
	{
		public IList<Guid> ServiceUuids { get; } = new List<Guid>();

		public string LocalName { get; set; }
	}

	public class BluetoothLEAdvertisementReceivedEventArgs
	{
		private BluetoothLEAdvertisementReceivedEventArgs()
		{
		}

		public ulong BluetoothAddress { get; private set; }

		public BluetoothLEAdvertisement Advertisement { get; private set; }

		public short RawSignalStrengthInDBm { get; private set; }
	}

	public class BluetoothLEAdvertisementWatcherStoppedEventArgs
	{
	}

	/// <summary>
	/// Without an adapter no advertisement arrives; Stop ends the scan at once.
	/// </summary>
	public class BluetoothLEAdvertisementWatcher
	{
		private bool m_bStarted;

		public BluetoothLEScanningMode ScanningMode { get; set; }

		public event TypedEventHandler<BluetoothLEAdvertisementWatcher, BluetoothLEAdvertisementReceivedEventArgs> Received;

		public event TypedEventHandler<BluetoothLEAdvertisementWatcher, BluetoothLEAdvertisementWatcherStoppedEventArgs> Stopped;

		public void Start()
		{
			m_bStarted = true;
		}

		public void Stop()
		{
			if (!m_bStarted)
				return;
			m_bStarted = false;
			Stopped?.Invoke(this, new BluetoothLEAdvertisementWatcherStoppedEventArgs());
		}
	}
}

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
	public enum GattCommunicationStatus
	{
		Success,
		Unreachable
	}

	public enum GattClientCharacteristicConfigurationDescriptorValue
	{
		None,
		Notify,
		Indicate
	}

	public class GattDeviceServicesResult
	{
		internal GattDeviceServicesResult()
		{
		}

		public IReadOnlyList<GattDeviceService> Services { get; } = new GattDeviceService[0];
	}

	public class GattDeviceService : IDisposable
	{
		private GattDeviceService()
		{
		}

		public Guid Uuid { get; private set; }

		public IAsyncOperation<GattCharacteristicsResult> GetCharacteristicsAsync()
		{
			return new CCompletedOperation<GattCharacteristicsResult>(new GattCharacteristicsResult());
		}

		public void Dispose()
		{
		}
	}

	public class GattCharacteristicsResult
	{
		internal GattCharacteristicsResult()
		{
		}

		public IReadOnlyList<GattCharacteristic> Characteristics { get; } = new GattCharacteristic[0];
	}

	public class GattReadResult
	{
		internal GattReadResult()
		{
		}

		public GattCommunicationStatus Status { get; private set; } = GattCommunicationStatus.Unreachable;

		public IBuffer Value { get; private set; }
	}

	public class GattValueChangedEventArgs
	{
		private GattValueChangedEventArgs()
		{
		}

		public IBuffer CharacteristicValue { get; private set; }
	}

	public class GattCharacteristic
	{
		private GattCharacteristic()
		{
		}

		public Guid Uuid { get; private set; }

		public GattDeviceService Service { get; private set; }

		public event TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> ValueChanged;

		public IAsyncOperation<GattCommunicationStatus> WriteValueAsync(IBuffer value)
		{
			return new CCompletedOperation<GattCommunicationStatus>(GattCommunicationStatus.Unreachable);
		}

		public IAsyncOperation<GattReadResult> ReadValueAsync()
		{
			return new CCompletedOperation<GattReadResult>(new GattReadResult());
		}

		public IAsyncOperation<GattCommunicationStatus> WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue clientCharacteristicConfigurationDescriptorValue)
		{
			return new CCompletedOperation<GattCommunicationStatus>(GattCommunicationStatus.Unreachable);
		}
	}
}
