/*
 * Outcome of an action hook: its TResult, the operations it deferred, and how many deferred
 * operations were processed.
 */
using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
	public interface IActionResult
	{
		TResult result { get; }

		IList<IDelayedOperation> delayedPropertyStore { get; }

		int processedDelayedOperationsCount { get; }
	}
}
