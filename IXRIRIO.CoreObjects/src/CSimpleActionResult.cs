/*
 * Results for actions that either succeed or abort and defer nothing: the store is null and the
 * processed count is 0. A bool converts to one of two shared instances, and an instance converts
 * back to true only for TResult.OK.
 */
using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
	public class CSimpleActionResult : IActionResult
	{
		/// <summary>
		/// true and false map to shared instances, so their state must stay fixed; result has only
		/// a protected setter.
		/// </summary>
		public static implicit operator CSimpleActionResult(bool a_bool)
		{
			if (a_bool == true)
				return m_true;
			return m_false;
		}

		/// <summary>
		/// Converting a null instance throws NullReferenceException.
		/// </summary>
		public static implicit operator bool(CSimpleActionResult a_actionResult)
		{
			return (a_actionResult.result == TResult.OK);
		}

		public TResult result { get; protected set; }

		public IList<IDelayedOperation> delayedPropertyStore { get { return null; } }

		public int processedDelayedOperationsCount { get { return 0; } }

		private static readonly CSimpleActionResult m_true = new CSimpleActionResult { result = TResult.OK };
		private static readonly CSimpleActionResult m_false = new CSimpleActionResult { result = TResult.Abort };
	}

	/// <summary>
	/// Adds editObject to the result; the bool conversion returns a new instance each time,
	/// so setting editObject on one affects only that caller's result.
	/// </summary>
	public class CSimpleEditActionResult : CSimpleActionResult, IEditActionResult
	{
		public static implicit operator CSimpleEditActionResult(bool a_bool)
		{
			if (a_bool == true)
				return new CSimpleEditActionResult { result = TResult.OK };
			return new CSimpleEditActionResult { result = TResult.Abort };
		}

		public static implicit operator bool(CSimpleEditActionResult a_actionResult)
		{
			return (a_actionResult.result == TResult.OK);
		}

		public object editObject { get; set; }
	}
}
