/*
 * Adapts a CDispatcher to SynchronizationContext: Post queues the callback and returns, while Send
 * queues it and blocks until a dispatch call runs it. Copies share the dispatcher, and two
 * contexts are equal, with equal hashes, when they wrap the same dispatcher instance.
 */
using System.Threading;

namespace IXRIRIO.PureBaseTools
{
	/// <summary>
	/// synchronisation context class used to implement qustom awaiters
	/// </summary>
	public class CDispatcherSynchronisationContext : SynchronizationContext
	{
		private CDispatcher m_dispatcher;

		public CDispatcherSynchronisationContext(CDispatcher a_dispatcher)
		{
			m_dispatcher = a_dispatcher;
		}

		public override SynchronizationContext CreateCopy()
		{
			return new CDispatcherSynchronisationContext(m_dispatcher);
		}

		public override bool Equals(object obj)
		{
			return obj is CDispatcherSynchronisationContext && ((CDispatcherSynchronisationContext)obj).m_dispatcher == m_dispatcher;
		}

		public override int GetHashCode()
		{
			return m_dispatcher.GetHashCode();
		}

		public override void Send(SendOrPostCallback a_callback, object a_state)
		{
			m_dispatcher.send(a_callback, a_state);
		}

		public override void Post(SendOrPostCallback a_callback, object a_state)
		{
			m_dispatcher.post(a_callback, a_state);
		}
	}
}
