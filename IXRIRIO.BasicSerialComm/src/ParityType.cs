namespace IXRIRIO.BasicSerialComm
{
	/// <summary>
	///   Identifies the parity bit type of a serial communication.
	/// </summary>
	public enum ParityType
	{
		/// <summary>
		/// Values are fixed so stored or converted numbers keep their meaning.
		/// </summary>
		NONE = 0,
		ODD = 1,
		EVEN = 2,
		MARK = 3,
		SPACE = 4
	}
}
