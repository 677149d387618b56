using System;
using System.Threading;

namespace AlsaVia.Net
{
	/// <summary>
	/// The IAsyncResult of Scp's Begin/End and Task methods: runs the operation on the thread pool
	/// through 007's MethodAsyncResult. Written from its callers (Scp.BeginAsync/EndAsync); it
	/// stands nowhere in the parts.
	/// </summary>
	internal class ScpAsyncResult : IAsyncResult
	{
		internal delegate object AsyncRunner(object element, Enum which, object[] args);

		private readonly MethodAsyncResult inner;
		private readonly Scp owner;
		private readonly Enum which;
		private readonly object context;
		private object result;
		private Exception exception;

		public ScpAsyncResult(bool unlocked, AsyncRunner runner, Scp scp, Enum which, ChannelContext context, AsyncCallback callback, object state, object[] arguments)
		{
			this.owner = scp;
			this.which = which;
			this.context = context;
			AsyncCallback completed = null;
			if (callback != null)
				completed = delegate(IAsyncResult ignored) { callback(this); };
			this.inner = new MethodAsyncResult(which.ToString(), runner, completed, state, scp, which, arguments);
		}

		public object Context { get { return context; } }
		public Exception Exception { get { return exception; } }
		public object Result { get { return result; } }

		public object AsyncState { get { return inner.AsyncState; } }
		public WaitHandle AsyncWaitHandle { get { return inner.AsyncWaitHandle; } }
		public bool CompletedSynchronously { get { return inner.CompletedSynchronously; } }
		public bool IsCompleted { get { return inner.IsCompleted; } }

		public void Start()
		{
			inner.Start();
		}

		/// <summary>
		/// Waits for the operation begun on scp as one of which; its failure is kept in Exception.
		/// </summary>
		public static ScpAsyncResult End(IAsyncResult asyncResult, Scp scp, string methodName, Enum[] which)
		{
			ScpAsyncResult r = asyncResult as ScpAsyncResult;
			if (r == null || r.owner != scp || Array.IndexOf(which, r.which) < 0)
				throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", methodName), "asyncResult");
			object value = r.inner.WaitForResult();
			r.exception = value as Exception;
			r.result = r.exception == null ? value : null;
			return r;
		}
	}
}
