using System.Collections.Generic;
using System.Threading;

namespace IXRIRIO.PureBaseTools
{
	/// <summary>
	/// class implementing a simple dispatcher
	/// </summary>
	public class CDispatcher
	{
		class CInvokeInfo
		{
			public CInvokeInfo(SendOrPostCallback a_callback, object a_state)
			{
				callback = a_callback;
				state = a_state;
			}

			public SendOrPostCallback callback { get; }
			public object state { get; }

			public AutoResetEvent waitEvent { get; } = new AutoResetEvent(false);
		}

		/// <summary>
		/// dispatch all pending invokes
		/// </summary>
		public void dispatch()
		{
			CInvokeInfo[] invokeInfos;
			lock (m_queue)
			{
				invokeInfos = m_queue.ToArray();
				m_queue.Clear();
				// Reset happens under the lock together with clearing, so a post arriving right
				// after sets the event again.
				m_dispatchEvent.Reset();
			}
			// Callbacks run outside the lock so they may post or send further work without
			// deadlocking.
			for (int i = 0; i < invokeInfos.Length; i++)
			{
				CInvokeInfo invokeInfo = invokeInfos[i];
				try
				{
					invokeInfo.callback(invokeInfo.state);
				}
				catch
				{
					// Items not yet run go back to the front of the queue for the next dispatch.
					lock (m_queue)
					{
						for (int j = invokeInfos.Length - 1; j > i; j--)
						{
							m_queue.Insert(0, invokeInfos[j]);
						}
						if (m_queue.Count > 0)
						{
							m_dispatchEvent.Set();
						}
					}
					throw;
				}
				finally
				{
					// Releases a sender blocked in send; posted items have no waiter.
					invokeInfo.waitEvent.Set();
				}
			}
		}

		/// <summary>
		/// return true if there are no pending invokes
		/// </summary>
		public bool isDispatcherEmpty { get { lock (m_queue) { return m_queue.Count == 0; } } }

		/// <summary>
		/// wait until there are pending invokes
		/// </summary>
		public void waitForDispatch()
		{
			m_dispatchEvent.WaitOne();
		}

		/// <summary>
		/// put the SendOrPostCallback delegate onto the queue and wait until it gets executed
		/// </summary>
		/// <param name="a_callback"></param>
		/// <param name="a_state"></param>
		public void send(SendOrPostCallback a_callback, object a_state)
		{
			CInvokeInfo invokeInfo = new CInvokeInfo(a_callback, a_state);
			lock (m_queue)
			{
				m_queue.Add(invokeInfo);
				// Only the transition from empty to non-empty needs to signal; later items are
				// picked up by the same dispatch.
				if (m_queue.Count == 1)
				{
					m_dispatchEvent.Set();
				}
			}
			// Blocks until dispatch runs this item, so calling send from the dispatching thread
			// itself never returns.
			invokeInfo.waitEvent.WaitOne();
		}

		/// <summary>
		/// put the SendOrPostCallback delegate onto the queue 
		/// </summary>
		/// <param name="a_callback"></param>
		/// <param name="a_state"></param>
		public void post(SendOrPostCallback a_callback, object a_state)
		{
			CInvokeInfo invokeInfo = new CInvokeInfo(a_callback, a_state);
			lock (m_queue)
			{
				m_queue.Add(invokeInfo);
				if (m_queue.Count == 1)
				{
					m_dispatchEvent.Set();
				}
			}
		}

		private ManualResetEvent m_dispatchEvent = new ManualResetEvent(false);
		private List<CInvokeInfo> m_queue = new List<CInvokeInfo>();
	}
}
