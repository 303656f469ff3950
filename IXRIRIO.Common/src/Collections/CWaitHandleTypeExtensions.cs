using System.Threading;

namespace IXRIRIO.Common.Collections
{
	public static class CWaitHandleTypeExtensions
	{
		/// <summary>
		/// Waits for the handle without running the calling thread's message loop (no DoEvents),
		/// so no queued invoke of that thread runs during the wait. True when signalled.
		/// </summary>
		public static bool waitNonPumping(this WaitHandle a_waitHandle, int a_nMillisecondsTimeout)
		{
			return a_waitHandle.WaitOne(a_nMillisecondsTimeout, false);
		}
	}
}
