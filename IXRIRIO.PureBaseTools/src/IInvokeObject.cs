using System;

namespace IXRIRIO.PureBaseTools
{
	/// <summary>
	/// Runs delegates on the thread that owns the implementing object (a UI dispatcher, a worker
	/// queue, or directly on the caller).
	/// </summary>
	public interface IInvokeObject
	{
		object invoke(Delegate a_method);
		object invoke(Delegate a_method, params object[] a_args);
		void beginInvoke(Delegate a_method);
		void beginInvoke(Delegate a_method, params object[] a_args);
		bool isInvokeRequired { get; }
		void pumpInvokes();
	}
}
