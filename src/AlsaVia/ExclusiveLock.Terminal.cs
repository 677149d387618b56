using System;
using System.Threading;

namespace AlsaVia
{
  /// <summary>
  /// Represents synchronization and locking primitive to be used with
  /// using statement
  /// </summary>
  // Not exported
  internal class ExclusiveLock  
  {
    /// <summary>
    /// m_count only tracks whether the lock is held, for IsLocked; Monitor provides the actual
    /// exclusion.
    /// </summary>
    private readonly object m_lock;
    private int m_count;

    /// <summary>
    /// Initializes a new instance of the <see cref="ExclusiveLock"/> class.
    /// </summary>
    public ExclusiveLock()
    {
      m_lock = new object();
    }

    /// <summary>
    /// Determines whether lock is pending
    /// </summary>
    /// <value>
    /// 	<c>true</c> if pending; otherwise, <c>false</c>.
    /// </value>
    public bool IsLocked
    {
      get
      {
        return m_count > 0;
      }
    }

    /// <summary>
    /// Locks current thread or throws an exception if lock is currently applied
    /// by another thread
    /// </summary>
    public IDisposable Acquire()
    {
      IDisposable result;
      if (!TryAcquire(out result)) { throw new InvalidOperationException("Another operation is pending."); }
      return result;
    }

    /// <summary>
    /// Tries to lock current thread, if able acquires lock and returns
    /// <c>true</c>, otherwise returns <c>false</c> and does not apply any synchronization
    /// </summary>
    /// <param name="result">The object that releases the lock when disposed.</param>
    public bool TryAcquire(out IDisposable result)
    {
      // Does not wait, so a contended lock fails at once. Monitor is reentrant, so the owning
      // thread can acquire it again.
      if (!Monitor.TryEnter(m_lock))
      {
        result = null;
        return false;
      }
      System.Threading.Interlocked.Increment(ref m_count);
      result = new LockReleaser(this);
      return true;
    }

    private void Release()
    {
      System.Threading.Interlocked.Decrement(ref m_count);
      // Must run on the thread that acquired the lock, or Monitor.Exit throws
      // SynchronizationLockException.
      Monitor.Exit(m_lock);
    }

    private class LockReleaser : IDisposable
    {
      ExclusiveLock m_operationLock;

      public LockReleaser(ExclusiveLock operationLock)
      {
        m_operationLock = operationLock;
      }

      #region IDisposable Members

      public void Dispose()
      {
        // Disposing a releaser twice throws, so one acquisition can never exit the monitor twice.
        if (m_operationLock == null)
        {
          throw new InvalidOperationException("Lock unlocked twice.");
        }
        m_operationLock.Release();
        m_operationLock = null;
        GC.SuppressFinalize(this);
      }

      #endregion
    }
  }
}
