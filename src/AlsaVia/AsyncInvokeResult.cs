/*
 * Runs a delegate or reflected method on a thread-pool thread and exposes the outcome through
 * IAsyncResult. A caller builds an instance, calls QueueInvocation, and later collects the value
 * with EndInvoke, EndInvokeVerified or WaitForResult, which may succeed only once per instance.
 * Run stores either the return value or the unwrapped exception, sets _completed, signals _event
 * and then fires the callback. Dispose closes the event; after that, waiting falls back to polling
 * IsCompleted.
 */
using System;
using System.Reflection;
using System.Threading;

namespace AlsaVia
{
    internal class AsyncInvokeResult : IAsyncResult, IDisposable
    {
        private readonly object _target;
        private readonly string _methodName;
        private readonly MethodInfo _method;
        private readonly object[] _parameters;
        private readonly AsyncCallback _callback;
        private readonly object _state;
        private object _result;
        private Exception _exception;
        private int _completed;
        private int _ended;
        private ManualResetEvent _event = new ManualResetEvent(false);

        public AsyncInvokeResult(string methodName, Delegate method, AsyncCallback callback, object state, params object[] parameters)
        {
            _methodName = methodName;
            // The delegate itself becomes the reflection target and its Invoke method the thing
            // called, so Run handles both constructors the same way. This constructor does not
            // check the parameter count.
            _method = method.GetType().GetMethod("Invoke");
            _target = method;
            _callback = callback;
            _state = state;
            _parameters = parameters;
        }

        public AsyncInvokeResult(object target, MethodInfo method, AsyncCallback callback, object state, params object[] parameters)
        {
            _methodName = method.Name;
            _method = method;
            _target = target;
            _callback = callback;
            _state = state;
            _parameters = parameters;

            // A count mismatch is rejected here, before anything is queued; for example, a
            // two-parameter method given one argument throws at construction instead of failing
            // later on the pool thread.
            if (_method.GetParameters().Length != _parameters.Length)
            {
                throw new NotSupportedException(String.Format(LibraryInitializer.Culture, "Unable to asynchronously call non-existent method {0}.", _methodName));
            }
        }

        public object AsyncState
        {
            get { return _state; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return _event; }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }

        public bool IsCompleted
        {
            // CompareExchange with equal values is an atomic read with a full fence, so a waiter
            // sees the 1 written by Run without taking a lock.
            get { return Interlocked.CompareExchange(ref _completed, 0, 0) != 0; }
        }

        public bool IsDisposed
        {
            get { return _event == null; }
        }

        internal string MethodName
        {
            get { return _methodName; }
        }

        public void QueueInvocation()
        {
            if (!ThreadPool.QueueUserWorkItem(Run))
            {
                throw new NotSupportedException("Unable to start asynchronous operation.");
            }
        }

        public object EndInvokeVerified(object target, MethodInfo method)
        {
            if ((_method.Name != method.Name) || (_method.ReturnType != method.ReturnType) || (_target != target))
            {
                throw new ArgumentException(String.Format(LibraryInitializer.Culture, "The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", method.Name));
            }

            return WaitForResult();
        }

        public object EndInvoke(object result)
        {
            return WaitForResult();
        }

        public object WaitForResult()
        {
            // Exchange sets the flag and returns its previous value in one step, so when two End
            // calls race, exactly one sees 0 and proceeds and the other sees 1 and throws.
            if (Interlocked.Exchange(ref _ended, 1) != 0) throw new InvalidOperationException(String.Format(LibraryInitializer.Culture, "End{0} can only be called once for each asynchronous operation.", _methodName));
            // Copied to a local because Dispose may set the field to null at the same time.
            ManualResetEvent waitEvent = _event;
            if (waitEvent != null)
            {
                waitEvent.WaitOne();
                waitEvent.Close();
            }
            else
            {
                // The event is already disposed, so this loop polls every 1 ms until Run has set
                // the completed flag.
                while (!IsCompleted)
                {
                    Thread.Sleep(1);
                }
            }
            // A failed invocation hands back the exception object in place of a value; it is not
            // thrown.
            if (_exception != null)
            {
                return _exception;
            }
            return _result;
        }

        protected virtual void ReleaseResources(bool disposing)
        {
            if (disposing && !IsDisposed)
            {
                _event.Close();
                _event = null;
            }
        }

        private void Run(object state)
        {
            try
            {
                _result = _method.Invoke(_target, _parameters);
            }
            catch (Exception e)
            {
                // Reflection wraps exceptions thrown by the called method in
                // TargetInvocationException, so the inner one is kept to give callers the original
                // exception.
                if ((e is TargetInvocationException) && (e.InnerException != null))
                {
                    _exception = e.InnerException;
                }
                else
                {
                    _exception = e;
                }
            }
            finally
            {
                // The flag is set before signalling so that a thread woken by the event, or one
                // polling IsCompleted, already sees completion and the stored result or exception.
                Interlocked.Exchange(ref _completed, 1);
                ManualResetEvent doneEvent = _event;
                if (doneEvent != null)
                {
                    // Dispose, or WaitForResult closing the event after it wakes, can close the
                    // handle between the null check and Set; the resulting ObjectDisposedException
                    // is swallowed.
                    try
                    {
                        doneEvent.Set();
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }

                // The callback runs last, on the pool thread, after the result is stored, so it
                // can call EndInvoke without blocking.
                if (_callback != null)
                {
                    _callback(this);
                }
            }
        }

        public void Dispose()
        {
            ReleaseResources(true);
            GC.SuppressFinalize(this);
        }
    }
}
