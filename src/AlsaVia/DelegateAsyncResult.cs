/*
 * Runs a supplied handler on a thread-pool thread and reports its outcome through IAsyncResult in
 * the Begin/End pattern. The constructor only stores the handler, target, operation id and
 * arguments. Start queues Run, which records its thread id, keeps the handler's return value or
 * thrown exception, marks completion, signals the wait handle and then calls the callback.
 * EndInvoke checks that the result belongs to the given target and to one of the allowed ids,
 * blocks until it is signalled, and returns it so that callers read Result or Error themselves.
 */
using System;
using System.Linq;
using System.Threading;

namespace AlsaVia
{
	/// <summary>
	/// Represent an asynchronous result.
	/// </summary>
	internal class DelegateAsyncResult : IAsyncResult
	{
		public DelegateAsyncResult(bool synchronous, DelegateAsyncResult.InvokeHandler handler, object target, System.Enum id, object context, AsyncCallback callback, object asyncState, object[] args)
		{
			this.synchronous = synchronous;
			this.handler = handler;
			this.target = target;
			this.context = context;
			this.id = id;
			this.args = args;
			this.callback = callback;
			this.asyncState = asyncState;
			this.waitHandle = new ManualResetEvent(false);
		}

		public void Start()
		{
			if (!ThreadPool.QueueUserWorkItem(new WaitCallback(this.Run)))
			{
				throw new NotSupportedException("Unable to start asynchronous operation.");
			}
		}

		private void Run(object state)
		{
			this.threadId = Thread.CurrentThread.ManagedThreadId;
			try
			{
				this.result = this.handler(this.target, this.id, this.args);
			}
			catch (Exception ex)
			{
				this.error = ex;
			}
			// Completion is flagged and the handle is set before the callback runs, so a callback
			// that calls EndInvoke does not block.
			this.completed = true;
			this.waitHandle.Set();
			if (this.callback != null)
			{
				this.callback(this);
			}
		}

		public static DelegateAsyncResult EndInvoke(IAsyncResult asyncResult, object target, string methodName, Enum[] ids)
		{
			DelegateAsyncResult result = asyncResult as DelegateAsyncResult;
			// A reference comparison on target and a lookup of the id among ids reject results
			// started by another object or operation.
			if (result != null && result.target == target && Array.IndexOf<Enum>(ids, result.id) >= 0)
			{
				if (!result.waitHandle.WaitOne())
				{
					throw new NotSupportedException("Unable to finish asynchronous operation.");
				}
			}
			else
			{
				if (methodName == null)
				{
					// A null name still yields a readable message naming EndAsync and BeginAsync.
					methodName = "Async";
				}
				throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", new object[]
				{
					methodName
				}), "asyncResult");
			}
			return result;
		}

		/// <summary>
		/// Gets the identifier of the thread that the operation is running on.
		/// </summary>
		public int ThreadId
		{
			get
			{
				return this.threadId;
			}
		}

		public bool Synchronous
		{
			get
			{
				return this.synchronous;
			}
		}

		/// <summary>
		/// Gets the identifier of the operation.
		/// </summary>
		public Enum Id
		{
			get
			{
				return this.id;
			}
		}

		public object Context
		{
			get
			{
				return this.context;
			}
		}

		/// <summary>
		/// Gets the return value on the operation.
		/// </summary>
		public object Result
		{
			get
			{
				return this.result;
			}
		}

		/// <summary>
		/// Gets an exception object if an exception was thrown during execution, otherwise null.
		/// </summary>
		public Exception Error
		{
			get
			{
				return this.error;
			}
		}

		object IAsyncResult.AsyncState
		{
			get
			{
				return this.asyncState;
			}
		}

		WaitHandle IAsyncResult.AsyncWaitHandle
		{
			get
			{
				return this.waitHandle;
			}
		}

		bool IAsyncResult.CompletedSynchronously
		{
			get
			{
				// Always false, because Start hands the work to a pool thread.
				return false;
			}
		}

		bool IAsyncResult.IsCompleted
		{
			get
			{
				return this.completed;
			}
		}

		private bool synchronous = false;

		private DelegateAsyncResult.InvokeHandler handler;

		private object target = null;

		private System.Enum id;

		private object[] args;

		private object context;

		private AsyncCallback callback;

		private object asyncState;

		private object result = null;

		private Exception error;

		private ManualResetEvent waitHandle;

		/// <summary>
		/// Stays 0 until Run starts on a pool thread.
		/// </summary>
		private int threadId = 0;

		private bool completed = false;

		public delegate object InvokeHandler(object obj, System.Enum id, object[] args);
	}
}
