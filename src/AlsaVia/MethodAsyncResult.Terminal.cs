/*
 * Runs one method call on a thread-pool thread and exposes it as an IAsyncResult. A constructor
 * captures the target, method and arguments, Start queues Invoke, and Invoke stores either the
 * return value or the thrown exception, then signals completion and runs the callback. GetResult,
 * reached directly or through EndInvoke or End, blocks on the event and hands back the stored
 * value, and the endcalled flag lets it run only once. Dispose closes the event only when End was
 * called or the call has already finished.
 */
using System;
using System.Reflection;
using System.Threading;

namespace AlsaVia {
	/// <summary>Asynchronously call instance members of the specified
	/// object.</summary>
	class MethodAsyncResult : IAsyncResult, IDisposable {
		public MethodAsyncResult(string methodName, Delegate method,
			AsyncCallback asyncCallback, object asyncState, params object[] args) {

			this.name = methodName;
			// The delegate itself becomes the reflection target, so Invoke calls the delegate's
			// own Invoke method with args; unlike the other constructor, this one does not check
			// the argument count.
			this.method = method.GetType().GetMethod("Invoke");
			this.target = method;
			this.asyncCallback = asyncCallback;
			this.asyncState = asyncState;
			this.args = args;
		}

		public MethodAsyncResult(object target, MethodInfo method,
			AsyncCallback asyncCallback, object asyncState, params object[] args) {

			this.name = method.Name;
			this.method = method;
			this.target = target;
			this.asyncCallback = asyncCallback;
			this.asyncState = asyncState;
			this.args = args;

			// validate that the number of arguments is correct for this method
			if (this.method.GetParameters().Length != this.args.Length) {
				throw new NotSupportedException(string.Format(
					CommonHelper.InvariantCulture,
					"Unable to asynchronously call non-existent method {0}.",
					this.name));
			}
		}

		#region public IAsyncResult Members

		public object AsyncState { get { return asyncState; } }
		public WaitHandle AsyncWaitHandle { get { return asyncEvent; } }
		public bool CompletedSynchronously { get { return false; } }
		/// <summary>
		/// CompareExchange with 0, 0 never changes the field, so it works as an atomic read of the
		/// flag that Invoke sets.
		/// </summary>
		public bool IsCompleted { get { return Interlocked.CompareExchange(ref completed, 0, 0) != 0; } }

		#endregion

		#region private Members

		private readonly object target;
		private readonly string name;
		private readonly MethodInfo method;
		private readonly object[] args;
		private readonly AsyncCallback asyncCallback;
		private readonly object asyncState;
		private object returned;
		private Exception exception;
		private int completed;
		private int endcalled;
		private ManualResetEvent asyncEvent =
			new ManualResetEvent(false);

		#endregion

		#region internal Members

		public bool IsDisposed { get { return asyncEvent == null; } }
		internal string MethodName { get { return name; } }

		public void Start() {
			// There is a slim risk that we may not be able to start a work
			// item as calling QueueUserWorkItem can fail, e.g. when it is not
			// supported or a resource prevents adding another item.
			if (!ThreadPool.QueueUserWorkItem(new WaitCallback(Invoke))) {
				throw new NotSupportedException("Unable to start asynchronous operation.");
			}
		}

		public object EndInvoke(object target, MethodInfo method) {
			// The match is by name, return type and reference identity of the target, so an
			// overload with the same name and return type on the same object also passes.
			if ((this.method.Name != method.Name)
				|| (this.method.ReturnType != method.ReturnType)
				|| !ReferenceEquals(this.target, target)) {
				throw new ArgumentException(string.Format(
					CommonHelper.InvariantCulture,
					"The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", method.Name));
			}

			return GetResult();
		}

		public object End(object target) {
			return GetResult();
		}

		public object GetResult() {
			// Exchange sets the flag and returns the old value in one step, so of two concurrent
			// callers only the first gets past.
			if (Interlocked.Exchange(ref endcalled, 1) != 0) {
				throw new InvalidOperationException(string.Format(
					CommonHelper.InvariantCulture,
					"End{0} can only be called once for each asynchronous operation.", this.name));
			}

			// wait for completion
			if (this.asyncEvent != null) {
				this.asyncEvent.WaitOne();
				this.asyncEvent.Close();
			}

			// either it was an exception or return value
			if (this.exception != null) {
				// A failure is returned as the Exception object, not rethrown, so callers must
				// test the type of the result.
				return this.exception;
			} else {
				return this.returned;
			}
		}

		#endregion

		#region protected Dispose Pattern

		protected virtual void ReleaseHandles(bool disposing) {
			if (disposing && !IsDisposed &&
				(Interlocked.CompareExchange(ref endcalled, 0, 0) != 0 || asyncEvent.WaitOne(0))) {
				asyncEvent.Close();
				asyncEvent = null;
			}
		}

		#endregion

		private void Invoke(object state) {
			// call
			try {
				this.returned = method.Invoke(target, args);
			} catch (Exception ex) {
				// Reflection wraps exceptions thrown by the called method in
				// TargetInvocationException; the inner one is kept so callers see the error the
				// method threw.
				if (ex is TargetInvocationException && ex.InnerException != null) {
					this.exception = ex.InnerException;
				} else {
					this.exception = ex;
				}
			} finally {
				// notify completion
				Interlocked.Exchange(ref completed, 1);
				// The event is set before the callback runs, so a callback that calls GetResult
				// does not block.
				asyncEvent.Set();

				// async callback
				if (asyncCallback != null) {
					asyncCallback(this);
				}
			}
		}

		#region IDisposable Members

		public void Dispose() {
			this.ReleaseHandles(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
