using System;
using System.Threading;

namespace AlsaVia {
	// Carries the results of a simple asynchronous operation.
	class AsyncCall : IAsyncResult {
		// Was the operation requested as synchronous?
		bool synchronous;

		// Delegate executing the operation
		AsyncCallTarget target;

		// The object on which the operation was started
		object targetObject;

		// Identity of operation
		Enum operationId;

		// Method parameters of operation
		object[] arguments;

		// The user state object passed to the Begin-method of the operation
		object callerState;

		// Callback handling the results of the asynchronous operation
		AsyncCallback callback;

		// User state object for the result instance
		object asyncState;

		// Return value of the operation
		object result;

		// Exception thrown by the operation
		Exception error;

		// Event to be signaled once the operation has finished
		ManualResetEvent completedEvent;
		/// <summary>
		/// Managed id of the pool thread that ran the operation; it stays zero until Run starts.
		/// </summary>
		int threadId;

		// Has the operation finished?
		bool isCompleted;

		public AsyncCall(bool synchronous, AsyncCallTarget method, object obj, Enum id, object state, AsyncCallback callback, object asyncState, object[] args) {
			this.synchronous = synchronous;
			target = method;
			targetObject = obj;
			callerState = state;
			operationId = id;
			arguments = args;
			this.callback = callback;
			this.asyncState = asyncState;
			completedEvent = new ManualResetEvent(false);
		}

		public void Start() {
			if(!ThreadPool.QueueUserWorkItem(Run))
				throw new NotSupportedException("Unable to start asynchronous operation.");
		}

		void Run(object state) {
			threadId = Thread.CurrentThread.ManagedThreadId;

			try {
				// Any exception is kept in Error, not thrown on the pool thread, where an
				// unhandled exception would end the process.
				result = target(targetObject, operationId, arguments);
			} catch(Exception ex) {
				error = ex;
			}

			// The flag is set before the event so that a caller released by the wait sees
			// IsCompleted as true. The callback runs last, so it may call EndInvoke without
			// blocking.
			isCompleted = true;

			completedEvent.Set();

			if(callback != null)
				callback(this);
		}

		public static AsyncCall EndInvoke(IAsyncResult asyncResult, object obj, string name, Enum[] ids) {
			AsyncCall result = asyncResult as AsyncCall;
			// Rejects any other result type, another target object, or an id not in ids.
			// Array.IndexOf compares the boxed enums with Equals, so equal values match.
			if(result == null || result.targetObject != obj || Array.IndexOf(ids, result.operationId) < 0) {
				if(name == null)
					name = "Async";

				throw new ArgumentException(string.Format(TimeoutRunner.InvariantCultureInfo,
					"The IAsyncResult object supplied to End{0} was not returned from the " +
					"corresponding Begin{0} method on this class.", name), "asyncResult");
			}

			// Waits with no timeout, so EndInvoke may be called before the operation has finished.
			if(!result.completedEvent.WaitOne())
				throw new NotSupportedException("Unable to finish asynchronous operation.");

			return result;
		}

		public int ThreadId {
			get {
				return threadId;
			}
		}

		public bool Synchronous {
			get {
				return synchronous;
			}
		}

		public Enum OperationId {
			get {
				return operationId;
			}
		}

		public object CallerState {
			get {
				return callerState;
			}
		}

		public object Result {
			get {
				return result;
			}
		}

		public Exception Error {
			get {
				return error;
			}
		}

		object IAsyncResult.AsyncState {
			get {
				return asyncState;
			}
		}

		WaitHandle IAsyncResult.AsyncWaitHandle {
			get {
				return completedEvent;
			}
		}

		/// <summary>
		/// Always false, because the work is queued to the pool even when Synchronous is true.
		/// </summary>
		bool IAsyncResult.CompletedSynchronously {
			get {
				return false;
			}
		}

		bool IAsyncResult.IsCompleted {
			get {
				return isCompleted;
			}
		}

		public delegate object AsyncCallTarget(object obj, Enum id, object[] args);
	}
}
