/*
 * Manages the client's lifetime and the bookkeeping around operations: resetting per-connection
 * fields, closing the channel, disposal, timeouts, abort and the begin/end pair for asynchronous
 * calls. Under syncRoot, BeginOperation takes the lock, stores the result and creates a
 * dispatcher. EndOperationCore clears those same fields and hands back the value and any error.
 * While a blocking wait runs, WaitForCompletion polls CheckTimeout, which throws once inactivity
 * or an abort lasts past its limit.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.Threading;

namespace AlsaVia.Net
{
	partial class Imap
	{
		#region Connection

		void CloseChannel()
		{
			___ddO1D oldChannel = channel;

			if (oldChannel != null)
				oldChannel.___ddU0C();

			connected = false;

			SetTransferState(ImapTransferState.None, 0);

			// Once Dispose has set the Disposed state, this block is skipped, because SetState
			// would throw for a Disposed client.
			if (state != ImapState.Disposed)
			{
				SetState(ImapState.Disconnected);
				Reset();
			}
		}

		void Reset()
		{
			lock (syncRoot)
			{
				if (dispatcher != null)
					dispatcher.Dispose();

				channel = null;
				asyncResult = null;
				dispatcher = null;
				locked = false;
				aborting = false;
				abortSent = false;
				lastActivity = 0;
				connected = false;
				authenticated = false;
				greeting = null;
				// allowedAuthentications shares the same empty array as supportedAuthentications,
				// and tagCounter restarts at 1 for each connection.
				supportedAuthentications = new ImapAuthentication[]{};
				allowedAuthentications = supportedAuthentications;
				serverExtensions = 0;
				capabilitiesKnown = false;
				currentFolder = null;
				notifications = new Queue();
				tagCounter = 1;
				delimiter = null;
				rootPath = null;

				ServerName = null;
				ServerPort = 0;
				UserName = null;

				selectedFolderName = null;
				selectedReadOnly = false;
			}
		}

		#endregion

		#region Lifetime

		public Imap()
		{
			___ddS.___ddWH();

			string charset;
			// Chooses an explicit charset name for some code pages of ___ddNV.___ddCW. For
			// example, 1250 gives iso-8859-2, and 1256 or 1258 give utf-8. Any other code page
			// uses ___ddNV.___ddCW as it is.
			switch (___ddNV.___ddCW.CodePage)
			{
				case 1250:
					charset = "iso-8859-2";
					break;
				case 1251:
					charset = "windows-1251";
					break;
				case 1252:
					charset = "iso-8859-1";
					break;
				case 1253:
					charset = "iso-8859-7";
					break;
				case 1254:
					charset = "iso-8859-9";
					break;
				case 1255:
					charset = "iso-8859-8";
					break;
				case 1256:
					charset = "utf-8";
					break;
				case 1257:
					charset = "iso-8859-13";
					break;
				case 1258:
					charset = "utf-8";
					break;
				case 874:
					charset = "iso-8859-11";
					break;
				default:
					charset = null;
					break;
			}

			if (charset != null)
				encoding = ___ddNV.___ddYV(charset);
			else
				encoding = ___ddNV.___ddCW;

			Settings = new ImapSettings();
			Reset();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			lock (syncRoot)
			{
				if (state != ImapState.Disposed)
				{
					ImapState oldState = state;
					// The state is assigned directly rather than through SetState, so disposal
					// works from any state, and only explicit disposal raises StateChanged.
					state = ImapState.Disposed;

					if (disposing)
						RaiseStateChanged(oldState, ImapState.Disposed);
				}
			}

			if (disposing)
				CloseChannel();
			else
				Reset();
		}

		~Imap()
		{
			Dispose(false);
		}

		void ResetTimeout()
		{
			// Once aborting is set, activity no longer moves lastActivity, so the abort timeout
			// counts from the ResetTimeout call made in Abort.
			if (!aborting)
				lastActivity = Environment.TickCount;
		}

		internal void CheckTimeout()
		{
			int elapsed;

			lock (syncRoot)
			{
				// Values are Environment.TickCount differences in milliseconds. For example,
				// lastActivity 1000 and now 62000 give 61000, which exceeds the default 60000.
				// During an abort, 3000 ms after Abort this throws a timeout if abortSent is set
				// and an abort error otherwise.
				elapsed = Environment.TickCount - lastActivity;

				if (timeout > 0 && elapsed > timeout)
					throw new ImapException("Timeout exceeded.", ImapExceptionStatus.Timeout);

				if (aborting && abortTimeout > 0 && elapsed > abortTimeout)
				{
					if (abortSent)
						throw new ImapException("Abort timeout exceeded.", ImapExceptionStatus.Timeout);

					throw new ImapException("The operation was aborted.", ImapExceptionStatus.OperationAborted);
				}
			}
		}

		internal void WaitForCompletion(IAsyncResult result)
		{
			// Polls every 50 ms, so an exception thrown by CheckTimeout ends the wait.
			while (!result.AsyncWaitHandle.WaitOne(50, true))
				CheckTimeout();
		}

		void HandleException(Exception ex)
		{
			if (Logger != null)
				Log(LogLevel.Warn, "Info", ex.ToString());

			// Other exceptions are only logged and left to the caller, and this throws only when
			// the client was disposed during an operation.
			if (state == ImapState.Disposed && !(ex is ObjectDisposedException))
				throw new ImapException("Imap object was disposed while an operation was in progress.", ex, ImapExceptionStatus.OperationFailure);
		}

		#endregion

		#region Asynchronous operations

		static IAsyncResult BeginOperation(bool runSynchronously, Imap client, ___ddV1D method, AsyncCallback callback, object asyncState, params object[] args)
		{
			if (client != null)
				return client.BeginOperation(runSynchronously, method, callback, asyncState, args);

			___ddGVC ar = new ___ddGVC(runSynchronously, ___ddVBD, null, method, null, callback, asyncState, args);
			ar.___ddK5();

			return ar;
		}

		IAsyncResult BeginOperation(bool runSynchronously, ___ddV1D method, AsyncCallback callback, object asyncState, params object[] args)
		{
			IAsyncResult ar;

			lock (syncRoot)
			{
				// The lock, stored result and dispatcher are all set before ___ddK5 starts the
				// operation, so events raised from then on go through the dispatcher.
				if (locked || asyncResult != null)
					throw new ImapException("Another operation is pending.", ImapExceptionStatus.Pending);

				if (state == ImapState.Disposed)
					throw new ObjectDisposedException(ObjectName, "Imap object was disposed.");

				___ddGVC x = new ___ddGVC(runSynchronously, ___ddVBD, this, method, null, callback, asyncState, args);

				locked = true;
				asyncResult = x;
				dispatcher = new ___ddM9B();

				x.___ddK5();
				ar = x;
			}

			return ar;
		}

		static object EndOperationCore(IAsyncResult result, Imap client, string methodName, out Exception error, params Enum[] methods)
		{
			___ddGVC x = ___ddGVC.___ddG3(result, client, methodName, methods);

			if (client != null)
			{
				lock (client.syncRoot)
				{
					if (client.dispatcher != null)
						client.dispatcher.Dispose();

					client.asyncResult = null;
					client.dispatcher = null;
					client.locked = false;
					client.aborting = false;
				}
			}

			error = x.___ddHWC;
			return x.___ddGWC;
		}

		static object EndOperation(IAsyncResult result, Imap client, string methodName, params Enum[] methods)
		{
			Exception ex;
			object value = EndOperationCore(result, client, methodName, out ex, methods);
			
			// An ImapException is rethrown as a new ImapException built from it, and any other
			// error is wrapped with status AsyncError.
			if (ex != null)
			{
				if (ex is ImapException)
					throw new ImapException((ImapException) ex);

				throw new ImapException("Asynchronous call exception.", ex, ImapExceptionStatus.AsyncError);
			}

			return value;
		}

		static bool HasAsyncOverride(object client, ___ddV1D method)
		{
			return false;
		}

		#endregion

		#region Public methods

		public void Abort()
		{
			lock (syncRoot)
			{
				// Only sets the aborting flag and restarts the activity clock, and repeated calls
				// or calls with no operation running just log.
				if (!locked)
				{
					Log(LogLevel.Info, "Info", "Not aborting operation, nothing to abort.");
					return;
				}

				if (aborting)
				{
					Log(LogLevel.Info, "Info", "Already aborting operation.");
					return;
				}

				Log(LogLevel.Info, "Info", "Aborting operation.");
				ResetTimeout();
				
				aborting = true;
			}
		}

		#endregion

		#region Commands

		void ___ddWWD(string command, ImapResponse response)
		{
			___ddWWD(command, response, true);
		}

		#endregion
	}
}
