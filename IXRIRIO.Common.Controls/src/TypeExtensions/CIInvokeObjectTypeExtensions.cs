using System;
using IXRIRIO.PureBaseTools;


namespace IXRIRIO.Common.TypeExtensions
{
	///	<summary>
	///		Provides type extensions for simple tasks directly related to the <see cref="IInvokeObject" /> interface type.
	///	</summary>
	public static class CIInvokeObjectTypeExtensions
	{
		/// <summary>
		///     Method for asynchronous beginInvoke including checking if beginInvoke is required
		/// </summary>
		/// <param name="a_invokeObject"></param>
		/// <param name="a_method"> Delegate of the method to invoke </param>
		/// <param name="a_methodArguments"> Arguments for the delegate </param>
		public static void managedBeginInvoke(this IInvokeObject a_invokeObject, Delegate a_method, params object[] a_methodArguments)
		{
			// Off the owner thread the call is queued and returns at once, so no result or
			// exception reaches the caller.
			if(a_invokeObject.isInvokeRequired)
			{
				a_invokeObject.beginInvoke(a_method, a_methodArguments);
			}
			else
			{
				// On the owner thread the delegate runs synchronously before this method returns,
				// not after the caller finishes.
				a_method.DynamicInvoke(a_methodArguments);
			}
		}

		/// <summary>
		///     Method for synchronous invoke including checking if invoke is required
		/// </summary>
		/// <param name="a_invokeObject"></param>
		/// <param name="a_method"> Delegate of the method to invoke </param>
		/// <param name="a_methodArguments"> Arguments for the delegate </param>
		/// <returns> Return value of the method </returns>
		public static object managedInvoke(this IInvokeObject a_invokeObject, Delegate a_method, params object[] a_methodArguments)
		{
			// Both branches return the delegate's result, boxed as object, so callers cast it
			// back.
			if(a_invokeObject.isInvokeRequired)
			{
				return a_invokeObject.invoke(a_method, a_methodArguments);
			}
			else
			{
				// Already on the owner thread, so the delegate is called directly; exceptions
				// arrive wrapped in TargetInvocationException.
				return a_method.DynamicInvoke(a_methodArguments);
			}
		}    
	}
}
