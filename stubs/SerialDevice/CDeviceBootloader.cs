// Stand-in for the bootloader of the serial devices: the bootloader connection opened on a device's
// connection reaches it; its flash is kept across the connections, as the device keeps it.
using IXRIRIO.FLoad2BootloaderDevice;

namespace SerialDevice
{
	/// <summary>
	/// The device runs its application until it is asked to reboot into this bootloader.
	/// </summary>
	public class CDeviceBootloader : CBootloaderDevice
	{
		public static CBootloaderDevice flash { get; set; } = new CBootloaderDevice();

		public CDeviceBootloader() : base(flash)
		{
			isInBootloader = false;
		}
	}
}
