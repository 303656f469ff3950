using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace IXRIRIO.PureBaseTools
{
	/// <summary>
	/// Hybrid sleeper: coarse wait through the multimedia timer or Thread.Sleep, then busy-wait to
	/// the exact time.
	/// </summary>
	public class CMMSleep : IDisposable
	{
		// structure containing information about the resolution of the sleep
		private struct TIMECAPS
		{
			public uint wPeriodMin;
			public uint wPeriodMax;
		}
		// DLLImports
		[DllImport("winmm.dll")]
		static extern uint timeGetDevCaps(out TIMECAPS ptc, uint cbtc);
		[DllImport("winmm.dll")]
		static extern uint timeBeginPeriod(uint uPeriod);
		[DllImport("winmm.dll")]
		static extern uint timeEndPeriod(uint uPeriod);
		// flags
		static uint TIME_ONESHOT = 0;
		static uint TIME_CALLBACK_EVENT_SET = 0x0010;
		[DllImport("winmm.dll")]
		static extern uint timeGetTime();
		[DllImport("winmm.dll")]
		static extern uint timeSetEvent(uint uDelay, uint uResolution, System.Runtime.InteropServices.SafeHandle lpHandle, IntPtr dwUser, uint fuEvent);
		[DllImport("winmm.dll")]
		static extern uint timeKillEvent(uint uTimerID);



		// constructor sets the timer resulution
		public CMMSleep()
		{
			// The winmm calls are Windows-only, and UWP cannot use them.
			if (CPlatformDetection.IsWindows && !CPlatformDetection.IsUap)
			{
				TIMECAPS tc = new TIMECAPS();
				timeGetDevCaps(out tc, (uint)Marshal.SizeOf(tc));
				// Raises system timer resolution to the finest period for the object's lifetime;
				// Dispose must undo it with the same value.
				timeBeginPeriod(tc.wPeriodMin);
			}
		}

		// sets the timer resolution back to the default
		public void Dispose()
		{
			if (CPlatformDetection.IsWindows && !CPlatformDetection.IsUap)
			{
				TIMECAPS tc = new TIMECAPS();
				timeGetDevCaps(out tc, (uint)Marshal.SizeOf(tc));
				timeEndPeriod(tc.wPeriodMin);
			}
		}


		// millisecond sleep function
		public void sleep(int a_nMs)
		{
			// call the microsecond sleep function passing converted parameter
			sleepUs((long)a_nMs * 1000);
		}


		// microsecond sleep function
		public void sleepUs(long a_nUs)
		{
			// sanity check - negative times mean no sleep
			if (a_nUs < 0)
				return;

			// create a performance counter
			CPerformanceCounter counter = new CPerformanceCounter();
			counter.start();

			if (CPlatformDetection.IsWindows && !CPlatformDetection.IsUap)
			{
				AutoResetEvent ev = new AutoResetEvent(false);
				TIMECAPS tc = new TIMECAPS();
				timeGetDevCaps(out tc, (uint)Marshal.SizeOf(tc));

				// calculate the window in which the wake up should be
				uint ms = (uint)(a_nUs / 1000);
				// Wakes one minimum period early, e.g. 10 ms with a 1 ms period sets a 9 ms
				// one-shot timer, leaving the rest to the busy wait.
				if (ms > tc.wPeriodMin)
				{
					// set a callback - the callback should release the wait handle
					uint timer = timeSetEvent(ms - tc.wPeriodMin, tc.wPeriodMin, ev.SafeWaitHandle, IntPtr.Zero, TIME_ONESHOT | TIME_CALLBACK_EVENT_SET);

					// wait for the timer callback to fire
					ev.WaitOne();

					// kill the timer
					timeKillEvent(timer);
				}
			}
			else // not Windows or UWP
			{
				long ms = a_nUs / 1000;
				// Sleeps 4 ms short, e.g. 12 ms sleeps 8 and spins the rest; below 5 ms it only
				// spins.
				if (ms >= 5) // give the scheduler air (5 ms)
					Thread.Sleep((int)ms - 4); // minus resolution of thread (lowest win10 resolution is 5ms)
			}

			// busy sleep for the rest of the time
			while (counter.endus() < a_nUs) ;
		}
	}
}
