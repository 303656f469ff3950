/*
 * Base for a background thread whose body is the subclass's workerMain. startThread creates a
 * named thread with the chosen apartment state and runs it. stopThread only raises the terminate
 * flag, which workerMain has to poll, and waitForTerminate joins the thread. isRunning is true
 * from the start of workerMain until it returns.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace IXRIRIO.PureBaseTools
{
	/// <summary>
	/// base class for a worker thread
	/// subclasses usually implement the workerMain method
	/// </summary>
	public abstract class CMyBaseWorkerThread
	{
		volatile bool m_bRunning = false;
		volatile Thread m_thread = null;

		/// <summary>
		/// Volatile, so the worker thread sees a write from stopThread without locks.
		/// </summary>
		protected volatile bool m_bTerminate = false;
		// thread number
		protected int m_nThreadNr;
		// absolute thread count
		static int m_nAbsoluteThreadCount = 0;
		// lock
		static Object m_AbsoluteThreadCountLock = new Object();
		// apartment state
		private ApartmentState m_Apartment = ApartmentState.MTA;

		public CMyBaseWorkerThread()
		{
			lock (m_AbsoluteThreadCountLock)
			{
				// The static counter is shared by all instances and read under a lock, so
				// instances built at the same time still get distinct numbers: 0, 1, 2 and so on.
				m_nThreadNr = m_nAbsoluteThreadCount;
				m_nAbsoluteThreadCount++;
			}
		}

		public CMyBaseWorkerThread(CMyBaseWorkerThread a_parentThread)
		{
			lock (m_AbsoluteThreadCountLock)
			{
				m_nThreadNr = m_nAbsoluteThreadCount;
				m_nAbsoluteThreadCount++;
			}
		}

		#region public methods

		public virtual void startThread()
		{
			if (m_thread != null)
			{
				Debug.WriteLine("Thread already started");
			}

			m_thread = new Thread(threadProc);
			// The apartment is applied only on desktop Windows and before Start, so changing
			// apartment after startThread has no effect on the running thread.
			if (CPlatformDetection.IsWindows && !CPlatformDetection.IsUap)
			{
				m_thread.SetApartmentState(m_Apartment);
			}
			m_thread.Name = getThreadName();

			m_bTerminate = false;
			m_thread.Start();
		}

		public virtual void stopThread()
		{
			if (m_thread == null)
			{
				Debug.WriteLine("Thread not started");
				return;
			}
			m_bTerminate = true;
		}

		public virtual string getThreadName()
		{
			return GetType().FullName;
		}

		public virtual void waitForTerminate()
		{
			if (m_thread == null)
			{
				Debug.WriteLine("Thread not started");
				return;
			}
			m_thread.Join();
			// Clearing the thread makes isRunning report false.
			m_thread = null;
		}

		public bool isTerminating
		{
			get { return m_bTerminate; }
		}

		public virtual bool isRunning
		{

			get
			{
				if (m_thread == null)
				{
					// the thread never ran
					return false;
				}
				return m_bRunning;
			}
		}

		public ApartmentState apartment
		{
			get { return m_Apartment; }
			set { m_Apartment = value; }
		}

		#endregion

		private void threadProc()
		{
			// set this thread running
			m_bRunning = true;
			// start the main loop of the thread
			workerMain();
			// terminate the thread
			m_bRunning = false;
		}

		#region abstract

		// main thread loop
		protected abstract int workerMain();

		#endregion

	}
}
