using System;
using System.Collections.Generic;
using System.Threading;

namespace AlsaVia.TerminalEmulation
{
	/// <summary>
	/// Queue of calls for the UI thread that TerminalControl fills when it cannot Invoke without
	/// blocking. The calls run when the UI thread drains the queue (ProcessPending), either through
	/// the synchronization context captured when the control was made or from the pump that
	/// StopAutomaticProcessing hands to the receiver.
	/// </summary>
	internal sealed class UiDispatcher
	{
		private readonly Queue<KeyValuePair<Delegate, object[]>> pending = new Queue<KeyValuePair<Delegate, object[]>>();
		private readonly SynchronizationContext context;

		public UiDispatcher()
		{
			context = SynchronizationContext.Current;
		}

		public void Post(Delegate method, object[] args)
		{
			lock (pending)
				pending.Enqueue(new KeyValuePair<Delegate, object[]>(method, args));
			if (context != null)
				context.Post(state => ProcessPending(), null);
		}

		public void ProcessPending()
		{
			while (true)
			{
				KeyValuePair<Delegate, object[]> call;
				lock (pending)
				{
					if (pending.Count == 0)
						return;
					call = pending.Dequeue();
				}
				call.Key.DynamicInvoke(call.Value);
			}
		}
	}
}
