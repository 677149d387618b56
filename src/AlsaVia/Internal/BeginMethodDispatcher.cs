using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;

namespace AlsaVia.Internal
{
    /// <summary>
    /// Dispatches asynchronous method calls within the same process.
    /// </summary>
    internal class BeginMethodDispatcher :
        IAsyncResult,
        IDisposable
    {
        /// <summary>
        /// For the delegate constructor _target is the delegate itself; for the MethodInfo
        /// constructor it is the object the method is invoked on.
        /// </summary>
        private readonly object _target;
        private readonly string _methodName;
        private readonly MethodInfo _methodInfo;
        private readonly object[] _args;
        private readonly AsyncCallback _callback;
        private readonly object _state;
        private Thread _currentThread;
        private object _result;
        private Exception _exception;
        /// <summary>
        /// _completed and _completedSynchronously are ints so Interlocked can read and set them.
        /// _completedSynchronously is set on the first GetDispatchResults call and blocks any later
        /// one.
        /// </summary>
        private int _completed;
        private int _completedSynchronously;
        /// <summary>
        /// Created unsignalled. Run sets it once, and GetDispatchResults or Dispose closes it.
        /// </summary>
        private ManualResetEvent _waitHandle = new ManualResetEvent(false);

        /// <summary>
        /// Initializes a new instance of the <see cref="BeginMethodDispatcher"/> class.
        /// </summary>
        /// <param name="methodName">The name of the method.</param>
        /// <param name="method">The method.</param>
        /// <param name="callback">Delegate called when the inner method completes.</param>
        /// <param name="state">The user-defined state.</param>
        /// <param name="arguments">The array of objects for the arguments.</param>
        public BeginMethodDispatcher(
            string methodName,
            Delegate method,
            AsyncCallback callback,
            object state,
            params object[] arguments)
        {
            _methodName = methodName;
            // The delegate's own Invoke is called with the delegate as target. The argument count
            // is not checked here; a mismatch surfaces from reflection when Run invokes it.
            _methodInfo = method.GetType().GetMethod("Invoke");
            _target = method;
            _callback = callback;
            _state = state;
            _args = arguments;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BeginMethodDispatcher"/> class.
        /// </summary>
        /// <param name="target">The method target.</param>
        /// <param name="info">The MethodInfo to replace the missing 'BeginInvoke'.</param>
        /// <param name="callback">Delegate called when the inner method completes.</param>
        /// <param name="state">The user-defined state.</param>
        /// <param name="arguments">The array of objects for the arguments.</param>
        public BeginMethodDispatcher(
            object target,
            MethodInfo info,
            AsyncCallback callback,
            object state,
            params object[] arguments)
        {
            _methodName = info.Name;
            _methodInfo = info;
            _target = target;
            _callback = callback;
            _state = state;
            _args = arguments;
            // Only the count is checked. Argument types are checked by reflection inside Run, and
            // a mismatch becomes the stored exception.
            if (_methodInfo.GetParameters().Length != _args.Length)
                throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture,
                    "Unable to asynchronously call non-existent method {0}.", _methodName));
        }

        /// <summary>
        /// Gets a value that indicates whether the asynchronous operation completed synchronously.
        /// </summary>
        public bool CompletedSynchronously { get { return false; } }

        #region IAsyncResult Members

        /// <summary>
        /// Gets the user-defined object that qualifies or contains information about an asynchronous operation.
        /// </summary>
        public object AsyncState { get { return _state; } }

        /// <summary>
        /// Gets a <see cref="WaitHandle" /> that is used to wait for an asynchronous operation to complete.
        /// </summary>
        public WaitHandle AsyncWaitHandle { get { return _waitHandle; } }

        /// <summary>
        /// Gets a value that indicates whether the asynchronous operation has completed.
        /// </summary>
        public bool IsCompleted { get { return Interlocked.CompareExchange(ref _completed, 0, 0) != 0; } }

        #endregion

        /// <summary>
        /// Gets the asynchronous thread.
        /// </summary>
        /// <value>The current thread.</value>
        public Thread CurrentThread { get { return _currentThread; } }

        /// <summary>
        /// Gets a value indicating whether the current thread is disposed.
        /// </summary>
        /// <value><c>true</c> if this instance is disposed; otherwise, <c>false</c>.</value>
        public bool IsDisposed { get { return _waitHandle == null; } }

        /// <summary>
        /// Gets the name of the method that was dispatched.
        /// </summary>
        /// <value>The name of the method.</value>
        internal string MethodName { get { return _methodName; } }

        /// <summary>
        /// Begins the dispatch.
        /// </summary>
        public void BeginDispatch()
        {
            // Returns once the work is queued. The method runs on a pooled background thread,
            // which may be one that earlier dispatches also used.
            _currentThread = OneShotThreadPool.QueueOneShotThread(Run);
        }

        /// <summary>
        /// Gets the dispatch results.
        /// </summary>
        /// <param name="result">The result of the dispatch.</param>
        /// <param name="method">The method that was dispatched.</param>
        /// <returns>The results from the method, or an exception if one was thrown.</returns>
        public object GetDispatchResults(object result, MethodInfo method)
        {
            // _target is compared with result by reference, so a different delegate or instance is
            // rejected even if it is equal by value.
            if (_methodInfo.Name != method.Name || _methodInfo.ReturnType != method.ReturnType || _target != result)
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                    "The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.",
                    method.Name));
            return GetDispatchResults();
        }

        /// <summary>
        /// Gets the dispatch results.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns>The results from the method, or an exception if one was thrown.</returns>
        public object GetDispatchResults(object result)
        {
            return GetDispatchResults();
        }

        /// <summary>
        /// Gets the dispatch results.
        /// </summary>
        /// <returns>The results from the method, or an exception if one was thrown.</returns>
        public object GetDispatchResults()
        {
            // Exchange makes a second call throw, even from another thread. The flag is set before
            // waiting, so a call that is still blocked already counts.
            if (Interlocked.Exchange(ref _completedSynchronously, 1) != 0)
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                    "End{0} can only be called once for each asynchronous operation.", _methodName));

            if (_waitHandle != null)
            {
                // Blocks until Run signals, then closes the handle. AsyncWaitHandle must not be
                // waited on after this.
                _waitHandle.WaitOne();
                _waitHandle.Close();
            }

            // An exception is returned rather than thrown, so callers have to check the type of
            // the returned object.
            return _exception ?? _result;
        }

        /// <summary>
        /// Closes the wait handle.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources;
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Setting the handle to null makes any later call do nothing.
            if (disposing && !IsDisposed)
            {
                _waitHandle.Close();
                _waitHandle = null;
            }
        }

        /// <summary>
        /// Runs the target method, stores its result or exception and signals completion.
        /// </summary>
        private void Run()
        {
            try
            {
                _result = _methodInfo.Invoke(_target, _args);
            }
            catch (Exception e)
            {
                // Reflection wraps the method's own exception in TargetInvocationException.
                // Unwrapping it hands the caller the original exception; other exceptions are kept
                // as they are.
                if (!(e is TargetInvocationException) || (e as TargetInvocationException).InnerException == null)
                    _exception = e;
                else
                    _exception = (e as TargetInvocationException).InnerException;

            }
            finally
            {
                // The order is flag, then handle, then callback. A callback that checks
                // IsCompleted or calls GetDispatchResults sees the finished state and does not
                // block.
                Interlocked.Exchange(ref _completed, 1);

                ManualResetEvent handle = _waitHandle;
                if (handle != null)
                {
                    try
                    {
                        handle.Set();
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }

                // The callback runs on the pooled thread before it is marked idle, so that thread
                // is not reused until the callback returns.
                if (_callback != null)
                    _callback.Invoke(this);
            }
        }
        #region IDisposable Members

        /// <summary>
        /// Free resources held by the <see cref="BeginMethodDispatcher"/> object and
        /// closes the <see cref="ManualResetEvent"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Runs delegates on reusable background threads that exit after being idle for a while.
        /// </summary>
        private static class OneShotThreadPool
        {
            private static readonly object SyncRoot = new object();
            /// <summary>
            /// Holds every live pool thread, busy or idle. Work == null marks an idle one. All
            /// access is under SyncRoot.
            /// </summary>
            private static readonly List<ThreadInfo> Threads = new List<ThreadInfo>();

            /// <summary>
            /// Runs the work on an idle thread, or on a new one if none is idle.
            /// </summary>
            /// <param name="work">The work to run.</param>
            /// <returns>The thread that runs the work.</returns>
            public static Thread QueueOneShotThread(ThreadStart work)
            {
                lock (SyncRoot)
                {
                    ThreadInfo info = FindIdleThread();
                    if (info == null)
                    {
                        info = new ThreadInfo();
                        // The entry is added before Start so ThreadProc can find it. The lock is
                        // held until Work is set, so ThreadProc's lookup waits until the work is
                        // in place.
                        Threads.Add(info);
                        info.Thread.Start();
                    }

                    info.Work = work;
                    // Signal is a manual-reset event that stays set while the work runs;
                    // ThreadProc resets it afterwards.
                    info.Signal.Set();
                    return info.Thread;
                }
            }

            /// <summary>
            /// Returns null when no entry matches.
            /// </summary>
            private static ThreadInfo FindThreadInfo(Thread thread)
            {
                ThreadInfo found = null;
                lock (SyncRoot)
                {
                    for (int i = 0; i < Threads.Count; i++)
                    {
                        ThreadInfo info = Threads[i];
                        if (info.Thread == Thread.CurrentThread)
                        {
                            found = info;
                            break;
                        }
                    }
                }
                return found;
            }

            /// <summary>
            /// Returns the first entry with no work, or null. QueueOneShotThread already holds
            /// SyncRoot, and re-entering a Monitor lock on the same thread is allowed.
            /// </summary>
            private static ThreadInfo FindIdleThread()
            {
                ThreadInfo found = null;
                lock (SyncRoot)
                {
                    for (int i = 0; i < Threads.Count; i++)
                    {
                        ThreadInfo info = Threads[i];
                        if (info.Work == null)
                        {
                            found = info;
                            break;
                        }
                    }
                }
                return found;
            }

            /// <summary>
            /// Loop: wait up to 30 s for work, run it, go idle, and exit when a wait ends with no
            /// work.
            /// </summary>
            private static void ThreadProc()
            {
                ThreadInfo info = FindThreadInfo(Thread.CurrentThread);
                if (info == null)
                    return;

                while (true)
                {
                    // Returns when signalled or after 30000 ms. The Work check under the lock
                    // decides what happens, so work queued just after a timeout is still run.
                    info.Signal.WaitOne(30000, false);

                    ThreadStart work;
                    lock (SyncRoot)
                    {
                        work = info.Work;
                        if (work == null)
                        {
                            // Idle for too long, so the thread ends.
                            info.Signal.Close();
                            // Removing the entry under the lock keeps FindIdleThread from handing
                            // work to a thread that is exiting.
                            Threads.Remove(info);
                            break;
                        }
                    }

                    // Runs outside the lock so other dispatches can be queued meanwhile.
                    work.Invoke();

                    lock (SyncRoot)
                    {
                        // Clearing Work and resetting Signal in one locked step stops a newly
                        // queued signal from being reset before it is seen.
                        info.Work = null;
                        info.Signal.Reset();
                    }
                }
            }

            private class ThreadInfo : IDisposable
            {
                public readonly Thread Thread;
                public ThreadStart Work;
                public readonly ManualResetEvent Signal;

                public ThreadInfo()
                {
                    Thread = new Thread(ThreadProc);
                    Signal = new ManualResetEvent(false);
                    // A background thread does not keep the process alive.
                    Thread.IsBackground = true;
                    Thread.Name = "Asynchronous method runner";
                }

                public void Dispose()
                {
                    if (Signal != null)
                        Signal.Close();
                    GC.SuppressFinalize(this);
                }
            }
        }
    }
}
