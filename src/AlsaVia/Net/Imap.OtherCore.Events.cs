/*
 * Declares the client's public events and sends each raise either straight to the handler or
 * through the dispatcher that exists while an asynchronous operation runs. The private Raise
 * methods first log when a Logger is set. They build event arguments only when the event has
 * subscribers, then pass the matching virtual On method to RaiseEvent. Certificate validation
 * instead goes through the explicit ___ddAXC members and RaiseEventSync. Unlock calls
 * RaiseNotifications at the end of each operation to drain the queued notifications.
 */
using System;

namespace AlsaVia.Net
{
	partial class Imap
	{
		#region Events

		public event ImapResponseReadEventHandler ResponseRead;
		public event ImapCommandSentEventHandler CommandSent;
		public event ImapStateChangedEventHandler StateChanged;
		public event ImapTransferProgressEventHandler TransferProgress;
		public event ImapNotificationEventHandler Notification;

		#endregion

		#region Event raising

		/// <summary>
		/// The handler runs on the calling thread when there is no dispatcher or
		/// Settings.RaiseEventsFromCurrentThread is set. Otherwise RaiseEventSync passes it to the
		/// dispatcher's ___ddU9B, and RaiseEvent below passes it to ___ddQ9B.
		/// </summary>
		void RaiseEventSync<T>(___ddR9B<T> handler, T args)
			where T : EventArgs
		{
			if (dispatcher == null || Settings.RaiseEventsFromCurrentThread)
				handler(args);
			else
				dispatcher.___ddU9B(handler, args);
		}

		void RaiseEvent<T>(___ddR9B<T> handler, T args)
			where T : EventArgs
		{
			if (dispatcher == null || Settings.RaiseEventsFromCurrentThread)
				handler(args);
			else
				dispatcher.___ddQ9B(handler, args);
		}

		/// <summary>
		/// The sender is always this client, and a subclass override sees the event before any
		/// subscriber, or in their place if it does not call the base method.
		/// </summary>
		protected virtual void OnResponseRead(ImapResponseReadEventArgs e)
		{
			if (ResponseRead != null)
				ResponseRead(this, e);
		}

		protected virtual void OnCommandSent(ImapCommandSentEventArgs e)
		{
			if (CommandSent != null)
				CommandSent(this, e);
		}

		protected virtual void OnStateChanged(ImapStateChangedEventArgs e)
		{
			if (StateChanged != null)
				StateChanged(this, e);
		}

		protected virtual void OnTransferProgress(ImapTransferProgressEventArgs e)
		{
			if (TransferProgress != null)
				TransferProgress(this, e);
		}

		protected virtual void OnNotification(ImapNotificationEventArgs e)
		{
			if (Notification != null)
				Notification(this, e);
		}

		void RaiseTransferProgress(int bytesTransferred, int bytesSinceLastEvent, int bytesTotal)
		{
			if (TransferProgress != null)
				RaiseEvent(OnTransferProgress, new ImapTransferProgressEventArgs(transferState, bytesTransferred, bytesSinceLastEvent, bytesTotal));
		}

		/// <summary>
		/// The response is logged even when ResponseRead has no subscriber, and the args object is
		/// built only when it has one.
		/// </summary>
		void RaiseResponseRead(string response)
		{
			if (Logger != null)
				Log(LogLevel.Info, "Response", response);

			if (ResponseRead != null)
				RaiseEvent(OnResponseRead, new ImapResponseReadEventArgs(response));
		}

		/// <summary>
		/// Works like the string overload, but the text comes from ___ddP1D.___ddQ1D for the given
		/// id, which is looked up once for the log and again for the event.
		/// </summary>
		void RaiseResponseRead(int id)
		{
			if (Logger != null)
				Log(LogLevel.Info, "Response", ___ddP1D.___ddQ1D(id));

			if (ResponseRead != null)
				RaiseEvent(OnResponseRead, new ImapResponseReadEventArgs(___ddP1D.___ddQ1D(id)));
		}

		void RaiseCommandSent(string command)
		{
			if (Logger != null)
				Log(LogLevel.Info, "Command", command);

			if (CommandSent != null)
				RaiseEvent(OnCommandSent, new ImapCommandSentEventArgs(command));
		}

		void RaiseCommandSent(int id)
		{
			if (Logger != null)
				Log(LogLevel.Info, "Command", ___ddP1D.___ddQ1D(id));

			if (CommandSent != null)
				RaiseEvent(OnCommandSent, new ImapCommandSentEventArgs(___ddP1D.___ddQ1D(id)));
		}

		void RaiseStateChanged(ImapState oldState, ImapState newState)
		{
			if (Logger != null)
				Log(LogLevel.Debug, "Info", "State changed from '{0}' to '{1}'.", oldState, newState);

			if (StateChanged != null)
				RaiseEvent(OnStateChanged, new ImapStateChangedEventArgs(oldState, newState));
		}

		/// <summary>
		/// Empties the queue on every call. With no Notification subscriber, the finally block
		/// discards every item, and if a handler throws, the remaining items are cleared rather
		/// than carried into the next operation.
		/// </summary>
		void RaiseNotifications()
		{
			try
			{
				if (Notification != null)
				{
					while (notifications.Count > 0)
					{
						ImapNotificationEventArgs e = (ImapNotificationEventArgs)notifications.Dequeue();
						RaiseEvent(OnNotification, e);
					}
				}
			}
			finally
			{
				notifications.Clear();
			}
		}

		#endregion

		#region Certificate validation

		public event EventHandler<SslCertificateValidationEventArgs> ValidatingCertificate;

		bool ___ddAXC.___ddLXC
		{
			get { return ValidatingCertificate != null; }
		}

		void RaiseValidatingCertificate(SslCertificateValidationEventArgs e)
		{
			if (((___ddAXC) this).___ddLXC)
				ValidatingCertificate(this, e);
		}

		void ___ddAXC.___ddBXC(SslCertificateValidationEventArgs e)
		{
			if (((___ddAXC) this).___ddLXC)
				RaiseEventSync(RaiseValidatingCertificate, e);
		}

		#endregion
	}
}
