/*
 * Lets only one holder run an operation at a time. TryAcquire enters a Monitor without waiting and
 * returns a disposable releaser, and disposing that releaser decrements the hold count and exits
 * the Monitor. Monitor is reentrant, so the thread that already holds the lock can acquire it
 * again, while other threads are refused at once.
 */
using System;
using System.Threading;

namespace AlsaVia
{
    /// <summary>
    /// Provides a locking mechanism capable of reentrancy in
    /// a non-recursive way.
    /// </summary>
    internal class ExclusiveLock
    {
        readonly private object _lock;
        /// <summary>
        /// Count of releasers not yet disposed; each successful TryAcquire adds one and each Leave
        /// removes one.
        /// </summary>
        private int _locks;

        public ExclusiveLock()
        {
            _lock = new Object();
        }

        public bool IsLocked
        {
            get
            {
                return this._locks > 0;
            }
        }

        public IDisposable Acquire()
        {
            IDisposable idisposable;
            if (!this.TryAcquire(out idisposable))
                throw new InvalidOperationException("Another operation is pending.");
            return idisposable;
        }

        public bool TryAcquire(out IDisposable idisposable)
        {
            if (!Monitor.TryEnter(this._lock))
            {
                idisposable = null;
                return false;
            }

            this._locks++;
            idisposable = new LockReleaser(this);
            return true;
        }

        /// <summary>
        /// Must run on the thread that acquired the lock, because Monitor.Exit throws when the
        /// caller does not own the monitor.
        /// </summary>
        void Leave()
        {
            this._locks--;
            Monitor.Exit(this._lock);
        }

        class LockReleaser : IDisposable
        {
            private ExclusiveLock _lock;

            public LockReleaser(ExclusiveLock interlocked)
            {
                this._lock = interlocked;
            }

            public void Dispose()
            {
                if (this._lock == null)
                    throw new InvalidOperationException("Lock unlocked twice.");
                this._lock.Leave();
                this._lock = null;
                GC.SuppressFinalize(this);
            }
        }
    }
}
