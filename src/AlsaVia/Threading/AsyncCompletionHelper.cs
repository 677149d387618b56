/*
 * Delivers completion and event callbacks for one asynchronous operation, on the synchronization
 * context that was current when the helper was created. The constructor starts an AsyncOperation.
 * Each call then either runs the delegate inline, when there is no context or only the base one,
 * or posts it through that operation. The AndWait variants block on a shared ManualResetEvent
 * until the posted delegate has run. PostCompleted or Dispose marks the helper completed, after
 * which every Post method throws.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace AlsaVia.Threading
{
	internal class AsyncCompletionHelper : IDisposable
	{
		// Fields
		readonly AsyncOperation asyncOperation;
		/// <summary>
		/// Created lazily by the first waiting post and reused through Reset; the posted callback
		/// signals it when the delegate has run.
		/// </summary>
		ManualResetEvent queueHasItems;
		bool completed;

		// Constructors
		internal AsyncCompletionHelper()
		{
			asyncOperation = AsyncOperationManager.CreateOperation(this);
		}

		private bool IsSynchronized
		{
			get
			{
				// True when there is no context or the context is exactly the base
				// SynchronizationContext class; a derived context, such as a UI thread's, gives
				// false and callbacks are posted to it.
				return asyncOperation.SynchronizationContext == null ||
					asyncOperation.SynchronizationContext.GetType() == typeof(System.Threading.SynchronizationContext);
			} // IsSynchronized
		}

		// Methods
		private void EnsureNotCompleted()
		{
			if (completed) throw new InvalidOperationException("Operation already completed.");
		}

		public void PostCompleted<T>(bool canBeSynchronous, CompletedHandler<T> del, T args) where T : AsyncCompletedEventArgs
		{
			EnsureNotCompleted();
			// Posts only when the caller forbids inline completion and the context is a derived
			// one; PostOperationCompleted also ends the AsyncOperation. If an inline del throws,
			// completed stays false.
			if (!canBeSynchronous && !IsSynchronized)
				asyncOperation.PostOperationCompleted(InvokeCompleted<T>, new object[] { del, args });
			else
				del(args);
			completed = true;
		} // PostCompleted

		private static void InvokeCompleted<T>(object state) where T : AsyncCompletedEventArgs
		{
			// The state array holds the delegate, then its arguments, in the order PostCompleted
			// built it.
			var items = (object[])state;
			var del = (CompletedHandler<T>)items[0];
			var arg = (T)items[1];
			del(arg);
		} // InvokeCompleted

		public void PostEvent<T>(EventArgsHandler<T> del, T args) where T : EventArgs
		{
			EnsureNotCompleted();
			if (IsSynchronized)
			{
				del(args);
				return;
			}
			// Async
			asyncOperation.Post(InvokeEvent<T>,
				new object[] { del, args, null });
		} // PostEvent

		public void PostEventHandler<T>(System.EventHandler<T> eventHandler, object sender, T args) where T : EventArgs
		{
			EnsureNotCompleted();
			if (IsSynchronized)
			{
				eventHandler(sender, args);
				return;
			}
			asyncOperation.Post(InvokeEventHandler<T>, new object[] { eventHandler, sender, args, null });
		} // PostEventHandler

		public void PostEventAndWait<T>(EventArgsHandler<T> del, T args) where T : EventArgs
		{
			EnsureNotCompleted();
			if (IsSynchronized)
			{
				del(args);
				return;
			}
			// The event is reset before posting so a signal left from an earlier wait cannot
			// release this one early.
			if (queueHasItems == null) queueHasItems = new ManualResetEvent(false);
			else queueHasItems.Reset();
			// Async
			asyncOperation.Post(InvokeEvent<T>,
				new object[] { del, args, queueHasItems });
			// Blocks the caller until the context has run the delegate, so this must not be called
			// from that context's own thread.
			queueHasItems.WaitOne();
		} // PostEventAndWait

		public void PostEventHandlerAndWait<T>(System.EventHandler<T> eventHandler, object sender, T args) where T : EventArgs
		{
			EnsureNotCompleted();
			if (IsSynchronized)
			{
				eventHandler(sender, args);
				return;
			}
			if (queueHasItems == null) queueHasItems = new ManualResetEvent(false);
			else queueHasItems.Reset();
			asyncOperation.Post(InvokeEventHandler<T>, new object[] { eventHandler, sender, args, queueHasItems });
			queueHasItems.WaitOne();
		} // PostEventHandlerAndWait


		protected virtual void ReleaseResources(bool disposing)
		{
			// The event is closed only on explicit disposal; the field is cleared in either case.
			if (disposing && queueHasItems != null)
				queueHasItems.Close();
			queueHasItems = null;
		} // ReleaseResources

		public void Dispose()
		{
			// Ends the operation the constructor began (as PostCompleted would): a context that
			// counts its operations (ASP.NET's, a test runner's) waits for it otherwise.
			if (!completed) asyncOperation.OperationCompleted();
			completed = true;
			ReleaseResources(true);
			GC.SuppressFinalize(this);
		} // Dispose

		private static void InvokeEvent<T>(object state) where T : EventArgs
		{
			var items = (object[])state;
			var del = (EventArgsHandler<T>)items[0];
			var arg = (T)items[1];
			var queueHasItems = (System.Threading.ManualResetEvent)items[2];
			try
			{
				del(arg);
			}
			finally
			{
				// Signaling in finally releases a waiting caller even when the delegate throws.
				if (queueHasItems != null)
					queueHasItems.Set();
			}
		} // InvokeEvent

		private static void InvokeEventHandler<T>(object state) where T : EventArgs
		{
			var items = (object[])state;
			// Slots are handler, sender, args and the optional wait event, in the order the Post
			// methods build them.
			var del = (System.EventHandler<T>)items[0];
			var sender = items[1];
			var arg = (T)items[2];
			var queueHasItems = (System.Threading.ManualResetEvent)items[3];
			try
			{
				del(sender, arg);
			}
			finally
			{
				if (queueHasItems != null)
					queueHasItems.Set();
			}
		} // InvokeEventHandler
	} // AsyncCompletionHelper
}
