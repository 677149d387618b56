/*
 * Runs the client side of an IMAP session: the constructor picks a text encoding from the system
 * code page, and the class keeps connection state, busy and abort flags and operation timing, all
 * guarded by syncRoot. A synchronous operation brackets its work with LockOperation and
 * UnlockOperation. An asynchronous one is started by BeginOperationCore and torn down by
 * EndOperationCore; while it runs, events go to an AsyncCompletionHelper unless the settings ask
 * for them on the current thread. Commands, responses and state changes pass through the Report
 * helpers, which write to the log and raise events. SetState enforces the allowed state
 * transitions, and CloseConnection with ResetState returns the object to a disconnected, empty
 * session.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using AlsaVia;
using AlsaVia.Threading;

namespace AlsaVia.Net
{
	public partial class Imap : NetConnection, IDisposable, IFtpSession
	{
		/// <summary>
		/// Chooses the encoding from the code page of Encoding.Default. For example, 1250 maps to
		/// iso-8859-2, and 1256 and 1258 map to utf-8. Any page not listed, such as 65001 when
		/// Encoding.Default is UTF-8, keeps Encoding.Default unchanged.
		/// </summary>
		public Imap()
		{
			// The provider must be registered before GetEncoding runs. Runtimes that ship only the
			// core encodings throw for names such as iso-8859-2 unless it is.
			System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
			string charsetName;
			switch (System.Text.Encoding.Default.CodePage)
			{
			case 874:
				charsetName = "iso-8859-11";
				break;
			case 1250:
				charsetName = "iso-8859-2";
				break;
			case 1251:
				charsetName = "windows-1251";
				break;
			case 1252:
				charsetName = "iso-8859-1";
				break;
			case 1253:
				charsetName = "iso-8859-7";
				break;
			case 1254:
				charsetName = "iso-8859-9";
				break;
			case 1255:
				charsetName = "iso-8859-8";
				break;
			case 1256:
				charsetName = "utf-8";
				break;
			case 1257:
				charsetName = "iso-8859-13";
				break;
			case 1258:
				charsetName = "utf-8";
				break;
			default:
				charsetName = null;
				break;
			}
			if (charsetName != null)
			{
				this.encoding = System.Text.Encoding.GetEncoding(charsetName);
			}
			else
			{
				this.encoding = System.Text.Encoding.Default;
			}
			// ResetState runs before Settings is assigned. It leaves settings, timeouts and
			// enabledExtensions alone and fills every session field with its empty value.
			this.ResetState();
			this.Settings = new ImapSettings();
		}

		internal int CommandCount
		{
			get
			{
				return base.InstanceId;
			}
		}

		/// <summary>
		/// Lock-free subscribe: build a new combined delegate from the snapshot and swap it in only
		/// if the field still holds that snapshot. Otherwise retry with the value CompareExchange
		/// returned, so a concurrent add or remove is never lost. The other events below use the
		/// same loop.
		/// </summary>
		public event ImapResponseReadEventHandler ResponseRead
		{
			add
			{
				ImapResponseReadEventHandler current = this.responseReadHandler;
				ImapResponseReadEventHandler expected;
				do
				{
					expected = current;
					ImapResponseReadEventHandler updated = (ImapResponseReadEventHandler)Delegate.Combine(expected, value);
					current = Interlocked.CompareExchange<ImapResponseReadEventHandler>(ref this.responseReadHandler, updated, expected);
				}
				while (current != expected);
			}
			remove
			{
				ImapResponseReadEventHandler current = this.responseReadHandler;
				ImapResponseReadEventHandler expected;
				do
				{
					expected = current;
					ImapResponseReadEventHandler updated = (ImapResponseReadEventHandler)Delegate.Remove(expected, value);
					current = Interlocked.CompareExchange<ImapResponseReadEventHandler>(ref this.responseReadHandler, updated, expected);
				}
				while (current != expected);
			}
		}

		public event ImapCommandSentEventHandler CommandSent
		{
			add
			{
				ImapCommandSentEventHandler current = this.commandSentHandler;
				ImapCommandSentEventHandler expected;
				do
				{
					expected = current;
					ImapCommandSentEventHandler updated = (ImapCommandSentEventHandler)Delegate.Combine(expected, value);
					current = Interlocked.CompareExchange<ImapCommandSentEventHandler>(ref this.commandSentHandler, updated, expected);
				}
				while (current != expected);
			}
			remove
			{
				ImapCommandSentEventHandler current = this.commandSentHandler;
				ImapCommandSentEventHandler expected;
				do
				{
					expected = current;
					ImapCommandSentEventHandler updated = (ImapCommandSentEventHandler)Delegate.Remove(expected, value);
					current = Interlocked.CompareExchange<ImapCommandSentEventHandler>(ref this.commandSentHandler, updated, expected);
				}
				while (current != expected);
			}
		}

		public event ImapStateChangedEventHandler StateChanged
		{
			add
			{
				ImapStateChangedEventHandler current = this.stateChangedHandler;
				ImapStateChangedEventHandler expected;
				do
				{
					expected = current;
					ImapStateChangedEventHandler updated = (ImapStateChangedEventHandler)Delegate.Combine(expected, value);
					current = Interlocked.CompareExchange<ImapStateChangedEventHandler>(ref this.stateChangedHandler, updated, expected);
				}
				while (current != expected);
			}
			remove
			{
				ImapStateChangedEventHandler current = this.stateChangedHandler;
				ImapStateChangedEventHandler expected;
				do
				{
					expected = current;
					ImapStateChangedEventHandler updated = (ImapStateChangedEventHandler)Delegate.Remove(expected, value);
					current = Interlocked.CompareExchange<ImapStateChangedEventHandler>(ref this.stateChangedHandler, updated, expected);
				}
				while (current != expected);
			}
		}

		public event ImapTransferProgressEventHandler TransferProgress
		{
			add
			{
				ImapTransferProgressEventHandler current = this.transferProgressHandler;
				ImapTransferProgressEventHandler expected;
				do
				{
					expected = current;
					ImapTransferProgressEventHandler updated = (ImapTransferProgressEventHandler)Delegate.Combine(expected, value);
					current = Interlocked.CompareExchange<ImapTransferProgressEventHandler>(ref this.transferProgressHandler, updated, expected);
				}
				while (current != expected);
			}
			remove
			{
				ImapTransferProgressEventHandler current = this.transferProgressHandler;
				ImapTransferProgressEventHandler expected;
				do
				{
					expected = current;
					ImapTransferProgressEventHandler updated = (ImapTransferProgressEventHandler)Delegate.Remove(expected, value);
					current = Interlocked.CompareExchange<ImapTransferProgressEventHandler>(ref this.transferProgressHandler, updated, expected);
				}
				while (current != expected);
			}
		}

		public event ImapNotificationEventHandler Notification
		{
			add
			{
				ImapNotificationEventHandler current = this.notificationHandler;
				ImapNotificationEventHandler expected;
				do
				{
					expected = current;
					ImapNotificationEventHandler updated = (ImapNotificationEventHandler)Delegate.Combine(expected, value);
					current = Interlocked.CompareExchange<ImapNotificationEventHandler>(ref this.notificationHandler, updated, expected);
				}
				while (current != expected);
			}
			remove
			{
				ImapNotificationEventHandler current = this.notificationHandler;
				ImapNotificationEventHandler expected;
				do
				{
					expected = current;
					ImapNotificationEventHandler updated = (ImapNotificationEventHandler)Delegate.Remove(expected, value);
					current = Interlocked.CompareExchange<ImapNotificationEventHandler>(ref this.notificationHandler, updated, expected);
				}
				while (current != expected);
			}
		}

		public event EventHandler<SslCertificateValidationEventArgs> ValidatingCertificate
		{
			add
			{
				EventHandler<SslCertificateValidationEventArgs> current = this.validatingCertificateHandler;
				EventHandler<SslCertificateValidationEventArgs> expected;
				do
				{
					expected = current;
					EventHandler<SslCertificateValidationEventArgs> updated = (EventHandler<SslCertificateValidationEventArgs>)Delegate.Combine(expected, value);
					current = Interlocked.CompareExchange<EventHandler<SslCertificateValidationEventArgs>>(ref this.validatingCertificateHandler, updated, expected);
				}
				while (current != expected);
			}
			remove
			{
				EventHandler<SslCertificateValidationEventArgs> current = this.validatingCertificateHandler;
				EventHandler<SslCertificateValidationEventArgs> expected;
				do
				{
					expected = current;
					EventHandler<SslCertificateValidationEventArgs> updated = (EventHandler<SslCertificateValidationEventArgs>)Delegate.Remove(expected, value);
					current = Interlocked.CompareExchange<EventHandler<SslCertificateValidationEventArgs>>(ref this.validatingCertificateHandler, updated, expected);
				}
				while (current != expected);
			}
		}

		/// <summary>
		/// Blocks until the handler has run. If a dispatcher exists and the settings do not force
		/// the current thread, the handler is posted and awaited; otherwise it is called directly.
		/// ValidateCertificate uses this so the handler is finished with the arguments before that
		/// method returns.
		/// </summary>
		private void InvokeEvent<T>(EventArgsHandler<T> handler, T args) where T : EventArgs
		{
			if (this.eventDispatcher != null && !this.Settings.RaiseEventsFromCurrentThread)
			{
				this.eventDispatcher.PostEventAndWait<T>(handler, args);
				return;
			}
			handler(args);
		}

		/// <summary>
		/// Fire-and-forget counterpart of InvokeEvent. While an asynchronous operation owns a
		/// dispatcher, the handler is posted without waiting, so the calling thread keeps going.
		/// </summary>
		private void RaiseEvent<T>(EventArgsHandler<T> handler, T args) where T : EventArgs
		{
			if (this.eventDispatcher != null && !this.Settings.RaiseEventsFromCurrentThread)
			{
				this.eventDispatcher.PostEvent<T>(handler, args);
				return;
			}
			handler(args);
		}

		/// <summary>
		/// Overridable hook. The base version calls every ResponseRead subscriber with this object
		/// as sender. The four hooks below follow the same shape for their own events.
		/// </summary>
		protected virtual void OnResponseRead(ImapResponseReadEventArgs e)
		{
			if (this.responseReadHandler != null)
			{
				this.responseReadHandler(this, e);
			}
		}

		protected virtual void OnCommandSent(ImapCommandSentEventArgs e)
		{
			if (this.commandSentHandler != null)
			{
				this.commandSentHandler(this, e);
			}
		}

		protected virtual void OnStateChanged(ImapStateChangedEventArgs e)
		{
			if (this.stateChangedHandler != null)
			{
				this.stateChangedHandler(this, e);
			}
		}

		protected virtual void OnTransferProgress(ImapTransferProgressEventArgs e)
		{
			if (this.transferProgressHandler != null)
			{
				this.transferProgressHandler(this, e);
			}
		}

		protected virtual void OnNotification(ImapNotificationEventArgs e)
		{
			if (this.notificationHandler != null)
			{
				this.notificationHandler(this, e);
			}
		}

		/// <summary>
		/// Checks for subscribers first so no argument object is allocated when nobody listens. The
		/// current transferState is attached to each report.
		/// </summary>
		private void ReportTransferProgress(int transferred, int total, int count)
		{
			if (this.transferProgressHandler != null)
			{
				this.RaiseEvent<ImapTransferProgressEventArgs>(new EventArgsHandler<ImapTransferProgressEventArgs>(this.OnTransferProgress), new ImapTransferProgressEventArgs(this.transferState, transferred, total, count));
			}
		}

		private void ReportResponse(string response)
		{
			if (base.LogWriter != null)
			{
				// The empty argument array makes LogMessage use the response text as the message
				// verbatim, so braces in server text are never parsed as format items.
				this.LogMessage(LogLevel.Info, "Response", response, new object[0]);
			}
			if (this.responseReadHandler != null)
			{
				this.RaiseEvent<ImapResponseReadEventArgs>(new EventArgsHandler<ImapResponseReadEventArgs>(this.OnResponseRead), new ImapResponseReadEventArgs(response));
			}
		}

		/// <summary>
		/// Logs and reports only a placeholder built from the length, never the omitted bytes
		/// themselves.
		/// </summary>
		private void ReportOmittedResponse(int length)
		{
			if (base.LogWriter != null)
			{
				this.LogMessage(LogLevel.Info, "Response", ImapHelpers.FormatOmittedBytes(length), new object[0]);
			}
			if (this.responseReadHandler != null)
			{
				this.RaiseEvent<ImapResponseReadEventArgs>(new EventArgsHandler<ImapResponseReadEventArgs>(this.OnResponseRead), new ImapResponseReadEventArgs(ImapHelpers.FormatOmittedBytes(length)));
			}
		}

		private void ReportCommand(string command)
		{
			if (base.LogWriter != null)
			{
				this.LogMessage(LogLevel.Info, "Command", command, new object[0]);
			}
			if (this.commandSentHandler != null)
			{
				this.RaiseEvent<ImapCommandSentEventArgs>(new EventArgsHandler<ImapCommandSentEventArgs>(this.OnCommandSent), new ImapCommandSentEventArgs(command));
			}
		}

		private void ReportOmittedCommand(int length)
		{
			if (base.LogWriter != null)
			{
				this.LogMessage(LogLevel.Info, "Command", ImapHelpers.FormatOmittedBytes(length), new object[0]);
			}
			if (this.commandSentHandler != null)
			{
				this.RaiseEvent<ImapCommandSentEventArgs>(new EventArgsHandler<ImapCommandSentEventArgs>(this.OnCommandSent), new ImapCommandSentEventArgs(ImapHelpers.FormatOmittedBytes(length)));
			}
		}

		/// <summary>
		/// Logged at Debug level, while traffic is logged at Info, and formatted with the two
		/// states as arguments.
		/// </summary>
		private void ReportStateChange(ImapState oldState, ImapState newState)
		{
			if (base.LogWriter != null)
			{
				this.LogMessage(LogLevel.Debug, "Info", "State changed from '{0}' to '{1}'.", new object[]
				{
					oldState,
					newState
				});
			}
			if (this.stateChangedHandler != null)
			{
				this.RaiseEvent<ImapStateChangedEventArgs>(new EventArgsHandler<ImapStateChangedEventArgs>(this.OnStateChanged), new ImapStateChangedEventArgs(oldState, newState));
			}
		}

		/// <summary>
		/// Drains the queued notifications in order. The finally clears the queue whether no
		/// handler is attached or a handler throws, so leftovers never leak into the next
		/// operation.
		/// </summary>
		private void RaiseNotifications()
		{
			try
			{
				if (this.notificationHandler != null)
				{
					while (this.notifications.Count > 0)
					{
						ImapNotificationEventArgs args = (ImapNotificationEventArgs)this.notifications.Dequeue();
						this.RaiseEvent<ImapNotificationEventArgs>(new EventArgsHandler<ImapNotificationEventArgs>(this.OnNotification), args);
					}
				}
			}
			finally
			{
				this.notifications.Clear();
			}
		}

		/// <summary>
		/// True exactly when at least one ValidatingCertificate handler is attached.
		/// </summary>
		bool IFtpSession.IsControlChannelSecure
		{
			get
			{
				return this.validatingCertificateHandler != null;
			}
		}

		private void RaiseValidatingCertificate(SslCertificateValidationEventArgs e)
		{
			// Copies the field to a local so an unsubscribe between the null check and the call
			// cannot leave a null delegate to invoke.
			EventHandler<SslCertificateValidationEventArgs> eventHandler = this.validatingCertificateHandler;
			if (eventHandler != null)
			{
				eventHandler(this, e);
			}
		}

		/// <summary>
		/// With no handler attached, this returns without dispatching anything and leaves the
		/// arguments untouched.
		/// </summary>
		void IFtpSession.ValidateCertificate(SslCertificateValidationEventArgs e)
		{
			if (((IFtpSession)this).IsControlChannelSecure)
			{
				this.InvokeEvent<SslCertificateValidationEventArgs>(new EventArgsHandler<SslCertificateValidationEventArgs>(this.RaiseValidatingCertificate), e);
			}
		}

		internal void LogBytes(LogLevel level, string area, string message, byte[] buffer, int offset, int count)
		{
			// Writes only when the message level is at or above the writer's threshold in enum
			// order.
			if (base.LogWriter != null && base.LogWriter.Level <= level)
			{
				base.LogWriter.Write(level, base.GetType(), base.InstanceId, area, message, buffer, offset, count);
			}
		}

		internal void LogMessage(LogLevel level, string area, string format, params object[] args)
		{
			if (base.LogWriter != null && base.LogWriter.Level <= level)
			{
				string message;
				// string.Format runs only when arguments are supplied. A plain message containing
				// braces is therefore written as is instead of throwing FormatException.
				if (args != null && args.Length != 0)
				{
					message = string.Format(format, args);
				}
				else
				{
					message = format;
				}
				base.LogWriter.Write(level, base.GetType(), base.InstanceId, area, message);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public TlsDebugLevel TlsDebugLevel
		{
			get
			{
				return this.tlsDebugLevel;
			}
			set
			{
				// This setter and the TlsDebug accessors lock the Imap instance itself, not
				// syncRoot. When a connection is live, the new level is pushed to it at once.
				bool lockTaken = false;
				Imap obj = this;
				try
				{
					Monitor.Enter(obj, ref lockTaken);
					this.tlsDebugLevel = value;
					if (this.connection != null)
					{
						this.connection.SetTlsDebug(value, this.tlsDebugHandler);
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(obj);
					}
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), Obsolete("This event is deprecated. Use LogWriter instead.")]
		public event TlsDebugEventHandler TlsDebug
		{
			add
			{
				bool lockTaken = false;
				Imap obj = this;
				try
				{
					Monitor.Enter(obj, ref lockTaken);
					// Combines under the lock and then re-applies the level and handler to a live
					// connection. Without that step, a change made after connecting would not
					// reach the connection.
					this.tlsDebugHandler = (TlsDebugEventHandler)Delegate.Combine(this.tlsDebugHandler, value);
					if (this.connection != null)
					{
						this.connection.SetTlsDebug(this.tlsDebugLevel, this.tlsDebugHandler);
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(obj);
					}
				}
			}
			remove
			{
				bool lockTaken = false;
				Imap obj = this;
				try
				{
					Monitor.Enter(obj, ref lockTaken);
					this.tlsDebugHandler = (TlsDebugEventHandler)Delegate.Remove(this.tlsDebugHandler, value);
					if (this.connection != null)
					{
						this.connection.SetTlsDebug(this.tlsDebugLevel, this.tlsDebugHandler);
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(obj);
					}
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), Obsolete("This method is deprecated and never called. Use LogWriter instead.")]
		protected virtual void OnTlsDebug(TlsDebugEventArgs e)
		{
			TlsDebugEventHandler tlsDebugEventHandler = this.tlsDebugHandler;
			if (tlsDebugEventHandler != null)
			{
				tlsDebugEventHandler(this, e);
			}
		}

		/// <summary>
		/// Enters an operation. While an asynchronous operation exists, only the thread that
		/// AsyncResult reports as executing may enter; isBusy was already set by
		/// BeginOperationCore, so it is not touched. Otherwise, a busy object or a disposed one is
		/// rejected before isBusy is set. The busy check comes first, so a disposed object that is
		/// still busy reports Pending rather than ObjectDisposedException.
		/// </summary>
		private void LockOperation()
		{
			bool lockTaken = false;
			object obj = this.syncRoot;
			try
			{
				Monitor.Enter(obj, ref lockTaken);
				if (this.asyncResult != null)
				{
					if (this.asyncResult.ExecutingThreadId != Thread.CurrentThread.ManagedThreadId)
					{
						this.LogMessage(LogLevel.Error, "Info", "Another operation is pending.", new object[0]);
						throw new ImapException("Another operation is pending.", ImapExceptionStatus.Pending);
					}
				}
				else
				{
					if (this.isBusy)
					{
						this.LogMessage(LogLevel.Error, "Info", "Another operation is pending.", new object[0]);
						throw new ImapException("Another operation is pending.", ImapExceptionStatus.Pending);
					}
					if (this.state == ImapState.Disposed)
					{
						throw new ObjectDisposedException("Imap", "Imap object was disposed.");
					}
					this.isBusy = true;
				}
				// Each operation's timeout counts from its start.
				this.StartOperationTimer();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj);
				}
			}
		}

		private void UnlockOperation()
		{
			// Notifications are raised before syncRoot is taken, so handlers do not run while the
			// lock is held.
			this.RaiseNotifications();
			bool lockTaken = false;
			object obj = this.syncRoot;
			try
			{
				Monitor.Enter(obj, ref lockTaken);
				if (this.asyncResult == null)
				{
					// ResetState clears isBusy when the connection closes mid-operation. The
					// Disconnected exception lets that operation still unlock instead of throwing.
					// In the asynchronous case, the flags are left for EndOperationCore to clear.
					if (!this.isBusy && this.state != ImapState.Disconnected)
					{
						this.LogMessage(LogLevel.Error, "Info", "Imap object is not locked.", new object[0]);
						throw new InvalidOperationException("Imap object is not locked.");
					}
					this.isBusy = false;
					this.isAborting = false;
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj);
				}
			}
		}

		/// <summary>
		/// Only a real change of transfer state produces a progress report, with 0 of 0 bytes and
		/// the given count. The report is raised after the lock is released.
		/// </summary>
		private void SetTransferState(ImapTransferState newState, int count)
		{
			if (this.transferState == newState)
			{
				return;
			}
			bool lockTaken = false;
			object obj = this.syncRoot;
			try
			{
				Monitor.Enter(obj, ref lockTaken);
				this.transferState = newState;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj);
				}
			}
			this.ReportTransferProgress(0, 0, count);
		}

		/// <summary>
		/// Allowed moves: from Disconnected, only to Connecting or Disposed; from any connected
		/// state, to anything except Connecting; from Disposed, nothing. Setting the current state
		/// is a silent no-op. For example, Disconnected to Authenticated throws "Not connected",
		/// and Disposed to Disconnected throws ObjectDisposedException.
		/// </summary>
		private void SetState(ImapState newState)
		{
			if (this.state == newState)
			{
				return;
			}
			ImapState oldState = this.state;
			switch (oldState)
			{
			case ImapState.Disconnected:
				switch (newState)
				{
				case ImapState.Connecting:
				case ImapState.Disposed:
					this.state = newState;
					this.ReportStateChange(oldState, newState);
					return;
				default:
					throw new InvalidOperationException("Not connected to the server.");
				}
			// Breaking out of the switch reaches the ObjectDisposedException at the end.
			case ImapState.Disposed:
				break;
			default:
				if (newState == ImapState.Connecting)
				{
					throw new InvalidOperationException("Already connected to the server.");
				}
				this.state = newState;
				this.ReportStateChange(oldState, newState);
				return;
			}
			throw new ObjectDisposedException("Imap");
		}

		private void EnsureConnected()
		{
			if (!this.isConnected)
			{
				throw new InvalidOperationException("Not connected to the server.");
			}
		}

		private void EnsureAuthenticated()
		{
			this.EnsureConnected();
			if (!this.isAuthenticated)
			{
				throw new ImapException("The operation cannot be performed before a successful login.", ImapExceptionStatus.LoginRequired);
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Marks the object Disposed directly, bypassing SetState, so no transition can fail. The
		/// state-change event is raised only when disposing, so the finalizer path never calls
		/// subscriber code. Explicit disposal closes the connection. The finalizer path only clears
		/// the fields.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			bool lockTaken = false;
			object obj = this.syncRoot;
			try
			{
				Monitor.Enter(obj, ref lockTaken);
				if (this.state != ImapState.Disposed)
				{
					ImapState imapState = this.state;
					this.state = ImapState.Disposed;
					if (disposing)
					{
						this.ReportStateChange(imapState, ImapState.Disposed);
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj);
				}
			}
			if (disposing)
			{
				this.CloseConnection();
				return;
			}
			this.ResetState();
		}

		/// <summary>
		/// Copies the connection to a local before closing it. A disposed object keeps its state
		/// and fields; otherwise the state moves to Disconnected and all session fields are
		/// cleared.
		/// </summary>
		private void CloseConnection()
		{
			ImapConnection imapConnection = this.connection;
			if (imapConnection != null)
			{
				imapConnection.Close();
			}
			this.isConnected = false;
			this.SetTransferState(ImapTransferState.None, 0);
			if (this.state != ImapState.Disposed)
			{
				this.SetState(ImapState.Disconnected);
				this.ResetState();
			}
		}

		private void ResetState()
		{
			bool lockTaken = false;
			object obj = this.syncRoot;
			try
			{
				Monitor.Enter(obj, ref lockTaken);
				// The dispatcher is disposed before its reference is dropped.
				if (this.eventDispatcher != null)
				{
					this.eventDispatcher.Dispose();
				}
				this.connection = null;
				this.asyncResult = null;
				this.eventDispatcher = null;
				this.isBusy = false;
				this.isAborting = false;
				this.abortTimedOut = false;
				this.operationStart = 0;
				this.isConnected = false;
				this.isAuthenticated = false;
				this.serverGreeting = null;
				// Both authentication fields share one empty array until a server reply replaces
				// them.
				this.supportedAuthentications = new ImapAuthentication[0];
				this.enabledAuthentications = this.supportedAuthentications;
				this.serverExtensions = 0L;
				this.folderSelected = false;
				this.currentFolder = null;
				this.notifications = new Queue();
				// Tag numbering restarts at 1 for every new session.
				this.tagCounter = 1;
				this.capabilityLine = null;
				this.namespaceLine = null;
				this.ServerName = null;
				this.ServerPort = 0;
				this.UserName = null;
				this.lastResponseLine = null;
				this.connectionPhase = ConnectionPhase.Idle;
				this.compressionActive = false;
				this.isTlsActive = false;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj);
				}
			}
		}

		~Imap()
		{
			this.Dispose(false);
		}

		/// <summary>
		/// While an abort is in progress, the start time is left alone. Later operation starts
		/// therefore do not push back the abort deadline counted from Abort.
		/// </summary>
		private void StartOperationTimer()
		{
			if (!this.isAborting)
			{
				this.operationStart = Environment.TickCount;
			}
		}

		/// <summary>
		/// Elapsed time is a wrapping int subtraction of Environment.TickCount values, so it stays
		/// correct when the tick count overflows. A zero or negative limit disables that check.
		/// Example: with timeout 60000 and operationStart 1000, a check at tick 62001 gives 61001
		/// and throws Timeout.
		/// </summary>
		internal void CheckTimeouts()
		{
			bool lockTaken = false;
			object obj = this.syncRoot;
			int elapsed;
			try
			{
				Monitor.Enter(obj, ref lockTaken);
				elapsed = Environment.TickCount - this.operationStart;
				if (this.timeout > 0 && elapsed > this.timeout)
				{
					throw new ImapException("Timeout exceeded.", ImapExceptionStatus.Timeout);
				}
				// Abort restarts the clock, so this fires more than abortTimeout ms after Abort
				// was called. With 3000 and an abort at tick 5000, a check at 8001 throws
				// OperationAborted, or Timeout if abortTimedOut is set. The general timeout above
				// is also measured from the abort.
				if (this.isAborting && this.abortTimeout > 0 && elapsed > this.abortTimeout)
				{
					if (this.abortTimedOut)
					{
						throw new ImapException("Abort timeout exceeded.", ImapExceptionStatus.Timeout);
					}
					throw new ImapException("The operation was aborted.", ImapExceptionStatus.OperationAborted);
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj);
				}
			}
		}

		/// <summary>
		/// Polls in 50 ms slices and checks the limits between waits. A timeout is therefore
		/// detected up to about one slice late, and it ends the wait by throwing.
		/// </summary>
		internal void WaitForCompletion(IAsyncResult asyncResult)
		{
			while (!asyncResult.AsyncWaitHandle.WaitOne(50, true))
			{
				this.CheckTimeouts();
			}
		}

		/// <summary>
		/// Only logs, unless the object was disposed during the operation. In that case any
		/// exception other than ObjectDisposedException is rethrown wrapped as OperationFailure.
		/// </summary>
		private void HandleException(Exception exception)
		{
			if (base.LogWriter != null)
			{
				this.LogMessage(LogLevel.Error, "Info", exception.ToString(), new object[0]);
			}
			if (this.state == ImapState.Disposed && !(exception is ObjectDisposedException))
			{
				throw new ImapException("Imap object was disposed while an operation was in progress.", exception, ImapExceptionStatus.OperationFailure);
			}
		}

		/// <summary>
		/// Without an instance, the AsyncResult has no target and is not tracked by any object's
		/// busy state or dispatcher.
		/// </summary>
		private static IAsyncResult BeginOperation(bool runSynchronously, Imap imap, Imap.ImapCommand command, AsyncCallback callback, object state, params object[] arguments)
		{
			if (imap != null)
			{
				return imap.BeginOperationCore(runSynchronously, command, callback, state, arguments);
			}
			AsyncResult result = new AsyncResult(runSynchronously, new AsyncResult.OperationDelegate(Imap.ExecuteOperation), null, command, null, callback, state, arguments);
			result.Start();
			return result;
		}

		private IAsyncResult BeginOperationCore(bool runSynchronously, Imap.ImapCommand command, AsyncCallback callback, object state, params object[] arguments)
		{
			bool lockTaken = false;
			object obj = this.syncRoot;
			IAsyncResult result;
			try
			{
				Monitor.Enter(obj, ref lockTaken);
				// Rejects a new operation while a synchronous one holds isBusy or an asynchronous
				// one is still unfinished.
				if (this.isBusy || this.asyncResult != null)
				{
					throw new ImapException("Another operation is pending.", ImapExceptionStatus.Pending);
				}
				if (this.state == ImapState.Disposed)
				{
					throw new ObjectDisposedException("Imap", "Imap object was disposed.");
				}
				// isBusy, asyncResult and the dispatcher are all set before Start. Code running
				// for the operation then finds asyncResult present, and LockOperation admits only
				// its executing thread.
				AsyncResult operation = new AsyncResult(runSynchronously, new AsyncResult.OperationDelegate(Imap.ExecuteOperation), this, command, null, callback, state, arguments);
				this.isBusy = true;
				this.asyncResult = operation;
				this.eventDispatcher = new AsyncCompletionHelper();
				operation.Start();
				result = operation;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj);
				}
			}
			return result;
		}

		/// <summary>
		/// AsyncResult.End runs first; after that, the instance's asynchronous bookkeeping is
		/// cleared under the lock so a new operation can begin. The operation's error comes back
		/// through the out parameter, not as a throw.
		/// </summary>
		private static object EndOperationCore(IAsyncResult asyncResult, Imap imap, string methodName, out Exception error, params Enum[] commands)
		{
			AsyncResult operation = AsyncResult.End(asyncResult, imap, methodName, commands);
			if (imap != null)
			{
				bool lockTaken = false;
				object obj = imap.syncRoot;
				try
				{
					Monitor.Enter(obj, ref lockTaken);
					if (imap.eventDispatcher != null)
					{
						imap.eventDispatcher.Dispose();
					}
					imap.asyncResult = null;
					imap.eventDispatcher = null;
					imap.isBusy = false;
					imap.isAborting = false;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(obj);
					}
				}
			}
			error = operation.Error;
			return operation.Result;
		}

		/// <summary>
		/// An ImapException from the operation is rethrown as a new ImapException built from it.
		/// Any other error is wrapped with status AsyncError.
		/// </summary>
		private static object EndOperation(IAsyncResult asyncResult, Imap imap, string methodName, params Enum[] commands)
		{
			Exception ex;
			object result = Imap.EndOperationCore(asyncResult, imap, methodName, out ex, commands);
			if (ex != null)
			{
				ImapException imapException = ex as ImapException;
				if (imapException != null)
				{
					throw new ImapException(imapException);
				}
				throw new ImapException("Asynchronous call exception.", ex, ImapExceptionStatus.AsyncError);
			}
			return result;
		}

		private static bool IsSpecialCommand(object target, Imap.ImapCommand command)
		{
			return false;
		}

		/// <summary>
		/// Does not stop work itself. It restarts the operation clock and sets isAborting, and
		/// CheckTimeouts later turns that into an exception. If nothing is running, or an abort is
		/// already under way, it only logs.
		/// </summary>
		public void Abort()
		{
			bool lockTaken = false;
			object obj = this.syncRoot;
			try
			{
				Monitor.Enter(obj, ref lockTaken);
				if (!this.isBusy)
				{
					this.LogMessage(LogLevel.Info, "Info", "Not aborting operation, nothing to abort.", new object[0]);
				}
				else if (this.isAborting)
				{
					this.LogMessage(LogLevel.Info, "Info", "Already aborting operation.", new object[0]);
				}
				else
				{
					this.LogMessage(LogLevel.Info, "Info", "Aborting operation.", new object[0]);
					this.StartOperationTimer();
					this.isAborting = true;
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj);
				}
			}
		}

		private void ProcessResponse(string tag, ImapResponse response)
		{
			this.HandleResponse(tag, response, true);
		}

		internal const string ProtocolName = "Imap";

		private static readonly char[] WildcardChars = new char[]
		{
			'*',
			'%'
		};

		private static readonly string[] ProtocolVersions = new string[]
		{
			"IMAP4",
			"IMAP4rev1"
		};

		private const string AtomSpecials = "(){%*\"\\]";

		private const string TagPrefix = "R";

		public const int DefaultPort = 143;

		public const int DefaultImplicitSslPort = 993;

		private Encoding encoding;

		private ImapSettings settings;

		private ISocketFactory socketFactory;

		private ImapConnection connection;

		/// <summary>
		/// Starting at Disconnected is what lets SetState accept the first move to Connecting.
		/// </summary>
		private ImapState state = ImapState.Disconnected;

		private ImapTransferState transferState;

		/// <summary>
		/// Not null only from BeginOperationCore until EndOperationCore or ResetState.
		/// </summary>
		private AsyncResult asyncResult;

		private AsyncCompletionHelper eventDispatcher;

		/// <summary>
		/// True from LockOperation or BeginOperationCore until UnlockOperation, EndOperationCore or
		/// ResetState.
		/// </summary>
		private bool isBusy;

		private bool isAborting;

		/// <summary>
		/// TickCount value at which the current operation, or the current abort, began.
		/// </summary>
		private int operationStart;

		private bool abortTimedOut;

		private bool isConnected;

		private bool isAuthenticated;

		private ImapAuthentication[] supportedAuthentications;

		private ImapAuthentication[] enabledAuthentications;

		private ImapExtensions enabledExtensions = ImapExtensions.UniqueIdPlus | ImapExtensions.LiteralPlus | ImapExtensions.Idle | ImapExtensions.ExplicitSecurity;

		private ImapExtensions serverExtensions;

		private bool folderSelected;

		private ImapFolder currentFolder;

		/// <summary>
		/// Holds ImapNotificationEventArgs items until RaiseNotifications drains them at
		/// UnlockOperation.
		/// </summary>
		private Queue notifications;

		private const int LargeSizeLimit = 268435456;

		private const int HugeSizeLimit = 536870912;

		/// <summary>
		/// Milliseconds compared with TickCount differences in CheckTimeouts. A value of 0 or below
		/// disables the check.
		/// </summary>
		private int timeout = 60000;

		/// <summary>
		/// Milliseconds after Abort before CheckTimeouts throws.
		/// </summary>
		private int abortTimeout = 3000;

		private int tagCounter;

		private string serverGreeting;

		/// <summary>
		/// Guards the busy, abort, timing, state and async fields. The TLS debug members lock the
		/// instance instead.
		/// </summary>
		private object syncRoot = new object();

		private string capabilityLine;

		private string namespaceLine;

		private string lastResponseLine;

		private ConnectionPhase connectionPhase;

		private bool compressionActive;

		private TlsDebugLevel tlsDebugLevel = TlsDebugLevel.Important;

		private TlsDebugEventHandler tlsDebugHandler;

		private ImapResponseReadEventHandler responseReadHandler;

		private ImapCommandSentEventHandler commandSentHandler;

		private ImapStateChangedEventHandler stateChangedHandler;

		private ImapTransferProgressEventHandler transferProgressHandler;

		private ImapNotificationEventHandler notificationHandler;

		private EventHandler<SslCertificateValidationEventArgs> validatingCertificateHandler;
	}
}
