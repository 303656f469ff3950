/*
 * Carries the integer state value that CStateMachine reports to its StateSet and StateRemoved
 * handlers.
 */
using System;

namespace IXRIRIO.Common
{
	public class CStateChangedEventArgs : EventArgs
	{
		#region Properties

		public int state
		{ get; private set; }

		#endregion

		#region Implementation

		public CStateChangedEventArgs(int a_nState)
		{
			state = a_nState;
		}

		#endregion
	}
}
