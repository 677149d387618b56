/*
 * Delivers events and one completion callback from worker code to the synchronization context that
 * AsyncOperationManager captures when the dispatcher is built. When that context is missing or a
 * plain SynchronizationContext, every call runs directly on the calling thread. Otherwise calls
 * are posted, and the AndWait variants block on one reused ManualResetEvent until the posted call
 * has run. After InvokeCompleted finishes, each further call throws InvalidOperationException.
 */
using AlsaVia.FileSystem;
using System;
using System.Threading;
using System.ComponentModel;

namespace AlsaVia.Threading {
	class AsyncEventDispatcher : IDisposable {
		readonly AsyncOperation asyncOperation;
		ManualResetEvent waitHandle;
		bool completed;

		internal AsyncEventDispatcher() {
			asyncOperation = AsyncOperationManager.CreateOperation(this);
		}

		bool IsFreeThreaded {
			get {
				return asyncOperation.SynchronizationContext == null ||
					asyncOperation.SynchronizationContext.GetType() == typeof(SynchronizationContext);
			}
		}

		void EnsureNotCompleted() {
			if (completed)
				throw new InvalidOperationException("Operation already completed.");
		}

		public void InvokeCompleted<T>(bool synchronous, AsyncCompletedCallback<T> callback, T args) where T : AsyncCompletedEventArgs {
			EnsureNotCompleted();
			// A synchronous completion, or a free-threaded context, runs the callback directly;
			// otherwise PostOperationCompleted delivers it and ends the operation. The completed
			// flag is set only afterward, so a direct callback that throws leaves it unset.
			if (!synchronous && !IsFreeThreaded) {
				asyncOperation.PostOperationCompleted(RunCompletionCallback<T>, new object[] { callback, args });
			}
			else {
				callback(args);
			}
			completed = true;
		}

		static void RunCompletionCallback<T>(object state) where T : AsyncCompletedEventArgs {
			object[] values = (object[])state;
			AsyncCompletedCallback<T> callback = (AsyncCompletedCallback<T>)values[0];
			T args = (T)values[1];
			callback(args);
		}

		public void PostEvent<T>(EventCallback<T> raiser, T args) where T : EventArgs {
			EnsureNotCompleted();
			if (IsFreeThreaded) {
				raiser(args);
				return;
			}
			// The third slot is null, so RunEventRaiser has no event to signal.
			asyncOperation.Post(RunEventRaiser<T>, new object[] { raiser, args, null });
		}

		public void PostEventHandler<T>(EventHandler<T> handler, object sender, T args) where T : EventArgs {
			EnsureNotCompleted();
			if (IsFreeThreaded) {
				handler(sender, args);
				return;
			}
			asyncOperation.Post(RunEventHandler<T>, new object[] { handler, sender, args, null });
		}

		public void PostEventAndWait<T>(EventCallback<T> raiser, T args) where T : EventArgs {
			EnsureNotCompleted();
			if (IsFreeThreaded) {
				raiser(args);
				return;
			}
			// The handle is created on first use and reset before each reuse, so a set left over
			// from an earlier wait cannot release this one.
			if (waitHandle == null) {
				waitHandle = new ManualResetEvent(false);
			}
			else {
				waitHandle.Reset();
			}
			asyncOperation.Post(RunEventRaiser<T>, new object[] { raiser, args, waitHandle });
			// The wait ends when the posted RunEventRaiser sets the handle in its finally block.
			waitHandle.WaitOne();
		}

		public void PostEventHandlerAndWait<T>(EventHandler<T> handler, object sender, T args) where T : EventArgs {
			EnsureNotCompleted();
			if (IsFreeThreaded) {
				handler(sender, args);
				return;
			}
			if (waitHandle == null) {
				waitHandle = new ManualResetEvent(false);
			}
			else {
				waitHandle.Reset();
			}
			asyncOperation.Post(RunEventHandler<T>, new object[] { handler, sender, args, waitHandle });
			waitHandle.WaitOne();
		}

		static void RunEventRaiser<T>(object state) where T : EventArgs {
			object[] values = (object[])state;
			EventCallback<T> raiser = (EventCallback<T>)values[0];
			T args = (T)values[1];
			ManualResetEvent doneEvent = (ManualResetEvent)values[2];
			// The handle is set in finally, so a waiting thread is released even when the raiser
			// throws.
			try {
				raiser(args);
			}
			finally {
				if (doneEvent != null) {
					doneEvent.Set();
				}
			}
		}

		static void RunEventHandler<T>(object state) where T : EventArgs {
			object[] values = (object[])state;
			EventHandler<T> handler = (EventHandler<T>)values[0];
			object sender = values[1];
			T args = (T)values[2];
			ManualResetEvent doneEvent = (ManualResetEvent)values[3];
			try {
				handler(sender, args);
			}
			finally {
				if (doneEvent != null) {
					doneEvent.Set();
				}
			}
		}

		protected virtual void DisposeResources(bool disposing) {
			// The handle is closed only when disposing, but the field is cleared either way.
			if (disposing && waitHandle != null) {
				waitHandle.Close();
			}
			waitHandle = null;
		}

		public void Dispose() {
			DisposeResources(true);
			GC.SuppressFinalize(this);
		}
	}
}
