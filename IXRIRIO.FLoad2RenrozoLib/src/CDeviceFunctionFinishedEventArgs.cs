/*
 * Carries the status snapshot that run passes to functionFinishedEvent handlers when a device
 * function ends.
 */
using System;
using IXRIRIO.FLoad2BaseLib;

namespace IXRIRIO.FLoad2RenrozoLib.DeviceFunctions
{
	public class CDeviceFunctionFinishedEventArgs : EventArgs
	{
		public CDeviceFunctionStatusInfo statusInfo
		{
			get;
			private set;
		}

		public CDeviceFunctionFinishedEventArgs(
			CDeviceFunctionStatusInfo a_statusInfo)
		{
			statusInfo = a_statusInfo;
		}
	}
}
