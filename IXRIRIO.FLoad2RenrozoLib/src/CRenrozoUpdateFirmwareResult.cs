/*
 * Outcome of a firmware update: the device checksum and the version text, which is null without a
 * version.
 */
namespace IXRIRIO.FLoad2RenrozoLib.DeviceFunctions
{
    public class CRenrozoUpdateFirmwareResult
    {
        public uint checksum
        {
            get;
            set;
        }

        public string firmwareversion
        {
            get;
            set;
        }
    }
}
