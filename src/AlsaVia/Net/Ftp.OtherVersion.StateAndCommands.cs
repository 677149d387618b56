/*
 * Holds the connection state, the operation lock and the command and reply exchange of an FTP
 * client, driving the control channel object in ___ddB8C. Operations take the object lock through
 * LockObject or _BeginTask and send commands with SendCommandInternal, which moves the FtpState in
 * ___ddP5 to Sending and then Reading. They read replies with ReadResponse or ReadFtpResponse,
 * which move the state back to Ready or Processing. Timeout and abort checks share the start tick
 * in ___ddY8C and the abort flag in ___ddX8C. Disconnection and finalization end in Reset, which
 * restores the per-connection fields under _syncRoot.
 */
using AlsaVia.FileSystem;
namespace AlsaVia.Net
{
	using System;
	using System.Net;
	using System.Net.Sockets;
	using System.Security.Cryptography;
	using System.Text;
	using System.Threading;
	using AlsaVia;
	using AlsaVia.IO;
	using TrialLicense = AlsaVia.TrialLicense.Ftp.LicenseChecker;
	
	public partial class Ftp : ClientConnector, IFileTransferClient, IAsyncOperationOwner, IDisposable
	{
		private Encoding _encoding = StringTransforms.Default;
		
		/// <summary>
		/// Milliseconds allowed for an operation, measured against Environment.TickCount in
		/// CheckTimeout; 60000 is one minute, and zero or less turns the check off.
		/// </summary>
		private int _timeout = 60000;
		/// <summary>
		/// Milliseconds an aborted operation may still run before CheckTimeout gives up on it; zero
		/// or less turns this check off.
		/// </summary>
		private int _abortTimeout = 3000;
		
		private FtpProxy _proxy = new FtpProxy();
		
		/// <summary>
		/// Guards the state, lock and abort fields; every Monitor.Enter in this class uses it.
		/// </summary>
		private object _syncRoot = new object();
		
		private FtpExtensions _extensions = (FtpExtensions)0x5FF;
		
		private bool _enableNoopDuringTransfer = true;
		
		private int _bufferSize = 16384;
		
		private PortRange _portRange = PortRange.Any;
		private IPAddress _portAddress = IPAddress.None;
		
		private byte[] _buffer = new byte[65536];
		
		private bool _enableExtendedFeatures = true;
		
		private TlsDebugLevel _tlsDebugLevel = TlsDebugLevel.Normal;
		
		public Ftp()
		{
			// The license check runs before any state is built, so a failed check leaves no
			// half-made client.
			TrialLicense.ValidateLicense();
			Startup.Initialize();
			Settings = new FtpSettings();
			// The transfer type and mode are set before Reset, and Reset does not change either
			// field.
			___ddY7C = FtpTransferType.Binary;
			___ddZ7C = FtpTransferMode.Stream;
			Reset();
		}
		
		~Ftp()
		{
			Dispose(false);
		}
		
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// The state is switched to Disposed under the lock and only once, so a second Dispose call
		/// fires no second StateChanged event. The event is raised only on the disposing path. That
		/// path then closes the channels. DisconnectCore sees the Disposed state and does not call
		/// Reset, while the finalizer path calls Reset directly.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(_syncRoot, ref lockTaken);
				
				if(___ddP5 != FtpState.Disposed)
				{
					FtpState oldState = ___ddP5;
					___ddP5 = FtpState.Disposed;
					if(disposing)
						OnStateChanged(oldState, FtpState.Disposed);
				}
			}
			finally
			{
				if(lockTaken)
					Monitor.Exit(_syncRoot);
			}
			
			if(disposing)
			{
				DisconnectCore(DisconnectionReason.Disposed);
				return;
			}
			
			Reset();
		}
		
		/// <summary>
		/// Closes the control channel and disconnects the data channel, then clears the transfer
		/// state. Each channel is copied to a local first so a concurrent Reset nulling the field
		/// cannot cause a null dereference here. Only a client that is not disposed moves to
		/// Disconnected and is reset, so Dispose keeps its Disposed state.
		/// </summary>
		private void DisconnectCore(DisconnectionReason reason)
		{
			var controlChannel = ___ddB8C;
			if(controlChannel != null)
				controlChannel.Close();
			
			var dataChannel = ___ddPP;
			if(dataChannel != null)
				dataChannel.Disconnect(reason);
			
			SetTransferState(FtpTransferState.None, -1, null, null);
			
			if(___ddP5 != FtpState.Disposed)
			{
				SetFtpState(FtpState.Disconnected);
				Reset();
			}
		}
		
		/// <summary>
		/// Returns every per-connection field to its starting value under _syncRoot. The
		/// AsyncContext in ___ddT8C is disposed before its reference is dropped.
		/// </summary>
		private void Reset()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(_syncRoot, ref lockTaken);
				
				if(___ddT8C != null)
					___ddT8C.Dispose();
				
				___ddB8C = null;
				___ddU8C = null;
				___ddT8C = null;
				___ddV8C = false;
				___ddX8C = false;
				___ddY8C = 0;
				___ddZ8C = false;
				___ddA9C = false;
				___ddSAA = null;
				___ddB9C = false;
				___ddC9C = null;
				___ddD9C = 0;
				// -1 matches no FtpTransferType, so the first SetTransferType after a reset always
				// records a real value.
				___ddE9C = -1;
				// SetTransferMode skips the MODE command when the requested mode equals this
				// field, so after a reset Stream needs no command.
				___ddF9C = FtpTransferMode.Stream;
				___ddH9C = false;
				___ddG9C = null;
				___ddJ9C = null;
				___ddK9C = null;
				___ddM9C = 0;
				___ddL9C = 0;
				___ddN9C = ServerCapability.Unknown;
				___ddO9C = 0;
				___ddP9C = SupportState.Unknown;
				___ddQ9C = SupportState.Unknown;
				// true lets RequestTransferDataPre send PRET again until a server answers it with
				// a 5xx reply.
				___ddR9C = true;
				___ddS9C = null;
				___ddT9C = null;
				ServerName = null;
				ServerPort = 0;
				UserName = null;
				___ddU9C = false;
				___ddV9C = SecureDataState.Unknown;
				___ddW8A = null;
				___ddW9C = false;
				___ddX9C = null;
				___ddY9C = FtpSecurity.Unsecure;
				___ddZ9C = null;
				___ddAAD = null;
			}
			finally
			{
				if(lockTaken)
					Monitor.Exit(_syncRoot);
			}
		}
		
		/// <summary>
		/// The message is formatted only when arguments are given, so a plain message holding
		/// braces is written as is rather than passed to string.Format. Nothing is built when no
		/// Logger is set or its level is above the requested one.
		/// </summary>
		internal void FireLog(LogLevel level, string methodName, string fmt, params object[] args)
		{
			if(Logger != null && (int)Logger.Level <= (int)level)
			{
				string message;
				if(args == null || args.Length == 0) message = fmt;
				else message = string.Format(fmt, args);
				
				Logger.Write(level, GetType(), InstanceId, methodName, message);
			}
		}
		
		public TlsDebugLevel TlsDebugLevel
		{
			get { return _tlsDebugLevel; }
			// The new level is pushed to any open control and data channel at once, so an existing
			// connection uses it without reconnecting.
			set
			{
				lock(this)
				{
					_tlsDebugLevel = value;
					
					if(___ddB8C != null)
						___ddB8C.SetTlsDebug(value, ___ddA8C);
					
					if(___ddPP != null)
						___ddPP.SetTlsDebug(value, ___ddA8C);
				}
			}
		}
		
		public event FtpTlsDebugEventHandler TlsDebug
		{
			// After each add or remove, the channels get the updated handler chain together with
			// the current level, so they always hold the latest subscriber list.
			add
			{
				lock(this)
				{
					___ddA8C += value;
					
					if(___ddB8C != null)
						___ddB8C.SetTlsDebug(_tlsDebugLevel, ___ddA8C);
					
					if(___ddPP != null)
						___ddPP.SetTlsDebug(_tlsDebugLevel, ___ddA8C);
				}
			}
			remove
			{
				lock(this)
				{
					___ddA8C -= value;
					
					if(___ddB8C != null)
						___ddB8C.SetTlsDebug(_tlsDebugLevel, ___ddA8C);
					
					if(___ddPP != null)
						___ddPP.SetTlsDebug(_tlsDebugLevel, ___ddA8C);
				}
			}
		}
		
		protected virtual void OnTlsDebug(FtpTlsDebugEventArgs e)
		{
			// The delegate is copied to a local so a concurrent remove between the null check and
			// the call cannot leave a null handler.
			FtpTlsDebugEventHandler handler = ___ddA8C;
			if(handler != null)
				handler(this, e);
		}
		
		/// <summary>
		/// Called under _syncRoot to decide whether the caller may take the operation lock. A
		/// pending async call on the calling thread counts as re-entry and is allowed. Any other
		/// busy case returns false so the caller waits, or throws a Pending FtpException when
		/// EnableMultipleBlockingCalls is off on ___ddD8C.
		/// </summary>
		private bool CanAcquireLock()
		{
			if(___ddU8C != null)
			{
				if(___ddU8C.ThreadId == Thread.CurrentThread.ManagedThreadId)
					return true;
				
				if(!___ddD8C.EnableMultipleBlockingCalls)
				{
					FireLog(LogLevel.Error, "Info", "Another operation is pending.");
					throw new FtpException("Another operation is pending.", FtpExceptionStatus.Pending);
				}
				
				return false;
			}
			
			if(!___ddV8C)
				return true;
			
			if(!___ddD8C.EnableMultipleBlockingCalls)
			{
				FireLog(LogLevel.Error, "Info", "Another operation is pending.");
				throw new FtpException("Another operation is pending.", FtpExceptionStatus.Pending);
			}
			
			return false;
		}
		
		/// <summary>
		/// Spins until the operation lock is free, releasing _syncRoot and sleeping one millisecond
		/// between tries so the holder can finish. Disposal is checked on every pass, so a waiter
		/// wakes up with ObjectDisposedException instead of spinning forever.
		/// </summary>
		private void LockObject()
		{
			while(true)
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(_syncRoot, ref lockTaken);
					
					if(___ddP5 == FtpState.Disposed)
						throw new ObjectDisposedException(___ddSMA, "Ftp object was disposed.");
					
					if(CanAcquireLock())
					{
						___ddV8C = true;
						break;
					}
				}
				finally
				{
					if(lockTaken)
						Monitor.Exit(_syncRoot);
				}
				
				Thread.Sleep(1);
			}
		}
		
		private void UnlockObject()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(_syncRoot, ref lockTaken);
				
				// While an async call is in flight, the lock belongs to it and is released in
				// _EndTask, not here.
				if(___ddU8C != null)
					return;
				
				// Unlocking a client that is not locked is an error, except after a disconnect or
				// dispose, when Reset may already have cleared the flag.
				if(!___ddV8C && ___ddP5 != FtpState.Disconnected && ___ddP5 != FtpState.Disposed)
				{
					FireLog(LogLevel.Error, "Info", "Ftp object is not locked.");
					throw new InvalidOperationException("Ftp object is not locked.");
				}
				
				___ddV8C = false;
				// The abort flag is cleared with the lock, so an abort cannot carry over into the
				// next operation.
				___ddX8C = false;
			}
			finally
			{
				if(lockTaken)
					Monitor.Exit(_syncRoot);
			}
		}
		
		private void SetTransferState(FtpTransferState value, long totalBytes, string source, string destination)
		{
			if(___ddVU == value)
				return;
			
			bool lockTaken = false;
			try
			{
				Monitor.Enter(_syncRoot, ref lockTaken);
				___ddVU = value;
			}
			finally
			{
				if(lockTaken)
					Monitor.Exit(_syncRoot);
			}
			
			// The event is raised outside the lock, so a handler that calls back into the client
			// cannot deadlock on _syncRoot.
			OnTransferStateChanged(___ddVU, false, source, destination, totalBytes, 0, 0, 0);
		}
		
		/// <summary>
		/// Enforces the connection state machine. From Disconnected, only Connecting or Disposed is
		/// allowed. From Disposed, every change throws. From any connected state, Connecting
		/// throws, and Sending is allowed only from Ready or Processing, so a command cannot be
		/// sent while the previous reply is unread. All other moves are accepted, and each real
		/// change raises StateChanged.
		/// </summary>
		private void SetFtpState(FtpState newState)
		{
			if(___ddP5 == newState)
				return;
			
			FtpState oldState = ___ddP5;
			
			switch(oldState)
			{
				case FtpState.Disconnected:
					switch(newState)
					{
						case FtpState.Connecting:
						case FtpState.Disposed:
							___ddP5 = newState;
							OnStateChanged(oldState, newState);
							break;
						default:
							throw new InvalidOperationException("Not connected to the server.");
					}
					break;
				case FtpState.Disposed:
					throw new ObjectDisposedException(___ddSMA);
				default:
					switch(newState)
					{
						case FtpState.Connecting:
							throw new InvalidOperationException("Already connected to the server.");
						case FtpState.Sending:
							switch(oldState)
							{
								case FtpState.Ready:
								case FtpState.Processing:
									___ddP5 = newState;
									OnStateChanged(oldState, newState);
									break;
								default:
									throw new InvalidOperationException("Cannot send command to the server because the response " + "for previous one was not received.");
							}
							break;
						default:
							___ddP5 = newState;
							OnStateChanged(oldState, newState);
							break;
					}
					break;
			}
		}
		
		private void ValidateConnection()
		{
			if(!___ddZ8C)
				throw new InvalidOperationException("Not connected to the server.");
		}
		
		internal void CheckAbort()
		{
			if(___ddX8C)
				throw new FtpException("The operation was aborted.", FtpExceptionStatus.OperationAborted);
		}
		
		/// <summary>
		/// Resets the shared start tick only while no abort is pending. Abort calls this just
		/// before setting the flag, so later calls leave the tick fixed at the moment of the abort.
		/// </summary>
		internal int SetContinuousOperationStartTime()
		{
			if(!___ddX8C)
				___ddY8C = Environment.TickCount;
			
			return ___ddY8C;
		}
		
		/// <summary>
		/// Both limits use the same start tick. The normal timeout applies to blocking calls, and
		/// to async calls only when TimeoutAsynchronousMethods is set. The abort timeout runs from
		/// the abort: with 3000 ms, an operation still looping 3001 ms after Abort throws with
		/// WasAbortedBeforeCalling set.
		/// </summary>
		internal void CheckTimeout()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(_syncRoot, ref lockTaken);
				
				int elapsed = Environment.TickCount - ___ddY8C;
				bool timeoutApplies = ___ddU8C == null || ___ddD8C.TimeoutAsynchronousMethods;
				
				if(timeoutApplies && _timeout > 0 && elapsed > _timeout)
				{
					FireLog(LogLevel.Warning, "Info", "Timing out.");
					throw new FtpException("Timeout exceeded.", FtpExceptionStatus.Timeout);
				}
				
				if(___ddX8C && _abortTimeout > 0 && elapsed > _abortTimeout)
				{
					FireLog(LogLevel.Warning, "Info", "Timing out because of an abort method.");
					throw new FtpException("Abort timeout exceeded.", FtpExceptionStatus.OperationAborted) { WasAbortedBeforeCalling = true };
				}
			}
			finally
			{
				if(lockTaken)
					Monitor.Exit(_syncRoot);
			}
		}
		
		/// <summary>
		/// Logs the error and returns without throwing, unless the client was disposed during the
		/// operation. In that case, any error other than ObjectDisposedException is wrapped in an
		/// OperationFailure exception.
		/// </summary>
		private void ReturnOperationException(Exception ex)
		{
			if(Logger != null)
				FireLog(LogLevel.Error, "Info", ex.ToString());
			
			if(___ddP5 == FtpState.Disposed && !(ex is ObjectDisposedException))
				throw new FtpException("Ftp object was disposed while an operation was in progress.", ex, FtpExceptionStatus.OperationFailure);
		}
		
		/// <summary>
		/// Turns the two link flags into one follow mode. Neither flag gives FollowLinks, and
		/// setting both is rejected.
		/// </summary>
		private LinkFollowMode FilterBatchTransferOptions(FtpBatchTransferOptions options)
		{
			bool skipLinks = (options & FtpBatchTransferOptions.SkipLinks) == FtpBatchTransferOptions.SkipLinks;
			bool throwOnLinks = (options & FtpBatchTransferOptions.ThrowExceptionOnLinks) == FtpBatchTransferOptions.ThrowExceptionOnLinks;
			
			if(skipLinks && throwOnLinks)
				throw new ArgumentException("Cannot set both SkipLinks and ThrowExceptionOnLinks.", "transferOptions");
			
			if(skipLinks)
				return LinkFollowMode.SkipLinks;
			
			if(throwOnLinks)
				return LinkFollowMode.ThrowException;
			
			return LinkFollowMode.FollowLinks;
		}
		
		#region *Async() methods
		
		/// <summary>
		/// With no client, the task runs without any lock or context; with one, it goes through the
		/// locking instance overload.
		/// </summary>
		private static IAsyncResult _BeginTask(bool isTransferConnection, Ftp ftp, Task task, AsyncCallback callback, object state, params object[] args)
		{
			if(ftp != null)
				return ftp._BeginTask(isTransferConnection, task, callback, state, args);
			else
			{
				var op = new AsyncResult(isTransferConnection, new AsyncResult.TaskMethod(RunAsyncTask), null, task, null, callback, state, args);
				op.Start();
				return op;
			}
		}

		/// <summary>
		/// Waits for the operation lock the same way LockObject does, then records the new
		/// AsyncResult and a fresh AsyncContext before starting it. If Start throws, all three
		/// fields are rolled back so the client is not left locked by a call that never ran.
		/// </summary>
		private IAsyncResult _BeginTask(bool isTransferConnection, Task task, AsyncCallback callback, object state, params object[] args)
		{
			while(true)
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(_syncRoot, ref lockTaken);
					
					if(___ddP5 == FtpState.Disposed)
						throw new ObjectDisposedException(___ddSMA, "Ftp object was disposed.");
					
					if(CanAcquireLock())
					{
						___ddV8C = true;
						break;
					}
				}
				finally
				{
					if(lockTaken)
						Monitor.Exit(_syncRoot);
				}
				
				Thread.Sleep(1);
			}
			
			lock(_syncRoot)
			{
				try
				{
					___ddU8C = new AsyncResult(isTransferConnection, new AsyncResult.TaskMethod(RunAsyncTask), this, task, null, callback, state, args);
					___ddT8C = new AsyncContext();
					
					___ddV8C = true;
					
					___ddU8C.Start();
					
					return ___ddU8C;
				}
				catch
				{
					___ddU8C = null;
					___ddT8C = null;
					___ddV8C = false;
					throw;
				}
			}
		}
		
		/// <summary>
		/// Clears the async call's fields under the client lock and releases the operation lock,
		/// except after Transfer and TransferUsingScript tasks, which leave ___ddV8C set. An abort
		/// requested during the call is reported as OperationCanceledException wrapping the
		/// FtpException. An abort whose timeout ran out stays an FtpException.
		/// </summary>
		private static object _EndTask(IAsyncResult ar, Ftp ftp, string fileName, out Exception error, params Enum[] allowedExceptions)
		{
			var op = AsyncResult.Check(ar, ftp, fileName, allowedExceptions);
			
			if(ftp != null)
			{
				lock(ftp._syncRoot)
				{
					if(ftp.___ddT8C != null)
						ftp.___ddT8C.Dispose();
					
					ftp.___ddU8C = null;
					ftp.___ddT8C = null;
					
					if((Task)op.TaskId != Task.Transfer && (Task)op.TaskId != Task.TransferUsingScript)
						ftp.___ddV8C = false;
					
					ftp.___ddX8C = false;
				}
			}
			
			error = op.Error;
			FtpException ex = error as FtpException;
			if(ex != null && ex.Status == FtpExceptionStatus.OperationAborted && !ex.WasAbortedBeforeCalling)
			{
				error = new OperationCanceledException(ex.Message, ex);
			}
			
			return op.Result;
		}
		
		/// <summary>
		/// Throws instead of returning the error. A cancellation is turned back into an
		/// OperationAborted FtpException, other FtpExceptions are rethrown as copies, and any other
		/// error is wrapped with status AsyncError.
		/// </summary>
		private static object _EndTask(IAsyncResult ar, Ftp ftp, string fileName, params Enum[] allowedExceptions)
		{
			Exception error;
			object result = _EndTask(ar, ftp, fileName, out error, allowedExceptions);
			
			if(error != null)
			{
				OperationCanceledException ocex = error as OperationCanceledException;
				if(ocex != null && ocex.InnerException != null)
					error = new FtpException(ocex.Message, ocex.InnerException, FtpExceptionStatus.OperationAborted);
				
				FtpException ex = error as FtpException;
				if(ex != null)
					throw new FtpException(ex);
				
				throw new FtpException("Asynchronous call exception.", error, FtpExceptionStatus.AsyncError);
			}
			
			return result;
		}
		
		private static bool _CanDisposeAsyncWithoutWaiting(object o, Task task)
		{
			return false;
		}
		#endregion
		
		/// <summary>
		/// Only sets the abort flag; the running operation notices it through CheckAbort or
		/// CheckTimeout. Calling this with nothing locked, or a second time, only logs.
		/// </summary>
		public void Abort()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(_syncRoot, ref lockTaken);
				
				if(!___ddV8C)
				{
					FireLog(LogLevel.Warning, "Info", "Not aborting operation, nothing to abort.");
					return;
				}
				
				if(___ddX8C)
				{
					FireLog(LogLevel.Warning, "Info", "Already aborting operation.");
					return;
				}
				
				FireLog(LogLevel.Warning, "Info", "Aborting operation.");
				
				// Must come before the flag is set, because SetContinuousOperationStartTime stops
				// updating the tick once the flag is true.
				SetContinuousOperationStartTime();
				
				___ddX8C = true;
			}
			finally
			{
				if(lockTaken)
					Monitor.Exit(_syncRoot);
			}
		}
		
		/// <summary>
		/// Encrypts only the argument after the first space, leaving the verb readable. The bytes
		/// are zero-padded to a whole number of blocks and transformed in place. Base64 padding is
		/// stripped: with 8-byte blocks, a 10-byte argument grows to 16 bytes, giving 24 Base64
		/// characters of which the trailing "==" are dropped.
		/// </summary>
		private string TransformFtpCommand(string command, Encoding encoding, ICryptoTransform transform)
		{
			int dataStartIndex = command.IndexOf(' ');
			if(dataStartIndex < 0)
				return command;
			
			string commandData = command.Substring(dataStartIndex + 1);
			if(commandData.Length == 0)
				return command;
			
			int blockSize = transform.OutputBlockSize;
			
			byte[] array = encoding.GetBytes(commandData);
			if(array.Length % blockSize != 0)
			{
				byte[] newArray = new byte[blockSize * (array.Length / blockSize + 1)];
				array.CopyTo(newArray, 0);
				array = newArray;
			}
			
			transform.TransformBlock(array, 0, array.Length, array, 0);
			
			return command.Substring(0, dataStartIndex + 1) + Convert.ToBase64String(array).TrimEnd('=');
		}
		
		private void WriteCommand(string command)
		{
			string text;
			if(___ddAAD != null)
				text = TransformFtpCommand(command, GetEncoding(), ___ddAAD);
			else
				text = command;
			
			// The CRLF terminator is added after any transform, so it is never encrypted.
			byte[] array = GetEncoding().GetBytes(text + "\r\n");
			___ddB8C.WriteData(array);
		}
		
		private void SendCommandInternal(string command)
		{
			SendCommandInternal(command, null);
		}
		
		/// <summary>
		/// altCommand, when given, is what OnCommandSent reports in place of the text actually
		/// written.
		/// </summary>
		private void SendCommandInternal(string command, string altCommand)
		{
			if(___ddP5 == FtpState.Disposed)
				throw new ObjectDisposedException(___ddSMA);
			
			// When ___ddS9C holds a value, one reply is still outstanding; it is read and dropped,
			// within the timeout, before the new command goes out.
			if(___ddS9C.HasValue)
			{
				SetContinuousOperationStartTime();
				
				while(true)
				{
					FtpResponse response = ___ddB8C.TryReadFtpResponse();
					if(response != null)
						break;
					
					CheckTimeout();
				}
				
				___ddS9C = null;
			}
			
			try
			{
				// Throws if the previous reply has not been read, before anything is written.
				SetFtpState(FtpState.Sending);
				
				SetContinuousOperationStartTime();
				
				WriteCommand(command);
				
				if(altCommand != null)
					OnCommandSent(altCommand);
				else
					OnCommandSent(command);
				
				SetFtpState(FtpState.Reading);
			}
			catch(FtpException ex)
			{
				if(ex.Status == FtpExceptionStatus.ConnectionClosed)
					DisconnectCore(DisconnectionReason.ConnectionClosed);
				throw;
			}
			catch(SocketException ex)
			{
				DisconnectCore(DisconnectionReason.SocketError);
				throw new FtpException(ex, FtpExceptionStatus.SendFailure);
			}
		}
		
		/// <summary>
		/// Absorbs a reply that answers one of the NOOPs sent during a transfer, recognized by code
		/// 211 to 213, by code 200 with one of the known descriptions, or by a 451 "pending" reply.
		/// A match lowers the outstanding NOOP count. Nothing is absorbed when no NOOP is
		/// outstanding.
		/// </summary>
		private bool HandleKeepAliveResponse(FtpResponse response)
		{
			if(___ddL9C > 0 && ___ddD8C.KeepAliveDuringTransfer)
			{
				if((response.Code >= 211 && response.Code <= 213) ||
					(response.Code == 200 && (
						response.Description.StartsWith("OK", StringComparison.Ordinal) ||
						response.Description.StartsWith("NOOP", StringComparison.Ordinal) ||
						response.Description.StartsWith("Command NOOP succeed", StringComparison.Ordinal) ||
						response.Description.StartsWith("No-operation ", StringComparison.Ordinal) ||
						response.Description.StartsWith("No operation ", StringComparison.Ordinal) ||
						response.Description.StartsWith("Ok. Parameter was ", StringComparison.Ordinal) ||
						response.Description.StartsWith("Command okay", StringComparison.Ordinal))) ||
					(response.Code == 451 && response.Description.StartsWith("Another command is currently pending", StringComparison.Ordinal))
					)
				{
					FireLog(LogLevel.Info, "Info", "NOOP response detected.");
					___ddL9C--;
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Polls for one reply without blocking long and returns null when none is ready, so a
		/// transfer loop can call it between data reads. When keep-alive is on and NoopInterval has
		/// passed since the tick in ___ddM9C, it sends a NOOP and counts it in ___ddL9C.
		/// </summary>
		internal FtpResponse ReadFtpResponse(bool immediate)
		{
			switch(___ddP5)
			{
				case FtpState.Disposed:
					throw new ObjectDisposedException(___ddSMA);
				default:
					throw new InvalidOperationException("No response from the server is expected.");
				case FtpState.Ready:
				case FtpState.Reading:
					if(___ddD8C.KeepAliveDuringTransfer)
					{
						int now = Environment.TickCount;
						int elapsed = now - ___ddM9C;
						if(elapsed > ___ddD8C.NoopInterval)
						{
							OnCommandSent("NOOP");
							___ddB8C.SendNoop();
							___ddM9C = now;
							___ddL9C++;
						}
					}
					
					// immediate passes 0 instead of 1 to the poll.
					if(!___ddB8C.TryPollInput(immediate ? 0 : 1))
						return null;
					
					FtpResponse response;
					try
					{
						response = ___ddB8C.TryReadFtpResponse();
					}
					catch(FtpException ex)
					{
						if(ex.Status == FtpExceptionStatus.ConnectionClosed)
							DisconnectCore(DisconnectionReason.ConnectionClosed);
						throw;
					}
					catch(SocketException ex)
					{
						DisconnectCore(DisconnectionReason.SocketError);
						throw new FtpException(ex, FtpExceptionStatus.SocketError);
					}
					
					if(response != null && HandleKeepAliveResponse(response))
						response = null;
					
					// Only a final reply of group 2, 4 or 5 returns the state to Ready; group 1
					// and 3 replies leave it unchanged.
					if(response != null)
					{
						switch(response.Group)
						{
							case 2:
							case 4:
							case 5:
								SetFtpState(FtpState.Ready);
								break;
						}
					}
					
					return response;
			}
		}
		
		/// <summary>
		/// Decrypts the text part of a reply line and keeps its three-digit code and separator.
		/// Lines too short, lines without a separator at index 3, and the passive-mode reply are
		/// left alone. The Base64 is re-padded first: 22 characters become 24.
		/// </summary>
		internal bool DecryptResponseLine(ref string line)
		{
			if(___ddZ9C == null)
				return false;
			
			if(line.Length < 5)
				return false;
			
			if(line[3] != '-' && line[3] != ' ')
				return false;
			
			if(line.IndexOf(" Entering Passive Mode", StringComparison.Ordinal) == 3)
				return false;
			
			string data = line.Substring(4);
			data = data.PadRight((data.Length + 3) / 4 * 4, '=');
			
			byte[] array = Convert.FromBase64String(data);
			___ddZ9C.TransformBlock(array, 0, array.Length, array, 0);
			
			data = GetEncoding().GetString(array, 0, array.Length);
			// The zero bytes used to pad the encrypted block are trimmed off the decoded text.
			line = line.Substring(0, 4) + data.TrimEnd('\0');
			return true;
		}
		
		/// <summary>
		/// Blocks until a reply arrives or CheckTimeout throws. A group 3 reply moves the state to
		/// Processing, and any other final reply moves it to Ready. Group 1 replies leave it in
		/// Reading. expectedGroup 0 accepts any reply. Otherwise a mismatch throws: with
		/// expectedGroup 2, a 550 reply sets Ready and then throws FtpException.
		/// </summary>
		internal FtpResponse ReadResponse(int expectedGroup, bool handleKeepAlive)
		{
			if(___ddP5 != FtpState.Reading)
			{
				if(___ddP5 == FtpState.Disposed)
					throw new ObjectDisposedException(___ddSMA);
				
				throw new InvalidOperationException("No response from the server is expected.");
			}
			
			try
			{
				SetContinuousOperationStartTime();
				
				while(true)
				{
					FtpResponse response = ___ddB8C.TryReadFtpResponse();
					if(response != null)
					{
						if(handleKeepAlive && HandleKeepAliveResponse(response))
						{
							// Each absorbed NOOP reply restarts the timeout, so keep-alive traffic
							// does not count against the wait.
							SetContinuousOperationStartTime();
							continue;
						}
						
						if(response.Group != 1)
						{
							if(response.Group == 3)
								SetFtpState(FtpState.Processing);
							else
								SetFtpState(FtpState.Ready);
						}
						
						if(response.Group == expectedGroup || expectedGroup == 0)
							return response;
						
						throw new FtpException(response);
					}
					
					CheckTimeout();
				}
			}
			catch(FtpException ex)
			{
				if(ex.Status == FtpExceptionStatus.ConnectionClosed)
					DisconnectCore(DisconnectionReason.ConnectionClosed);
				throw;
			}
			catch(SocketException ex)
			{
				DisconnectCore(DisconnectionReason.SocketError);
				throw new FtpException(ex, FtpExceptionStatus.SocketError);
			}
		}
		
		internal FtpResponse ReadResponse(int expectedGroup)
		{
			return ReadResponse(expectedGroup, false);
		}
		
		/// <summary>
		/// Sends TYPE A or TYPE I. The type is recorded only after a 2xx reply, because
		/// ReadResponse(2) throws otherwise.
		/// </summary>
		private void SetTransferType(FtpTransferType transferType)
		{
			char typeChar;
			switch(transferType)
			{
				case FtpTransferType.Ascii:
					typeChar = 'A';
					break;
				case FtpTransferType.Binary:
					typeChar = 'I';
					break;
				default:
					throw ExceptionHelper.CreateArgumentOutOfRange("transferType", transferType, "Argument is out of range of valid values.");
			}
			
			SendCommandInternal("TYPE " + typeChar);
			ReadResponse(2);
			___ddE9C = (int)transferType;
		}
		
		/// <summary>
		/// Falls back to Stream when Zlib is not in both the ___ddD9C and _extensions flags, or
		/// Block is not marked supported in ___ddN9C. No command is sent when the mode is
		/// unchanged. A non-2xx reply keeps the previous mode without throwing.
		/// </summary>
		private void SetTransferMode(FtpTransferMode transferMode)
		{
			switch(transferMode)
			{
				case FtpTransferMode.Zlib:
					if((___ddD9C & _extensions & FtpExtensions.ModeZ) == 0)
						transferMode = FtpTransferMode.Stream;
					break;
				case FtpTransferMode.Block:
					if(___ddN9C != ServerCapability.Supported)
						transferMode = FtpTransferMode.Stream;
					break;
			}
			
			if(___ddF9C == transferMode)
				return;
			
			char typeChar;
			switch(transferMode)
			{
				case FtpTransferMode.Stream:
					typeChar = 'S';
					break;
				case FtpTransferMode.Zlib:
					typeChar = 'Z';
					break;
				case FtpTransferMode.Block:
					typeChar = 'B';
					break;
				default:
					throw ExceptionHelper.CreateArgumentOutOfRange("transferMode", transferMode, "Argument is out of range of valid values.");
			}
			
			SendCommandInternal("MODE " + typeChar);
			FtpResponse response = ReadResponse(0);
			if(response.Group == 2)
				___ddF9C = transferMode;
		}
		
		/// <summary>
		/// Sends PRET while ___ddR9C allows it. A 2xx reply returns, and any other reply throws; a
		/// 5xx reply also stops PRET being sent again on this connection.
		/// </summary>
		private void RequestTransferDataPre(string command)
		{
			if(___ddR9C)
			{
				SendCommandInternal("PRET " + command);
				FtpResponse response = ReadResponse(0);
				if(response.Group == 2)
					return;
				
				if(response.Group == 5)
					___ddR9C = false;
				
				throw new FtpException(response);
			}
		}
		
		/// <summary>
		/// Only IP endpoints can be sent in a PORT command. A configured _portAddress replaces the
		/// address but keeps the local port.
		/// </summary>
		private void RequestTransferDataPort(EndPoint endpoint)
		{
			IPEndPoint ipEndpoint = endpoint as IPEndPoint;
			if(ipEndpoint == null)
				throw new FtpException("Unable to transfer data because the FTP control channel is running over a non-TCP socket.", FtpExceptionStatus.OperationFailure);
			
			if(_portAddress != IPAddress.None)
				ipEndpoint = new IPEndPoint(_portAddress, ipEndpoint.Port);
			
			string command = FtpCommandFormatter.FormatPortCommand(ipEndpoint);
			SendCommandInternal(command);
			ReadResponse(2);
		}
		
		private static bool IsPrivateIPv4Address(IPAddress address)
		{
			if(address.AddressFamily != AddressFamily.InterNetwork)
				return false;
			
			byte[] array = address.GetAddressBytes();
			if(array.Length != 4)
				return false;
			
			if(BitConverter.IsLittleEndian)
				Array.Reverse(array, 0, array.Length);
			
			uint num = BitConverter.ToUInt32(array, 0);
			
			if((num & 0xFF000000U) == 0x0A000000U) // 10.0.0.0/8
				return true;
			
			if((num & 0xFFF00000U) == 0xAC100000U) // 172.16.0.0/12
				return true;
			
			if((num & 0xFFFF0000U) == 0xC0A80000U) // 192.168.0.0/16
				return true;
			
			if((num & 0xFF000000U) == 0x7F000000U) // 127.0.0.0/8
				return true;
			
			return false;
		}
	}
}
