/*
 * Invokes a method through reflection on a thread-pool thread and reports its outcome through
 * IAsyncResult. Start queues Run, which invokes the method and records the result or the unwrapped
 * exception. Run then marks completion, signals the event and calls the callback. A single End
 * call (EndInvokeChecked, EndInvoke or WaitForResult) waits on the event and returns either the
 * result or the exception object, so callers must check which one they got. Dispose closes the
 * event.
 */
using System;
using System.Reflection;
using System.Threading;

namespace AlsaVia
{
	internal class ReflectionAsyncResult : IAsyncResult, IDisposable
	{
		private readonly object target;
		private readonly string methodName;
		private readonly MethodInfo method;
		private readonly object[] arguments;
		private readonly AsyncCallback callback;
		private readonly object asyncState;
		private object result;

		private Exception error;

		/// <summary>
		/// Both flags are ints so the pool thread and the caller can read and set them with
		/// Interlocked.
		/// </summary>
		private int completed;
		private int endCalled;

		private ManualResetEvent completedEvent = new ManualResetEvent(false);


		public ReflectionAsyncResult(string methodName, Delegate handler, AsyncCallback callback, object state, params object[] args)
		{

			this.methodName = methodName;
			// For a delegate, its Invoke method is called with the delegate itself as target, so
			// the arguments must match the delegate's signature.
			this.method = handler.GetType().GetMethod("Invoke");
			this.target = handler;

			this.callback = callback;
			this.asyncState = state;
			this.arguments = args;
		}


		public ReflectionAsyncResult(object target, MethodInfo method, AsyncCallback callback, object state, params object[] args)
		{

			this.methodName = method.Name;
			this.method = method;
			this.target = target;

			this.callback = callback;
			this.asyncState = state;
			this.arguments = args;


			// Only the argument count is checked here; MethodInfo.Invoke checks the argument types
			// when Run calls it.
			if (this.method.GetParameters().Length != this.arguments.Length)
			{
				throw new NotSupportedException(string.Format(PathUtils.InvariantCulture, "Unable to asynchronously call non-existent method {0}.", new object[] {
					this.methodName
				}));
			}

		}


		public object AsyncState
		{
			get
			{
				return this.asyncState;
			}
		}


		public WaitHandle AsyncWaitHandle
		{
			get
			{
				return this.completedEvent;
			}
		}


		public bool CompletedSynchronously
		{
			get
			{
				return false;
			}
		}


		public bool IsCompleted
		{
			get
			{
				bool notCompleted = Interlocked.CompareExchange(ref this.completed, 0, 0) == 0;

				return !notCompleted;
			}
		}


		public bool IsDisposed
		{
			get
			{
				return this.completedEvent == null;
			}
		}


		internal string MethodName
		{
			get
			{
				return this.methodName;
			}
		}


		public void Start()
		{
			bool notQueued = !ThreadPool.QueueUserWorkItem(new WaitCallback(this.Run));

			if (notQueued)
			{
				throw new NotSupportedException("Unable to start asynchronous operation.");
			}

		}


		public object EndInvokeChecked(object target, MethodInfo method)
		{

			// The target is compared by reference, while the methods match on name and return type
			// alone.
			bool isForeign = this.method.Name != method.Name || this.method.ReturnType != method.ReturnType || this.target != target;

			if (isForeign)
			{
				throw new ArgumentException(string.Format(PathUtils.InvariantCulture, "The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", new object[] {
					method.Name
				}));
			}

			return this.WaitForResult();
		}


		/// <summary>
		/// The target parameter is not compared here.
		/// </summary>
		public object EndInvoke(object target)
		{

			return WaitForResult();

		}


		public object WaitForResult()
		{

			// The first caller swaps in 1. Any later call sees the old 1 and throws, even while
			// the first call is still waiting.
			if (Interlocked.Exchange(ref this.endCalled, 1) != 0)
			{
				throw new InvalidOperationException(string.Format(PathUtils.InvariantCulture, "End{0} can only be called once for each asynchronous operation.", new object[] {
					this.methodName
				}));
			}


			if (this.completedEvent != null)
			{
				this.completedEvent.WaitOne();
				this.completedEvent.Close();
			}

			if (this.error != null)
			{
				// The exception is returned, not thrown.
				return this.error;
			}

			return this.result;

		}

		protected virtual void Dispose2(bool disposing)
		{

			bool mustClose = disposing && !IsDisposed;

			if (mustClose)
			{
				completedEvent.Close();
				completedEvent = null;
			}
		}


		private void Run(object state)
		{

			try
			{

				this.result = this.method.Invoke(this.target, this.arguments);
			}
			catch (Exception ex)
			{

				// Invoke wraps exceptions from the called method in TargetInvocationException;
				// storing the inner exception gives callers the original one.
				bool hasInner = ex is TargetInvocationException && ex.InnerException != null;
				if (hasInner)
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
				Interlocked.Exchange(ref this.completed, 1);
				// Copied to a local and guarded because Dispose may close and null the event
				// concurrently. A closed event throws ObjectDisposedException, which is ignored
				// here.
				ManualResetEvent doneEvent = this.completedEvent;
				if (doneEvent != null)
				{
					try
					{
						doneEvent.Set();
					}
					catch (ObjectDisposedException)
					{
					}
				}

				bool hasCallback = this.callback != null;
				if (hasCallback)
				{
					this.callback(this);
				}

			}
		}

		public void Dispose()
		{
			this.Dispose2(true);
			GC.SuppressFinalize(this);
		}
	}
}
