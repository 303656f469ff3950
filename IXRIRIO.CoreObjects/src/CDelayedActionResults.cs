/*
 * Carries the outcome of an action that may defer work. ok records how many delayed operations
 * were processed, and abort marks the action aborted. Both delay overloads mark it Delayed and
 * gather the pending IDelayedOperation objects in a list the instance owns, earlier ones first and
 * the new one last. CDelayedOperationDesc is a plain settable holder for one such operation.
 */
using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
	public class CDelayedActionResult : IActionResult
	{
		private List<IDelayedOperation> m_delayedPropertyStore = new List<IDelayedOperation>();

		private CDelayedActionResult(int a_nProcessedDelayedOperationsCount)
		{
			this.processedDelayedOperationsCount = a_nProcessedDelayedOperationsCount;
			this.result = TResult.OK;
		}

		public static CDelayedActionResult ok(int a_nProcessedDelayedOperationsCount)
		{
			return new CDelayedActionResult(a_nProcessedDelayedOperationsCount);
		}

		private CDelayedActionResult()
		{
			this.result = TResult.Abort;
		}

		public int processedDelayedOperationsCount { get; private set; }

		public static CDelayedActionResult abort()
		{
			return new CDelayedActionResult();
		}

		public static CDelayedActionResult delay(IDelayedOperation a_delayedOperation)
		{
			return new CDelayedActionResult(a_delayedOperation);
		}

		/// <summary>
		/// The earlier operations are copied into the instance's own list, so later changes to
		/// a_previousOperations do not reach this result. A null list makes AddRange throw.
		/// </summary>
		public static CDelayedActionResult delay(IList<IDelayedOperation> a_previousOperations, IDelayedOperation a_delayedOperation)
		{
			return new CDelayedActionResult(a_previousOperations, a_delayedOperation);
		}

		private CDelayedActionResult(IList<IDelayedOperation> a_previousOperations, IDelayedOperation a_delayedOperation)
		{
			this.m_delayedPropertyStore.AddRange(a_previousOperations);
			this.m_delayedPropertyStore.Add(a_delayedOperation);
			this.result = TResult.Delayed;
		}

		private CDelayedActionResult(IDelayedOperation a_delayedOperation)
		{
			this.delayedPropertyStore.Add(a_delayedOperation);
			this.result = TResult.Delayed;
		}

		public TResult result { get; set; }

		public IList<IDelayedOperation> delayedPropertyStore { get { return m_delayedPropertyStore; } }
	}

	public class CDelayedOperationDesc : IDelayedOperation
	{
		public string operationName
		{
			get;
			set;
		}

		public IList<object> operationArguments
		{
			get;
			set;
		}

		public bool isCompleted
		{
			get;
			set;
		}

		public IList<object> results
		{
			get;
			set;
		}

		public object delayState
		{
			get;
			set;
		}
	}
}
