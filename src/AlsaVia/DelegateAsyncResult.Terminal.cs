#region Using
using System;
using System.Threading;
#endregion

namespace AlsaVia {
	/// <summary>
	/// IAsyncResult that runs an InvokeHandler on the thread pool. The outcome is kept in Result or
	/// Error rather than rethrown.
	/// </summary>
	class DelegateAsyncResult : IAsyncResult {
		public DelegateAsyncResult(bool isInitiator, InvokeHandler callback,
			object target, Enum id, object arg, AsyncCallback asyncCallback, object asyncState, object[] args) {
			this.isInitiator = isInitiator;
			this.callback = callback;
			this.target = target;
			this.arg = arg;
			this.id = id;
			this.args = args;
			this.asyncCallback = asyncCallback;
			this.asyncState = asyncState;
			this.complete = new ManualResetEvent(false);
		}


		/// <summary>Begin()</summary>
		public void Start() {
			// There is a slim risk that we may not be able to start a work
			// item as calling QueueUserWorkItem can fail, e.g. when it is not
			// supported or a resource prevents adding another item.
			if (!ThreadPool.QueueUserWorkItem(new WaitCallback(InvokeMethod))) {
				throw new NotSupportedException("Unable to start asynchronous operation.");
			}
		}

		/// <summary>Do the actual job of calling Begin()</summary>
		private void InvokeMethod(object state) {
			// Lets ThreadId report the pool thread that ran the call.
			this.asyncThreadId = Thread.CurrentThread.ManagedThreadId;
			try {
				this.returned = callback(target, id, args);
			} catch (Exception x) {
				// Captured here so the exception stays off the pool thread and reaches the caller
				// through Error.
				this.exception = x;
			}
			// Completion is flagged and signalled before asyncCallback runs. A callback that calls
			// EndInvoke therefore returns at once instead of waiting on itself.
			isCompleted = true;
			complete.Set();

			if (asyncCallback != null) {
				asyncCallback(this);
			}
		}

		/// <summary>EndXxx method body: Wait for result</summary>
		public static DelegateAsyncResult EndInvoke(IAsyncResult asyncResult,
			object target, string operationName, Enum[] ids) {
			DelegateAsyncResult async = asyncResult as DelegateAsyncResult;
			// The result is accepted only if its target is this same object by reference and its
			// id is one of ids. Anything else raises ArgumentException.
			if ((async != null) && ReferenceEquals(async.target, target) && Array.IndexOf(ids, async.id) >= 0) {
				// don't clean up - we don't know who created asyncResult!
				if (!async.complete.WaitOne()) {
					throw new NotSupportedException("Unable to finish asynchronous operation.");
				}
			} else {
				if (operationName == null) {
					// A null name yields "EndAsync" and "BeginAsync" in the message.
					operationName = "Async";
				}
				throw new ArgumentException(string.Format(CommonHelper.InvariantCulture,
					"The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.",
					operationName), "asyncResult");
			}
			// The call has finished here. Callers check Error before using Result.
			return async;
		}

		private void HandleIntermediateCallback(IAsyncResult iar) {
			this.asyncCallback(this);
		}


		// accessors
		public int ThreadId { get { return asyncThreadId; } }
		/// <summary>
		/// Reports the isInitiator flag given at construction. CompletedSynchronously is always
		/// false.
		/// </summary>
		public bool Synchronous { get { return isInitiator; } }
		public Enum Operation { get { return id; } }
		public object Tag { get { return arg; } }
		public object Result { get { return returned; } }
		public Exception Error { get { return exception; } }
		object IAsyncResult.AsyncState { get { return asyncState; } }
		WaitHandle IAsyncResult.AsyncWaitHandle { get { return complete; } }
		bool IAsyncResult.CompletedSynchronously { get { return false; } }
		bool IAsyncResult.IsCompleted { get { return isCompleted; } }

		// Call back to perform the body of method call
		public delegate object InvokeHandler(object obj, Enum id, object[] args);
		private readonly bool isInitiator;
		private readonly InvokeHandler callback;
		private readonly object target;
		private readonly Enum id;
		private readonly object arg;
		private object returned;
		private object[] args;
		private readonly AsyncCallback asyncCallback;
		private readonly object asyncState;
		private Exception exception;
		private ManualResetEvent complete;
		private int asyncThreadId;
		private bool isCompleted;
	}
}
