// Stand-in for WinRT's asynchronous operation (Windows.Foundation.IAsyncOperation<TResult>) and
// its AsTask adapter (System.WindowsRuntimeSystemExtensions), which can't be had here: a
// System.Threading.Tasks task underneath. Only what 001's storage calls use.
using System.Threading.Tasks;

namespace Windows.Foundation
{
	internal interface IAsyncOperation<TResult>
	{
	}

	internal sealed class TaskAsyncOperation<TResult> : IAsyncOperation<TResult>
	{
		internal readonly Task<TResult> Task;

		internal TaskAsyncOperation(Task<TResult> task)
		{
			Task = task;
		}
	}
}

namespace System
{
	internal static class WindowsRuntimeSystemExtensions
	{
		public static Task<TResult> AsTask<TResult>(this global::Windows.Foundation.IAsyncOperation<TResult> source)
		{
			return ((global::Windows.Foundation.TaskAsyncOperation<TResult>)source).Task;
		}
	}
}
