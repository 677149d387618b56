/*
 * Serializes operations on the client with the locked flag and the pending asynchronous result,
 * both guarded by syncRoot, and enforces the allowed connection-state transitions. An operation
 * calls Lock before its work and Unlock after it, and Unlock also flushes queued notifications.
 * EnsureConnected and EnsureAuthenticated check the preconditions of commands.
 */
using System;
using System.Threading;

namespace AlsaVia.Net
{
	partial class Imap
    {
		#region Locking

		void Lock()
		{
			lock (syncRoot)
			{
				if (asyncResult != null)
				{
					// While an asynchronous operation is stored, Lock succeeds without changing
					// anything if the current managed thread id equals that result's ___ddDWC, and
					// every other thread is rejected.
					if (asyncResult.___ddDWC != Thread.CurrentThread.ManagedThreadId)
					{
						Log(LogLevel.Warn, "Info", "Another operation is pending.");
						throw new ImapException("Another operation is pending.", ImapExceptionStatus.Pending);
					}
				}
				else
				{
					if (locked)
                    {
						Log(LogLevel.Warn, "Info", "Another operation is pending.");
						throw new ImapException("Another operation is pending.", ImapExceptionStatus.Pending);
                    }

					if (state == ImapState.Disposed)
						throw new ObjectDisposedException(ObjectName, "Imap object was disposed.");

					locked = true;
				}
			}
		}

		void Unlock()
		{
			RaiseNotifications();

			lock (syncRoot)
			{
				// During an asynchronous operation the lock stays held, and EndOperationCore
				// releases it. An unlocked object is tolerated once the state is Disconnected,
				// because Reset has already cleared the flag.
				if (asyncResult != null)
					return;
					
				if (!locked && state != ImapState.Disconnected)
				{
					Log(LogLevel.Warn, "Info", "Imap object is not locked.");
					throw new InvalidOperationException("Imap object is not locked.");
				}
				
				locked = false;
				aborting = false;
			}
		}

		void SetTransferState(ImapTransferState newState, int bytesTotal)
		{
			if (transferState == newState)
				return;

			lock (syncRoot)
				transferState = newState;

			RaiseTransferProgress(0, 0, bytesTotal);
		}

		void SetState(ImapState newState)
		{
			if (state == newState)
				return;
		
			ImapState oldState = state;

			// Disconnected may move only to Connecting or Disposed, and Disposed may move nowhere.
			// A connected state may move to anything except Connecting. Setting the current state
			// again returns earlier and raises no event.
			switch (oldState)
			{
				case ImapState.Disconnected:
					switch (newState)
					{
						case ImapState.Connecting:
						case ImapState.Disposed:
							break;
						default:
							throw new InvalidOperationException("Not connected to the server.");
					}
					break;
				case ImapState.Disposed:
					throw new ObjectDisposedException(ObjectName);
				default:
					if (newState == ImapState.Connecting)
						throw new InvalidOperationException("Already connected to the server.");
					break;
			}

			state = newState;
			RaiseStateChanged(oldState, newState);
		}

		#endregion

		#region Checks

		void EnsureConnected()
		{
			if (!connected)
				throw new InvalidOperationException("Not connected to the server.");
		}

		void EnsureAuthenticated()
		{
			EnsureConnected();

			if (!authenticated)
				throw new ImapException("The operation cannot be performed before a successful login.", ImapExceptionStatus.LoginRequired);
		}

		#endregion
	}
}
