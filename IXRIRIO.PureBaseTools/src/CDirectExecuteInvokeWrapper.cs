/*
 * Runs every delegate at once on the calling thread through DynamicInvoke, so beginInvoke is
 * synchronous too, isInvokeRequired is always false and pumpInvokes does nothing.
 */
using System;

namespace IXRIRIO.PureBaseTools
{
	public class CDirectExecuteInvokeWrapper : IInvokeObject
	{
		#region IInvokeObject Members

		public object invoke(Delegate a_method)
		{
			return a_method.DynamicInvoke();
		}
		public object invoke(Delegate a_method, params object[] a_args)
		{
			return a_method.DynamicInvoke(a_args);
		}
		public void beginInvoke(Delegate a_method)
		{
			a_method.DynamicInvoke();
		}
		public void beginInvoke(Delegate a_method, params object[] a_args)
		{
			a_method.DynamicInvoke(a_args);
		}
		public bool isInvokeRequired
		{
			get { return false; }
		}
		public void pumpInvokes() { }

		#endregion
	}
}
