using System;
using System.Collections.Generic;
using System.Threading;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.Common.Collections
{
	/// <summary>
	///     The thread of a CAsyncActionQueue: runs the queued actions one after another, in the
	///     order of queuing.
	/// </summary>
	public class CAsyncActionQueueThread : CMyWorkerThread
	{
		/// <summary>
		///     One queued delegate call. When it has run, AsyncState holds the delegate's result and
		///     the wait handle is set.
		/// </summary>
		protected sealed class CAsyncAction : IAsyncResult
		{
			private readonly Delegate m_method;
			private readonly object[] m_args;
			private readonly ManualResetEvent m_doneEvent = new ManualResetEvent(false);

			public CAsyncAction(Delegate a_method, object[] a_args)
			{
				m_method = a_method;
				m_args = a_args;
			}

			public object AsyncState { get; private set; }

			public WaitHandle AsyncWaitHandle
			{
				get { return m_doneEvent; }
			}

			public bool CompletedSynchronously
			{
				get { return false; }
			}

			public bool IsCompleted { get; private set; }

			/// <summary>
			///     An exception of the delegate is traced; it does not end the queue thread.
			/// </summary>
			public void execute()
			{
				try
				{
					AsyncState = m_method.DynamicInvoke(m_args);
				}
				catch (Exception exception)
				{
					CTracer.traceException("CAsyncActionQueueThread.execute", exception);
				}
				finally
				{
					IsCompleted = true;
					m_doneEvent.Set();
				}
			}
		}

		private readonly Queue<CAsyncAction> m_actions = new Queue<CAsyncAction>();
		private readonly AutoResetEvent m_autoResetEvent = new AutoResetEvent(false);

		/// <summary>
		///     The thread's name; the type name when null.
		/// </summary>
		public string threadName { get; set; }

		public override string getThreadName()
		{
			return threadName ?? base.getThreadName();
		}

		/// <summary>
		///     Queues a call of a_method with a_args and returns its IAsyncResult.
		/// </summary>
		public IAsyncResult enqueueAction(Delegate a_method, params object[] a_args)
		{
			CAsyncAction action = new CAsyncAction(a_method, a_args);
			lock (m_actions)
			{
				m_actions.Enqueue(action);
			}
			m_autoResetEvent.Set();
			return action;
		}

		/// <summary>
		///     Also wakes the thread, so that it sees the request.
		/// </summary>
		public override void stopThread()
		{
			base.stopThread();
			m_autoResetEvent.Set();
		}

		protected int actionQueueCount
		{
			get
			{
				lock (m_actions)
				{
					return m_actions.Count;
				}
			}
		}

		/// <summary>
		///     Set on each queued action and on stopThread.
		/// </summary>
		protected AutoResetEvent autoResetEvent
		{
			get { return m_autoResetEvent; }
		}

		protected CAsyncAction dequeueAction()
		{
			lock (m_actions)
			{
				return m_actions.Dequeue();
			}
		}

		protected override int workerMain()
		{
			while (!isTerminating)
			{
				while (actionQueueCount > 0)
				{
					dequeueAction().execute();
				}
				autoResetEvent.waitNonPumping(Timeout.Infinite);
			}
			return 0;
		}
	}
}
