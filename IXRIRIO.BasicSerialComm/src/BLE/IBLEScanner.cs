/*
 * Finds BLE devices either by scanning for a set duration or directly by address.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.BasicSerialComm.BLE
{
	public interface IBLEScanner
	{
		IEnumerable<IBLEDevice> getDevices(TimeSpan a_scanDuration);
		IBLEDevice getDeviceFromBLEAddress(string a_strAddress);
	}
}
