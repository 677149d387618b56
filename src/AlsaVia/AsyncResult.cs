/*
 * Runs one operation delegate on a thread-pool thread and exposes it as an IAsyncResult. The
 * constructor stores the delegate, its target, an operation id and the arguments. Start queues
 * Run, which records the result or the caught exception, marks completion, signals the wait handle
 * and then invokes the callback. End checks that a handle came from the same instance and one of
 * the expected ids, blocks until completion and returns the object, so the caller reads Result or
 * Error itself; exceptions are not rethrown.
 */
using System;
using System.Threading;

namespace AlsaVia
{
    internal class AsyncResult : IAsyncResult
    {
        private bool runSynchronously;
        private OperationDelegate operation;
        private object instance;
        /// <summary>
        /// End accepts a handle only if this id is among the ids its caller passes.
        /// </summary>
        private Enum operationId;
        private object[] arguments;
        private object owner;
        private AsyncCallback callback;
        private object state;
        private object result;
        private Exception error;
        private ManualResetEvent completedEvent;
        /// <summary>
        /// Run sets this to the managed id of the pool thread that executes the operation; it stays
        /// 0 until Run starts.
        /// </summary>
        private int executingThreadId;
        private bool isCompleted;

        public AsyncResult(bool runSynchronously, OperationDelegate operation, object instance, Enum operationId, object owner, AsyncCallback callback, object state, object[] arguments)
        {
            this.runSynchronously = runSynchronously;
            this.operation = operation;
            this.instance = instance;
            this.owner = owner;
            this.operationId = operationId;
            this.arguments = arguments;
            this.callback = callback;
            this.state = state;
            // Created unsignaled; Run sets it and nothing here resets it, so every later wait
            // returns at once.
            this.completedEvent = new ManualResetEvent(false);
        }

        public void Start()
        {
            // QueueUserWorkItem returns false when the work item cannot be queued, and that
            // becomes an exception instead of leaving callers waiting on an event that Run would
            // never set.
            if (!ThreadPool.QueueUserWorkItem(this.Run))
            {
                throw new NotSupportedException("Unable to start asynchronous operation.");
            }
        }

        private void Run(object unused)
        {
            this.executingThreadId = Thread.CurrentThread.ManagedThreadId;
            try
            {
                this.result = this.operation(this.instance, this.operationId, this.arguments);
            }
            catch (Exception ex)
            {
                // An exception from the operation is stored rather than propagated, so it does not
                // escape on the pool thread and the caller sees it through Error after End.
                this.error = ex;
            }
            // Completion is flagged and the event set before the callback runs, so a callback that
            // calls End does not block.
            this.isCompleted = true;
            this.completedEvent.Set();
            if (this.callback != null)
            {
                this.callback(this);
            }
        }

        public static AsyncResult End(IAsyncResult asyncResult, object instance, string methodName, Enum[] operationIds)
        {
            AsyncResult ar = asyncResult as AsyncResult;
            // The instance check is reference equality on object, while Array.IndexOf compares the
            // enum ids with Equals, so a separately boxed id of the same value still matches.
            if (ar != null && ar.instance == instance && Array.IndexOf<Enum>(operationIds, ar.operationId) >= 0)
            {
                if (!ar.completedEvent.WaitOne())
                {
                    throw new NotSupportedException("Unable to finish asynchronous operation.");
                }
            }
            else
            {
                if (methodName == null)
                {
                    // With no method name the message reads EndAsync and BeginAsync.
                    methodName = "Async";
                }
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", new object[] { methodName }), "asyncResult");
            }
            return ar;
        }

        public int ExecutingThreadId
        {
            get
            {
                return this.executingThreadId;
            }
        }

        public bool RunSynchronously
        {
            get
            {
                return this.runSynchronously;
            }
        }

        public Enum OperationId
        {
            get
            {
                return this.operationId;
            }
        }

        public object Owner
        {
            get
            {
                return this.owner;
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

        object System.IAsyncResult.AsyncState
        {
            get
            {
                return this.state;
            }
        }

        WaitHandle System.IAsyncResult.AsyncWaitHandle
        {
            get
            {
                return this.completedEvent;
            }
        }

        bool System.IAsyncResult.CompletedSynchronously
        {
            get
            {
                // Always false; Start hands the work to the thread pool.
                return false;
            }
        }

        bool System.IAsyncResult.IsCompleted
        {
            get
            {
                return this.isCompleted;
            }
        }
        public delegate object OperationDelegate(object obj, Enum id, object[] args);
    }
}
