namespace IXRIRIO.FLoad2BaseLib.DeviceFunctionsImplementation
{
	/// <summary>
	/// Checksum the Renrozo bootloader calculates over a firmware range: the sum of all bytes,
	/// kept to 16 bits.
	/// </summary>
	public static class CRenrozoChecksum
	{
		public static ushort calculate(byte[] a_data)
		{
			ushort nChecksum = 0;

			foreach(byte nByte in a_data)
			{
				nChecksum = (ushort)(nChecksum + nByte);
			}

			return nChecksum;
		}
	}
}
