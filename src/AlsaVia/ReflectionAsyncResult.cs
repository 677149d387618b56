/*
 * Runs a method or delegate through reflection on a thread-pool thread and tracks it as an
 * IAsyncResult. Either constructor captures the target, method and arguments. Start queues Run,
 * which stores the return value or the unwrapped exception, marks completion atomically, signals
 * the event and then calls the callback. WaitForCompletion, reached through End or EndWithMethod,
 * may run only once: it waits for the event, closes it and returns the outcome. Dispose releases
 * the event, and Run tolerates the event being closed under it.
 */
using System;
using System.Reflection;
using System.Threading;

namespace AlsaVia
{
    internal class ReflectionAsyncResult : IAsyncResult, IDisposable
    {
        private readonly object target;
        private readonly string methodName;
        private readonly MethodInfo method;
        private readonly object[] arguments;
        private readonly AsyncCallback callback;
        private readonly object asyncState;
        private object result;
        private Exception error;
        private ManualResetEvent completedEvent = new ManualResetEvent(false);
        /// <summary>
        /// completed and ended are ints so that Interlocked can read and set them; 0 means no, 1
        /// means yes.
        /// </summary>
        private int completed;
        private int ended;

        public ReflectionAsyncResult(string name, Delegate operation, AsyncCallback asyncCallback, object state,
            params object[] args)
        {
            methodName = name;
            // A delegate is invoked through its own Invoke method with the delegate as target, so
            // the arguments must match the delegate's parameters.
            method = operation.GetType().GetMethod("Invoke");
            target = operation;
            callback = asyncCallback;
            asyncState = state;
            arguments = args;
        }

        public ReflectionAsyncResult(object instance, MethodInfo methodInfo, AsyncCallback asyncCallback, object state,
            params object[] args)
        {
            methodName = methodInfo.Name;
            method = methodInfo;
            target = instance;
            callback = asyncCallback;
            asyncState = state;
            arguments = args;
            // Only the argument count is checked here; a type mismatch surfaces when Invoke runs
            // on the pool thread and becomes the stored error.
            if (method.GetParameters().Length != arguments.Length)
            {
                throw new NotSupportedException(string.Format(PlatformUtils.Culture,
                    "Unable to asynchronously call non-existent method {0}.", methodName));
            }
        }

        public object AsyncState
        {
            get { return asyncState; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return completedEvent; }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }

        public bool IsCompleted
        {
            // CompareExchange with equal values is an atomic read of the flag.
            get { return 0 != Interlocked.CompareExchange(ref completed, 0, 0); }
        }

        public bool IsDisposed
        {
            get { return completedEvent == null; }
        }

        internal string MethodName
        {
            get { return methodName; }
        }

        public void Start()
        {
            if (!ThreadPool.QueueUserWorkItem(Run))
            {
                throw new NotSupportedException("Unable to start asynchronous operation.");
            }
        }

        public object EndWithMethod(object instance, MethodInfo methodInfo)
        {
            // Matches by name, return type and reference identity of the target; parameters are
            // not compared.
            if (method.Name != methodInfo.Name ||
                method.ReturnType != methodInfo.ReturnType ||
                target != instance)
            {
                throw new ArgumentException(string.Format(PlatformUtils.Culture,
                    "The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.",
                    methodInfo.Name));
            }
            return WaitForCompletion();
        }

        public object End(object instance)
        {
            return WaitForCompletion();
        }

        public object WaitForCompletion()
        {
            // The exchange both tests and sets the flag, so of two concurrent End calls exactly
            // one proceeds.
            if (0 != Interlocked.Exchange(ref ended, 1))
            {
                throw new InvalidOperationException(string.Format(PlatformUtils.Culture,
                    "End{0} can only be called once for each asynchronous operation.", methodName));
            }
            // When Dispose has already released the event, there is nothing to wait on and the
            // fields are read as they stand.
            if (completedEvent != null)
            {
                completedEvent.WaitOne();
                completedEvent.Close();
            }
            if (error != null)
            {
                // A failure is returned as the Exception object rather than thrown, so callers
                // must test the type of what comes back.
                return error;
            }
            return result;
        }

        protected virtual void Release(bool disposing)
        {
            if (disposing)
            {
                if (!IsDisposed)
                {
                    completedEvent.Close();
                    completedEvent = null;
                }
            }
        }

        private void Run(object state)
        {
            try
            {
                result = method.Invoke(target, arguments);
            }
            catch (Exception ee)
            {
                // Reflection wraps the exception thrown by the method; unwrapping stores the one
                // the method itself threw.
                if (ee is TargetInvocationException && ee.InnerException != null)
                {
                    error = ee.InnerException;
                }
                else
                {
                    error = ee;
                }
            }
            finally
            {
                Interlocked.Exchange(ref completed, 1);
                // The event is copied to a local, and ObjectDisposedException is ignored, because
                // Dispose can close it on another thread at any moment.
                ManualResetEvent doneEvent = completedEvent;
                if (doneEvent != null)
                {
                    try
                    {
                        doneEvent.Set();
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
                if (callback != null)
                {
                    // The callback runs after the event is set, so calling End from it does not
                    // block.
                    callback(this);
                }
            }
        }

        public void Dispose()
        {
            Release(true);
            GC.SuppressFinalize(this);
        }
    }
}
