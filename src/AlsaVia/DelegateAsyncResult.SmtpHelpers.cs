/*
 * Runs one operation delegate on a thread-pool thread and exposes it through IAsyncResult for a
 * Begin/End pair. The constructor stores the delegate with its owner, operation id and arguments.
 * Start queues Run, which stores either the return value or the thrown exception, marks
 * completion, signals the wait handle and then invokes the callback. EndOperation is the End side:
 * it checks that the result came from the same owner and one of the accepted operation ids, blocks
 * until Run has signalled, and hands back the result object so the caller can read ReturnValue or
 * Error.
 */
using System;
using System.Threading;

namespace AlsaVia
{
    internal class DelegateAsyncResult : IAsyncResult
    {
        /// <summary>
        /// Signature that Run calls with the stored owner, operation id and arguments; whatever it
        /// returns becomes ReturnValue.
        /// </summary>
        public delegate object OperationDelegate(object obj, Enum id, object[] args);

        private bool returnsResult;
        private OperationDelegate operation;
        private object owner;
        private Enum operationId;
        private object[] arguments;
        private object tag;
        private AsyncCallback callback;
        private object asyncState;
        private object returnValue;
        private Exception error;
        private ManualResetEvent completedEvent;
        private int threadId;
        private bool isCompleted;

        public DelegateAsyncResult(bool returnsResultFlag, OperationDelegate operationDelegate, object operationOwner, Enum id, object operationTag, AsyncCallback asyncCallback, object state, object[] args)
        {
            returnsResult = returnsResultFlag;
            operation = operationDelegate;
            owner = operationOwner;
            tag = operationTag;
            operationId = id;
            arguments = args;
            callback = asyncCallback;
            asyncState = state;
            completedEvent = new ManualResetEvent(false);
        }

        public void Start()
        {
            // QueueUserWorkItem returning false is turned into an exception, so a Begin call never
            // hands out a result that will never complete.
            if (!ThreadPool.QueueUserWorkItem(Run))
            {
                throw new NotSupportedException("Unable to start asynchronous operation.");
            }
        }

        private void Run(object state)
        {
            // Recorded on the pool thread, so ThreadId names the thread that ran the operation,
            // not the one that called Start.
            threadId = Thread.CurrentThread.ManagedThreadId;
            try
            {
                returnValue = operation(owner, operationId, arguments);
            }
            catch (Exception ee)
            {
                // The exception is stored, not rethrown, and EndOperation does not throw it
                // either, so callers must inspect Error.
                error = ee;
            }
            isCompleted = true;
            // The event is set before the callback runs, so a callback that calls EndOperation
            // returns at once instead of blocking.
            completedEvent.Set();
            if (callback != null)
            {
                callback(this);
            }
        }

        public static DelegateAsyncResult EndOperation(IAsyncResult asyncResult, object operationOwner, string methodName, Enum[] operationIds)
        {
            DelegateAsyncResult result = asyncResult as DelegateAsyncResult;
            // The owner is compared by reference and the id by Equals through Array.IndexOf, so a
            // result from another instance, or from an operation not listed in operationIds, is
            // rejected.
            if (result != null && result.owner == operationOwner && Array.IndexOf(operationIds, result.operationId) >= 0)
            {
                if (!result.completedEvent.WaitOne())
                {
                    throw new NotSupportedException("Unable to finish asynchronous operation.");
                }
            }
            else
            {
                if (methodName == null)
                {
                    // With no method name, the message reads EndAsync and BeginAsync.
                    methodName = "Async";
                }
                throw new ArgumentException(string.Format(PlatformUtils.Culture,
                    "The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.",
                    methodName), "asyncResult");
            }
            return result;
        }

        public int ThreadId
        {
            get { return threadId; }
        }

        public bool ReturnsResultFlag
        {
            get { return returnsResult; }
        }

        public Enum OperationId
        {
            get { return operationId; }
        }

        public object Tag
        {
            get { return tag; }
        }

        public object ReturnValue
        {
            get { return returnValue; }
        }

        public Exception Error
        {
            get { return error; }
        }

        object IAsyncResult.AsyncState
        {
            get { return asyncState; }
        }

        WaitHandle IAsyncResult.AsyncWaitHandle
        {
            get { return completedEvent; }
        }

        bool IAsyncResult.CompletedSynchronously
        {
            // Always false: Run is reached only through Start, which queues it to the thread pool
            // even when the operation would finish at once.
            get { return false; }
        }

        bool IAsyncResult.IsCompleted
        {
            get { return isCompleted; }
        }
    }
}
