/*
 * Runs a stored method or delegate call on a pooled background thread and exposes it through
 * IAsyncResult, and validates POP3 TLS server certificates. AsyncResult holds the call; Start
 * hands its Invoker to ThreadManager, which reuses an idle worker or creates one. Invoker records
 * the result or exception, then signals completion. End must be called once, after Start; it
 * blocks on the wait handle and returns the result. TlsCertificateVerifier remembers the last
 * accepted leaf certificate and otherwise asks the settings, the event, the user validator or the
 * default verifier, in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Reflection;
using System.Security.Cryptography;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;

using AlsaVia.Net;
using AlsaVia.Security;

namespace AlsaVia.Net.Pop3Internals
{
    /// <summary>
    /// Each instance describes one call and can be ended only once; the result, exception and
    /// completion flags are written by the worker thread and read by the caller.
    /// </summary>
    internal class AsyncResult : IAsyncResult, IDisposable
    {
        readonly string methodName;
        readonly MethodInfo method;
        readonly AsyncCallback callback;
        readonly object state;

        readonly object[] parameters;
        
        /// <summary>
        /// Keeps a shared list of worker threads so finished workers can take new jobs instead of
        /// creating a thread per call.
        /// </summary>
        static class ThreadManager
        {
            /// <summary>
            /// A worker is idle when Func is null. jobReadySignal wakes it when Start assigns a
            /// job.
            /// </summary>
            class ThreadInfo: IDisposable 
            {
                public readonly Thread      Thread;
                public readonly ManualResetEvent jobReadySignal;
                public ThreadStart          Func;

                public ThreadInfo() 
                {
                    Thread = new Thread(Loop);
                    
                    jobReadySignal = new ManualResetEvent(false);

                    Thread.IsBackground = true;
                    Thread.Name = "Asynchronous method runner";
                }

                

                public void Dispose() 
                {
                    if (jobReadySignal != null)
                    {
                        jobReadySignal.Close();
                    }

                    GC.SuppressFinalize(this);
                }
            }

            /// <summary>
            /// Guards the list and every ThreadInfo.Func and signal change, so Start and Loop see
            /// one consistent state.
            /// </summary>
            static readonly object threadsLock = new object();
            static readonly List<ThreadInfo> threads = new List<ThreadInfo>();

            public static Thread Start(ThreadStart func) 
            {
                lock(threadsLock) 
                {
                    // Reuses the first idle worker in list order, if there is one.
                    var threadInfo = GetStoppedThread();

                    if (threadInfo == null) 
                    {
                        threadInfo = new ThreadInfo();

                        // The worker is listed before its thread starts. Loop looks itself up
                        // under the same lock, so it blocks until this Start call has set Func and
                        // released the lock.
                        threads.Add(threadInfo);
                        threadInfo.Thread.Start();
                    }

                    threadInfo.Func = func;
                    // Func is assigned before the signal is set, so a woken worker always finds
                    // its job.
                    threadInfo.jobReadySignal.Set();

                    return threadInfo.Thread;
                }
            }

           

            /// <summary>
            /// Linear search by thread identity; returns null when the thread is not listed.
            /// </summary>
            private static ThreadInfo GetThread(Thread thread)  
            {
                lock(threadsLock) 
                {
                    ThreadInfo found = null;

                    for (int i=0; i < threads.Count; i++) 
                    {
                        var threadInfo = threads[i];

                        if (threadInfo.Thread == thread) 
                        {
                            found = threadInfo;
                            break;
                        }
                    }

                    return found;
                }
            }

            /// <summary>
            /// Returns the first worker with no assigned job, or null when all are busy or the list
            /// is empty.
            /// </summary>
            private static ThreadInfo GetStoppedThread() 
            {
                lock(threadsLock) 
                {
                    ThreadInfo found = null;
                    for (int i=0; i < threads.Count; i++) 
                    {
                        var threadInfo = threads[i];

                        if (threadInfo.Func == null) 
                        {
                            found = threadInfo;
                            break;
                        }
                    }

                    return found;
                }
            }

            /// <summary>
            /// Worker body: wait for a job, run it, mark idle, repeat, and exit after an idle wait
            /// with no job.
            /// </summary>
            private static void Loop()
            {
                var thread = Thread.CurrentThread;
                var info = GetThread(thread);

                // A thread not registered through Start has no ThreadInfo, so it exits at once.
                if (info == null) 
                {
                    return;
                }

                while (true) 
                {
                    // Waits at most 30 seconds; a timeout is treated like a wake-up and decided by
                    // the Func check below.
                    info.jobReadySignal.WaitOne(30000, false);

                    bool lockTaken = false;
                    ThreadStart func;
                    try 
                    {
                        Monitor.Enter(threadsLock, ref lockTaken);
                        func = info.Func;
                        if (func == null)
                        {
                            // No job after the wait means the worker idled out. It removes itself
                            // under the lock, so Start can no longer pick it.
                            info.jobReadySignal.Close();
                            threads.Remove(info);
                            break;
                        }
                    }
                    finally 
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(threadsLock);
                        }
                    }

                    // The job runs outside the lock so other threads can start or retire workers
                    // meanwhile.
                    func();

                    lockTaken = false;
                    try 
                    {
                        Monitor.Enter(threadsLock, ref lockTaken);

                        // Clearing Func and resetting the signal together makes the worker idle
                        // and selectable by GetStoppedThread again.
                        info.Func = null;
                        info.jobReadySignal.Reset();
                    }
                    finally 
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(threadsLock);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For a delegate, the stored method is the delegate type's Invoke and the target is the
        /// delegate itself, so Invoker calls the delegate with the parameters.
        /// </summary>
        public AsyncResult(string methodName, Delegate method, AsyncCallback callback, object state, params object[] parameters) 
        {
            this.methodName = methodName;
            this.method = method.GetType().GetMethod("Invoke");
            this.target = method;
            this.callback = callback;
            this.state = state;

            this.parameters = parameters;
        }

        /// <summary>
        /// Calls mi on target; the argument count must equal the method's parameter count or
        /// NotSupportedException is thrown.
        /// </summary>
        public AsyncResult(object target, MethodInfo mi, AsyncCallback callback, object state, params object[] parameters)
        {
            this.methodName = mi.Name;
            this.method = mi;
            this.target = target;
            this.callback = callback;
            this.state = state;

            this.parameters = parameters;

            if (method.GetParameters().Length != parameters.Length)
            {
                throw new NotSupportedException(String.Format(CultureInfo.InvariantCulture, "Unable to asynchronously call non-existent method {0}.", methodName));
            }
        }

        public object AsyncState { get { return state; } }
        public WaitHandle AsyncWaitHandle { get { return waitHandle; } }
        public bool CompletedSynchronously { get { return false; } }
        /// <summary>
        /// CompareExchange with equal values is an atomic read of the flag set by Invoker.
        /// </summary>
        public bool IsCompleted { get { return Interlocked.CompareExchange(ref asyncDone, 0, 0) != 0; } }

        public Thread InvokeThread { get { return thread; } }
        
        public bool IsDisposed { get { return waitHandle == null; } }

        internal string MethodName { get { return methodName; } }

        public void Start() 
        {
            // Must run before End; End waits for the handle that Invoker sets.
            thread = ThreadManager.Start(new ThreadStart(Invoker));
        }

        /// <summary>
        /// Rejects a result whose method name, return type or target differs from the one given,
        /// before ending the call.
        /// </summary>
        public object End(object target, MethodInfo mi)
        {
            if (method.Name != mi.Name
                || method.ReturnType != mi.ReturnType
                || this.target != target)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", mi.Name));
            }

            return End();
        }

        public object End(object target)
        {
            return End();
        }
        
        public object End()
        {
            // The atomic exchange lets only the first End proceed; any later call throws, even
            // from another thread.
            if (Interlocked.Exchange(ref endedFlag, 1) != 0) 
            {
                throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "End{0} can only be called once for each asynchronous operation.", methodName));
            }
            // Wait until the method has finished
            if (waitHandle != null)
            {
                // Blocks until Invoker sets the handle. After Dispose the handle is null and End
                // returns without waiting.
                waitHandle.WaitOne();
                waitHandle.Close();
            }

            // A captured exception is returned as the value in place of Result, not thrown.
            if (Exception != null)
            {
                return Exception;
            }

            return Result;
        }

        /// <summary>
        /// Frees the resources that are associated with this object.
        /// </summary>
        /// <param name="disposing"><code>true</code> to free any managed objects also.</param>
        protected virtual void Dispose(bool disposing) 
        {
            // Closing the handle and setting it to null is what IsDisposed reports.
            if (disposing && !IsDisposed)
            {
                waitHandle.Close();
                waitHandle = null;
            }
        }

        #region Private members

        /// <summary>
        /// 0 while running, 1 once Invoker has finished; written with Interlocked.
        /// </summary>
        private int asyncDone;
        /// <summary>
        /// 0 until End is first called, then 1.
        /// </summary>
        private int endedFlag;
        
        private ManualResetEvent waitHandle = new ManualResetEvent(false);
        private Thread thread;
        
        private readonly object target;
        
        private object Result;
        private Exception Exception;

        // This is the method that is run on a worker thread and invokes the
        // passed in method or delegate.
        private void Invoker()
        {
            try
            {
                // Invoke the caller's method/delegate passing the parameters and save the return value.
                Result = method.Invoke(target, parameters);
            }
            catch (Exception e)
            {
                
                // Reflection wraps exceptions from the invoked method in
                // TargetInvocationException; the inner exception is kept so End returns the
                // original one.
                if (e is TargetInvocationException && e.InnerException != null) 
                {
                    Exception = e.InnerException;
                }
                else 
                {
                    Exception = e;
                }
            }
            finally
            {
                // Let callers know that the method is done.
                Interlocked.Exchange(ref asyncDone, 1);
                // asyncDone is set before the handle, so IsCompleted is already true when End
                // wakes. The callback runs after both, on the worker thread.
                waitHandle.Set();

                // Let the caller know that this method is done if they want to know.
                if (callback != null) callback(this);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        
    }

    /// <summary>
    /// Decides whether a TLS server certificate is accepted for one Pop3 instance and caches the
    /// last accepted certificate.
    /// </summary>
    class TlsCertificateVerifier: IServerCertificateValidator 
    {
        readonly Pop3 pop3;
        readonly IServerCertificateValidator user;
        /// <summary>
        /// Hyphen-separated hex text of the full raw leaf certificate last accepted; null until one
        /// is accepted.
        /// </summary>
        string lastValidPublicKeyInfoString;
        

        public TlsCertificateVerifier(Pop3 pop3, IServerCertificateValidator user)
        {
            this.pop3 = pop3;
            this.user = user;
        }

        /// <summary>
        /// Makes the base class Result readable here after the validation event handlers have run.
        /// </summary>
        class Pop3SslCertificateValidationEventArgs: SslCertificateValidationEventArgs 
        {
            public TlsCertificateAcceptance? Result { get { return base.Result; } }

            public Pop3SslCertificateValidationEventArgs(TlsSocket socket, string commonName, SysCertificateChain certificateChain)
                : base(socket, commonName, certificateChain)
            {
            }
        }

        #region IServerCertificateValidator Members

        public TlsCertificateAcceptance Verify(TlsSocket socket, string commonName, SysCertificateChain certificateChain)
        {
            String hashString = BitConverter.ToString( certificateChain.LeafCertificate.GetRawCertData() );

            // The same certificate as the last accepted one is accepted again without asking any
            // validator.
            if (lastValidPublicKeyInfoString != null && lastValidPublicKeyInfoString == hashString) 
            {
                return TlsCertificateAcceptance.Accept;
            }

            TlsCertificateAcceptance? result = null;

            // Accept-all wins. Otherwise the event is raised only when notifications are enabled,
            // and a handler may leave Result null.
            if (pop3.Settings.SslAcceptAllCertificates)
            {
                result = TlsCertificateAcceptance.Accept;
            }
            else if (pop3.notificationsEnabled)
            {
                Pop3SslCertificateValidationEventArgs args = new Pop3SslCertificateValidationEventArgs(socket, commonName, certificateChain);
                pop3.OnSslCertificateValidation(args);
                result = args.Result;
            }

            // Falls back when nothing decided: a user-supplied validator takes precedence over the
            // verifier in the settings.
            if (result == null)
            {
                if (user != null)
                {
                    result = user.Verify(socket, commonName, certificateChain);
                }
                else
                {
                    result = pop3.Settings.SslServerCertificateVerifier.Verify(socket, commonName, certificateChain);
                }
            }

            // Only an Accept result replaces the cache; a rejection keeps the earlier accepted
            // certificate.
            if (result == TlsCertificateAcceptance.Accept)
            {
                lastValidPublicKeyInfoString = hashString;
            }

            // Every path has assigned a value by here, since both validators return a non-nullable
            // result.
            return result.Value;
        }

        #endregion
    }
}
