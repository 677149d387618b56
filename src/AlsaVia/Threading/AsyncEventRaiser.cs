/*
 * Raises events and completion callbacks for one operation on the synchronization context captured
 * through AsyncOperationManager at construction. With no context or the plain
 * SynchronizationContext, handlers are called directly on the calling thread. Otherwise they are
 * posted, either fire-and-forget or with a ManualResetEvent the caller waits on. Each post passes
 * the handler and its arguments in an object array, which InvokeEvent and InvokeEventHandler read
 * by position. After RaiseCompleted, every raise method throws.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace AlsaVia.Threading
{
  internal class AsyncEventRaiser : IDisposable
  {
    private readonly AsyncOperation m_asyncOperation;
    private ManualResetEvent m_manualResetEvent;
    private bool m_completed;

    internal AsyncEventRaiser()
    {
      // Captures the context current on the constructing thread, so build the raiser on the thread
      // whose context should run the handlers.
      m_asyncOperation = AsyncOperationManager.CreateOperation(this);
    }

    private bool RunsSynchronously
    {
      get
      {
      	// Only a derived context type leads to posting.
      	return m_asyncOperation.SynchronizationContext == null ||
	  m_asyncOperation.SynchronizationContext.GetType() == typeof(System.Threading.SynchronizationContext);
      }
    }

    private void CheckCompletedCore()
    {
      if (m_completed)
      {
        throw new InvalidOperationException("Operation already completed.");
      }
    }

    public void RaiseCompleted<T>(bool sync, AsyncCompletedCallback<T> handler, T eventArgs)
      where T : AsyncCompletedEventArgs
    {
      CheckCompletedCore();
      // sync forces a direct call even under a posting context; PostOperationCompleted also ends
      // the AsyncOperation.
      if (!sync && !RunsSynchronously)
      {
        m_asyncOperation.PostOperationCompleted(InvokeCompleted<T>, new object[] { handler, eventArgs });
      }
      else
      {
        handler(eventArgs);
      }
      // Set after dispatch, so any later raise call fails in CheckCompletedCore.
      m_completed = true;
    }

    private static void InvokeCompleted<T>(object param)
      where T : AsyncCompletedEventArgs
    {
      object[] args = (object[])param;
      AsyncCompletedCallback<T> handler = (AsyncCompletedCallback<T>)args[0];
      T eventArgs = (T)args[1];
      handler(eventArgs);
    }

    public void PostEvent<T>(EventArgsCallback<T> handler, T eventArgs)
      where T : EventArgs
    {
      CheckCompletedCore();
      if (RunsSynchronously)
      {
        handler(eventArgs);
        return;
      }
      // The null third element tells InvokeEvent there is no waiter to signal.
      m_asyncOperation.Post(InvokeEvent<T>, new object[] { handler, eventArgs, null });
    }

    public void PostEventHandler<T>(EventHandler<T> handler, object sender, T eventArgs)
      where T : EventArgs
    {
      CheckCompletedCore();
      if (RunsSynchronously)
      {
        handler(sender, eventArgs);
        return;
      }
      m_asyncOperation.Post(InvokeEventHandler<T>, new object[] { handler, sender, eventArgs, null });
    }

    public void RaiseEventAndWait<T>(EventArgsCallback<T> handler, T eventArgs)
      where T : EventArgs
    {
      CheckCompletedCore();
      if (RunsSynchronously)
      {
        handler(eventArgs);
        return;
      }
      // One event is reused and Reset before each post, so it signals only for this post. WaitOne
      // blocks until the handler has run on the context's thread, so a call made from that thread
      // never returns.
      if (m_manualResetEvent == null)
      {
        m_manualResetEvent = new ManualResetEvent(false);
      }
      else
      {
        m_manualResetEvent.Reset();
      }
      m_asyncOperation.Post(InvokeEvent<T>, new object[] { handler, eventArgs, m_manualResetEvent });
      m_manualResetEvent.WaitOne();
    }

    public void RaiseEventHandlerAndWait<T>(EventHandler<T> handler, object sender, T eventArgs)
      where T : EventArgs
    {
      CheckCompletedCore();
      if (RunsSynchronously)
      {
        handler(sender, eventArgs);
        return;
      }
      if (m_manualResetEvent == null)
      {
        m_manualResetEvent = new ManualResetEvent(false);
      }
      else
      {
        m_manualResetEvent.Reset();
      }
      m_asyncOperation.Post(InvokeEventHandler<T>, new object[] { handler, sender, eventArgs, m_manualResetEvent });
      m_manualResetEvent.WaitOne();
    }

    private static void InvokeEvent<T>(object param)
      where T : EventArgs
    {
      object[] args = (object[])param;
      EventArgsCallback<T> handler = (EventArgsCallback<T>)args[0];
      T eventArgs = (T)args[1];
      try
      {
        handler(eventArgs);
      }
      finally
      {
        if (args.Length > 2)
        {
          ManualResetEvent mre = (ManualResetEvent)args[2];
          if (mre != null)
          {
            // Also reached if the handler throws, so a waiting caller is released.
            mre.Set();
          }
        }
      }
    }

    private static void InvokeEventHandler<T>(object param)
      where T : EventArgs
    {
      object[] args = (object[])param;
      EventHandler<T> handler = (EventHandler<T>)args[0];
      object sender = args[1];
      T eventArgs = (T)args[2];
      try
      {
        handler(sender, eventArgs);
      }
      finally
      {
        if (args.Length > 3)
        {
          ManualResetEvent mre = (ManualResetEvent)args[3];
          if (mre != null)
          {
            mre.Set();
          }
        }
      }
    }

    /// <summary>
    /// The event is closed only on explicit disposal, but the reference is cleared either way. The
    /// AsyncOperation is not completed here.
    /// </summary>
    protected virtual void ReleaseResources(bool disposing)
    {
      if (disposing)
      {
        if (m_manualResetEvent != null)
        {
          m_manualResetEvent.Close();
        }
      }
      m_manualResetEvent = null;
    }

    #region IDisposable Members

    public void Dispose()
    {
      ReleaseResources(true);
      GC.SuppressFinalize(this);
    }

    #endregion
  }
}
