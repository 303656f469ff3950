using System;

namespace IXRIRIO.TV4Interfaces
{
	/// <summary>
	/// The ID under which a parameter is written to or read from a file; a handler may change it
	/// to map the IDs of one database onto another.
	/// </summary>
	public class CTroFileIDEventArgs : EventArgs
	{
		public CTroFileIDEventArgs(int a_nID)
		{
			id = a_nID;
		}

		public int id { get; set; }
	}
}
