/*
 * Runs a handler delegate on a thread-pool thread and reports its outcome through IAsyncResult.
 * The caller builds the object with an owner, an enum id and arguments, then calls Start. Later it
 * passes the object to EndInvoke, which checks that it came from the same owner with an accepted
 * id and blocks until Run has signalled completion. EndInvoke returns the object so the caller can
 * read Result or Error, because exceptions from the handler are stored, not rethrown.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading;
using System.Net.Sockets;

namespace AlsaVia
{
	internal class DelegateAsyncResult : IAsyncResult
	{
		/// <summary>
		/// Readable only through IsSynchronous; CompletedSynchronously ignores it.
		/// </summary>
		private bool isSynchronous;

		private InvokeHandler handler;

		private Enum enumId;

		private object owner;

		private object[] arguments;

		private object sender;

		private object asyncState;

		private object result;

		private AsyncCallback callback;

		/// <summary>
		/// Set by Run to the id of the pool thread that ran the handler; it stays zero until then.
		/// </summary>
		private int managedThreadId;

		private bool isCompleted;

		private Exception error;

		private ManualResetEvent completedEvent;

		public DelegateAsyncResult(bool isSynchronous, InvokeHandler handler, object owner, Enum enumId, object sender, AsyncCallback callback, object state, object[] args)
		{

			this.isSynchronous = isSynchronous;

			this.handler = handler;

			this.owner = owner;

			this.sender = sender;

			this.enumId = enumId;

			this.arguments = args;

			this.callback = callback;

			this.asyncState = state;

			this.completedEvent = new ManualResetEvent(false);
		}

		/// <summary>
		/// Throws if the pool refuses the work item. Call this once only, since each call queues
		/// another run of the handler.
		/// </summary>
		public void Start()
		{
			bool notQueued = !ThreadPool.QueueUserWorkItem(new WaitCallback(this.Run));

			if (notQueued)
			{
				throw new NotSupportedException("Unable to start asynchronous operation.");
			}
		}

		private void Run(object state)
		{

			this.managedThreadId = Thread.CurrentThread.ManagedThreadId;


			try
			{
				this.result = this.handler(this.owner, this.enumId, this.arguments);
			}
			catch (Exception ex)
			{
				this.error = ex;
			}


			// isCompleted is set and the event is signalled before the callback runs. A callback
			// that calls EndInvoke therefore finds the event already set and does not block.
			this.isCompleted = true;
			this.completedEvent.Set();
			bool hasCallback = this.callback != null;
			if (hasCallback)
			{
				this.callback(this);
			}

		}


		public static DelegateAsyncResult EndInvoke(IAsyncResult asyncResult, object owner, string methodName, Enum[] validIds)
		{

			DelegateAsyncResult operation = asyncResult as DelegateAsyncResult;

			// The check fails for an IAsyncResult of another type, for one from a different owner
			// (compared by reference), or for an id not in validIds.
			bool isValid = operation != null && operation.owner == owner && Array.IndexOf<Enum>(validIds, operation.enumId) >= 0;

			if (isValid)
			{
				bool notSignaled = !operation.completedEvent.WaitOne();

				if (notSignaled)
				{
					throw new NotSupportedException("Unable to finish asynchronous operation.");
				}

			}
			else
			{
				// With a null name the message names "EndAsync" and "BeginAsync".
				bool noMethodName = methodName == null;

				if (noMethodName)
				{
					methodName = "Async";
				}

				throw new ArgumentException(string.Format(PathUtils.InvariantCulture, "The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", new object[]
				{
					methodName
				}), "asyncResult");

			}

			return operation;
		}

		public int ManagedThreadId
		{
			get
			{
				return this.managedThreadId;
			}
		}

		public bool IsSynchronous
		{
			get
			{
				return this.isSynchronous;
			}
		}

		public Enum EnumId
		{
			get
			{
				return this.enumId;
			}
		}

		public object Sender
		{
			get
			{
				return this.sender;
			}
		}

		public object Result
		{
			get
			{
				return this.result;
			}
		}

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
				return this.completedEvent;
			}
		}

		/// <summary>
		/// Always false, even when isSynchronous was true, because the handler always runs on a
		/// pool thread after Start.
		/// </summary>
		bool IAsyncResult.CompletedSynchronously
		{
			get
			{
				return false;
			}
		}

		bool IAsyncResult.IsCompleted
		{
			get
			{
				return this.isCompleted;
			}
		}

		public delegate object InvokeHandler(object obj, Enum id, object[] args);
	}
}
