using System;
using System.Windows.Threading;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.View4ModuleChooser
{
	public static class CDispatcherObjectExtensions
	{
		/// <summary>
		/// Runs the method on the thread that owns the object, waiting for it to finish.
		/// </summary>
		public static object invoke(this DispatcherObject a_dispatcherObject, Delegate a_method)
		{
			return new CWPFInvokeWrapper(a_dispatcherObject).invoke(a_method);
		}
	}
}
