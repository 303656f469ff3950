/*
 * Names a pending operation and its arguments; completion flag and results are settable later.
 */
using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
	public interface IDelayedOperation
	{
		string operationName { get; }
		IList<object> operationArguments { get; }
		bool isCompleted { get; set; }
		IList<object> results { get; set; }
	}
}
