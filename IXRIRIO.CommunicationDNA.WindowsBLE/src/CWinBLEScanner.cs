using System;
using System.Linq;
using Windows.Devices.Bluetooth.Advertisement;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Microsoft.Win32;
using Windows.Devices.Radios;
using IXRIRIO.BasicSerialComm.BLE;

namespace IXRIRIO.CommunicationDNA.WindowsBLE
{
	/**
	* \defgroup WindowsBLE_group WindowsBLE_group
	* WindowsBLE_group is part of Communication DNA
	* \{
	*/
	/// <summary>
	/// Windows implementation of the IBLEScanner interface
	/// </summary>
	public class CWinBLEScanner : IBLEScanner
	{
		List<CWinBLEDevice> m_devices;

		/// <summary>
		/// Return a IBLEDevice instance from it BLE address. getDevices should have been called once before.
		/// </summary>
		/// <param name="a_strAddress">BLE address of the device</param>
		/// <returns>IBLEDevice corresponding to the BLE address</returns>
		public IBLEDevice getDeviceFromBLEAddress(string a_strAddress)
		{
			// First use triggers a 5 second targeted scan, which stops early once the address is
			// seen.
			if (m_devices == null)
				updateInternalDeviceList(TimeSpan.FromSeconds(5), a_strAddress);
			// Matching ignores case, so "aa:bb:…" and "AA:BB:…" find the same device.
			var bleDevice = m_devices.FirstOrDefault((d) => string.Equals(d.bleAddress, a_strAddress, StringComparison.OrdinalIgnoreCase));
			if (bleDevice == null) //did not find it, so try again first
			{
				// A second scan replaces the list and disposes every previously found device
				// before searching again.
				updateInternalDeviceList(TimeSpan.FromSeconds(5), a_strAddress);
				bleDevice = m_devices.FirstOrDefault((d) => string.Equals(d.bleAddress, a_strAddress, StringComparison.OrdinalIgnoreCase));
				if (bleDevice == null)
				{
					throw new Exception("Device not found!");
				}
			}
			return bleDevice;
		}

		/// <summary>
		/// Scan for connected BLE Devices. Returns all devices that have the SCEM UART service.
		/// </summary>
		/// <param name="a_scanDuration">Scan duration</param>
		/// <returns>IEnumarable of BLE devices</returns>
		public IEnumerable<IBLEDevice> getDevices(TimeSpan a_scanDuration)
		{
			updateInternalDeviceList(a_scanDuration, null);
			// Only devices that advertised the SUS service are returned; the rest stay in the
			// internal list.
			return m_devices.Where(d => d.hasSUS);
		}

		/// <summary>
		/// Build the internal list of BLE devices. To be called from getDevices and getDeviceFromBLEAddress
		/// </summary>
		/// <param name="a_scanDuration">Scan duration</param>
		/// <param name="a_strSearchAddress">BLE Device we are looking for</param>
		private void updateInternalDeviceList(TimeSpan a_scanDuration, string a_strSearchAddress)
		{
			clearExistingDevices();
			m_devices = new List<CWinBLEDevice>();

			//APIs are new in windows 10.0.1700, so check the release ID before accessing them:
			int.TryParse((string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ReleaseId", "0"), out int releaseId);
			if (releaseId <= 1709)
				return;

			bool bRadioOn = false;
			// Runs the async radio check on the thread pool and blocks, avoiding a deadlock on a
			// caller's synchronization context.
			Task.Run(async () =>
			{
				bRadioOn = await checkRadioAsync();
			}).Wait();
			if (!bRadioOn)
				return;
			updateDeviceListInternal(a_scanDuration, a_strSearchAddress);
		}

		/// <summary>
		/// OS independent implementation of updateDeviceList.
		/// </summary>
		/// <param name="a_scanDuration">Scan duration</param>
		/// <param name="a_strSearchAddress">BLE Device we are looking for</param>
		private void updateDeviceListInternal(TimeSpan a_scanDuration, string a_strSearchAddress)
		{
			var BLEAdWatcher = new BluetoothLEAdvertisementWatcher { ScanningMode = BluetoothLEScanningMode.Active };

			// We do not have any APIs to filter the BLE devices, therefore we use a simple hashset to see if we found a new device or if we have seen it before
			HashSet<ulong> foundDevices = new HashSet<ulong>();
			//register for scan results, instead of calling stop on the scanner or IObserver Oncomplete, since both will lead to an exception on dispose?
			BLEAdWatcher.Received += (s, args) =>
			{
				// Received fires on WinRT threads, so the list and the hash set are only touched
				// under this lock.
				lock (m_devices)
				{
					// Do not add the same device more than once
					if (foundDevices.Contains(args.BluetoothAddress))
					{
						// Known address: only refresh its flags, name and RSSI instead of adding a
						// duplicate entry.
						m_devices.First((d) => d.address == args.BluetoothAddress).reparseAdvArgs(args);
						return;
					}
					//so this is a new device
					foundDevices.Add(args.BluetoothAddress);
					m_devices.Add(new CWinBLEDevice(args));

					//perhaps we are searching for a special device then we can stop searching as soon as we found it
					if (a_strSearchAddress != null)
					{
						// Stopping here raises Stopped, which ends the wait below before the scan
						// duration runs out.
						if (m_devices.Last().bleAddress.ToLowerInvariant() == a_strSearchAddress.ToLowerInvariant())
							BLEAdWatcher.Stop();
					}

				}
			};
			// wait until the scan is done
			ManualResetEvent stoppedEvent = new ManualResetEvent(false);
			BLEAdWatcher.Stopped += (s, args) =>
			{
				stoppedEvent.Set();
			};

			BLEAdWatcher.Start();
			// On timeout the watcher is stopped and the second wait blocks until Stopped confirms
			// it, so no Received callback runs after this method returns.
			if (!stoppedEvent.WaitOne(a_scanDuration))
			{
				BLEAdWatcher.Stop();
				stoppedEvent.WaitOne();
			}
		}

		/// <summary>
		/// Turn on radio if it is not turned on yet.
		/// </summary>
		public static async Task<bool> checkRadioAsync()
		{
			var radios = await Radio.GetRadiosAsync();
			Radio bluetooth = radios.FirstOrDefault((radio) => radio.Kind == RadioKind.Bluetooth);
			if (bluetooth == null)
				return false;
			if (bluetooth.State != RadioState.On)
			{
				// Turning the radio on needs user or system permission; without it the scan is
				// skipped and reports no devices.
				var access = await Radio.RequestAccessAsync();
				if (access == RadioAccessStatus.Allowed)
				{
					await bluetooth.SetStateAsync(RadioState.On);
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Cleans up native BLE devices
		/// </summary>
		public void Dispose()
		{
			clearExistingDevices();
		}

		/// <summary>
		/// Clear all existing BLE Devices. This is required to avoid memory leaks.
		/// </summary>
		private void clearExistingDevices()
		{
			if (m_devices != null)
			{
				foreach (var d in m_devices)
				{
					d.Dispose();
				}
				// Set to null so getDeviceFromBLEAddress rescans instead of using disposed
				// devices.
				m_devices = null;
			}
		}
	}

	/** \} */
}
