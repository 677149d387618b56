/*
 * Runs completion and event handlers either directly on the calling thread or through an
 * AsyncOperation that posts them to the synchronization context captured when the invoker was
 * built. When there is no context, or only the base SynchronizationContext, handlers run inline.
 * InvokeCompleted ends the operation, after which each invoke or post method throws. The wait
 * variants block on one reusable ManualResetEvent, which the callbacks set in a finally block.
 * Dispose closes that event.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace AlsaVia.Threading
{
internal class AsyncInvoker : IDisposable
{
   internal AsyncInvoker ()
   {
      // Captures the context current at construction, so the invoker must be created on the thread
      // that should later receive the callbacks.
      this.asyncOperation = AsyncOperationManager.CreateOperation(this);
   }

   private readonly AsyncOperation asyncOperation;
   private ManualResetEvent completedEvent;
   private bool completed;

   /// <summary>
   /// Determines whether calls are executed directly on the calling thread because no specific synchronization context is available.
   /// </summary>
   private bool IsSynchronous
   {
      get
      {
         // The check is on the exact type, so a derived context such as a UI context still gets
         // posted calls, while the base context, which would only queue to the thread pool, is
         // bypassed.
         return (asyncOperation.SynchronizationContext == null) || (asyncOperation.SynchronizationContext.GetType () == typeof(System.Threading.SynchronizationContext));
      }
   }

   private void ThrowIfCompleted ()
   {
      if (completed)
      {
         throw new InvalidOperationException ("Operation already completed.");
      }
   }

   public void InvokeCompleted<T>(bool synchronous, CompletedHandler<T> handler, T args) where T : System.ComponentModel.AsyncCompletedEventArgs
   {
      ThrowIfCompleted ();
      // A true synchronous argument forces the handler to run inline even when a context exists.
      if (synchronous || IsSynchronous)
      {
         handler (args);
      }
      else
      {
         // PostOperationCompleted ends the AsyncOperation, and later posts on it would fail;
         // ThrowIfCompleted guards against that.
         asyncOperation.PostOperationCompleted (InvokeCompletedCallback<T>, new object[] { handler, args });
      }
      // This is set only after the handler returns, so if an inline handler throws, completed
      // stays false.
      completed = true;
   }

   private static void InvokeCompletedCallback<T> (object state) where T : AsyncCompletedEventArgs
   {
      // The state layout is { handler, args }, matching the array built in InvokeCompleted.
      object[] os = (object[]) state;
      CompletedHandler<T> handler = (CompletedHandler<T>) os[0];
      T t = (T) os[1];

      handler (t);
   }

   /// <summary>
   /// Safely calls an event handler asynchronously.
   /// </summary>
   /// <remarks>
   /// Useful when invoking user code from a background thread. If a SynchronizationContext is
   /// available, the call is executed on its thread.
   /// </remarks>
   public void PostEvent<T>(EventArgsHandler<T> handler, T args) where T : EventArgs
   {
      ThrowIfCompleted ();
      if (IsSynchronous)
      {
         handler (args);
      }
      else
      {
         // The third slot is null, so the callback has no event to signal.
         asyncOperation.Post (InvokeEventCallback<T>, new object[] { handler, args, null });
      }
   }

   public void PostEventHandler<T>(EventHandler<T> handler, object sender, T args) where T : EventArgs
   {
      ThrowIfCompleted ();
      if (IsSynchronous)
      {
         handler (sender, args);
      }
      else
      {
         asyncOperation.Post (InvokeEventHandlerCallback<T>, new object[] { handler, sender, args, null });
      }
   }

   public void PostEventAndWait<T>(EventArgsHandler<T> handler, T args) where T : EventArgs
   {
      ThrowIfCompleted ();
      if (IsSynchronous)
      {
         handler (args);
      }
      else
      {
         // The event is created on first use and reused afterward; Reset clears the earlier signal
         // so WaitOne cannot return immediately.
         if (completedEvent == null)
         {
            completedEvent = new ManualResetEvent (false);
         }
         else
         {
            completedEvent.Reset ();
         }
         asyncOperation.Post (InvokeEventCallback<T>, new object[] { handler, args, completedEvent });
         // Returns once the callback's finally block sets the event, even if the handler threw;
         // that exception is not rethrown here.
         completedEvent.WaitOne ();
      }
   }

   // Synchronous version of PostEventHandler.
   public void PostEventHandlerAndWait <T>(EventHandler<T> handler, object sender, T args) where T : EventArgs
   {
      ThrowIfCompleted();
      if (IsSynchronous)
      {
         handler(sender, args);
      }
      else
      {
         if (completedEvent == null)
         {
            completedEvent = new ManualResetEvent(false);
         }
         else
         {
            completedEvent.Reset();
         }
         asyncOperation.Post(InvokeEventHandlerCallback<T>, new object[] { handler, sender, args, completedEvent });
         completedEvent.WaitOne();
      }
   }

   /// <summary>
   /// Expects the state layout { handler, args, event or null }. The event is set once the
   /// handler has finished, whether it returns or throws.
   /// </summary>
   private static void InvokeEventCallback<T> (object state) where T : EventArgs
   {
      object[] os = (object[]) state;

      EventArgsHandler<T> handler = (EventArgsHandler<T>) os[0];
      T t = (T) os[1];
      ManualResetEvent manualReset = (ManualResetEvent) os[2];
      try
      {
         handler (t);
      }
      finally
      {
         if (manualReset != null)
            manualReset.Set ();
      }
   }

   private static void InvokeEventHandlerCallback<T>(object state) where T : EventArgs
   {
      object[] os = (object[])state;

      // The state layout is { handler, sender, args, event or null }.
      EventHandler<T> eventHandler = (EventHandler<T>) os[0];
      object sender = os[1];
      T gparam = (T) os[2];
      ManualResetEvent manualReset = (ManualResetEvent) os[3];
      try
      {
         eventHandler(sender, gparam);
      }
      finally
      {
         if (manualReset != null)
            manualReset.Set();
      }
   }

   protected virtual void ReleaseResources (bool disposing)
   {
      // The event is closed only on explicit disposal, but the field is cleared in either case.
      if (disposing && completedEvent != null)
      {
         completedEvent.Close();
      }
      completedEvent = null;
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
