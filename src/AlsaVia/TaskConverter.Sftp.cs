/*
 * Turns a Task<U> into a Task<T> for a base type T by attaching a continuation that copies the
 * source's outcome onto a TaskCompletionSource<T>. A result, a cancellation or a fault all pass
 * through. A fault passes on only the first inner exception of the source's AggregateException,
 * not the aggregate itself.
 */
using AlsaVia.FileSystem;
using System;
using System.Threading.Tasks;

namespace AlsaVia
{
    internal static class TaskConverter
    {
		public static Task<T> ConvertTask<T, U>(Task<U> source)
            where U : T
        {
            Action<Task<U>> continuation;

			ContinuationState<T, U> state = new ContinuationState<T, U>();
            state.source = source;
            state.completion = new TaskCompletionSource<T>();
            continuation = new Action<Task<U>>(state.OnSourceCompleted);
            state.source.ContinueWith(continuation);
            return state.completion.Task;
        }

        private sealed class ContinuationState<T, U>
            where U : T
        {
            public TaskCompletionSource<T> completion;
            public Task<U> source;
            public ContinuationState()
            {
            }

            /// <summary>
            /// ContinueWith runs this only after the source has finished, so its status is one of
            /// the three final states handled below.
            /// </summary>
            public void OnSourceCompleted(Task<U> task)
            {
                switch (task.Status)
                {
                    default:
                        throw new InvalidOperationException("Unexpected task status.");
                    case TaskStatus.RanToCompletion:
                        completion.SetResult(source.Result);
                        return;
                    case TaskStatus.Canceled:
                        completion.SetCanceled();
                        return;
                    case TaskStatus.Faulted:
                        completion.SetException(task.Exception.InnerException);
                        return;
                }
            }
		}
	}
}
