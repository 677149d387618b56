// Copy of 013's AsyncOperationResult (013_AlsaVia/src/Threading/DotNetBuffer.cs), which Telnet's
// Begin/End calls use; built until 013 joins the build (its queue and thread helpers named by
// their framework calls here).
using System;

namespace AlsaVia
{
    /// <summary>
    /// IAsyncResult for work run on a background queue. Any exception from the operation is stored
    /// in Error rather than rethrown, so callers of Finish must check Error themselves.
    /// </summary>
    internal class AsyncOperationResult : IAsyncResult
    {
        public delegate object OperationCallback(object obj, Enum id, object[] args);

        private bool isSynchronous;

        private AsyncOperationResult.OperationCallback operation;

        private object owner;

        private Enum operationId;

        private object[] arguments;

        private object userData;

        private AsyncCallback asyncCallback;

        private object asyncState;

        private object result;

        private Exception error;

        private System.Threading.ManualResetEvent completedEvent;

        private int threadId;

        private bool isCompleted;

        public AsyncOperationResult(bool isSynchronous, AsyncOperationResult.OperationCallback operation, object owner, Enum operationId, object userData, AsyncCallback asyncCallback, object asyncState, object[] arguments)
        {
            this.isSynchronous = isSynchronous;
            this.operation = operation;
            this.owner = owner;
            this.userData = userData;
            this.operationId = operationId;
            this.arguments = arguments;
            this.asyncCallback = asyncCallback;
            this.asyncState = asyncState;
            this.completedEvent = new System.Threading.ManualResetEvent(false);
        }

        /// <summary>
        /// Throws when the queue call reports it could not accept the work item.
        /// </summary>
        public void Start()
        {
            if (!System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(this.Run)))
            {
                throw new NotSupportedException("Unable to start asynchronous operation.");
            }
        }

        private void Run(object state)
        {
            // ThreadId stays 0 until Run starts on the worker.
            this.threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            try
            {
                this.result = this.operation(this.owner, this.operationId, this.arguments);
            }
            catch (Exception exception)
            {
                this.error = exception;
            }
            // Order matters here. result and error are stored before the event is signalled and
            // before asyncCallback runs, so both waiters and the callback see the final values.
            this.isCompleted = true;
            this.completedEvent.Set();
            if (this.asyncCallback != null)
            {
                this.asyncCallback(this);
            }
        }

        /// <summary>
        /// Accepts only a result created by the same owner for one of the listed operation ids.
        /// Anything else raises ArgumentException naming the Begin/End pair, with "Async" used when
        /// methodName is null. It waits with no timeout, so it returns only after Run has finished.
        /// </summary>
        public static AsyncOperationResult Finish(IAsyncResult asyncResult, object owner, string methodName, Enum[] operationIds)
        {
            AsyncOperationResult operationResult = asyncResult as AsyncOperationResult;
            if (operationResult != null && operationResult.owner == owner && Array.IndexOf<Enum>(operationIds, operationResult.operationId) >= 0)
            {
                if (!operationResult.completedEvent.WaitOne())
                {
                    throw new NotSupportedException("Unable to finish asynchronous operation.");
                }
            }
            else
            {
                if (methodName == null)
                {
                    methodName = "Async";
                }
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", new object[]
                {
                    methodName
                }), "asyncResult");
            }
            return operationResult;
        }

        public int ThreadId
        {
            get
            {
                return this.threadId;
            }
        }

        public bool IsSynchronous
        {
            get
            {
                return this.isSynchronous;
            }
        }

        public Enum OperationId
        {
            get
            {
                return this.operationId;
            }
        }

        public object UserData
        {
            get
            {
                return this.userData;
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

        System.Threading.WaitHandle IAsyncResult.AsyncWaitHandle
        {
            get
            {
                return this.completedEvent;
            }
        }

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
    }
}
