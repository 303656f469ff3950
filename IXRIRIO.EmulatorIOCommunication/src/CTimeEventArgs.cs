/*
 * Carries the cycle timestamp given to sendReceive to listeners.
 */
using System;

namespace IXRIRIO.EmulatorIOCommunication
{
	public class CTimeEventArgs : EventArgs
	{
		public int time { get; set; }
	}
}
