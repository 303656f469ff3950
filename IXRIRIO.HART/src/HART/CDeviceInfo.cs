using System;

namespace IXRIRIO.HART
{
    /// <summary>
    /// This class contains informations of an HART device.
    /// </summary>
    public class CDeviceInfo
    {
        /// <summary>
        /// Parent devices, if it is a sub device.
        /// </summary>
        public CDeviceInfo parentDevice { get; internal set; }
        /// <summary>
        /// HART address in a string format. Same format as Serial port connection
        /// </summary>
        public string address
        {
            get
            {
                // Top-level devices use their own unique address only; sub-devices are prefixed by
                // the parent's.
                if (parentDevice == null)
                {
                    return uniqueAddress;
                }
                else
                {
                    // Example: parent type 0x1234, ID 0x00ABCD, card 1, channel 2, sub-device type
                    // 0x0042, ID 0x000007 gives "0x12340000abcd[1/2]\0x0042000007".
                    return parentDevice.uniqueAddress + "[" + ioCard + "/" + channel + @"]\" + uniqueAddress;
                }
            }

        }

        private string uniqueAddress
        {
            get
            {
                // Four hex digits of type and at least six of ID; a device ID above 0xFFFFFF
                // prints more digits.
                return "0x" + expandedDeviceType.ToString("x4") + deviceID.ToString("x6");
            }
        }
        /// <summary>
        /// HART revision.
        /// </summary>
        public int HARTRev { get; internal set; }
        /// <summary>
        /// Expanded Device type.
        /// </summary>
        public UInt16 expandedDeviceType { get; internal set; }
        /// <summary>
        /// Device revision.
        /// </summary>
        public byte deviceRev { get; internal set; }
        /// <summary>
        /// Device ID
        /// </summary>
        public int deviceID { get; internal set; }
        /// <summary>
        /// Virtual IO Card, 0 if not a sub device
        /// </summary>
        public byte ioCard { get; internal set; }
        /// <summary>
        /// Virtual channel, 0 if not a sub device
        /// </summary>
        public byte channel { get; internal set; }
        /// <summary>
        /// True, if this device is a bridge.
        /// </summary>
        public bool isBridgeDevice { get; internal set; }
        /// <summary>
        /// Long tag of the device. "" if not read.
        /// </summary>
        public string longTag { get; internal set; } = "";
        /// <summary>
        /// The latest error message. "" if no error occurs.
        /// </summary>
        public string error { get; internal set; } = "";
    }
}
