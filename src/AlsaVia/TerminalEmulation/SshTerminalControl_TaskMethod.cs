/*
 * Turns the control's callback-based asynchronous calls into Tasks. InvokeTask builds a
 * TaskCompletionState, starts the operation with exceptions captured, and returns the completion
 * source's Task. OnAsyncCompleted later settles that Task from the call's result or error.
 */
using System;
using System.Threading.Tasks;
using System.Reflection.Emit;

#pragma warning disable 1591

namespace AlsaVia.TerminalEmulation
{
	public partial class SshTerminalControl : TerminalControl
	{
		private delegate T ResultConverter<out T, U>(U source);

		private sealed class TaskCompletionState<T, U>
		{
			public TaskCompletionSource<T> completionSource;
			public bool observeException;
			public SshTerminalControl owner;
			public ConnectOperation operation;
			public ResultConverter<T, U> converter;

			public void OnAsyncCompleted(IAsyncResult asyncResult)
			{
				try
				{
					Exception error;
					// A returned cancellation error gives a canceled Task and any other error
					// gives a faulted one. If EndInvokeCore or the converter throws, the handlers
					// below map the exception the same way.
					object result = EndInvokeCore(asyncResult, owner, null, out error, operation);
					if(error == null)
					{
						T value;
						// With no converter, the raw result is cast straight to T. For Connect the
						// result is null, which ConnectAsync requests as T = object.
						if(converter != null)
							value = converter((U)result);
						else
							value = (T)result;

						completionSource.TrySetResult(value);
					}
					else if(error is OperationCanceledException)
					{
						completionSource.TrySetCanceled();
					}
					else
					{
						completionSource.TrySetException(error);
					}
				}
				catch(OperationCanceledException)
				{
					completionSource.TrySetCanceled();
				}
				catch(Exception x)
				{
					completionSource.TrySetException(x);
				}

				if(observeException)
				{
					// Reading Task.Exception marks a fault as observed, so a failed Task that
					// nobody awaits raises no unobserved-task exception.
					var observed = completionSource.Task.Exception;
				}
			}
		}

		private static Task<T> InvokeTask<T, U>(SshTerminalControl control0, 
			ConnectOperation type, ResultConverter<T, U> converter, object userState, params object[] args)
		{
			var state = new TaskCompletionState<T, U>();
			state.owner = control0;
			state.operation = type;
			state.converter = converter;

			// Prepare the underlying TaskCompletionSource
			state.completionSource = new TaskCompletionSource<T>(userState);

			state.observeException = ShouldObserveException(state.owner, state.operation);

			// Schedule asynchronous execution
			var continuation = new AsyncCallback(state.OnAsyncCompleted);
			BeginInvoke(true, state.owner, state.operation, continuation, userState, args);

			// Return the underlying Task
			return state.completionSource.Task;
		}

		private static Task<T> InvokeTask<T>(SshTerminalControl control0, 
			ConnectOperation type, object userState, params object[] args)
		{
			return InvokeTask<T, T>(control0, type, null, userState, args);
		}
	}
}
