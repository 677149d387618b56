/*
 * Queries a time server over a socket channel and returns the time synchronously, through internal
 * Begin/End pairs, or as a Task. A client instance allows one asynchronous operation at a time:
 * BeginOperation records it under syncRoot, and CompleteAsyncCall clears it, so a second Begin
 * before completion throws. Asynchronous work runs through AsyncOperationResult, which calls
 * DispatchAsyncCall; MethodId values go to InvokeAsyncMethod and any other enum goes to the Ntp
 * dispatcher. Socket error codes become exceptions through the virtual CreateException, which Ntp
 * overrides to produce NtpException.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using AlsaVia.Threading;
using Windows.Networking;
using Windows.Networking.Sockets;
using Windows.Storage.Streams;

namespace AlsaVia.Net
{
	public abstract class TimeBase
	{
		private enum MethodId
		{
			GetTime,
			SynchronizeSystemClock
		}

		private delegate T ResultConverter<out T, U>(U source);

		private string serverName;

		private int serverPort;

		private bool useTcp;

		/// <summary>
		/// Milliseconds; int.MaxValue stands for no limit and is reported as -1 by Timeout.
		/// </summary>
		private int timeout = 60000;

		private object syncRoot = new object();

		/// <summary>
		/// Together with operationPending, marks the single in-flight operation; both are read and
		/// written only while holding syncRoot.
		/// </summary>
		private AsyncOperationResult pendingOperation;

		/// <summary>
		/// Created per operation in BeginOperation and disposed in CompleteAsyncCall.
		/// </summary>
		private SyncContextDispatcher operationContext;

		private bool operationPending;

		/// <summary>
		/// ValidateServer also runs EnsureAvailable, so construction can throw before any field is
		/// assigned.
		/// </summary>
		internal TimeBase(string server, int port)
		{
			ValidateServer(server, port);
			serverName = server;
			serverPort = port;
		}

		internal string ServerAddress
		{
			get
			{
				return serverName + ":" + serverPort;
			}
		}

		internal bool UseTcp
		{
			get
			{
				return useTcp;
			}
			set
			{
				useTcp = value;
			}
		}

		/// <summary>
		/// Setting -1 or 0 stores int.MaxValue and reads back as -1; values 1 to 999 are raised to
		/// 1000 (500 becomes 1000); -2 or lower throws.
		/// </summary>
		public int Timeout
		{
			get
			{
				if (timeout == int.MaxValue)
				{
					return -1;
				}
				return timeout;
			}
			set
			{
				if (value < -1)
				{
					throw ValidationHelper.OutOfRange("value", value, "Timeout is out of range of valid values.");
				}
				if (value < 1)
				{
					timeout = int.MaxValue;
				}
				else if (value < 1000)
				{
					timeout = 1000;
				}
				else
				{
					timeout = value;
				}
			}
		}

		/// <summary>
		/// Routing is by the enum's type: TimeBase.MethodId stays here, while Ntp's own method enum
		/// is forwarded to Ntp.DispatchNtpCall.
		/// </summary>
		private static object DispatchAsyncCall(object instance, Enum method, object[] arguments)
		{
			if (method.GetType() == typeof(MethodId))
			{
				return InvokeAsyncMethod(instance, method, arguments);
			}
			return Ntp.DispatchNtpCall(instance, method, arguments);
		}

		/// <summary>
		/// With a client, the call goes through BeginOperation and its one-operation rule; with a
		/// null client the operation starts with no per-instance tracking.
		/// </summary>
		internal static IAsyncResult BeginAsyncCall(bool useTask, TimeBase client, Enum method, AsyncCallback callback, object state, params object[] arguments)
		{
			if (client != null)
			{
				return client.BeginOperation(useTask, method, callback, state, arguments);
			}
			AsyncOperationResult operation = new AsyncOperationResult(useTask, DispatchAsyncCall, null, method, null, callback, state, arguments);
			operation.Start();
			return operation;
		}

		private IAsyncResult BeginOperation(bool useTask, Enum method, AsyncCallback callback, object state, params object[] arguments)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref lockTaken);
				if (!operationPending && pendingOperation == null)
				{
					try
					{
						AsyncOperationResult operation = new AsyncOperationResult(useTask, DispatchAsyncCall, this, method, null, callback, state, arguments);
						operationPending = true;
						pendingOperation = operation;
						operationContext = new SyncContextDispatcher();
						operation.Start();
						IAsyncResult asyncResult = operation;
						return asyncResult;
					}
					catch
					{
						operationContext = null;
						throw;
					}
				}
				// Reached when an earlier operation has not yet passed through CompleteAsyncCall.
				throw new TimeException("Another operation is pending.");
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
		}

		/// <summary>
		/// Finishes the operation, then frees the client's slot under its lock so a new Begin can
		/// start; errors are handed back through the out parameter instead of thrown.
		/// </summary>
		internal static object CompleteAsyncCall(IAsyncResult asyncResult, TimeBase client, string methodName, out Exception error, params Enum[] methods)
		{
			AsyncOperationResult result = AsyncOperationResult.Finish(asyncResult, client, methodName, methods);
			if (client != null)
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(client.syncRoot, ref lockTaken);
					if (client.operationContext != null)
					{
						client.operationContext.Dispose();
					}
					client.pendingOperation = null;
					client.operationPending = false;
					client.operationContext = null;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(client.syncRoot);
					}
				}
			}
			error = result.Error;
			return result.Result;
		}

		/// <summary>
		/// A TimeException is rewrapped with its own message; any other error is wrapped under a
		/// generic message.
		/// </summary>
		internal static object EndAsyncCall(IAsyncResult asyncResult, TimeBase client, string methodName, params Enum[] methods)
		{
			Exception error;
			object result = CompleteAsyncCall(asyncResult, client, methodName, out error, methods);
			if (error != null)
			{
				TimeException ex = error as TimeException;
				if (ex != null)
				{
					throw new TimeException(ex.Message, ex);
				}
				throw new TimeException("Asynchronous call exception.", error);
			}
			return result;
		}

		internal static bool ShouldObserveTaskException(object instance, Enum method)
		{
			return false;
		}

		/// <summary>
		/// Retrieves the current server time.
		/// </summary>
		/// <returns>The current server time in the local time zone.</returns>
		[AsyncMethod]
		public DateTime GetTime()
		{
			return GetTimeInternal();
		}

		private DateTime GetTimeInternal()
		{
			return QueryTime();
		}

		internal SocketChannel CreateChannel()
		{
			SocketChannel channel = new SocketChannel(serverName, serverPort, 2048, useTcp, timeout);
			return channel;
		}

		internal void SendPacket(SocketChannel channel, byte[] packet)
		{
			channel.Send(packet);
		}

		/// <summary>
		/// Over UDP a single zero byte is sent to prompt the server; over TCP nothing is sent
		/// before reading. Reading the reply is left to ParseTimeResponse, which subclasses
		/// override.
		/// </summary>
		internal virtual DateTime QueryTime()
		{
			using (SocketChannel channel = CreateChannel())
			{
				try
				{
					channel.Connect();
					if (!useTcp)
					{
						SendPacket(channel, new byte[1]);
					}
					return ParseTimeResponse(channel);
				}
				catch (ErrorCodeException exception)
				{
					ThrowSocketError(exception);
					throw;
				}
			}
		}

		internal virtual DateTime ParseTimeResponse(SocketChannel channel)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Copies the received data into the caller's buffer and calls OnResponseReceived with
		/// state right after the copy, which Ntp uses to stamp the destination time. Returns the
		/// byte count, or 0 if the receive callback never ran.
		/// </summary>
		internal int ReceivePacket(SocketChannel channel, byte[] buffer, object state)
		{
			int num = 0;
			bool flag = false;
			try
			{
				channel.Receive(delegate(IBuffer received)
				{
					if (received.Length > buffer.Length)
					{
						throw CreateException("Time response was too long.", null);
					}
					num = (int)received.Length;
					received.CopyTo(0u, buffer, 0, num);
					OnResponseReceived(state);
				});
			}
			catch (ErrorCodeException exception)
			{
				ThrowSocketError(exception);
			}
			catch (Exception ex)
			{
				if (flag && !(ex is TimeException))
				{
					throw CreateTimeoutException(ex);
				}
				throw;
			}
			return num;
		}

		internal virtual void OnResponseReceived(object state)
		{
		}

		/// <summary>
		/// Every path throws; code 10061 is reported as an unreachable server, 10054 and 10060 as a
		/// timeout, 10040 as an oversized reply, and others through
		/// ErrorMessages.FormatSocketError.
		/// </summary>
		internal void ThrowSocketError(ErrorCodeException socketError)
		{
			switch (socketError.ErrorCode)
			{
			case 10061:
				throw CreateException("Connection could not be established. The server at '" + ServerAddress + "' is probably down.", socketError);
			case 10054:
			case 10060:
				// Uses the Timeout property, so an unlimited timeout appears as -1 in the message.
				throw CreateException("Request timed out - no answer in " + Timeout + " ms.", socketError);
			case 10040:
				throw CreateException("Time response was too long.", socketError);
			default:
				{
					int errorCode = socketError.ErrorCode;
					throw CreateException(ErrorMessages.FormatSocketError(errorCode, socketError.Message), socketError);
				}
			}
		}

		private TimeException CreateTimeoutException(Exception innerException)
		{
			// Reads the field directly, so an unlimited timeout appears here as int.MaxValue.
			return CreateException("Request timed out - no answer in " + timeout + " ms.", innerException);
		}

		internal virtual TimeException CreateException(string message, Exception innerException)
		{
			return new TimeException(message, innerException);
		}

		/// <summary>
		/// Null and empty server names throw different exception types; ports outside 1 to 65535
		/// are rejected before the availability check runs.
		/// </summary>
		internal void ValidateServer(string server, int port)
		{
			if (server == null)
			{
				throw new ArgumentNullException("remoteServer");
			}
			if (server == string.Empty)
			{
				throw new ArgumentException("remoteServer");
			}
			if (port < 1 || port > 65535)
			{
				throw new ArgumentException("Invalid port", "serverPort");
			}
			CommonExtensions.ReportPlatformMismatch();
			EnsureAvailable();
		}

		/// <summary>
		/// A false activation result and a LicensingException both surface as exceptions built by
		/// CreateException, so Ntp clients see NtpException.
		/// </summary>
		internal virtual void EnsureAvailable()
		{
			try
			{
				if (!LicenseChecker.ActivateLicense())
				{
					throw CreateException(ValidationHelper.NotLicensedMessage("Time"), null);
				}
			}
			catch (LicensingException ex)
			{
				throw CreateException(ex.Message, ex);
			}
		}

		/// <summary>
		/// SynchronizeSystemClock queries the time and sets the clock, returning null; GetTime
		/// returns the DateTime boxed as object.
		/// </summary>
		private static object InvokeAsyncMethod(object instance, Enum method, object[] arguments)
		{
			TimeBase timeBase = (TimeBase)instance;
			MethodId methodId = (MethodId)method;
			MethodId methodId2 = methodId;
			if (methodId2 == MethodId.SynchronizeSystemClock)
			{
				SystemClock.SetClock(timeBase.GetTimeInternal());
				return null;
			}
			if (methodId2 != MethodId.GetTime)
			{
				throw new InvalidOperationException("Invalid asynchronous method.");
			}
			DateTime result = timeBase.GetTimeInternal();
			return result;
		}

		/// <summary>
		/// Bridges the Begin/End pattern to a Task: the callback finishes the operation and maps a
		/// null error to a result, OperationCanceledException to cancellation, and anything else to
		/// a faulted task.
		/// </summary>
		private static Task<T> RunAsTask<T, U>(TimeBase client, MethodId methodId, ResultConverter<T, U> converter, object state, params object[] arguments)
		{
			TaskCompletionSource<T> completionSource = new TaskCompletionSource<T>(state);
			bool observeException = ShouldObserveTaskException(client, methodId);
			AsyncCallback callback = delegate(IAsyncResult asyncResult)
			{
				try
				{
					Exception error;
					object value = CompleteAsyncCall(asyncResult, client, null, out error, methodId);
					if (error == null)
					{
						T result;
						if (converter != null)
						{
							result = converter((U)value);
						}
						else
						{
							result = (T)value;
						}
						completionSource.TrySetResult(result);
					}
					else if (error is OperationCanceledException)
					{
						completionSource.TrySetCanceled();
					}
					else
					{
						completionSource.TrySetException(error);
					}
				}
				catch (OperationCanceledException)
				{
					completionSource.TrySetCanceled();
				}
				catch (Exception exception)
				{
					completionSource.TrySetException(exception);
				}
				if (observeException)
				{
					Task task = completionSource.Task;
					AggregateException taskException = task.Exception;
				}
			};
			// If another operation is pending, this throws synchronously to the caller instead of
			// faulting the returned task.
			BeginAsyncCall(true, client, methodId, callback, state, arguments);
			return completionSource.Task;
		}

		private static Task<T> RunAsTask<T>(TimeBase client, MethodId methodId, object state, params object[] arguments)
		{
			return RunAsTask<T, T>(client, methodId, null, state, arguments);
		}

		/// <summary>
		/// state is stored in the returned task; the result is the server time in the local time
		/// zone, as produced by QueryTime.
		/// </summary>
		public Task<DateTime> GetTimeAsync(object state = null)
		{
			return RunAsTask<DateTime>(this, MethodId.GetTime, state);
		}

		internal DateTime EndGetTime(IAsyncResult asyncResult)
		{
			return (DateTime)EndAsyncCall(asyncResult, this, "GetTime", MethodId.GetTime);
		}

		internal IAsyncResult BeginGetTime(AsyncCallback callback, object state)
		{
			return BeginAsyncCall(false, this, MethodId.GetTime, callback, state);
		}

		internal IAsyncResult BeginSynchronizeSystemClock(AsyncCallback callback, object state)
		{
			return BeginAsyncCall(false, this, MethodId.SynchronizeSystemClock, callback, state);
		}

		internal void EndSynchronizeSystemClock(IAsyncResult asyncResult)
		{
			EndAsyncCall(asyncResult, this, "SynchronizeSystemClock", MethodId.SynchronizeSystemClock);
		}
	}
}
