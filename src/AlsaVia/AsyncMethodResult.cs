/*
 * Runs a delegate or a reflected method on a thread-pool thread and reports its progress through
 * IAsyncResult. After construction, QueueWork schedules BeginAsyncInvoke, which stores the return
 * value or the unwrapped exception, sets the done flag, signals the event and then calls the
 * callback. EndInvokeChecked and EndInvoke both go through WaitForResult, which allows one call,
 * blocks on the event and hands back the exception or the result. Dispose closes the event once an
 * end call was made or the work has signalled.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Threading;

namespace AlsaVia
{
	internal class AsyncMethodResult : IAsyncResult, IDisposable
	{
		private readonly object asyncDelegate;
		private readonly string methodName;
		private readonly MethodInfo methodInfo;
		private readonly object[] parameters;
		private readonly AsyncCallback asyncCallback;
		private readonly object asyncState;
		private object endInvokeResult;
		private Exception thrownException;
		private int done;
		private int endCalled;
		private ManualResetEvent manualResetEvent = new ManualResetEvent(false);

		public AsyncMethodResult(string methodName, Delegate asyncDelegate,
			AsyncCallback asyncCallback, object asyncState,
			params object[] parameters)
		{
			this.methodName = methodName;
			// The delegate type's Invoke method lets BeginAsyncInvoke call the delegate through
			// reflection, the same way as a MethodInfo target.
			this.methodInfo = asyncDelegate.GetType().GetMethod("Invoke");
			this.asyncDelegate = asyncDelegate;
			this.asyncCallback = asyncCallback;
			this.asyncState = asyncState;
			this.parameters = parameters;
		}

		public AsyncMethodResult(object asyncDelegate, MethodInfo methodInfo, AsyncCallback asyncCallback,
			object asyncState, params object[] parameters)
		{
			this.methodName = methodInfo.Name;
			this.methodInfo = methodInfo;
			this.asyncDelegate = asyncDelegate;
			this.asyncCallback = asyncCallback;
			this.asyncState = asyncState;
			this.parameters = parameters;

			// A wrong argument count fails here instead of on the pool thread; for example, a
			// two-parameter method given three arguments throws at once.
			if (methodInfo.GetParameters().Length != parameters.Length)
			{
				throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Unable to asynchronously call non-existent method {0}.", methodName));
			}
		}

		public object AsyncState
		{
			get { return asyncState; }
		}

		public WaitHandle AsyncWaitHandle
		{
			get { return manualResetEvent; }
		}

		public bool CompletedSynchronously
		{
			get { return false; }
		}

		public bool IsCompleted
		{
			get
			{
				// CompareExchange with 0 and 0 reads done atomically without changing it.
				return Interlocked.CompareExchange(ref done, 0, 0) != 0;
			}
		}

		public bool IsDisposed
		{
			get { return manualResetEvent == null; }
		}

		internal string MethodName
		{
			get { return methodName; }
		}

		public void QueueWork()
		{
			// A false return means nothing was scheduled, so the event would never be set and any
			// waiter would block forever.
			if (!ThreadPool.QueueUserWorkItem(BeginAsyncInvoke))
			{
				throw new NotSupportedException("Unable to start asynchronous operation.");
			}
		}

		public object EndInvokeChecked(object begunAsyncDelegate, MethodInfo endInvokeMethodInfo)
		{
			// The delegate test compares references, so it passes only for the same instance given
			// to the constructor.
			if (methodInfo.Name != endInvokeMethodInfo.Name ||
				methodInfo.ReturnType != endInvokeMethodInfo.ReturnType ||
				asyncDelegate != begunAsyncDelegate)
			{
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
					"The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.",
					endInvokeMethodInfo.Name));
			}

			return WaitForResult();
		}

		public object EndInvoke(object asyncResultObject)
		{
			return WaitForResult();
		}

		public object WaitForResult()
		{
			// Exchange returns the previous value, so a second call sees 1 and throws; the flag
			// also lets Dispose close the event.
			if (Interlocked.Exchange(ref endCalled, 1) != 0)
			{
				throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
					"End{0} can only be called once for each asynchronous operation.", methodName));
			}

			// Wait for operation to complete, then return the exception thrown or the result.
			if (manualResetEvent != null)
			{
				manualResetEvent.WaitOne();
				manualResetEvent.Close();
			}

			if (thrownException != null)
			{
				// The exception is returned, not thrown, so callers must check the type of the
				// returned object.
				return thrownException;
			}

			return endInvokeResult;
		}

		protected virtual void Dispose(bool disposing)
		{
			// The first time we are called once the work has finished, dispose of the event wait handle.
			if (disposing && !IsDisposed &&
				(Interlocked.CompareExchange(ref endCalled, 0, 0) != 0 || manualResetEvent.WaitOne(0)))
			{
				manualResetEvent.Close();
				manualResetEvent = null;
			}
		}

		private void BeginAsyncInvoke(object threadPoolState)
		{
			try
			{
				// Invoke the target.
				endInvokeResult = methodInfo.Invoke(asyncDelegate, parameters);
			}
			catch (Exception ex)
			{
				// Save any exceptions thrown for EndInvoke.
				if (ex is TargetInvocationException && ex.InnerException != null)
				{
					thrownException = ex.InnerException;
				}
				else
				{
					thrownException = ex;
				}
			}
			finally
			{
				// Done is set before the event so that a woken waiter or IsCompleted already sees
				// completion.
				Interlocked.Exchange(ref done, 1);

				// Set the wait handle.
				manualResetEvent.Set();

				// Invoke the callback method.
				if (asyncCallback != null)
				{
					// The callback runs after the event is set, so calling End inside it returns
					// without blocking.
					asyncCallback(this);
				}
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
