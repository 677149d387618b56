using System;
using System.ComponentModel;
using System.Threading;

namespace AlsaVia.Threading
{
	/// <summary>
	/// Provides an alternative to the implementation of asynchronous methods using <see cref="AsyncOperation"/>.
	/// </summary>
	internal class AsyncOperationRunner : IDisposable
	{
		#region Fields

		private readonly AsyncOperation asyncOperation;
		private ManualResetEvent syncEvent;
		private bool alreadyCompleted;

		#endregion

		#region Construction

		/// <summary>
		/// Initializes a new instance that wraps an <see cref="AsyncOperation"/>.
		/// </summary>
		internal AsyncOperationRunner()
		{
			// AsyncOperationManager.CreateOperation captures the SynchronizationContext current at
			// construction, so create the runner on the thread that events should be raised on.
			this.asyncOperation = AsyncOperationManager.CreateOperation(this);
		}

		#endregion

		#region Properties
		
		/// <summary>
		/// Gets if this execution was not called from the the <see cref="System.Threading.SynchronizationContext"/> provided.
		/// </summary>
		private bool ServedWithBaseSynchronizationContext
		{
			get 
			{ 
				// Checks the exact type: a plain SynchronizationContext, or none, counts as having
				// no UI thread, so callbacks run inline. Any derived context gets them posted.
				return this.asyncOperation.SynchronizationContext == null ||
					this.asyncOperation.SynchronizationContext.GetType() == typeof(SynchronizationContext);
			}
		}
		
		#endregion

		#region Methods

		/// <summary>
		/// Every raise method fails once RaiseCompleted has run. PostOperationCompleted ends the
		/// AsyncOperation, and posting to it afterwards would throw.
		/// </summary>
		private void CheckOperationState()
		{
			if (this.alreadyCompleted)
				throw new InvalidOperationException("Operation already completed.");
		}

		#region Synchronous Foreground Execution

		/// <summary>
		/// Passing synchronous = true runs the callback inline on the calling thread even when a UI
		/// context was captured.
		/// </summary>
		public void RaiseCompleted<T>(bool synchronous, AsyncCompletedCallback<T> callback, T args) where T : AsyncCompletedEventArgs
		{
			CheckOperationState();

			if (!synchronous && !this.ServedWithBaseSynchronizationContext)
			{
				this.asyncOperation.PostOperationCompleted(new SendOrPostCallback(InvokeCompletedCallback<T>), new object[] { callback, args });
			}
			else
			{
				// Synchronous execution or no synchronization context... 
				callback(args);
			}
			this.alreadyCompleted = true;
		}

		private static void InvokeCompletedCallback<T>(object state) where T : AsyncCompletedEventArgs
		{
			// The slot layout { callback, args } must match the array packed in RaiseCompleted.
			object[] arguments = (object[])state;
			AsyncCompletedCallback<T> callback = (AsyncCompletedCallback<T>)arguments[0];
			T args = (T)arguments[1];

			callback(args);
		}

		public void PostEvent<T>(EventCallback<T> callback, T args) where T : EventArgs
		{
			CheckOperationState();

			// In case we are not working in GUI mode, 
			if (this.ServedWithBaseSynchronizationContext)
			{
				callback(args);
			}
			else
			{
				// The null third slot means no wait handle, so this post does not block and
				// nothing is signalled.
				this.asyncOperation.Post(new SendOrPostCallback(InvokeEventCallback<T>), new object[] { callback, args, null });
			}
		}

		public void PostEventHandler<T>(EventHandler<T> handler, object sender, T args) where T : EventArgs
		{
			CheckOperationState();

			// In case we are not working in GUI mode, 
			if (this.ServedWithBaseSynchronizationContext)
			{
				handler(sender, args);
			}
			else
			{
				this.asyncOperation.Post(new SendOrPostCallback(InvokeEventHandler<T>), new object[] { handler, sender, args, null });
			}
		}

		#endregion

		#region Synchronous Background Execution

		/// <summary>
		/// Executes a delegate synchronously in a background thread.
		/// </summary>
		/// <typeparam name="T">The delegate's argument type.</typeparam>
		/// <param name="callback">The delegate to execute.</param>
		/// <param name="args">The delegate's argument.</param>
		public void PostEventAndWait<T>(EventCallback<T> callback, T args) where T : EventArgs
		{
			CheckOperationState();

			// In case we are not working in GUI mode, 
			if (this.ServedWithBaseSynchronizationContext)
			{
				callback(args);
			}
			else
			{
				// The event is created once and reused. Reset before posting so a Set left over
				// from an earlier call cannot release this wait early.
				if (this.syncEvent == null)
				{
					this.syncEvent = new ManualResetEvent(false);
				}
				else
				{
					this.syncEvent.Reset();
				}

				// WaitOne blocks until the context thread has run the callback. Calling this from
				// that same thread would block it forever.
				this.asyncOperation.Post(new SendOrPostCallback(InvokeEventCallback<T>), new object[] { callback, args, this.syncEvent });
				
				// Wait for completion.
				this.syncEvent.WaitOne();
			}
		}

		private static void InvokeEventCallback<T>(object state) where T : EventArgs
		{
			object[] arguments = (object[])state;
			EventCallback<T> callback = (EventCallback<T>)arguments[0];
			T args = (T)arguments[1];

			try
			{
				callback(args);
			}
			finally
			{
				// Signal that operation has been completed.
				ManualResetEvent completedEvent = (ManualResetEvent)arguments[2];
				if (completedEvent != null)
					completedEvent.Set();
			}
		}

		/// <summary>
		/// Executes an <paramref name="handler"/> synchronously in a background thread.
		/// </summary>
		/// <typeparam name="T">The argument's type of the handler.</typeparam>
		/// <param name="handler">The handler to execute.</param>
		/// <param name="sender">The handler's first parameter.</param>
		/// <param name="args">The handler's second parameter.</param>
		public void PostEventHandlerAndWait<T>(EventHandler<T> handler, object sender, T args) where T : EventArgs
		{
			CheckOperationState();

			// In case we are not working in GUI mode, 
			if (this.ServedWithBaseSynchronizationContext)
			{
				handler(sender, args);
			}
			else
			{
				if (this.syncEvent == null)
				{
					this.syncEvent = new ManualResetEvent(false);
				}
				else
				{
					this.syncEvent.Reset();
				}


				// Same layout as PostEvent, with the wait handle moved to slot 3 because of the
				// extra sender slot.
				this.asyncOperation.Post(new SendOrPostCallback(InvokeEventHandler<T>), new object[] { handler, sender, args, this.syncEvent });

				// Wait for completion.
				this.syncEvent.WaitOne();
			}
		}

		private static void InvokeEventHandler<T>(object state) where T : EventArgs
		{
			object[] arguments = (object[])state;
			EventHandler<T> handler = (EventHandler<T>)arguments[0];
			object sender = arguments[1];
			T args = (T)arguments[2];

			try
			{
				handler(sender, args);
			}
			finally
			{
				// Signal that operation has been completed.
				ManualResetEvent completedEvent = (ManualResetEvent)arguments[3];
				if (completedEvent != null)
					completedEvent.Set();
			}
		}

		#endregion

		/// <summary>
		/// Closes the reusable wait handle only when disposing. The AsyncOperation is not completed
		/// here.
		/// </summary>
		protected virtual void DisposeResources(bool disposing)
		{
			if (disposing && this.syncEvent != null)
				this.syncEvent.Close();

			this.syncEvent = null;
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			this.DisposeResources(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
