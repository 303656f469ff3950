/*
 * Runs device functions on a worker thread that can be paused at a safe point between runs.
 * startDeviceFunctionAsync hands over one function at a time under m_myLock. On a non-cyclic
 * thread, workerMain runs that function and then clears it so the next one is accepted; a cyclic
 * thread reruns the same function every 100 ms. allowRunning and safePoint form a handshake
 * through two auto-reset events, so a caller can halt the worker only between runs.
 */
using System.Threading;
using System;

using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.FLoad2RenrozoLib.DeviceFunctions
{
	internal class CDeviceFunctionThread : CMyBaseWorkerThread
	{
		private readonly object m_myLock = new object();
		private readonly AutoResetEvent m_triggerAllowRunningEvent = new AutoResetEvent(false);
		private readonly AutoResetEvent m_triggerSafePositionEvent = new AutoResetEvent(false);

		/// <summary>
		/// Starts false, so the worker waits in safePoint until allowRunning(true) is called.
		/// </summary>
		private volatile bool m_bAllowRunning = false;
		private bool m_bCyclicThread = false;
		private volatile bool m_bInSafePosition = false;

		public CBaseDeviceFunction currentDeviceFunction
		{
			get;
			private set;
		}

		public bool hasWork
		{
			get
			{
				lock(m_myLock)
				{
					return currentDeviceFunction != null;
				}
			}
		}

		public CDeviceFunctionThread(
			bool a_bCyclicThread)
		{
			m_bCyclicThread = a_bCyclicThread;
		}

		/// <summary>
		/// Sets isCancelled on the current function so its polling and retry loops can return
		/// early.
		/// </summary>
		public override void stopThread()
		{
			base.stopThread();

			if(currentDeviceFunction != null)
			{
				currentDeviceFunction.isCancelled = true;
			}
		}

		protected override int workerMain()
		{
			while(!m_bTerminate)
			{
				safePoint();

				if(m_bTerminate)
				{
					break;
				}

				CBaseDeviceFunction deviceFunction = currentDeviceFunction;
				if(deviceFunction != null)
				{
					deviceFunction.run();
				}

				// On a cyclic thread the function is never cleared, so startDeviceFunctionAsync
				// keeps throwing for as long as the thread runs.
				if(!m_bCyclicThread)
				{
					// Clearing the function here lets startDeviceFunctionAsync accept the next
					// one; a function queued since the check above is kept for the next pass.
					lock(m_myLock)
					{
						if(currentDeviceFunction == deviceFunction)
						{
							currentDeviceFunction = null;
						}
					}
				}
				else
				{
					Thread.Sleep(100);
				}
			}

			return 0;
		}

		#region Synchronization stuff

		/// <summary>
		/// Passing false blocks until the worker reports it is parked in safePoint or termination
		/// is flagged, waking every 100 ms to recheck.
		/// </summary>
		public void allowRunning(bool a_bAllowRunning)
		{
			if(a_bAllowRunning == m_bAllowRunning)
			{
				return;
			}

			m_bAllowRunning = a_bAllowRunning;
			m_triggerAllowRunningEvent.Set();
			if(!m_bAllowRunning)
			{
				while(!m_bInSafePosition
					&& !m_bTerminate)
				{
					m_triggerSafePositionEvent.WaitOne(100, false);
				}
			}
		}

		/// <summary>
		/// Signals a waiting allowRunning(false), then parks until running is allowed again or
		/// termination is flagged.
		/// </summary>
		protected void safePoint()
		{
			m_bInSafePosition = true;
			if(!m_bAllowRunning)
			{
				m_triggerSafePositionEvent.Set();
			}
			while(!m_bAllowRunning && !m_bTerminate)
			{
				m_triggerAllowRunningEvent.WaitOne(100, false);
			}
			m_bInSafePosition = false;
		}

		#endregion

		/// <summary>
		/// Accepts a function only when none is pending; otherwise it traces the clash and throws
		/// InvalidOperationException.
		/// </summary>
		internal void startDeviceFunctionAsync(CBaseDeviceFunction a_deviceFunction)
		{
			lock(m_myLock)
			{
			if(currentDeviceFunction != null)
			{
				CTracer.traceError(
					"CDeviceFunctionThread.startDeviceFunctionAsync",
					"There is already a device function running! Current device function: " + currentDeviceFunction.name + " New device function: " + a_deviceFunction.name);
				throw new InvalidOperationException(
					"There is already a device function running!");
			}
			currentDeviceFunction = a_deviceFunction;
			}
		}
	}
}
