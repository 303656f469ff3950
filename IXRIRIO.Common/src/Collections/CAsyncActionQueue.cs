using System;
using System.Diagnostics;
using System.Threading;

namespace IXRIRIO.Common.Collections
{
	/// <summary>
	///     A queue of actions that its own thread runs one after another, in the order of queuing.
	///     The thread starts with the queue and ends on Dispose.
	/// </summary>
	public class CAsyncActionQueue<ThreadType> : IDisposable where ThreadType : CAsyncActionQueueThread, new()
	{
		#region constructors
		[DebuggerStepThrough]
		public CAsyncActionQueue()
		: this(null, ApartmentState.MTA)
		{
		}

		[DebuggerStepThrough]
		public CAsyncActionQueue(string a_threadName)
		: this(a_threadName, ApartmentState.MTA)
		{
		}

		[DebuggerStepThrough]
		public CAsyncActionQueue(ApartmentState a_apartmentState)
		: this(null, a_apartmentState)
		{
		}

		public CAsyncActionQueue(string a_threadName, ApartmentState a_apartmentState)
		{
			actionQueueThread = new ThreadType();
			actionQueueThread.threadName = a_threadName;
			actionQueueThread.apartment = a_apartmentState;
			actionQueueThread.startThread();
		}
		#endregion

		/// <summary>
		///     The thread that runs the actions.
		/// </summary>
		protected ThreadType actionQueueThread { get; }

		/// <summary>
		///     Queues a call of a_method with a_args; it runs on the queue thread after the actions
		///     queued before it.
		/// </summary>
		public IAsyncResult enqueueAction(Delegate a_method, params object[] a_args)
		{
			return actionQueueThread.enqueueAction(a_method, a_args);
		}

		/// <summary>
		///     Stops the queue thread once the actions queued so far have run, and waits for it.
		/// </summary>
		public void Dispose()
		{
			actionQueueThread.enqueueAction(new Action(actionQueueThread.stopThread));
			waitForTerminatedQueueThread();
		}

		/// <summary>
		///     Waits for the queue thread to terminate
		/// </summary>
		protected virtual void waitForTerminatedQueueThread()
		{
			actionQueueThread.waitForTerminate();
		}
	}
}
