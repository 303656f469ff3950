/*
 * Worker thread base like the plain variant, with an optional IInvokeObject. If workerMain returns
 * without a stopThread call, a self-terminate event is raised through that object. The object is
 * passed in, taken from a parent worker, or null, and when it is null the event is never raised.
 * The sleep helper and the pumping overload of waitForTerminate let a thread wait while still
 * reacting to termination or queued invokes.
 */
using System;
using System.Threading;

namespace IXRIRIO.PureBaseTools
{
	/// <summary>
	/// base class for a worker thread
	/// subclasses usually implement the workerMain method
	/// </summary>
	public abstract class CMyWorkerThread
	{
		volatile Boolean m_bRunning = false;
		volatile Thread m_thread = null;

		protected volatile IInvokeObject m_IInvokeObject;
		protected volatile Boolean m_bTerminate = false;
		// thread number
		protected Int32 m_nThreadNr;
		// absolute thread count
		static Int32 m_nAbsoluteThreadCount = 0;
		// lock
		static Object m_AbsoluteThreadCountLock = new Object();
		// apartment state
		private ApartmentState m_Apartment = ApartmentState.MTA;

		public delegate void SelfTerminateDelegate(object sender, EventArgs args);

		#region creation
		public CMyWorkerThread()
		{
			m_IInvokeObject = null;
			lock (m_AbsoluteThreadCountLock)
			{
				m_nThreadNr = m_nAbsoluteThreadCount;
				m_nAbsoluteThreadCount++;
			}
		}

		public CMyWorkerThread(IInvokeObject a_InvokeObject)
		{
			m_IInvokeObject = a_InvokeObject;
			lock (m_AbsoluteThreadCountLock)
			{
				m_nThreadNr = m_nAbsoluteThreadCount;
				m_nAbsoluteThreadCount++;
			}
		}

		public CMyWorkerThread(CMyWorkerThread a_parentThread)
		{
			// The child shares the parent's invoke object, so its self-terminate event goes
			// through the same target.
			m_IInvokeObject = a_parentThread.m_IInvokeObject;
			lock (m_AbsoluteThreadCountLock)
			{
				m_nThreadNr = m_nAbsoluteThreadCount;
				m_nAbsoluteThreadCount++;
			}
		}
		#endregion

		private event SelfTerminateDelegate m_OnThreadSelfTerminateEventHandler;

		public void addOnThreadSelfTerminate(SelfTerminateDelegate a_handler)
		{
			m_OnThreadSelfTerminateEventHandler += a_handler;
		}
		public void removeOnThreadSelfTerminate(SelfTerminateDelegate a_handler)
		{
			m_OnThreadSelfTerminateEventHandler -= a_handler;
		}

		#region public methods

		public virtual void startThread()
		{
			m_thread = new Thread(threadProc);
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
			// Copied to a local because threadProc sets m_thread to null when the worker ends by
			// itself, which could happen between the null check and Join.
			Thread thread = m_thread;
			if (thread == null)
			{
				return;
			}
			thread.Join();
			m_thread = null;
		}

		public virtual void waitForTerminate(bool a_bDoEvents)
		{
			if (a_bDoEvents && m_IInvokeObject != null)
			{
				if (m_thread == null)
				{
					return;
				}
				// Instead of blocking in Join, pumps the invoke object every 20 ms while the
				// worker runs, so the final Join returns almost at once.
				while (m_bRunning)
				{
					m_IInvokeObject.pumpInvokes();
					Thread.Sleep(20);
				}
			}
			waitForTerminate();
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

			// m_bTerminate is still false only when workerMain returned without stopThread; only
			// then is m_thread cleared and the handlers invoked, and any exception they throw is
			// swallowed.
			if (!m_bTerminate)
			{
				// self terminating
				m_thread = null;
				if (m_IInvokeObject != null)
				{
					try
					{
                        m_IInvokeObject.invoke(m_OnThreadSelfTerminateEventHandler,this, EventArgs.Empty);
					}
					catch
					{}
				}
			}
		}

		protected void sleep(Int32 a_nMS)
		{
			CPerformanceCounter counter = new CPerformanceCounter();
			counter.start();

			// Sleeps in 50 ms steps and stops early once stopThread is called; sleep(120) wakes at
			// about 50, 100 and 150 ms, so it returns after roughly 150 ms.
			while (counter.endms() < a_nMS && !m_bTerminate)
			{
				Thread.Sleep(50);
			}
		}

		#region abstract

		// main thread loop
		protected abstract Int32 workerMain();

		#endregion

	}
}
