using System;
using System.Threading;
using System.Reflection;

namespace AlsaVia {
	/// <summary>
	/// Result object of an asynchronous operation.
	/// </summary>
	class MethodAsyncResult : IAsyncResult, IDisposable {
		readonly object target;

		/// <summary>
		/// Name of asynchronous operation. Eg "BeginReceive" --> "Receive".
		/// </summary>
		readonly string operationName;

		/// <summary>
		/// The MethodInfo object that should be executed.
		/// </summary>
		readonly MethodInfo invokedMethod;

		/// <summary>
		/// Parameters of method.
		/// </summary>
		readonly object[] parameters;

		/// <summary>
		/// Callback being invoked when the operation completes.
		/// </summary>
		readonly AsyncCallback callback;

		/// <summary>
		/// User-specified state object. Used in <see cref="IAsyncResult"/> interface.
		/// </summary>
		readonly object asyncState;

		/// <summary>
		/// Result of asynchronous operation.
		/// </summary>
		object result;

		/// <summary>
		/// Serious error that was thrown in asynchronous thread procedure.
		/// </summary>
		Exception error;

		/// <summary>
		/// Is the asynchronous operation finished?
		/// </summary>
		int completed;

		/// <summary>
		/// Has the callback result been read once and is used up?
		/// </summary>
		int resultTaken;

		ManualResetEvent completedEvent = new ManualResetEvent(false);

		/// <summary>
		/// </summary>
		/// <param name="nameAsyncOperation">The name of the async operation to start that is tied to the iasyncresult being created</param>
		/// <param name="asyncDelegate">The delegate that should be executed</param>
		/// <param name="asyncCallback">The callback that should be executed when the delegate completes executing</param>
		/// <param name="asyncState">The state object that should be tied to the IAsyncResult object being created.</param>
		/// <param name="parameters">The parameters passed to the delegate.</param>
		public MethodAsyncResult(string nameAsyncOperation, Delegate asyncDelegate, AsyncCallback asyncCallback, object asyncState, params object[] parameters) {
			operationName = nameAsyncOperation;
			// Calling a delegate's Invoke method through reflection runs the delegate itself, so
			// both constructors share Run.
			invokedMethod = asyncDelegate.GetType().GetMethod("Invoke");
			target = asyncDelegate;
			callback = asyncCallback;
			this.asyncState = asyncState;
			this.parameters = parameters;
		}
		
		public MethodAsyncResult(object asyncTarget, MethodInfo method, AsyncCallback asyncCallback, object asyncState, params object[] parameters) {
			operationName = method.Name;
			invokedMethod = method;
			target = asyncTarget;
			callback = asyncCallback;
			this.asyncState = asyncState;
			this.parameters = parameters;

			// Only the count is checked here. Wrong argument types fail inside Run and end up in
			// the error.
			if(invokedMethod.GetParameters().Length != this.parameters.Length)
				throw new NotSupportedException(string.Format(TimeoutRunner.InvariantCultureInfo,
					"Unable to asynchronously call non-existent method {0}.", operationName));
		}

		public object AsyncState {
			get {
				return asyncState;
			}
		}

		public WaitHandle AsyncWaitHandle {
			get {
				return completedEvent;
			}
		}

		public bool CompletedSynchronously {
			get {
				return false;
			}
		}

		public bool IsCompleted {
			get {
				// CompareExchange with equal values is an atomic read that sees the flag written
				// by Run on another thread.
				return Interlocked.CompareExchange(ref completed, 0, 0) != 0;
			}
		}

		public bool IsDisposed {
			get {
				return completedEvent == null;
			}
		}

		internal string OperationName {
			get {
				return operationName;
			}
		}
		
		public void Start() {
			if(!ThreadPool.QueueUserWorkItem(Run))
				throw new NotSupportedException("Unable to start asynchronous operation.");
		}

		/// <summary>
		/// Ends the operation after checking that it was started for the
		/// given target and method.
		/// </summary>
		/// <param name="target"></param>
		/// <param name="method"></param>
		/// <returns></returns>
		public object EndInvoke(object target, MethodInfo method) {
			// Matches on name and return type only, so an overload with the same return type is
			// also accepted.
			if(invokedMethod.Name != method.Name || 
				invokedMethod.ReturnType != method.ReturnType ||
				this.target != target) {
				throw new ArgumentException(string.Format(TimeoutRunner.InvariantCultureInfo,
					"The IAsyncResult object supplied to End{0} was not returned from the " +
					"corresponding Begin{0} method on this class.", method.Name));
			}

			return GetResult();
		}

		/// <summary>
		/// Ends the operation without checking the method, since the result
		/// already knows which method was called.
		/// </summary>
		/// <param name="target"></param>
		/// <returns></returns>
		public object EndInvoke(object target) {
			return GetResult();
		}

		public object GetResult() {
			// Exchange makes the once-only check atomic: a second caller, even on another thread,
			// reads 1 and throws.
			if(Interlocked.Exchange(ref resultTaken, 1) != 0) {
				throw new InvalidOperationException(string.Format(TimeoutRunner.InvariantCultureInfo,
					"End{0} can only be called once for each asynchronous operation.", operationName));
			}

			if(completedEvent != null) {
				// Blocks until Run has finished. The event is closed afterwards because the result
				// can be taken only once.
				completedEvent.WaitOne();
				completedEvent.Close();
			}

			// The error is returned as the value rather than thrown, so callers have to test for
			// an Exception.
			if(error != null)
				return error;

			return result;
		}

		protected virtual void Dispose2(bool disposing) {
			if(disposing) {
				// IsDisposed tests for null, so a second Dispose does nothing.
				if(!IsDisposed &&
					(Interlocked.CompareExchange(ref resultTaken, 0, 0) != 0 || completedEvent.WaitOne(0))) {
					completedEvent.Close();
					completedEvent = null;
				}
			}
		}

		void Run(object state) {
			try {
				result = invokedMethod.Invoke(target, parameters);
			} catch(Exception ex) {
				// Reflection wraps the method's own exception in TargetInvocationException;
				// unwrapping hands the original one to callers.
				if(ex is TargetInvocationException && ex.InnerException != null) {
					error = ex.InnerException;
				}
				else
					error = ex;
			} finally {
				// This runs in finally, so completion is signalled even after an error. The flag
				// is set before the event, and the callback runs last so it can call EndInvoke
				// without waiting.
				Interlocked.Exchange(ref completed, 1);
				
				completedEvent.Set();

				if(callback != null)
					callback(this);
			}
		}

		public void Dispose() {
			Dispose2(true);
			GC.SuppressFinalize(this);
		}
	}
}
