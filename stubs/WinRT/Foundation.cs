// Stand-in for the WinRT foundation pieces the parts call (Windows.Foundation.TypedEventHandler and
// System.WindowsRuntimeSystemExtensions.AsTask), which exist only on Windows. The stand-in WinRT
// calls already return Tasks, so AsTask hands the task back.
using System.Threading.Tasks;

namespace Windows.Foundation
{
	internal delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace System
{
	internal static class WindowsRuntimeSystemExtensions
	{
		public static Task AsTask(this Task source)
		{
			return source;
		}

		public static Task<TResult> AsTask<TResult>(this Task<TResult> source)
		{
			return source;
		}
	}
}
