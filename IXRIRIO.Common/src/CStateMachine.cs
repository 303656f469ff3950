/*
 * Keeps integer bit flags and raises StateSet or StateRemoved after each change, passing the bits
 * the caller named rather than the resulting state; reset clears everything and reports the
 * previous whole state.
 */
using System;

namespace IXRIRIO.Common
{
	public class CStateMachine
	{
		#region Members

		int m_nState;

		#endregion

		#region Events

		public event EventHandler<CStateChangedEventArgs> StateRemoved;

		public event EventHandler<CStateChangedEventArgs> StateSet;

		#endregion // Events

		#region Implementation

		/// <summary>
		/// True only if every bit of a_nState is present: with state 0101, 0100 is set but 0110 is
		/// not; 0 always counts as set.
		/// </summary>
		public bool isStateSet(int a_nState)
		{
			return (m_nState & a_nState) == a_nState;
		}

		public void removeState(int a_nState)
		{
			m_nState &= ~a_nState;
			if (StateRemoved != null)
			{
				StateRemoved(this, new CStateChangedEventArgs(a_nState));
			}
		}

		public void reset()
		{
			int nTempState = m_nState;
			m_nState = 0;
			if (StateRemoved != null)
			{
				StateRemoved(this, new CStateChangedEventArgs(nTempState));
			}
		}

		public void setState(int a_nState)
		{
			m_nState |= a_nState;
			if (StateSet != null)
			{
				StateSet(this, new CStateChangedEventArgs(a_nState));
			}
		}

		#endregion // Implementation
	}
}
