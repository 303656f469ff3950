// Stand-in for Windows.Foundation (WinRT) and the task helpers of System.Runtime.WindowsRuntime: operations that are complete when returned.
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Foundation
{
	public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

	public interface IAsyncOperation<TResult>
	{
		TResult GetResults();
	}

	internal class CCompletedOperation<TResult> : IAsyncOperation<TResult>
	{
		private readonly TResult m_result;

		internal CCompletedOperation(TResult a_result)
		{
			m_result = a_result;
		}

		public TResult GetResults()
		{
			return m_result;
		}
	}
}

namespace System
{
	public static class WindowsRuntimeSystemExtensions
	{
		public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source)
		{
			return Task.FromResult(source.GetResults());
		}

		public static TaskAwaiter<TResult> GetAwaiter<TResult>(this IAsyncOperation<TResult> source)
		{
			return source.AsTask().GetAwaiter();
		}
	}
}
