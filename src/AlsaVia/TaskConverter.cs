/*
 * Turns a Task<U> into a Task<T> for a base type T of U, because a Task<U> is not itself a
 * Task<T>. ConvertTask registers a continuation that copies the source's outcome (result,
 * cancellation or fault) onto a TaskCompletionSource, and returns that source's task at once.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace AlsaVia
{
	internal static class TaskConverter
	{
		private sealed class ContinuationState<T, U> where U : T
		{
			public TaskCompletionSource<T> completionSource;

			public Task<U> sourceTask;

			public void OnSourceCompleted(Task<U> completedTask)
			{
				switch (completedTask.Status)
				{
				case TaskStatus.RanToCompletion:
					this.completionSource.SetResult((T)((object)this.sourceTask.Result));
					return;
				default:
					throw new InvalidOperationException("Unexpected task status.");
				case TaskStatus.Canceled:
					this.completionSource.SetCanceled();
					return;
				case TaskStatus.Faulted:
					// Only the first inner exception is passed on, so the converted task is not
					// faulted with a doubly wrapped AggregateException.
					this.completionSource.SetException(completedTask.Exception.InnerException);
					return;
				}
			}
		}

		public static Task<T> ConvertTask<T, U>(Task<U> sourceTask) where U : T
		{
			TaskConverter.ContinuationState<T, U> state = new TaskConverter.ContinuationState<T, U>();
			state.sourceTask = sourceTask;
			state.completionSource = new TaskCompletionSource<T>();
			Action<Task<U>> continuationAction = new Action<Task<U>>(state.OnSourceCompleted);
			state.sourceTask.ContinueWith(continuationAction);
			return state.completionSource.Task;
		}
	}
}
