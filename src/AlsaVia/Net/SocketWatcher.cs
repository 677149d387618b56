/*
 * Starts a named background thread that polls the owner's socket for readability and tells the
 * owner while the owner is still alive. The owner is held through a weak reference, so the watcher
 * alone does not keep it from being collected. Dispose and the finalizer only set the worker's
 * stop flag, which the thread checks after each poll returns.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace AlsaVia.Net
{
	internal class SocketWatcher : IDisposable
	{
		public SocketWatcher(ISocketHolder owner, string threadName)
		{
			this.worker = new SocketWatcher.PollWorker(owner, threadName);
			this.threadId = this.worker.thread.ManagedThreadId;
		}

		~SocketWatcher()
		{
			this.Dispose(false);
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			SocketWatcher.PollWorker current = this.worker;
			if (current != null)
			{
				current.stopRequested = true;
			}
		}

		public int ThreadId
		{
			get
			{
				return this.threadId;
			}
		}

		private readonly int threadId;

		private readonly SocketWatcher.PollWorker worker;

		private class PollWorker
		{
			public PollWorker(ISocketHolder owner, string threadName)
			{
				this.socket = owner.Socket;
				this.owner = new WeakReference(owner, false);
				this.thread = new Thread(new ThreadStart(this.Run));
				this.thread.Name = threadName;
				this.thread.IsBackground = true;
				this.thread.Start();
			}

			private bool NotifyOwner()
			{
				ISocketHolder @interface = this.owner.Target as ISocketHolder;
				return @interface != null && @interface.IsActive();
			}

			private void Run()
			{
				while (!this.stopRequested)
				{
					bool flag;
					try
					{
						// A poll exception counts as readable, so the owner still gets one last
						// IsActive call before the stop flag ends the loop.
						flag = this.socket.Poll(5000000, SocketSelectMode.SelectRead);
					}
					catch
					{
						flag = true;
						this.stopRequested = true;
					}
					if (flag)
					{
						// The loop also ends once IsActive returns false or the owner has been
						// collected.
						if (!this.NotifyOwner())
						{
							break;
						}
					}
					else
					{
						if (!this.owner.IsAlive)
						{
							break;
						}
					}
				}
			}

			internal readonly ISocket socket;

			internal readonly WeakReference owner;

			internal readonly Thread thread;

			internal volatile bool stopRequested;
		}
	}
}
