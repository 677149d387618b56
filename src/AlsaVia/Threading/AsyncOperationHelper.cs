using System;
using System.ComponentModel;
using System.Threading;

namespace AlsaVia.Threading
{
	/// <summary>
	/// Helper class for raising events in multithreaded environments.
	/// </summary>
	internal class AsyncOperationHelper : IDisposable
	{
		/// <summary>
		/// Captured at construction, so posted events go to the synchronization context of the
		/// thread that created this helper.
		/// </summary>
		private readonly AsyncOperation asyncOperation;
		private ManualResetEvent syncEvent;
		private bool isCompleted;

		/// <summary>
		/// Creates a new AsyncOperationHelper object.
		/// </summary>
		internal AsyncOperationHelper()
		{
			this.asyncOperation = AsyncOperationManager.CreateOperation(this);
		}


		/// <summary>
		/// Returns true if the component is called by the obsolated synchronizamion context.
		/// </summary>
		private bool IsUsingObsolatedSyncContext
		{
			get
			{
				 // A null context or the plain base SynchronizationContext has no owning thread to
				 // marshal to, so every Raise method then calls the handler directly on the
				 // current thread.
				 return asyncOperation.SynchronizationContext == null ||
					asyncOperation.SynchronizationContext.GetType() == typeof(SynchronizationContext);
			}
		}


		/// <summary>
		/// Throws an exception if the operation has already been completed.
		/// </summary>
		private void RaiseException()
		{
			if (this.isCompleted)
			{
				throw new InvalidOperationException("Operation already completed.");
			}
		}


		/// <summary>
		/// Raises a completed event of an asynchronous method.
		/// </summary>
		/// <param name="runSynchronously">Determines whether the event is raised synchronously.</param>
		/// <param name="eventToRaise">Event to be raised.</param>
		/// <param name="eventArgs">Parameters of the event.</param>
		public void ReportCompletion<T>(
			bool runSynchronously, AsyncCompletedCallback<T> eventToRaise, T eventArgs)
			where T: AsyncCompletedEventArgs
		{
			// After a completion has been reported, every Raise method throws; ReportCompletion
			// may succeed only once per helper.
			this.RaiseException();

			if (runSynchronously || this.IsUsingObsolatedSyncContext)
			{
				// For backward compatibility, raise synchronously.
				eventToRaise(eventArgs);
			}
			else
			{
				// PostOperationCompleted ends the AsyncOperation, so no further Post calls may
				// follow on it; isCompleted enforces that.
				this.asyncOperation.PostOperationCompleted(
				                     RaiseCompleted<T>, new object[] {eventToRaise, eventArgs});
			}
			
			// Set even on the synchronous path, so a later report or raise throws
			// InvalidOperationException.
			this.isCompleted = true;
		}

		/// <summary>
		/// The array layout must match what ReportCompletion posts: callback at index 0, arguments
		/// at index 1.
		/// </summary>
		private static void RaiseCompleted<T>(object args) where T: AsyncCompletedEventArgs
		{
			object[] argsArray = (object[])args;

			AsyncCompletedCallback<T> eventToRaise = (AsyncCompletedCallback<T>)argsArray[0];
			T eventArgs = (T)argsArray[1];

			eventToRaise(eventArgs);
		}



		/// <summary>
		/// Raises a completed generic event asynchronously.
		/// </summary>
		/// <param name="eventToRaise">Event to be raised.</param>
		/// <param name="eventArgs">Parameters of the event.</param>
		public void RaiseAsync<T>(
			EventCallback<T> eventToRaise, T eventArgs) where T: EventArgs
		{
			this.RaiseException();
			if (this.IsUsingObsolatedSyncContext)
			{
				// For the backward compatibility, run synchronously.
				eventToRaise(eventArgs);
				return;
			}

			// The third slot is null so RaiseEvent skips signalling; the caller does not wait.
			this.asyncOperation.Post(RaiseEvent<T>, new object[] {eventToRaise, eventArgs, null});
		}
		

		/// <summary>
		/// Raises a generic propgress event asynchronously.
		/// </summary>
		/// <param name="eventToRaise">Event to be raised.</param>
		/// <param name="sender">Sender od the event.</param>
		/// <param name="eventArgs">Parameters of the event.</param>
		public void RaiseAsyncHandler<T>(
			EventHandler<T> eventToRaise, object sender, T eventArgs) where T: EventArgs
		{
			this.RaiseException();

			if (this.IsUsingObsolatedSyncContext)
			{
				// For the backward compatibility, run synchronously.
				eventToRaise(sender, eventArgs);
				return;
			}

			this.asyncOperation.Post(RaiseHandlerEvent<T>, new object[] {eventToRaise, sender, eventArgs, null});
		}


		/// <summary>
		/// Raises a completed generic event synchronously.
		/// </summary>
		/// <param name="eventToRaise">Event to be raised.</param>
		/// <param name="eventArgs">Parameters of the event.</param>
		public void RaiseAndWait<T>(
			EventCallback<T> eventToRaise, T eventArgs) where T: EventArgs
		{
			this.RaiseException();
			if (this.IsUsingObsolatedSyncContext)
			{
				// For the backward compatibility, run synchronously.
				eventToRaise(eventArgs);
				return;
			}

			// One wait handle is reused across calls; Reset clears the signal left by the previous
			// call before posting again.
			if (this.syncEvent == null)
			{
				this.syncEvent = new ManualResetEvent(false);
			}
			else
			{
				this.syncEvent.Reset();
			}
			
			this.asyncOperation.Post(RaiseEvent<T>, new object[] {eventToRaise, eventArgs, this.syncEvent});
			// Blocks until the handler has run on the context thread; calling this from that same
			// thread would never return, because the posted handler cannot run while it waits.
			this.syncEvent.WaitOne();
		}


		/// <summary>
		/// Raises a completed event synchronously.
		/// </summary>
		/// <param name="eventToRaise">Event to be raised.</param>
		/// <param name="sender">Sender of the event.</param>
		/// <param name="eventArgs">Parameters of the event.</param>
		public void RaiseAndWaitHandler<T>(
			EventHandler<T> eventToRaise, object sender, T eventArgs) where T: EventArgs
		{
			this.RaiseException();
			if (this.IsUsingObsolatedSyncContext)
			{
				// For the backward compatibility, run synchronously.
				eventToRaise(sender, eventArgs);
				return;
			}

			if (this.syncEvent == null)
			{
				this.syncEvent = new ManualResetEvent(false);
			}
			else
			{
				this.syncEvent.Reset();
			}
			
			this.asyncOperation.Post(RaiseHandlerEvent<T>, new object[] {eventToRaise, sender, eventArgs, this.syncEvent});
			this.syncEvent.WaitOne();
		}


		/// <summary>
		/// Raises a generic event.
		/// </summary>
		/// <param name="args">Event to be raised, parameters of the event and an optional wait handle.</param>
		private static void RaiseEvent<T>(object args) where T: EventArgs
		{
			// Layout is callback, arguments, optional wait handle; RaiseAndWait and RaiseAsync
			// must post arrays in this order.
			object[] parts = (object[])args;
			EventCallback<T> eventToRaise = (EventCallback<T>)parts[0];
			T eventArgs = (T)parts[1];
			ManualResetEvent syncEvent = (ManualResetEvent)parts[2];

			try
			{
				eventToRaise(eventArgs);
			}
			finally
			{
				// Set only after the handler returns or throws, so the waiting caller resumes once
				// the event has been handled.
				if (syncEvent != null)
				{
					syncEvent.Set();
				}
			}
		}


		/// <summary>
		/// Raises a progress event.
		/// </summary>
		/// <param name="args">Event to be raised, sender, parameters of the event and an optional wait handle.</param>
		private static void RaiseHandlerEvent<T>(object args) where T: EventArgs
		{
			// Layout is handler, sender, arguments, optional wait handle, matching the arrays
			// built by the Handler variants.
			object[] parts = (object[])args;

			EventHandler<T> eventToRaise = (EventHandler<T>)parts[0];
			object sender = parts[1];
			T eventArgs = (T)parts[2];
			ManualResetEvent syncEvent = (ManualResetEvent)parts[3];

			try
			{
				eventToRaise(sender, eventArgs);
			}
			finally
			{
				if (syncEvent != null)
				{
					syncEvent.Set();
				}
			}
		}


		/// <summary>
		/// Disposes the object.
		/// </summary>
		/// <param name="isDisposing">Determines whether the method is called explicitly.</param>
		protected virtual void DisposeManaged(bool isDisposing)
		{
			// The wait handle is closed only on explicit disposal; in both cases the reference is
			// dropped.
			if (isDisposing && this.syncEvent != null)
			{
				this.syncEvent.Close();
			}

			this.syncEvent = null;
		}


		/// <summary>
		/// Disposes the object explicitly.
		/// </summary>
		public void Dispose()
		{
			DisposeManaged(true);
			GC.SuppressFinalize(this);
		}
	}
}
