using System;
using System.Linq;
using System.Threading;
using System.Reflection;

namespace AlsaVia
{
	/// <summary>
	/// The MethodAsyncResult class implements the IAsyncResult interface for asynchronous methods, and is intended to be used internally 
	/// </summary>
	internal class MethodAsyncResult : IAsyncResult, IDisposable
	{
		public MethodAsyncResult(string methodName, Delegate handler, AsyncCallback callback, object state, params object[] args)
		{
			this.methodName = methodName;
			// For a delegate, the reflected Invoke method is called with the delegate itself as
			// the target.
			this.method = handler.GetType().GetMethod("Invoke");
			this.target = handler;
			this.callback = callback;
			this.asyncState = state;
			this.args = args;
		}

		public MethodAsyncResult(object target, MethodInfo method, AsyncCallback callback, object state, params object[] args)
		{
			this.methodName = method.Name;
			this.method = method;
			this.target = target;
			this.callback = callback;
			this.asyncState = state;
			this.args = args;
			// Only the argument count is checked here; argument types are checked later, when the
			// method is invoked on the pool thread.
			if (this.method.GetParameters().Length != this.args.Length)
			{
				throw new NotSupportedException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Unable to asynchronously call non-existent method {0}.", new object[]
				{
					this.methodName
				}));
			}
		}

		/// <summary>
		/// User-defined state information.
		/// </summary>
		public object AsyncState
		{
			get
			{
				return this.asyncState;
			}
		}

		/// <summary>
		/// AsyncWaitHandle
		/// </summary>
		public WaitHandle AsyncWaitHandle
		{
			get
			{
				return this.waitHandle;
			}
		}

		/// <summary>
		/// Indicates whether the asynchronous operation completed synchronously.
		/// </summary>
		public bool CompletedSynchronously
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Indicates whether the asynchronous operation has completed.
		/// </summary>
		public bool IsCompleted
		{
			get
			{
				return Interlocked.CompareExchange(ref this.completed, 0, 0) != 0;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance has been disposed.
		/// </summary>
		public bool IsDisposed
		{
			get
			{
				return this.waitHandle == null;
			}
		}

		internal string MethodName
		{
			get
			{
				return this.methodName;
			}
		}

		/// <summary>
		/// Starts the asynchronous method.
		/// </summary>
		public void Start()
		{
			if (!ThreadPool.QueueUserWorkItem(new WaitCallback(this.Run)))
			{
				throw new NotSupportedException("Unable to start asynchronous operation.");
			}
		}

		/// <summary>
		/// Waits until the method has completed and returns the return value of the method.
		/// </summary>
		/// <param name="target">Only used to validate that the invocation instance and the method name matches expectation.</param>
		/// <param name="method">Only used to validate that the method hasn't changed between BeginInvoke and EndInvoke.</param>
		/// <returns>The return value of the method.</returns>
		public object End(object target, MethodInfo method)
		{
			// The method is compared by name and return type, not by identity, and the target by
			// reference.
			if (this.method.Name != method.Name || this.method.ReturnType != method.ReturnType || this.target != target)
			{
				throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", new object[]
				{
					method.Name
				}));
			}
			return this.WaitForResult();
		}

		/// <summary>
		/// Waits until the method has completed and returns the return value of the method.
		/// </summary>
		/// <returns>The return value of the method.</returns>
		public object End(object target)
		{
			return this.WaitForResult();
		}

		/// <summary>
		/// Waits until the method has completed and returns the return value of the method.
		/// </summary>
		/// <returns>The return value of the method.</returns>
		public object WaitForResult()
		{
			// The exchange makes End usable once; a second call throws even after the first has
			// returned.
			if (Interlocked.Exchange(ref this.ended, 1) != 0)
			{
				throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "End{0} can only be called once for each asynchronous operation.", new object[]
				{
					this.methodName
				}));
			}
			if (this.waitHandle != null)
			{
				this.waitHandle.WaitOne();
				// The handle is closed after the wait, so IsDisposed stays false while later waits
				// on AsyncWaitHandle would fail.
				this.waitHandle.Close();
			}
			if (this.error != null)
			{
				// A failure comes back as the return value, not thrown, so callers must test
				// whether the result is an Exception.
				return this.error;
			}
			return this.result;
		}

		/// <summary>
		/// Releases the resources used by the asynchronous invocation.
		/// </summary>
		/// <param name="disposing">true if called from Dispose; otherwise, false</param>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing && !this.IsDisposed &&
				(Interlocked.CompareExchange(ref this.ended, 0, 0) != 0 || this.waitHandle.WaitOne(0)))
			{
				this.waitHandle.Close();
				this.waitHandle = null;
			}
		}

		private void Run(object state)
		{
			try
			{
				this.result = this.method.Invoke(this.target, this.args);
			}
			catch (Exception ex)
			{
				// Reflection wraps exceptions thrown by the method, so the inner exception is kept
				// as the real error.
				if (ex is TargetInvocationException && ex.InnerException != null)
				{
					this.error = ex.InnerException;
				}
				else
				{
					this.error = ex;
				}
			}
			finally
			{
				// The flag is set and the handle signalled before the callback, so a callback that
				// calls End does not block.
				Interlocked.Exchange(ref this.completed, 1);
				this.waitHandle.Set();
				if (this.callback != null)
				{
					this.callback(this);
				}
			}
		}

		/// <summary>
		/// Releases resources acquired by this instance.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		private readonly object target;

		private readonly string methodName;

		private readonly MethodInfo method;

		private readonly object[] args;

		private readonly AsyncCallback callback;

		private readonly object asyncState;

		private object result;

		private Exception error;

		private int completed;

		private int ended;

		private ManualResetEvent waitHandle = new ManualResetEvent(false);
	}
}
