/*
 * Delivers progress, event and completion callbacks onto the synchronization context captured at
 * construction. When there is no context, or only the base SynchronizationContext, callbacks run
 * inline on the caller's thread. Otherwise they are posted through the AsyncOperation, and the
 * AndWait variants block on a shared event until the posted call finishes. After ReportCompleted,
 * every reporting method throws.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace AlsaVia.Threading
{
	internal class AsyncOperationRunner:IDisposable
	{
		private readonly AsyncOperation asyncOperation;
		private ManualResetEvent waitHandle;
		private bool completed;
		
		internal AsyncOperationRunner()
		{
			asyncOperation=AsyncOperationManager.CreateOperation(this);
		}

		private bool IsFreeThreaded
		{
			get
			{
				SynchronizationContext context=asyncOperation.SynchronizationContext;
				
				// The base SynchronizationContext has no thread affinity, so it is treated like
				// having no context.
				return (context==null || context.GetType()==typeof(SynchronizationContext));
			}
		}

		private void ThrowIfCompleted()
		{
			if(completed)
				throw new InvalidOperationException("Operation already completed.");
		}

		public void ReportCompleted<T>(bool synchronous,CompletedEventArgsCallback<T> callback,T args)
			where T:AsyncCompletedEventArgs
		{
			ThrowIfCompleted();
			
			// synchronous forces an inline call. Otherwise PostOperationCompleted queues the
			// callback and ends the AsyncOperation, which accepts no further posts.
			if(synchronous || IsFreeThreaded)
			{
				callback(args);
			}
			else
			{
				asyncOperation.PostOperationCompleted(
					InvokeCompleted<T>,
					new object[] {callback,args});
			}
			// Set only after dispatch, so a callback that throws inline leaves the runner still
			// accepting reports.
			completed=true;
		}

		private static void InvokeCompleted<T>(object state)
			where T:AsyncCompletedEventArgs
		{
			object[] array=(object[])state;
			CompletedEventArgsCallback<T> callback=(CompletedEventArgsCallback<T>)array[0];
			T args=(T)array[1];
			
			callback(args);
		}

		public void ReportProgress<T>(EventArgsCallback<T> callback,T args)
			where T:EventArgs
		{
			ThrowIfCompleted();
			
			if(IsFreeThreaded)
			{
				callback(args);
				return;
			}
			asyncOperation.Post(
				InvokeCallback<T>,
				new object[] {callback,args,null});
		}

		public void PostEventHandler<T>(EventHandler<T> handler,object sender,T args)
			where T:EventArgs
		{
			ThrowIfCompleted();
			
			if(IsFreeThreaded)
			{
				handler(sender,args);
				return;
			}
			asyncOperation.Post(
				InvokeEventHandler<T>, 
				new object[] {handler,sender,args,null});
		}

		public void ReportProgressAndWait<T>(EventArgsCallback<T> callback,T args)
			where T:EventArgs
		{
			ThrowIfCompleted();
			
			if(!IsFreeThreaded)
			{
				// One event serves every waiting call and is reset before reuse. The wait ends
				// only when the context runs the post, so the caller must not be the context's own
				// thread.
				if(waitHandle==null)
				{
					waitHandle=new ManualResetEvent(false);
				}
				else
				{
					waitHandle.Reset();
				}
				asyncOperation.Post(
					InvokeCallback<T>,
					new object[] {callback,args,waitHandle});
				// Set runs even if the callback throws on the context thread, so this wait returns.
				waitHandle.WaitOne();
			}
			else
			{
				callback(args);
			}
		}

		public void PostEventHandlerAndWait<T>(EventHandler<T> handler,object sender,T args)
			where T:EventArgs
		{
			ThrowIfCompleted();
			
			if(IsFreeThreaded)
			{
				handler(sender,args);
			}
			else
			{
				if(waitHandle==null)
				{
					waitHandle=new ManualResetEvent(false);
				}
				else
				{
					waitHandle.Reset();
				}
				asyncOperation.Post(
					InvokeEventHandler<T>,
					new object[] {handler,sender,args,waitHandle});
				waitHandle.WaitOne();
			}
		}

		/// <summary>
		/// Slot order [callback, args, wait handle] must match the arrays built by the posting
		/// methods.
		/// </summary>
		private static void InvokeCallback<T>(object state)
			where T:EventArgs
		{
			object[] array=(object[])state;
			EventArgsCallback<T> callback=(EventArgsCallback<T>)array[0];
			T args=(T)array[1];
			ManualResetEvent manualResetEvent=(ManualResetEvent)array[2];
			try
			{
				callback(args);
			}
			finally
			{
				if(manualResetEvent!=null)
				{
					manualResetEvent.Set();
				}
			}
		}

		private static void InvokeEventHandler<T>(object state)
			where T:EventArgs
		{
			object[] array=(object[])state;
			EventHandler<T> eventHandler=(EventHandler<T>)array[0];
			object sender=array[1];
			T args=(T)array[2];
			// The finally releases PostEventHandlerAndWait even if the handler throws.
			ManualResetEvent manualResetEvent=(ManualResetEvent)array[3];
			try
			{
				eventHandler(sender,args);
			}
			finally
			{
				if(manualResetEvent!=null)
				{
					manualResetEvent.Set();
				}
			}
		}

		protected virtual void ReleaseResources(bool disposing)
		{
			if(disposing)
			{
				if(waitHandle!=null)
				{
					waitHandle.Close();
				}
			}
			// Cleared on both paths, so a later waiting call creates a fresh event.
			waitHandle=null;
		}

		public void Dispose()
		{
			ReleaseResources(true);
			GC.SuppressFinalize(this);
		}
	}
}
