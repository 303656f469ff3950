using System;
using System.Windows.Threading;


namespace IXRIRIO.Common.TypeExtensions
{
	///	<summary>
	///		Provides type extensions for simple tasks directly related to the <see cref="Dispatcher" /> type.
	///	</summary>
	public static class CDispatcherTypeExtensions
	{
		///	<summary>
		///		Method for asynchronous beginInvoke including checking if beginInvoke is required.
		///	</summary>
		///	
		/// <param name="a_method">
		///		Delegate of the method to invoke.
		/// </param>
		/// 
		/// <param name="a_methodArguments">
		///		Arguments for the delegate.
		/// </param>
		public static void managedBeginInvoke(this Dispatcher a_dispatcher, Delegate a_method, params object[] a_methodArguments)
		{
			// CheckAccess is false when the calling thread is not the one that owns this
			// dispatcher.
			if(!a_dispatcher.CheckAccess())
			{
				// Posted with default priority; the caller continues without waiting.
				a_dispatcher.BeginInvoke(a_method, a_methodArguments);
			}
			else
			{
				// On the dispatcher thread the delegate runs inline and synchronously, not later
				// in the queue.
				a_method.DynamicInvoke(a_methodArguments);
			}
		}
		
		/// <summary>
		///		Method for synchronous invoke including checking if invoke is required.
		/// </summary>
		/// <param name="a_method">
		///		Delegate of the method to invoke.
		/// </param>
		/// 
		/// <param name="a_methodArguments">
		///		Arguments for the delegate.
		///	</param>
		///	
		///	<returns>
		///		Return value of the method.
		///	</returns>
		public static object managedInvoke(this Dispatcher a_dispatcher, Delegate a_method, params object[] a_methodArguments)
		{
			// A direct call on the owning thread avoids a blocking Invoke round trip.
			if(!a_dispatcher.CheckAccess())
			{
				// Blocks the caller until the dispatcher thread has run the delegate.
				return a_dispatcher.Invoke(a_method, a_methodArguments);
			}
			else
			{
				return a_method.DynamicInvoke(a_methodArguments);
			}
		}    
	}
}
