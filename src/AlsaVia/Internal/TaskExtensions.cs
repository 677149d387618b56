/*
 * Turns a task into a task of a base result type by copying its cancellation, its result or its
 * failure into a completion source.
 */
using System;
using System.Threading.Tasks;

namespace AlsaVia.Internal
{
    internal static class TaskExtensions
    {
        public static Task<TResult> ContinueWithTask<TResult, TInnerResult>(this Task<TInnerResult> task)
            where TInnerResult : TResult
        {
            var tcs = new TaskCompletionSource<TResult>();
            var call = new Action<Task<TInnerResult>>((t) =>
            {
                switch (t.Status)
                {
                    case TaskStatus.Canceled:
                        {
                            tcs.SetCanceled();
                            break;
                        }
                    case TaskStatus.RanToCompletion:
                        {
                            tcs.SetResult(task.Result);
                            break;
                        }
                    case TaskStatus.Faulted:
                        {
                            // A faulted task holds an AggregateException, and only its first inner
                            // exception is passed on, so callers that await the task see the
                            // original error type.
                            tcs.SetException(t.Exception.InnerException);
                            break;
                        }
                    default:
                        {
                            throw new InvalidOperationException("Unexpected task status.");
                        }
                }
            });
            // The returned task completes only after this continuation has run.
            task.ContinueWith(call);
            return tcs.Task;
        }
    }
}
