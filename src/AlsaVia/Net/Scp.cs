using AlsaVia.FileSystem;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Globalization;
using AlsaVia.Threading;

namespace AlsaVia.Net
{
	/// <summary>
	/// Provides SCP (Secure CoPy) support. SCP is a secure replacement for RCP (the Berkeley 'r' command rcp). (Secure File
	/// Transfer using SCP allows file copies over a secure SSH session.) Usually only Unix based operating systems support
	/// SCP (for instance, Solaris and Red Hat Linux).<br/>
	/// <br/>
	/// This class allows the user to connect to an SCP server, authenticate to the server and to transfer files to and from
	/// the server in a secure fashion. To use the control, insert the following line at the beginning of the source file:
	/// <br/><br/>
	/// <c>using AlsaVia.Net;</c><br/>
	/// </summary>
	public class Scp: NetConnection, IDisposable
	{
		#region Nested enums

		enum ScpOperation
		{
			Connect2,
			Disconnect2,
			Login2,
			LoginWithGssApi,
			PutFiles2,
			GetFiles2,
			CreateDirectory2,
			PutFileFromStream,
			PutFileFromPath,
			GetFileToPath,
			GetFileToStream,
		}

		#endregion

		#region Constants

		/// <summary>
		/// Default port of the component. The value is 22.
		/// </summary>
		/// <remarks>
		/// This is a constant value equal to 22;
		/// </remarks>
		public const int DefaultPort = 22;

		internal const string ProtocolName = "Scp";

		internal const string DefaultFileMode = "0644";
		internal const string DefaultDirectoryMode = "0755";

		#endregion

		#region Fields

		ScpSettings scpSettings;

		ISocketFactory socketFactory;

		ScpState _scpState;

		bool connecting;
		bool authenticated;
		SshSession sshSession;
		bool shutdown;

		SshMessageEventHandler sshMessageEventHandler;
		SshFingerprintEventHandler sshFingerprintEventHandler;
		SshAuthnRequestEventHandler sshAuthenticationRequestEventHandler;

		ScpTransferProgressEventHandler scpTransferProgressEventHandler;
		ScpMultiFileTransferProgressEventHandler scpBatchTransferProgressEventHandler;

		Encoding miscEncoding = System.Text.Encoding.UTF8;
		int timeout = 60 * 1000;
		readonly object syncRoot = new object();

		#endregion

		#region Construction

		/// <summary>
		/// Constructor, initializes a new instance of the class.
		/// </summary>
		public Scp()
		{
			LibraryInitializer.Initialize();

			try
			{
				if (!LicenseChecker.ActivateLicense())
					throw new ScpException(LibraryInitializer.GetNotActivatedTrialMessage("SFTP"));
			}
			catch (LicensingException e)
			{
				throw new ScpException(e.Message, e);
			}

			EndInternal();

			scpSettings = new ScpSettings();
		}

		#endregion

		#region Events

		/// <summary>
		/// Raised when SSH server sends SSH banner.
		/// </summary>
		public event SshMessageEventHandler BannerReceived
		{
			add
			{
				SshMessageEventHandler handler = this.sshMessageEventHandler;
				SshMessageEventHandler comparand;
				do
				{
					comparand = handler;
					SshMessageEventHandler updated = (SshMessageEventHandler)Delegate.Combine(comparand, value);
					handler = Interlocked.CompareExchange<SshMessageEventHandler>(ref this.sshMessageEventHandler, updated, comparand);
				} while (handler != comparand);
			}
			remove
			{
				SshMessageEventHandler handler = this.sshMessageEventHandler;
				SshMessageEventHandler comparand;
				do
				{
					comparand = handler;
					SshMessageEventHandler updated = (SshMessageEventHandler)Delegate.Remove(comparand, value);
					handler = Interlocked.CompareExchange<SshMessageEventHandler>(ref this.sshMessageEventHandler, updated, comparand);
				} while (handler != comparand);
			}
		}

		/// <summary>
		/// Raised when the host key is being verified. The event handler can verify the host
		/// key and must indicate whether to accept the key or not.
		/// </summary>
		public event SshFingerprintEventHandler FingerprintCheck
		{
			add
			{
				SshFingerprintEventHandler handler = this.sshFingerprintEventHandler;
				SshFingerprintEventHandler comparand;
				do
				{
					comparand = handler;
					SshFingerprintEventHandler updated = (SshFingerprintEventHandler)Delegate.Combine(comparand, value);
					handler = Interlocked.CompareExchange<SshFingerprintEventHandler>(ref this.sshFingerprintEventHandler, updated, comparand);
				} while (handler != comparand);
			}
			remove
			{
				SshFingerprintEventHandler handler = this.sshFingerprintEventHandler;
				SshFingerprintEventHandler comparand;
				do
				{
					comparand = handler;
					SshFingerprintEventHandler updated = (SshFingerprintEventHandler)Delegate.Remove(comparand, value);
					handler = Interlocked.CompareExchange<SshFingerprintEventHandler>(ref this.sshFingerprintEventHandler, updated, comparand);
				} while (handler != comparand);
			}
		}

		/// <summary>
		/// Raised when the server requests the client to authenticate itself. Private key, password
		/// pair or other supported authentication method is typically requested here.
		/// </summary>
		/// <remarks>
		/// Please note that no progress notifications are issued while waiting for the
		/// authentication event to complete. Events AuthenticationRequest and SessionInit/SessionClosed
		/// are kept in-sync (they complete in the same order as they start).
		/// Please note that the implementation of this event must be compatible with the implied .NET synchronization
		/// guarantees and must be either thread-neutral or apartment-neutral to avoid thread synchronization issues.
		/// </remarks>
		public event SshAuthnRequestEventHandler AuthenticationRequest
		{
			add
			{
				SshAuthnRequestEventHandler handler = this.sshAuthenticationRequestEventHandler;
				SshAuthnRequestEventHandler comparand;
				do
				{
					comparand = handler;
					SshAuthnRequestEventHandler updated = (SshAuthnRequestEventHandler)Delegate.Combine(comparand, value);
					handler = Interlocked.CompareExchange<SshAuthnRequestEventHandler>(ref this.sshAuthenticationRequestEventHandler, updated, comparand);
				} while (handler != comparand);
			}
			remove
			{
				SshAuthnRequestEventHandler handler = this.sshAuthenticationRequestEventHandler;
				SshAuthnRequestEventHandler comparand;
				do
				{
					comparand = handler;
					SshAuthnRequestEventHandler updated = (SshAuthnRequestEventHandler)Delegate.Remove(comparand, value);
					handler = Interlocked.CompareExchange<SshAuthnRequestEventHandler>(ref this.sshAuthenticationRequestEventHandler, updated, comparand);
				} while (handler != comparand);
			}
		}

		/// <summary>
		/// Raised when a single file transfer progresses. The progress frequency is controlled by
		/// Settings.TransferProgressSensitivity (that is, by minimum number of bytes transferred between two events). 
		/// </summary>
		public event ScpTransferProgressEventHandler TransferProgress
		{
			add
			{
				ScpTransferProgressEventHandler handler = this.scpTransferProgressEventHandler;
				ScpTransferProgressEventHandler comparand;
				do
				{
					comparand = handler;
					ScpTransferProgressEventHandler updated = (ScpTransferProgressEventHandler)Delegate.Combine(comparand, value);
					handler = Interlocked.CompareExchange<ScpTransferProgressEventHandler>(ref this.scpTransferProgressEventHandler, updated, comparand);
				} while (handler != comparand);
			}
			remove
			{
				ScpTransferProgressEventHandler handler = this.scpTransferProgressEventHandler;
				ScpTransferProgressEventHandler comparand;
				do
				{
					comparand = handler;
					ScpTransferProgressEventHandler updated = (ScpTransferProgressEventHandler)Delegate.Remove(comparand, value);
					handler = Interlocked.CompareExchange<ScpTransferProgressEventHandler>(ref this.scpTransferProgressEventHandler, updated, comparand);
				} while (handler != comparand);
			}
		}

		/// <summary>
		/// Raised when batch of files or directory tree transfer progesses.
		/// </summary>
		public event ScpMultiFileTransferProgressEventHandler BatchTransferProgress
		{
			add
			{
				ScpMultiFileTransferProgressEventHandler handler = this.scpBatchTransferProgressEventHandler;
				ScpMultiFileTransferProgressEventHandler comparand;
				do
				{
					comparand = handler;
					ScpMultiFileTransferProgressEventHandler updated = (ScpMultiFileTransferProgressEventHandler)Delegate.Combine(comparand, value);
					handler = Interlocked.CompareExchange<ScpMultiFileTransferProgressEventHandler>(ref this.scpBatchTransferProgressEventHandler, updated, comparand);
				} while (handler != comparand);
			}
			remove
			{
				ScpMultiFileTransferProgressEventHandler handler = this.scpBatchTransferProgressEventHandler;
				ScpMultiFileTransferProgressEventHandler comparand;
				do
				{
					comparand = handler;
					ScpMultiFileTransferProgressEventHandler updated = (ScpMultiFileTransferProgressEventHandler)Delegate.Remove(comparand, value);
					handler = Interlocked.CompareExchange<ScpMultiFileTransferProgressEventHandler>(ref this.scpBatchTransferProgressEventHandler, updated, comparand);
				} while (handler != comparand);
			}
		}

		void OnEvent<T>(AlsaVia.Threading.EventCallback<T> raiseEvent, T args, ChannelContext asyncResult) where T: EventArgs
		{
			if (asyncResult != null && asyncResult.Owner != null && !scpSettings.RaiseEventsFromCurrentThread)
				asyncResult.Owner.PostEvent(raiseEvent, args);
			else
				raiseEvent(args);
		}

		void OnAsyncEvent<T>(AlsaVia.Threading.EventCallback<T> raiseEvent, T args, ChannelContext asyncResult) where T: EventArgs
		{
			if (asyncResult != null && asyncResult.Owner != null && !scpSettings.RaiseEventsFromCurrentThread)
				asyncResult.Owner.PostEventAndWait(raiseEvent, args);
			else
				raiseEvent(args);
		}

		void RaiseBannerReceivedEvent(SshMessageEventArgs e)
		{
			if (sshMessageEventHandler != null)
				sshMessageEventHandler(this, e);
		}

		void RaiseFingerprintCheckEvent(SshFingerprintEventArgs e)
		{
			if (sshFingerprintEventHandler != null)
				sshFingerprintEventHandler(this, e);
			else
				e.Accept = true;
		}

		void RaiseAuthenticationRequestEvent(SshAuthnRequestEventArgs e)
		{
			if (sshAuthenticationRequestEventHandler != null)
				sshAuthenticationRequestEventHandler(this, e);
		}

		/// <summary>
		/// Raises TransferProgress event.
		/// </summary>
		/// <param name="e"></param>
		protected internal virtual void OnTransferProgress(ScpTransferProgressEventArgs e)
		{
			if (scpTransferProgressEventHandler != null)
				scpTransferProgressEventHandler(this, e);
		}

		internal void RaiseTransferProgress(ScpTransferState state, string sourcePath, string destinationPath, bool cancel, long transferred, int bufferSize, ChannelContext asyncResult)
		{
			if (scpTransferProgressEventHandler != null)
				OnEvent<ScpTransferProgressEventArgs>(OnTransferProgress, new ScpTransferProgressEventArgs(state, sourcePath, destinationPath, cancel, transferred, bufferSize), asyncResult);
		}

		/// <summary>
		/// Raises BatchTransferProgress event.
		/// </summary>
		/// <param name="e"></param>
		protected internal virtual void OnBatchTransferProgress(ScpMultiFileTransferProgressEventArgs e)
		{
			if (scpBatchTransferProgressEventHandler != null)
				scpBatchTransferProgressEventHandler(this, e);
		}

		internal void RaiseBatchTransferProgress(ScpTransferState state, ScpBatchTransferOperation operation, string sourcePath, string destinationPath, long bytes,
			DateTime time, int fileCount, int fileCountTotal, long bytesTotal, ChannelContext asyncResult)
		{
			if (scpBatchTransferProgressEventHandler != null)
				OnEvent<ScpMultiFileTransferProgressEventArgs>(OnBatchTransferProgress, new ScpMultiFileTransferProgressEventArgs(state, operation, sourcePath,
					destinationPath, bytes, time, fileCount, fileCountTotal, bytesTotal), asyncResult);
		}

		#endregion

		#region Properties

		internal bool HasBatchTransferHandler
		{
			get
			{
				return scpBatchTransferProgressEventHandler != null;
			}
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		public override string ToString()
		{
			return String.Format("{0}({1})", ProtocolName, InstanceId);
		}

		/// <summary>
		/// Gets or sets the logger used by this instance and by its SSH session.
		/// </summary>
		public override IVerboseLogger LogWriter
		{
			get
			{
				return base.LogWriter;
			}
			set
			{
				base.LogWriter = value;
				SshSession session = sshSession;
				if (session == null)
					return;

				if (value == null)
				{
					session.LogWriter = null;
					return;
				}

				session.LogWriter = new PrefixedLogger(value, GetType(), InstanceId, null);
			}
		}

		/// <summary>
		/// Gets or sets the proxy used to connect to the server.
		/// </summary>
		public NetProxy Proxy
		{
			get
			{
				lock (syncRoot)
				{
					if (socketFactory == null)
						socketFactory = new NetProxy();
					return socketFactory as NetProxy;
				}
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				lock (syncRoot)
				{
					socketFactory = value;
				}
			}
		}

		/// <summary>
		/// Sets the factory used to create sockets for new connections.
		/// </summary>
		/// <param name="factory">Socket factory.</param>
		public void SetSocketFactory(ISocketFactory factory)
		{
			lock (syncRoot)
			{
				socketFactory = factory;
			}
		}

		/// <summary>
		/// Gets or sets the encoding used for file names and messages.
		/// </summary>
		public Encoding Encoding
		{
			get
			{
				return miscEncoding;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				miscEncoding = value;
				SshSession session = sshSession;
				if (session != null)
					session.Encoding = value;
			}
		}

		/// <summary>
		/// Gets or sets the timeout in milliseconds (-1 means infinite).
		/// </summary>
		public int Timeout
		{
			get
			{
				if (timeout == int.MaxValue)
					return -1;
				return timeout;
			}
			set
			{
				if (value < -1)
					throw ArgumentErrors.ArgumentOutOfRange("value", value, "Timeout is out of range of valid values.");

				if (value < 1)
					value = int.MaxValue;
				else if (value < 1000)
					value = 1000;

				lock (syncRoot)
				{
					timeout = value;
					if (sshSession != null)
						sshSession.Timeout = value;
				}
			}
		}

		/// <summary>
		/// Gets the current state of the object.
		/// </summary>
		public ScpState State
		{
			get
			{
				return _scpState;
			}
		}

		/// <summary>
		/// Gets the fingerprint of the server host key.
		/// </summary>
		public string Fingerprint
		{
			get
			{
				lock (syncRoot)
				{
					CheckConnection();
					return sshSession.Fingerprint.ToString();
				}
			}
		}

		/// <summary>
		/// Gets the underlying SSH session.
		/// </summary>
		public SshSession Session
		{
			get
			{
				lock (syncRoot)
				{
					CheckConnection();
					return sshSession;
				}
			}
		}

		/// <summary>
		/// Gets the local end point of the connection.
		/// </summary>
		public EndPoint LocalEndPoint
		{
			get
			{
				lock (syncRoot)
				{
					CheckConnection();
					return sshSession.Socket.LocalEndPoint;
				}
			}
		}

		/// <summary>
		/// Gets the remote end point of the connection.
		/// </summary>
		public EndPoint RemoteEndPoint
		{
			get
			{
				lock (syncRoot)
				{
					CheckConnection();
					return sshSession.Socket.RemoteEndPoint;
				}
			}
		}

		/// <summary>
		/// Gets or sets the settings of the object.
		/// </summary>
		public ScpSettings Settings
		{
			get
			{
				return scpSettings;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value", "Value cannot be null.");

				scpSettings = value;
			}
		}

		/// <summary>
		/// Gets the version of the component.
		/// </summary>
		public static Version Version
		{
			get
			{
				return LibraryInitializer.GetVersion(typeof(Scp));
			}
		}

		/// <summary>
		/// Gets a value indicating whether the object is connected to the server.
		/// </summary>
		public override bool IsConnected
		{
			get
			{
				return sshSession != null;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the object is authenticated to the server.
		/// </summary>
		public override bool IsAuthenticated
		{
			get
			{
				return authenticated;
			}
		}

		#endregion

		#region Logging

		internal void LogBytes(LogLevel level, string category, string data, byte[] buffer, int offset, int length)
		{
			if (LogWriter != null && LogWriter.Level <= level)
				LogWriter.Write(level, GetType(), InstanceId, category, data, buffer, offset, length);
		}

		internal void LogFormatted(LogLevel level, string category, string format, params object[] args)
		{
			if (LogWriter != null && LogWriter.Level <= level)
			{
				string data;
				if (args != null && args.Length != 0)
					data = String.Format(CultureInfo.InvariantCulture, format, args);
				else
					data = format;
				LogWriter.Write(level, GetType(), InstanceId, category, data);
			}
		}

		#endregion

		#region State

		void SetState(ScpState state)
		{
			if (_scpState == state)
				return;

			_scpState = state;
		}

		internal void ThrowIfDisposed()
		{
			if (_scpState == ScpState.Disposed)
				throw new ObjectDisposedException(ProtocolName);
		}

		void CheckConnection()
		{
			ThrowIfDisposed();

			if (sshSession == null)
				throw new InvalidOperationException("Not connected to the server.");
		}

		void CheckAuthentication()
		{
			ThrowIfDisposed();

			if (!authenticated)
				throw new InvalidOperationException("Not authenticated to the server.");
		}

		#endregion

		#region Resource management

		/// <summary>
		/// Releases resources used by the class instance.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases resources used by the class instance.
		/// </summary>
		/// <param name="disposing">If true, then this method has been called by Dispose method. Otherwise, this
		/// has been called by destructor.</param>
		protected virtual void Dispose(bool disposing)
		{
			ScpState state;
			lock (syncRoot)
			{
				state = _scpState;
				if (state != ScpState.Disposed)
				{
					_scpState = ScpState.Disposed;
				}
			}

			// Dispose SSH resources
			if (disposing && shutdown)
			{
				SshSession session = sshSession;
				if (session != null)
					session.Dispose();
			}

			EndInternal();
		}

		void ShutdownNoUnlock(bool graceful)
		{
			if (shutdown)
			{
				// Close SSH connection
				try
				{
					SshSession session = sshSession;
					if (session != null)
					{
						if (graceful)
							session.Disconnect();

						session.Dispose();
					}
				}
				// Ignore errors
				catch (Exception e)
				{
					LogFormatted(LogLevel.Error, "Info", "Error while shutting down the SSH session: {0}", e);
				}
			}

			if (_scpState != ScpState.Disposed)
				SetState(ScpState.Disconnected);

			EndInternal();
		}

		Exception ConvertException(SshException sshEx)
		{
			LogException(sshEx);

			ShutdownNoUnlock(false);

			return new ScpException(sshEx);
		}

		Exception ConvertException(SocketException socketEx)
		{
			LogException(socketEx);

			ShutdownNoUnlock(false);

			return new ScpException(DnsHelper.GetSocketErrorMessage(socketEx), socketEx, ScpExceptionStatus.SocketError);
		}

		void LogException(Exception ex)
		{
			if (LogWriter != null)
				LogFormatted(LogLevel.Error, "Info", ex.ToString());

			if (_scpState == ScpState.Disposed && !(ex is ObjectDisposedException))
				throw new ScpException("Scp object was disposed while an operation was in progress.", ex, ScpExceptionStatus.OperationFailure);
		}

		void EndInternal()
		{
			lock (syncRoot)
			{
				sshSession = null;
				shutdown = false;
				connecting = false;
				authenticated = false;
			}
		}

		/// @cond PRIVATE
		/// <summary>
		/// Finalizer, frees native resources (destructor).
		/// </summary>
		~Scp()
		{
			Dispose(false);
		}
		/// @endcond

		#endregion

		#region Async state

		static IAsyncResult BeginAsync(bool unlocked, Scp scp, ScpOperation which, AsyncCallback callback, object state, params object[] arguments)
		{
			ChannelContext asyncResult = null;
			if (scp != null)
			{
				foreach (object arg in arguments)
				{
					asyncResult = arg as ChannelContext;
					if (asyncResult != null)
						break;
				}
			}
			if (asyncResult != null)
				asyncResult.Owner = new AsyncEventDispatcher();
			try
			{
				ScpAsyncResult eh = new ScpAsyncResult(unlocked, new ScpAsyncResult.AsyncRunner(DoAsync), scp, which, asyncResult, callback, state, arguments);
				eh.Start();
				return eh;
			}
			catch
			{
				if (asyncResult != null)
					asyncResult.Owner = null;
				throw;
			}
		}

		static object EndAsync(IAsyncResult result, Scp scp, string methodName, out Exception exception, params Enum[] which)
		{
			ScpAsyncResult eh = ScpAsyncResult.End(result, scp, methodName, which);
			if (scp != null)
			{
				ChannelContext asyncResult = eh.Context as ChannelContext;
				if (asyncResult != null)
				{
					asyncResult.Owner.Dispose();
					asyncResult.Owner = null;
				}
			}
			exception = eh.Exception;
			return eh.Result;
		}

		static object EndAsync(IAsyncResult result, Scp scp, string methodName, params Enum[] which)
		{
			Exception e;
			object ret = EndAsync(result, scp, methodName, out e, which);
			if (e != null)
			{
				ScpException scpe = e as ScpException;
				if (scpe != null)
					throw new ScpException(scpe);
				throw new ScpException("Asynchronous call exception.", e, ScpExceptionStatus.AsyncError);
			}
			return ret;
		}

		static bool NeedToWrap(object element, ScpOperation value)
		{
			return false;
		}

		static object DoAsync(object element, Enum which, object[] args)
		{
			Scp scp = (Scp) element;
			ScpOperation value = (ScpOperation) which;

			switch (value)
			{
				case ScpOperation.Connect2:
					scp.ConnectInternal((string) args[0], (int) args[1], (SshParameters) args[2], (ChannelContext) args[3]);
					break;
				case ScpOperation.Disconnect2:
					scp.DisconnectInternal();
					break;
				case ScpOperation.Login2:
					scp.LoginInternal((string) args[0], (string) args[1], (SshPrivateKey) args[2], (ChannelContext) args[3]);
					break;
				case ScpOperation.LoginWithGssApi:
					scp.LoginInternal((SshGssApiCredentials) args[0], (ChannelContext) args[1]);
					break;
				case ScpOperation.PutFiles2:
					scp.UploadInternal((string) args[0], (string) args[1], (ChannelContext) args[2]);
					break;
				case ScpOperation.GetFiles2:
					scp.DownloadInternal((string) args[0], (string) args[1], (ChannelContext) args[2]);
					break;
				case ScpOperation.CreateDirectory2:
					scp.CreateDirectoryInternal((string) args[0], (ChannelContext) args[1]);
					break;
				case ScpOperation.PutFileFromStream:
					return scp.PutFileInternal((Stream) args[0], (string) args[1], (ChannelContext) args[2]);
				case ScpOperation.PutFileFromPath:
					return scp.PutFileInternal((string) args[0], (string) args[1], (ChannelContext) args[2]);
				case ScpOperation.GetFileToPath:
					return scp.GetFileInternal((string) args[0], (string) args[1], (ChannelContext) args[2]);
				case ScpOperation.GetFileToStream:
					return scp.GetFileInternal((string) args[0], (Stream) args[1], (ChannelContext) args[2]);
				default:
					throw new InvalidOperationException("Invalid asynchronous method.");
			}
			return null;
		}

		static Task<T> DoTaskAsync<T, U>(Scp scp, ScpOperation which, ResultSelector<T, U> selector, object state, params object[] arguments)
		{
			TaskCompletionSource<T> tcs = new TaskCompletionSource<T>(state);

			bool observeExceptions = NeedToWrap(scp, which);
			AsyncCallback callback = (asyncResult) =>
				{
					try
					{
						Exception e;
						object ret = EndAsync(asyncResult, scp, null, out e, which);
						if (e == null)
						{
							T value;
							if (selector != null)
								value = selector((U)ret);
							else
								value = (T)ret;
							tcs.TrySetResult(value);
						}
						else
						{
							if (e is OperationCanceledException)
								tcs.TrySetCanceled();
							else
								tcs.TrySetException(e);
						}
					}
					catch (OperationCanceledException)
					{
						tcs.TrySetCanceled();
					}
					catch (Exception e)
					{
						tcs.TrySetException(e);
					}
					if (observeExceptions) {
						Exception e = tcs.Task.Exception;
					}
				};

			BeginAsync(true, scp, which, callback, state, arguments);

			return tcs.Task;
		}

		static Task<T> DoTaskAsync<T>(Scp scp, ScpOperation which, object state, params object[] arguments)
		{
			return DoTaskAsync<T, T>(scp, which, null, state, arguments);
		}

		#endregion

		#region Connect/Disconnect methods

		internal IAsyncResult BeginConnect(string serverName, AsyncCallback callback, object state)
		{
			return BeginConnectCore(serverName, DefaultPort, null, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous connect to the server.
		/// </summary>
		/// <param name="serverName">Name of the server to connect to.</param>
		/// <param name="state"></param>
		/// <returns>Task object that can be used to wait for the attempt to connect to the server to complete.</returns>
		public Task ConnectAsync(string serverName, object state = null)
		{
			return ConnectAsyncCore(serverName, DefaultPort, null, state);
		}

		internal IAsyncResult BeginConnectWithPort(string serverName, int serverPort, AsyncCallback callback, object state)
		{
			return BeginConnectCore(serverName, serverPort, null, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous connect to the server.
		/// </summary>
		/// <param name="serverName">Name of the server to connect to.</param>
		/// <param name="serverPort">Server port number (typically port 22).</param>
		/// <param name="state"></param>
		/// <returns>Task object that can be used to wait for the attempt to connect to the server to complete.</returns>
		public Task ConnectAsync(string serverName, int serverPort, object state = null)
		{
			return ConnectAsyncCore(serverName, serverPort, null, state);
		}

		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[Obsolete("This overload of the Connect method is deprecated. Please use another variant and specify parameters using Settings.SshParameters instead.")]
		internal IAsyncResult BeginConnectWithParameters(string serverName, int serverPort, SshParameters parameters, AsyncCallback callback, object state)
		{
			return BeginConnectCore(serverName, serverPort, parameters, callback, state);
		}

		internal void EndConnect(IAsyncResult asyncResult)
		{
			EndConnectInternal(asyncResult, "Connect");
		}

		internal IAsyncResult BeginConnectCore(string serverName, int serverPort, SshParameters parameters, AsyncCallback callback, object state)
		{
			if (serverName == null)
				throw new ArgumentNullException("serverName", "Hostname cannot be null.");

			serverName = serverName.Trim();
			if (serverName.Length == 0)
				throw new ArgumentException("Hostname cannot be empty.", "serverName");

			if (!ProxySocket.IsValidHost(serverName))
				throw new ArgumentException("Hostname is invalid.", "serverName");

			if (serverPort < 1 || serverPort > 65535)
				throw ArgumentErrors.ArgumentOutOfRange("serverPort", serverPort, "Port is out of range of valid values.");

			return BeginAsync(false, this, ScpOperation.Connect2, callback, state, serverName, serverPort, parameters, new ChannelContext(state));
		}

		internal Task ConnectAsyncCore(string serverName, int serverPort, SshParameters parameters, object state = null)
		{
			if (serverName == null)
				throw new ArgumentNullException("serverName", "Hostname cannot be null.");

			serverName = serverName.Trim();
			if (serverName.Length == 0)
				throw new ArgumentException("Hostname cannot be empty.", "serverName");

			if (!ProxySocket.IsValidHost(serverName))
				throw new ArgumentException("Hostname is invalid.", "serverName");

			if (serverPort < 1 || serverPort > 65535)
				throw ArgumentErrors.ArgumentOutOfRange("serverPort", serverPort, "Port is out of range of valid values.");

			return DoTaskAsync<object>(this, ScpOperation.Connect2, state, serverName, serverPort, parameters, new ChannelContext(state));
		}

		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		void EndConnectInternal(IAsyncResult asyncResult, string methodName)
		{
			EndAsync(asyncResult, this, methodName, ScpOperation.Connect2);
		}

		internal IAsyncResult BeginDisconnect(AsyncCallback callback, object state)
		{
			return BeginAsync(false, this, ScpOperation.Disconnect2, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous disconnect from the server.
		/// </summary>
		/// <param name="state"></param>
		/// <returns>Task object that can be used to wait for the disconnect to complete.</returns>
		public Task DisconnectAsync(object state = null)
		{
			return DoTaskAsync<object>(this, ScpOperation.Disconnect2, state);
		}

		internal void EndDisconnect(IAsyncResult asyncResult)
		{
			EndAsync(asyncResult, this, "Disconnect", ScpOperation.Disconnect2);
		}

		/// <summary>
		/// Connects to an SCP server.
		/// </summary>
		/// <param name="serverName">Name of the server to connect to.</param>
		[AlsaVia.AsyncPattern]
		public void Connect(string serverName)
		{
			ConnectInternal(serverName, DefaultPort, null);
		}

		/// <summary>
		/// Connects to an SCP server.
		/// </summary>
		/// <param name="serverName">Name of the server to connect to.</param>
		/// <param name="serverPort">Server port number (typically port 22).</param>
		[AlsaVia.AsyncPattern]
		public void Connect(string serverName, int serverPort)
		{
			ConnectInternal(serverName, serverPort, null);
		}

		/// @cond PRIVATE
		/// <summary>
		/// Connects to an SCP server.
		/// </summary>
		/// <param name="serverName">Name of the server to connect to.</param>
		/// <param name="serverPort">Server port number (typically port 22).</param>
		/// <param name="parameters"></param>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[Obsolete("This overload of the Connect method is deprecated. Please use another variant and specify parameters using Settings.SshParameters instead.")]
		[AlsaVia.AsyncPattern(OldStyleOnly = true)]
		public void Connect(string serverName, int serverPort, SshParameters parameters)
		{
			ConnectInternal(serverName, serverPort, parameters);
		}
		/// @endcond

		[AlsaVia.AsyncPattern]
		internal void ConnectInternal(string serverName, int serverPort, SshParameters parameters)
		{
			if (serverName == null)
				throw new ArgumentNullException("serverName", "Hostname cannot be null.");

			serverName = serverName.Trim();
			if (serverName.Length == 0)
				throw new ArgumentException("Hostname cannot be empty.", "serverName");

			if (!ProxySocket.IsValidHost(serverName))
				throw new ArgumentException("Hostname is invalid.", "serverName");

			if (serverPort < 1 || serverPort > 65535)
				throw ArgumentErrors.ArgumentOutOfRange("serverPort", serverPort, "Port is out of range of valid values.");

			ConnectInternal(serverName, serverPort, parameters, null);
		}

		void ConnectInternal(string serverName, int serverPort, SshParameters parameters, ChannelContext asyncResult)
		{
			// Prevent concurrent use of the object
			lock (syncRoot)
			{
				if (connecting)
					throw new InvalidOperationException("Already connecting to the server.");

				connecting = true;
			}

			if (sshSession != null)
				throw new InvalidOperationException("Already connected to the server.");

			ISocket createdSocket = null;
			ScpSession createdSession = null;
			try
			{
				// Setup the connection
				SetState(ScpState.Connecting);

				ISocketFactory factory = socketFactory ?? new NetProxy();

				if (parameters == null)
					parameters = scpSettings.SshParameters;

				LogFormatted(LogLevel.Info, "Info", "Connecting to {0}:{1} using {2} {3} (trial version).", serverName, serverPort, ProtocolName, LibraryInitializer.GetVersion(GetType()));
				if (socketFactory != null)
					LogFormatted(LogLevel.Info, "Info", "Using proxy {0}.", socketFactory);

				// Connect and authenticate
				ISocket socket = factory.CreateSocket();
				createdSocket = socket;
				socket.Timeout = timeout;
				socket.Connect(serverName, serverPort);

				ScpSession session = new ScpSession(this, socket);
				createdSession = session;
				if (LogWriter != null)
					session.LogWriter = new PrefixedLogger(LogWriter, GetType(), InstanceId, null);
				session.Timeout = timeout;
				session.Parameters = parameters;
				session.Encoding = miscEncoding;
				session.Options = scpSettings.BuildSshOptions();
				session.NegotiateWithContext(asyncResult);

				sshSession = session;
				shutdown = true;

				ServerName = serverName;
				ServerPort = serverPort;

				LogFormatted(LogLevel.Info, "Info", "Server: {0}", sshSession.ServerIdentification);
				LogFormatted(LogLevel.Info, "Info", "Fingerprint: {0}", sshSession.Fingerprint);
				LogFormatted(LogLevel.Info, "Info", "Cipher info: {0}", sshSession.Cipher);

				SetState(ScpState.Connected);
			}
			catch (ProxySocketException e)
			{
				ShutdownNoUnlock(false);

				ScpExceptionStatus status;
				switch (e.Status)
				{
					case ProxySocketExceptionStatus.ConnectFailure:
						status = ScpExceptionStatus.ConnectFailure;
						break;
					case ProxySocketExceptionStatus.ConnectionClosed:
						status = ScpExceptionStatus.ConnectionClosed;
						break;
					case ProxySocketExceptionStatus.NameResolutionFailure:
						status = ScpExceptionStatus.NameResolutionFailure;
						break;
					case ProxySocketExceptionStatus.ProxyNameResolutionFailure:
						status = ScpExceptionStatus.ProxyNameResolutionFailure;
						break;
					default:
						status = ScpExceptionStatus.SocketError;
						break;
				}
				throw new ScpException(e.Message, e, status);
			}
			catch (SocketException socketEx)
			{
				throw ConvertException(socketEx);
			}
			catch (SshException sshEx)
			{
				throw ConvertException(sshEx);
			}
			catch (Exception ex)
			{
				ShutdownNoUnlock(false);
				LogException(ex);
				throw;
			}
			finally
			{
				lock (syncRoot)
				{
					connecting = false;
				}

				// A failed connect disposes the session it built, which closes its socket, or closes
				// the socket alone when no session was built yet.
				if (sshSession == null && createdSocket != null)
				{
					try
					{
						if (createdSession != null)
							createdSession.Dispose();
						else
							createdSocket.Close();
					}
					catch (Exception e)
					{
						LogFormatted(LogLevel.Error, "Info", "Error while shutting down the SSH session: {0}", e);
					}
				}
			}
		}

		/// <summary>
		/// Disconnects from the server.
		/// </summary>
		[AlsaVia.AsyncPattern]
		public void Disconnect()
		{
			DisconnectInternal();
		}

		void DisconnectInternal()
		{
			// Prevent concurrent use of the object
			lock (syncRoot)
			{
				// Close SSH connection
				ShutdownNoUnlock(true);
			}
		}

		#endregion

		#region Login/logout methods

		internal IAsyncResult BeginLogin(AsyncCallback callback, object state)
		{
			if (sshAuthenticationRequestEventHandler == null)
				throw new InvalidOperationException("AuthenticationRequest event must be registered first.");

			return BeginAsync(false, this, ScpOperation.Login2, callback, state, null, null, null, new ChannelContext(state));
		}

		/// <summary>
		/// Begins an asynchronous login to the server.
		/// </summary>
		public Task LoginAsync(object state = null)
		{
			if (sshAuthenticationRequestEventHandler == null)
				throw new InvalidOperationException("AuthenticationRequest event must be registered first.");

			return DoTaskAsync<object>(this, ScpOperation.Login2, state, null, null, null, new ChannelContext(state));
		}

		internal IAsyncResult BeginLoginWithUserName(string userName, AsyncCallback callback, object state)
		{
			if (sshAuthenticationRequestEventHandler == null)
				throw new InvalidOperationException("AuthenticationRequest event must be registered first.");

			return BeginAsync(false, this, ScpOperation.Login2, callback, state, userName, null, null, new ChannelContext(state));
		}

		/// <summary>
		/// Begins an asynchronous login to the server.
		/// </summary>
		/// <param name="userName"></param>
		/// <param name="state"></param>
		/// <returns>Task object that can be used to wait for the attempt to login to the server to complete.</returns>
		public Task LoginAsync(string userName, object state = null)
		{
			if (sshAuthenticationRequestEventHandler == null)
				throw new InvalidOperationException("AuthenticationRequest event must be registered first.");

			return DoTaskAsync<object>(this, ScpOperation.Login2, state, userName, null, null, new ChannelContext(state));
		}

		internal IAsyncResult BeginLoginWithPassword(string userName, string password, AsyncCallback callback, object state)
		{
			if (userName == null)
				throw new ArgumentNullException("userName");
			if (userName.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "userName");
			if (password == null)
				throw new ArgumentNullException("password");

			return BeginLoginCore(userName, password, null, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous login to the server.
		/// </summary>
		/// <param name="userName"></param>
		/// <param name="password"></param>
		/// <param name="state"></param>
		/// <returns>Task object that can be used to wait for the attempt to login to the server to complete.</returns>
		public Task LoginAsync(string userName, string password, object state = null)
		{
			if (userName == null)
				throw new ArgumentNullException("userName");
			if (userName.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "userName");
			if (password == null)
				throw new ArgumentNullException("password");

			return LoginAsync(userName, password, (SshPrivateKey) null, state);
		}

		internal IAsyncResult BeginLoginWithKey(string userName, SshPrivateKey privateKey, AsyncCallback callback, object state)
		{
			if (userName == null)
				throw new ArgumentNullException("userName");
			if (userName.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "userName");
			if (privateKey == null)
				throw new ArgumentNullException("privateKey");

			return BeginLoginCore(userName, null, privateKey, callback, state);
		}

		/// <summary>
		/// Starts an asynchronous login to the server.
		/// </summary>
		/// <param name="userName"></param>
		/// <param name="privateKey"></param>
		/// <param name="state"></param>
		/// <returns>Task object that can be used to wait for the attempt to login to the server to complete.</returns>
		public Task LoginAsync(string userName, SshPrivateKey privateKey, object state = null)
		{
			if (userName == null)
				throw new ArgumentNullException("userName");
			if (userName.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "userName");
			if (privateKey == null)
				throw new ArgumentNullException("privateKey");

			return LoginAsync(userName, (string) null, privateKey, state);
		}

		internal IAsyncResult BeginLoginCore(string userName, string password, SshPrivateKey privateKey, AsyncCallback callback, object state)
		{
			if (userName == null)
				throw new ArgumentNullException("userName");
			if (userName.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "userName");
			if (password == null && privateKey == null)
				throw new ArgumentException("Either private key or password must be specified.");

			return BeginAsync(false, this, ScpOperation.Login2, callback, state, userName, password, privateKey, new ChannelContext(state));
		}

		/// <summary>
		/// Starts an asynchronous login to the server.
		/// </summary>
		/// <param name="userName"></param>
		/// <param name="password"></param>
		/// <param name="privateKey"></param>
		/// <param name="state"></param>
		/// <returns>Task object that can be used to wait for the attempt to login to the server to complete.</returns>
		public Task LoginAsync(string userName, string password, SshPrivateKey privateKey, object state = null)
		{
			if (userName == null)
				throw new ArgumentNullException("userName");
			if (userName.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "userName");
			if (password == null && privateKey == null)
				throw new ArgumentException("Either private key or password must be specified.");

			return DoTaskAsync<object>(this, ScpOperation.Login2, state, userName, password, privateKey, new ChannelContext(state));
		}

		internal IAsyncResult BeginLoginWithGssApi(SshGssApiCredentials credentials, AsyncCallback callback, object state)
		{
			if (credentials == null)
				throw new ArgumentNullException("credentials");

			return BeginAsync(false, this, ScpOperation.LoginWithGssApi, callback, state, credentials, new ChannelContext(state));
		}

		/// <summary>
		/// Starts an asynchronous login to the server using GSS-API authentication.
		/// </summary>
		/// <param name="credentials"></param>
		/// <param name="state"></param>
		/// <returns>Task object that can be used to wait for the attempt to login to the server to complete.</returns>
		public Task LoginAsync(SshGssApiCredentials credentials, object state = null)
		{
			if (credentials == null)
				throw new ArgumentNullException("credentials");

			return DoTaskAsync<object>(this, ScpOperation.LoginWithGssApi, state, credentials, new ChannelContext(state));
		}

		internal void EndLogin(IAsyncResult asyncResult)
		{
			EndAsync(asyncResult, this, "Login", ScpOperation.Login2, ScpOperation.LoginWithGssApi);
		}

		/// <summary>
		/// Logs into the server using credentials sourced from the AuthenticationRequest event handler.
		/// </summary>
		[AlsaVia.AsyncPattern]
		public void Login()
		{
			if (sshAuthenticationRequestEventHandler == null)
				throw new InvalidOperationException("AuthenticationRequest event must be registered first.");

			LoginInternal(null, null, null, null);
		}

		/// <summary>
		/// Logs into the server specifying username and password/SSH key.
		/// </summary>
		/// <param name="userName">User to log as.</param>
		/// <remarks>Private key or password are sourced from the AuthenticationRequest
		/// event handler.
		/// </remarks>
		[AlsaVia.AsyncPattern]
		public void Login(string userName)
		{
			if (sshAuthenticationRequestEventHandler == null)
				throw new InvalidOperationException("AuthenticationRequest event must be registered first.");

			LoginInternal(userName, null, null, null);
		}

		/// <summary>
		/// Logs into the server specifying username and password.
		/// </summary>
		/// <param name="userName">User to log as.</param>
		/// <param name="password">User password on server.</param>
		[AlsaVia.AsyncPattern]
		public void Login(string userName, string password)
		{
			if (userName == null)
				throw new ArgumentNullException("userName");
			if (userName.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "userName");
			if (password == null)
				throw new ArgumentNullException("password");

			Login(userName, password, (SshPrivateKey) null);
		}

		/// <summary>
		/// Logs into the server specifying username and private key. Only SSH2 protocol supports this type of login.
		/// </summary>
		/// <param name="userName">User to log as.</param>
		/// <param name="privateKey">User's SSH private key on server.</param>
		/// <remarks>SSH2 protocol supports this type of authentication. SCP protocol only supports SSH2.</remarks>
		[AlsaVia.AsyncPattern]
		public void Login(string userName, SshPrivateKey privateKey)
		{
			if (userName == null)
				throw new ArgumentNullException("userName");
			if (userName.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "userName");
			if (privateKey == null)
				throw new ArgumentNullException("privateKey");

			Login(userName, (string) null, privateKey);
		}

		/// <summary>
		/// Logs into the server specifying username, password and private key.
		/// </summary>
		/// <param name="userName">User to log as.</param>
		/// <param name="password">User's password on server.</param>
		/// <param name="privateKey">User's SSH private key on server.</param>
		/// <remarks>Either private key or password must be specified, although both of them can be specified
		/// in the same time (that is one authentication will be performed using system preferred method
		/// and the other using provided credentials). Server public key is used if only syste preferred authentication
		/// succeeds.<br/>
		/// <br/>
		/// Please note that private key authentication is only supported by SSH2 protocol. SCP protocol only supports SSH2.</remarks>
		[AlsaVia.AsyncPattern]
		public void Login(string userName, string password, SshPrivateKey privateKey)
		{
			if (userName == null)
				throw new ArgumentNullException("userName");
			if (userName.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "userName");
			if (password == null && privateKey == null)
				throw new ArgumentException("Either private key or password must be specified.");

			LoginInternal(userName, password, privateKey, null);
		}

		void LoginInternal(string userName, string password, SshPrivateKey privateKey, ChannelContext asyncResult)
		{
			// Prevent concurrent use of the object
			lock (syncRoot)
			{
				// Authenticate to the server
				try
				{
					CheckConnection();

					if (connecting)
						throw new InvalidOperationException("Not connected to the server.");

					if (authenticated)
						throw new InvalidOperationException("Already authenticated to the server.");

					sshSession.Options = scpSettings.BuildSshOptions();
					ScpSession extended = sshSession as ScpSession;
					if (extended == null)
					{
						if (password == null && privateKey == null)
						{
							sshSession.Authenticate(userName);
						}
						else
						{
							sshSession.Authenticate(userName, password, privateKey);
						}
					}
					else
					{
						extended.AuthenticateWithPasswordOrKey(userName, password, privateKey, asyncResult);
					}

					UserName = sshSession.UserName;
					authenticated = true;
				}
				catch (SocketException socketEx)
				{
					throw ConvertException(socketEx);
				}
				catch (SshException sshEx)
				{
					if (!(bool) sshEx.Data["SshRemote"] && sshEx.ProtocolCode == "13")
						throw new ScpException(sshEx.Message, sshEx, ScpExceptionStatus.OperationFailure);
					else
						throw ConvertException(sshEx);
				}
				catch (Exception ex)
				{
					ShutdownNoUnlock(false);
					LogException(ex);
					throw;
				}
			}

			SetState(ScpState.Ready);
		}

		/// <summary>
		/// Logs into the server using GSS-API authentication.
		/// </summary>
		/// <param name="credentials">GSS-API credentials.</param>
		[AlsaVia.AsyncPattern]
		public void Login(SshGssApiCredentials credentials)
		{
			if (credentials == null)
				throw new ArgumentNullException("credentials");

			LoginInternal(credentials, null);
		}

		void LoginInternal(SshGssApiCredentials credentials, ChannelContext asyncResult)
		{
			// Prevent concurrent use of the object
			lock (syncRoot)
			{
				// Authenticate to the server
				try
				{
					CheckConnection();

					if (sshSession == null)
						throw new InvalidOperationException("Not connected to the server.");

					if (authenticated)
						throw new InvalidOperationException("Already authenticated to the server.");

					credentials = credentials.Clone();
					if (credentials.TargetName == null)
					{
						if (ServerName == null)
							throw new InvalidOperationException("Target host name needs to be specified for GSSAPI authentication.");
						credentials.TargetName = ServerName;
					}

					ScpSession extended = sshSession as ScpSession;
					if (extended == null)
					{
						sshSession.Authenticate(credentials);
					}
					else
					{
						extended.AuthenticateWithGssApi(credentials, asyncResult);
					}

					UserName = sshSession.UserName;
					authenticated = true;
				}
				catch (SocketException socketEx)
				{
					throw ConvertException(socketEx);
				}
				catch (SshException sshEx)
				{
					if (!(bool) sshEx.Data["SshRemote"] && sshEx.ProtocolCode == "13")
						throw new ScpException(sshEx.Message, sshEx, ScpExceptionStatus.OperationFailure);
					else
						throw ConvertException(sshEx);
				}
				catch (Exception ex)
				{
					ShutdownNoUnlock(false);
					LogException(ex);
					throw;
				}
			}

			SetState(ScpState.Ready);
		}

		/// <summary>
		/// Binds the SCP session to an existing connection.
		/// </summary>
		/// <param name="session">SSH session.</param>
		/// <remarks>The session must already be authenticated. It is not closed when this object is disposed.</remarks>
		public void Bind(SshSession session)
		{
			if (session == null)
				throw new ArgumentNullException("session");

			if (!session.IsAuthenticated)
				throw new InvalidOperationException("Not authenticated to the server.");

			// Prevent concurrent use of the object
			lock (syncRoot)
			{
				ThrowIfDisposed();

				if (connecting || sshSession != null)
					throw new InvalidOperationException("Already connected to the server.");

				sshSession = session;
				shutdown = false;
				authenticated = true;
			}

			SetState(ScpState.Ready);
		}

		#endregion

		#region File I/O methods

		static void CheckSinglePath(string value, string paramName, char[] invalidCharacters)
		{
			if (value == null)
				throw new ArgumentNullException(paramName, "Path cannot be null.");

			if (value.Length == 0)
				throw new ArgumentException("Path cannot be empty.", paramName);

			if (value.IndexOfAny(invalidCharacters) >= 0)
				throw new ArgumentException("Illegal characters in path.", paramName);
		}

		static void CheckRemotePath(string value)
		{
			CheckSinglePath(value, "remotePath", REMOTE_FILENAME_INVALID_CHARS);
		}

		static void CheckLocalPath(string value)
		{
			CheckSinglePath(value, "localPath", LOCAL_PATH_INVALID_CHARS);

			if (PathContainsDriveLetter(value))
				throw new ArgumentException("Illegal characters in path.", "localPath");
		}

		static readonly char[] remoteCommandSpecialChars = new char[] { '<', '>', '(', ')', '|', '[', ']', '^', '#', '%', '&', '!', '@', ':', '+', '=', '{', '}', '\'', '~', ';', '$', '`' };
		static readonly char[] REMOTE_FILENAME_INVALID_CHARS = new char[] { '\0', '\u0001', '\u0002', '\u0003', '\u0004',
																			'\u0005', '\u0006', '\u0007', '\u0008', '\t',
																			'\n', '\u000B', '\u000C', '\r', '\u000E',
																			'\u000F', '\u0010', '\u0011', '\u0012', '\u0013',
																			'\u0014', '\u0015', '\u0016', '\u0017', '\u0018',
																			'\u0019', '\u001A', '\u001B', '\u001C', '\u001D',
																			'\u001E', '\u001F',
																			'\\' };
		static readonly char[] REMOTE_MKDIR_FILENAME_INVALID_CHARS = new char[] { '\0', '\u0001', '\u0002', '\u0003', '\u0004',
																			'\u0005', '\u0006', '\u0007', '\u0008', '\t',
																			'\n', '\u000B', '\u000C', '\r', '\u000E',
																			'\u000F', '\u0010', '\u0011', '\u0012', '\u0013',
																			'\u0014', '\u0015', '\u0016', '\u0017', '\u0018',
																			'\u0019', '\u001A', '\u001B', '\u001C', '\u001D',
																			'\u001E', '\u001F',
																			'\\', '/' };
		static readonly char[] LOCAL_PATH_INVALID_CHARS = Path.GetInvalidPathChars();
		static readonly char[] LOCAL_FILENAME_INVALID_CHARS = Path.GetInvalidFileNameChars();

		ScpChannel BeginScp(ScpTransferState type, string remotePath, bool isRecursive, bool preserveTimesVerifyPermissions, ChannelContext asyncResult)
		{
			CheckRemotePath(remotePath);

			CheckAuthentication();

			string command = "scp";
			switch (type)
			{
				case ScpTransferState.Uploading:
					command += " -t";
					break;
				case ScpTransferState.Downloading:
					command += " -f";
					break;
				default:
					throw new NotSupportedException();
			}
			if (isRecursive)
				command += " -r";

			if (preserveTimesVerifyPermissions)
				command += " -p";

			// Disallow manipulating remote paths. This is done to avoid SCP command injection altogether.
			// See http://www.openwall.com/lists/oss-security/2015/10/15/2 for details.
			if (remotePath.IndexOfAny(remoteCommandSpecialChars) >= 0)
			{
				remotePath = remotePath.Replace("\"", "\\\"");
				remotePath = remotePath.Replace("$", "\\$");
				remotePath = remotePath.Replace("`", "\\`");
				command = command + " \"" + remotePath + "\"";
			}
			else
			{
				remotePath = remotePath.Replace("\"", "\\\"");
				remotePath = remotePath.Replace(" ", "\\ ");
				command = command + " " + remotePath;
			}

			// Use latest settings
			sshSession.Options = scpSettings.BuildSshOptions();

			// Create execution channel
			SshSecureChannel channel = sshSession.OpenSession();

			LogFormatted(LogLevel.Info, "Info", "Executing '{0}'", command);

			// Invoke application and set up the data communication streams
			channel.RequestExec(command);

			return new ScpChannel(this, channel, asyncResult);
		}

		ScpException ConvertException(string message, Exception innerException)
		{
			return new ScpException(message, innerException, ScpExceptionStatus.OperationFailure);
		}

		static bool PathContainsDriveLetter(string path)
		{
			int index = path.LastIndexOf(':');
			return index != -1 && (index != 1 || path[0] == ':' || path.Length == 2);
		}

		internal long UploadStream(string path, string remotePath, Stream sourceStream, long length, ChannelContext asyncResult)
		{
			CheckRemotePath(remotePath);

			if (sourceStream == null)
				throw new ArgumentNullException("sourceStream", "Stream cannot be null.");

			if (length < 0)
				throw ArgumentErrors.ArgumentOutOfRange("length", length, "Argument is out of range of valid values.");

			string fileDestination = remotePath;
			string fileName;

			int index = remotePath.LastIndexOf('/');
			if (index >= 0)
			{
				fileName = remotePath.Substring(index + 1);
				remotePath = remotePath.Substring(0, index) + "/.";

				// Name part has to be non-empty
				if (fileName.Length == 0)
					throw new ArgumentException("File path was expected, but directory path was specified.", "remotePath");
			}
			else
			{
				fileName = remotePath;
				remotePath = ".";
			}

			try
			{
				bool workAroundCase;
				ScpChannel state;
				lock (syncRoot)
				{
					CheckAuthentication();

					// WinSSHD expects the target file name as part of the path
					workAroundCase = sshSession.ServerIdentification.IndexOf("WinSSHD", StringComparison.Ordinal) >= 0;
					if (workAroundCase)
						remotePath = remotePath + "/" + fileName;

					state = BeginScp(ScpTransferState.Uploading, remotePath, false, false, asyncResult);
				}

				try
				{
					ScpMessage answer = state.ReceiveCommand();
					if (answer.Command != ScpCommand.SetSuccess)
						throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);

					long value = state.Upload(path, fileDestination, fileName, sourceStream, length);

					if (!workAroundCase)
					{
						// Wait for final acceptance
						state.SendCommand(new ScpMessage(ScpCommand.FinishDirectory));
						answer = state.ReceiveCommand();
						if (answer.Command != ScpCommand.SetSuccess)
							throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);
					}

					return value;
				}
				finally
				{
					if (state != null)
						state.ShutdownChannel();
				}
			}
			catch (SocketException socketEx)
			{
				throw ConvertException(socketEx);
			}
			catch (SshException sshEx)
			{
				throw ConvertException(sshEx);
			}
			catch (Exception ex)
			{
				LogException(ex);
				throw;
			}
		}

		internal long DownloadStream(string remotePath, string path, Stream outputStream, ChannelContext asyncResult)
		{
			CheckRemotePath(remotePath);

			if (remotePath.EndsWith("/", StringComparison.Ordinal))
				throw new ArgumentException("File path was expected, but directory path was specified.", "remotePath");

			if (outputStream == null)
				throw new ArgumentNullException("outputStream", "Stream cannot be null.");

			try
			{
				ScpChannel state;
				lock (syncRoot)
				{
					state = BeginScp(ScpTransferState.Downloading, remotePath, false, false, asyncResult);
				}

				try
				{
					// Ack for the first time
					state.SendCommand(new ScpMessage(ScpCommand.SetSuccess), true);

					// Get file header
					ScpMessage answer;
					do
					{
						answer = state.ReceiveCommand();
						state.SendCommand(new ScpMessage(ScpCommand.SetSuccess));
					} while (answer.Command == ScpCommand.SetTime);

					if (answer.Command != ScpCommand.CreateFile)
						throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);

					// Receive file data
					return state.Download(remotePath, path, answer, outputStream);
				}
				finally
				{
					if (state != null)
						state.ShutdownChannel();
				}
			}
			catch (SocketException socketEx)
			{
				throw ConvertException(socketEx);
			}
			catch (SshException sshEx)
			{
				throw ConvertException(sshEx);
			}
			catch (Exception ex)
			{
				LogException(ex);
				throw;
			}
		}

		/// <summary>
		/// Uploads a file or directory tree to the remote server.
		/// </summary>
		/// <param name="localPath">Local file or directory to upload to the remote server.</param>
		/// <param name="remotePath">Remote directory to store uploaded files and directories.</param>
		[AlsaVia.AsyncPattern]
		[System.ComponentModel.Browsable(false)]
		[Obsolete("PutFiles method is obsolete. Please use Upload method instead.")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void PutFiles(string localPath, string remotePath)
		{
			CheckLocalPath(localPath);
			CheckRemotePath(remotePath);

			UploadInternal(localPath, remotePath, null);
		}

		/// <summary>
		/// Uploads a file or directory tree to the remote server.
		/// </summary>
		/// <param name="localPath">Local file or directory to upload to the remote server.</param>
		/// <param name="remotePath">Remote directory to store uploaded files and directories.</param>
		[AlsaVia.AsyncPattern]
		public void Upload(string localPath, string remotePath)
		{
			CheckLocalPath(localPath);
			CheckRemotePath(remotePath);

			UploadInternal(localPath, remotePath, null);
		}

		void UploadInternal(string localPath, string remotePath, ChannelContext asyncResult)
		{
			remotePath = remotePath.TrimEnd('/');
			localPath = localPath.TrimEnd(LibraryInitializer.DirectorySeparatorChar, LibraryInitializer.AltDirectorySeparatorChar);

			try
			{
				ScpChannel state;
				lock (syncRoot)
				{
					state = BeginScp(ScpTransferState.Uploading, remotePath, true, false, asyncResult);
				}

				ScpMessage answer = state.ReceiveCommand();
				if (answer.Command != ScpCommand.SetSuccess)
					throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);

				ScpUploader uploader = new ScpUploader(this, state, asyncResult);
				try
				{
					uploader.StartUpload(localPath, remotePath);
				}
				finally
				{
					if (state != null)
						state.ShutdownChannel();
				}
			}
			catch (SocketException socketEx)
			{
				throw ConvertException(socketEx);
			}
			catch (SshException sshEx)
			{
				throw ConvertException(sshEx);
			}
			catch (Exception ex)
			{
				LogException(ex);
				throw;
			}
		}

		/// <summary>
		/// Downloads a file or directory tree from the remote server.
		/// </summary>
		/// <param name="remotePath">Remote file or directory to download.</param>
		/// <param name="localPath">Local directory path to store the downloaded file(s).</param>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[Obsolete("GetFiles method is obsolete. Please use Download method instead.")]
		[AlsaVia.AsyncPattern]
		public void GetFiles(string remotePath, string localPath)
		{
			CheckRemotePath(remotePath);
			CheckLocalPath(localPath);
			if (localPath.IndexOf('*') >= 0 || localPath.IndexOf('?') >= 0)
				throw new ArgumentException("Illegal characters in path.", "localPath");

			DownloadInternal(remotePath, localPath, null);
		}

		/// <summary>
		/// Downloads a file or directory tree from the remote server.
		/// </summary>
		/// <param name="remotePath">Remote file or directory to download.</param>
		/// <param name="localPath">Local directory path to store the downloaded file(s).</param>
		[AlsaVia.AsyncPattern]
		public void Download(string remotePath, string localPath)
		{
			CheckRemotePath(remotePath);
			CheckLocalPath(localPath);
			if (localPath.IndexOf('*') >= 0 || localPath.IndexOf('?') >= 0)
				throw new ArgumentException("Illegal characters in path.", "localPath");

			DownloadInternal(remotePath, localPath, null);
		}

		void DownloadInternal(string remotePath, string localPath, ChannelContext asyncResult)
		{
			localPath = localPath.TrimEnd(LibraryInitializer.DirectorySeparatorChar, LibraryInitializer.AltDirectorySeparatorChar);
			while (localPath.EndsWith(LibraryInitializer.DirectorySeparatorChar + ".", StringComparison.Ordinal)
				|| localPath.EndsWith(LibraryInitializer.AltDirectorySeparatorChar + ".", StringComparison.Ordinal))
			{
				localPath = localPath.Substring(0, localPath.Length - 2);
			}
			if (localPath.Length == 0)
				localPath = LibraryInitializer.DirectorySeparatorChar.ToString();

			remotePath = remotePath.TrimEnd('/');
			if (remotePath.Length == 0)
				remotePath = "/";

			try
			{
				ScpChannel state;
				lock (syncRoot)
				{
					state = BeginScp(ScpTransferState.Downloading, remotePath, true, false, asyncResult);
				}

				// Ack for the first time
				state.SendCommand(new ScpMessage(ScpCommand.SetSuccess));
				try
				{
					Stack<string> fileTree = new Stack<string>();
					string currentPath = "";
					int fileCount = 0;
					long fileBytes = 0;

					if (!remotePath.Equals("/", StringComparison.Ordinal))
						remotePath = Path.GetDirectoryName(remotePath);

					// Get next file header
					ScpMessage header;
					while ((header = state.ReceiveCommand(true)) != null)
					{
						// Acknowledge the header
						state.SendCommand(new ScpMessage(ScpCommand.SetSuccess));

						string fileName = header.FileName;
						if (fileName != null)
						{
							if (fileName.IndexOfAny(REMOTE_MKDIR_FILENAME_INVALID_CHARS) >= 0)
								throw new ScpException(String.Format("File name '{0}' cannot be used in the remote filesystem.", fileName), ScpExceptionStatus.OperationFailure);

							if (fileName.IndexOfAny(LOCAL_FILENAME_INVALID_CHARS) >= 0)
								throw new ScpException(String.Format("File name '{0}' cannot be used in the local filesystem.", fileName), ScpExceptionStatus.OperationFailure);

							if (fileName.Equals(".", StringComparison.Ordinal) || fileName.Equals("..", StringComparison.Ordinal))
								fileName = "";
						}

						switch (header.Command)
						{
							case ScpCommand.CreateFile:
								{
									// Check file name
									if (String.IsNullOrEmpty(fileName))
										throw new ScpException("Missing file or directory name.", ScpExceptionStatus.ProtocolError);

									string downloadPath = Path.Combine(currentPath, fileName);
									string destinationFileName = Path.Combine(localPath, downloadPath);
									string sourceFileName = Path.Combine(remotePath, downloadPath).Replace(LibraryInitializer.DirectorySeparatorChar, '/').Replace(LibraryInitializer.AltDirectorySeparatorChar, '/');
									RaiseBatchTransferProgress(ScpTransferState.Downloading, ScpBatchTransferOperation.FileProcessingStarted, sourceFileName, destinationFileName, -1, DateTime.MinValue, fileCount, fileCount, fileBytes, asyncResult);

									Stream outputStream = FileHelper.CreateFileForWrite(destinationFileName);
									try
									{
										LogFormatted(LogLevel.Info, "Info", "Downloading {0} bytes of data.", header.FileLength);

										RaiseBatchTransferProgress(ScpTransferState.Downloading, ScpBatchTransferOperation.FileTransferStarting, sourceFileName, destinationFileName, header.FileLength, header.AccessedTime.ToLocalTime(), fileCount, fileCount, fileBytes, asyncResult);
										state.Download(sourceFileName, destinationFileName, header, outputStream);
										++fileCount;
										fileBytes += header.FileLength;
										RaiseBatchTransferProgress(ScpTransferState.Downloading, ScpBatchTransferOperation.FileTransferred, sourceFileName, destinationFileName, header.FileLength, header.AccessedTime.ToLocalTime(), fileCount, fileCount, fileBytes, asyncResult);
									}
									finally
									{
										if (outputStream != null)
											((IDisposable)outputStream).Dispose();
									}
									break;
								}
							case ScpCommand.CreateDirectory:
								{
									// Check file name
									if (fileName == null)
										throw new ScpException("Missing file or directory name.", ScpExceptionStatus.ProtocolError);

									fileTree.Push(currentPath);
									currentPath = Path.Combine(currentPath, fileName);

									string directoryName = Path.Combine(localPath, currentPath);
									string sourceDirectoryName = Path.Combine(remotePath, currentPath).Replace(LibraryInitializer.DirectorySeparatorChar, '/').Replace(LibraryInitializer.AltDirectorySeparatorChar, '/');

									RaiseBatchTransferProgress(ScpTransferState.Downloading, ScpBatchTransferOperation.DirectoryProcessingStarted, sourceDirectoryName, directoryName, -1, DateTime.MinValue, fileCount, fileCount, fileBytes, asyncResult);

									if (FileHelper.DirectoryExists(directoryName))
										break;

									FileHelper.CreateDirectory(directoryName);

									RaiseBatchTransferProgress(ScpTransferState.Downloading, ScpBatchTransferOperation.DirectoryCreated, sourceDirectoryName, directoryName, -1, DateTime.MinValue, fileCount, fileCount, fileBytes, asyncResult);
									break;
								}
							case ScpCommand.FinishDirectory:
								currentPath = fileTree.Pop();
								break;
							case ScpCommand.SetTime:
								break;
							default:
								throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);
						}
					}
				}
				finally
				{
					if (state != null)
						state.ShutdownChannel();
				}
			}
			catch (SocketException socketEx)
			{
				throw ConvertException(socketEx);
			}
			catch (SshException sshEx)
			{
				throw ConvertException(sshEx);
			}
			catch (Exception ex)
			{
				LogException(ex);
				throw;
			}
		}

		/// <summary>
		/// Creates a new directory on the remote SSH server.
		/// </summary>
		/// <param name="remotePath">Path to the new directory, relative to the current remote directory.</param>
		/// <remarks>Intermittent directories in the specified path must already exist on the server.</remarks>
		[AlsaVia.AsyncPattern]
		public void CreateDirectory(string remotePath)
		{
			CheckRemotePath(remotePath);

			CreateDirectoryInternal(remotePath, null);
		}

		void CreateDirectoryInternal(string remotePath, ChannelContext asyncResult)
		{
			if (remotePath == "/")
				return;

			remotePath = remotePath.TrimEnd('/');
			if (remotePath.Length == 0)
				throw new ArgumentException("Illegal characters in path.", "remotePath");

			// Make relative paths explicit
			if (!remotePath.StartsWith("/", StringComparison.Ordinal))
				remotePath = "./" + remotePath;

			// Find separator
			int index = remotePath.LastIndexOf('/');
			string remoteDirectory = remotePath.Substring(0, index);
			string remoteDirName = remotePath.Substring(index + 1);

			if (remoteDirectory.Length == 0)
				remoteDirectory = "/";

			if (remoteDirName.Length == 0)
				throw new ArgumentException("Illegal characters in path.", "remotePath");

			try
			{
				ScpChannel state;
				lock (syncRoot)
				{
					// Run the scp executable
					state = BeginScp(ScpTransferState.Uploading, remoteDirectory, true, false, asyncResult);
				}

				try
				{
					// Procedure must start with a response
					ScpMessage answer = state.ReceiveCommand();
					if (answer.Command != ScpCommand.SetSuccess)
						throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);

					// Send "prepare dir" command
					state.SendCommand(new ScpMessage(ScpCommand.CreateDirectory, DefaultDirectoryMode, 0, remoteDirName));

					// Wait for the response
					answer = state.ReceiveCommand();
					if (answer.Command != ScpCommand.SetSuccess)
						throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);

					// Conclude the procedure
					state.SendCommand(new ScpMessage(ScpCommand.FinishDirectory));

					// Wait for the response
					answer = state.ReceiveCommand();
					if (answer.Command != ScpCommand.SetSuccess)
						throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);
				}
				finally
				{
					if (state != null)
						state.ShutdownChannel();
				}
			}
			catch (SocketException socketEx)
			{
				throw ConvertException(socketEx);
			}
			catch (SshException sshEx)
			{
				throw ConvertException(sshEx);
			}
			catch (Exception ex)
			{
				LogException(ex);
				throw;
			}
		}

		internal long PutFileFromPath(string remotePath, string localPath, long localOffset, ChannelContext asyncResult)
		{
			CheckLocalPath(localPath);
			if (localPath.IndexOf('*') >= 0 || localPath.IndexOf('?') >= 0)
				throw new ArgumentException("Illegal characters in path.", "localPath");

			if (localOffset < 0)
				throw ArgumentErrors.ArgumentOutOfRange("localOffset", localOffset, "Argument is out of range of valid values.");

			localPath = LibraryInitializer.GetPathForLongAccess(localPath);

			// Get source file and seek to the proper position
			FileStream input = FileHelper.OpenFileChecked(localPath, FileMode.Open, FileAccess.Read, FileShare.Read, new FileHelper.FileOpenCallback(ConvertException));
			try
			{
				if (localOffset > 0)
					input.Seek(localOffset, SeekOrigin.Begin);

				// Upload the file
				return UploadStream(localPath, remotePath, input, input.Length - input.Position, asyncResult);
			}
			finally
			{
				input.Close();
			}
		}

		internal long GetFileToPath(FileMode mode, string remotePath, string localPath, long localOffset, ChannelContext asyncResult)
		{
			CheckRemotePath(remotePath);
			if (remotePath.EndsWith("/", StringComparison.Ordinal))
				throw new ArgumentException("File path was expected, but directory path was specified.", "remotePath");

			CheckLocalPath(localPath);
			if (localPath.IndexOf('*') >= 0 || localPath.IndexOf('?') >= 0)
				throw new ArgumentException("Illegal characters in path.", "localPath");

			if (localOffset < 0)
				throw ArgumentErrors.ArgumentOutOfRange("localOffset", localOffset, "Argument is out of range of valid values.");

			localPath = LibraryInitializer.GetPathForLongAccess(localPath);

			// Get output stream and seek to the proper position
			FileStream output;
			if (localOffset > 0)
				output = FileHelper.OpenFileChecked(localPath, mode, FileAccess.Write, FileShare.Read, new FileHelper.FileOpenCallback(ConvertException));
			else
				output = FileHelper.OpenFileChecked(localPath, FileMode.Create, FileAccess.Write, FileShare.Read, new FileHelper.FileOpenCallback(ConvertException));

			try
			{
				if (localOffset > 0)
					output.Seek(localOffset, SeekOrigin.Current);

				// Download the file
				return DownloadStream(remotePath, localPath, output, asyncResult);
			}
			finally
			{
				output.Close();
			}
		}

		#endregion

		#region File/stream transfer

		/// <summary>
		/// Uploads the contents of a stream to the remote server.
		/// </summary>
		/// <param name="sourceStream">Source stream.</param>
		/// <param name="remotePath">Target file path (on remote server).</param>
		/// <returns>Number of bytes transferred.</returns>
		[AlsaVia.AsyncPattern]
		public long PutFile(Stream sourceStream, string remotePath)
		{
			return PutFileInternal(sourceStream, remotePath, null);
		}

		long PutFileInternal(Stream sourceStream, string remotePath, ChannelContext asyncResult)
		{
			long length;
			try
			{
				try
				{
					length = sourceStream.Length - sourceStream.Position;
					if (length < 0)
						length = 0;
				}
				catch (Exception e)
				{
					throw new ScpException("Unable to determine input stream length.", e, ScpExceptionStatus.UnclassifiableError);
				}
			}
			catch (Exception ex)
			{
				LogException(ex);
				throw;
			}

			string path = null;
			FileStream fileStream = sourceStream as FileStream;
			if (fileStream != null)
				path = fileStream.Name;

			return UploadStream(path, remotePath, sourceStream, length, asyncResult);
		}

		/// <summary>
		/// Uploads a file to the remote server.
		/// </summary>
		/// <param name="localPath">Local file to upload.</param>
		/// <param name="remotePath">Target path on remote server to store the file.</param>
		/// <returns>Number of bytes transferred.</returns>
		[AlsaVia.AsyncPattern]
		public long PutFile(string localPath, string remotePath)
		{
			return PutFileInternal(localPath, remotePath, null);
		}

		long PutFileInternal(string localPath, string remotePath, ChannelContext asyncResult)
		{
			return PutFileFromPath(remotePath, localPath, 0, asyncResult);
		}

		/// <summary>
		/// Downloads a file from the remote server.
		/// </summary>
		/// <param name="remotePath">Remote path of the file to download.</param>
		/// <param name="localPath">Local path to store the downloaded file.</param>
		/// <returns>Number of bytes transferred.</returns>
		[AlsaVia.AsyncPattern]
		public long GetFile(string remotePath, string localPath)
		{
			return GetFileInternal(remotePath, localPath, null);
		}

		long GetFileInternal(string remotePath, string localPath, ChannelContext asyncResult)
		{
			return GetFileToPath(FileMode.Create, remotePath, localPath, 0, asyncResult);
		}

		/// <summary>
		/// Downloads a file from the remote server.
		/// </summary>
		/// <param name="remotePath">Remote path of the file to download.</param>
		/// <param name="outputStream">Destination stream to write downloaded file to.</param>
		/// <returns>Number of bytes transferred.</returns>
		[AlsaVia.AsyncPattern]
		public long GetFile(string remotePath, Stream outputStream)
		{
			return GetFileInternal(remotePath, outputStream, null);
		}

		long GetFileInternal(string remotePath, Stream outputStream, ChannelContext asyncResult)
		{
			string path = null;
			FileStream fileStream = outputStream as FileStream;
			if (fileStream != null)
				path = fileStream.Name;

			return DownloadStream(remotePath, path, outputStream, asyncResult);
		}

		#endregion

		#region Transfer methods

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[System.ComponentModel.Browsable(false)]
		[Obsolete("PutFiles method is obsolete. Please use Upload method instead.")]
		internal IAsyncResult BeginPutFiles(string localPath, string remotePath, AsyncCallback callback, object state)
		{
			CheckLocalPath(localPath);
			CheckRemotePath(remotePath);

			return BeginAsync(false, this, ScpOperation.PutFiles2, callback, state, localPath, remotePath, new ChannelContext(state));
		}

		/// <summary>
		/// Starts an asynchronous upload of a file or directory tree to the remote server.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[System.ComponentModel.Browsable(false)]
		[Obsolete("PutFiles method is obsolete. Please use Upload method instead.")]
		public Task PutFilesAsync(string localPath, string remotePath, object state = null)
		{
			CheckLocalPath(localPath);
			CheckRemotePath(remotePath);

			return DoTaskAsync<object>(this, ScpOperation.PutFiles2, state, localPath, remotePath, new ChannelContext(state));
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[System.ComponentModel.Browsable(false)]
		[Obsolete("PutFiles method is obsolete. Please use Upload method instead.")]
		internal void EndPutFiles(IAsyncResult asyncResult)
		{
			EndAsync(asyncResult, this, "PutFiles", ScpOperation.PutFiles2);
		}

		internal IAsyncResult BeginUpload(string localPath, string remotePath, AsyncCallback callback, object state)
		{
			CheckLocalPath(localPath);
			CheckRemotePath(remotePath);

			return BeginAsync(false, this, ScpOperation.PutFiles2, callback, state, localPath, remotePath, new ChannelContext(state));
		}

		/// <summary>
		/// Starts an asynchronous upload of a file or directory tree to the remote server.
		/// </summary>
		/// <param name="localPath">Local file or directory to upload to the remote server.</param>
		/// <param name="remotePath">Remote directory to store uploaded files and directories.</param>
		/// <param name="state"></param>
		/// <returns>Task object that can be used to wait for the upload to complete.</returns>
		public Task UploadAsync(string localPath, string remotePath, object state = null)
		{
			CheckLocalPath(localPath);
			CheckRemotePath(remotePath);

			return DoTaskAsync<object>(this, ScpOperation.PutFiles2, state, localPath, remotePath, new ChannelContext(state));
		}

		internal void EndUpload(IAsyncResult asyncResult)
		{
			EndAsync(asyncResult, this, "Upload", ScpOperation.PutFiles2);
		}

		[Obsolete("GetFiles method is obsolete. Please use Download method instead.")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		internal IAsyncResult BeginGetFiles(string remotePath, string localPath, AsyncCallback callback, object state)
		{
			CheckRemotePath(remotePath);
			CheckLocalPath(localPath);
			if (localPath.IndexOf('*') >= 0 || localPath.IndexOf('?') >= 0)
				throw new ArgumentException("Illegal characters in path.", "localPath");

			return BeginAsync(false, this, ScpOperation.GetFiles2, callback, state, remotePath, localPath, new ChannelContext(state));
		}

		/// <summary>
		/// Starts an asynchronous download of a file or directory tree from the remote server.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[System.ComponentModel.Browsable(false)]
		[Obsolete("GetFiles method is obsolete. Please use Download method instead.")]
		public Task GetFilesAsync(string remotePath, string localPath, object state = null)
		{
			CheckRemotePath(remotePath);
			CheckLocalPath(localPath);
			if (localPath.IndexOf('*') >= 0 || localPath.IndexOf('?') >= 0)
				throw new ArgumentException("Illegal characters in path.", "localPath");

			return DoTaskAsync<object>(this, ScpOperation.GetFiles2, state, remotePath, localPath, new ChannelContext(state));
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[System.ComponentModel.Browsable(false)]
		[Obsolete("GetFiles method is obsolete. Please use Download method instead.")]
		internal void EndGetFiles(IAsyncResult asyncResult)
		{
			EndAsync(asyncResult, this, "GetFiles", ScpOperation.GetFiles2);
		}

		internal IAsyncResult BeginDownload(string remotePath, string localPath, AsyncCallback callback, object state)
		{
			CheckRemotePath(remotePath);
			CheckLocalPath(localPath);
			if (localPath.IndexOf('*') >= 0 || localPath.IndexOf('?') >= 0)
				throw new ArgumentException("Illegal characters in path.", "localPath");

			return BeginAsync(false, this, ScpOperation.GetFiles2, callback, state, remotePath, localPath, new ChannelContext(state));
		}

		/// <summary>
		/// Starts an asynchronous download of a file or directory tree from the remote server.
		/// </summary>
		/// <param name="remotePath">Remote file or directory to download.</param>
		/// <param name="localPath">Local directory path to store the downloaded file(s).</param>
		/// <param name="state"></param>
		/// <returns>Task object that can be used to wait for the download to complete.</returns>
		public Task DownloadAsync(string remotePath, string localPath, object state = null)
		{
			CheckRemotePath(remotePath);
			CheckLocalPath(localPath);
			if (localPath.IndexOf('*') >= 0 || localPath.IndexOf('?') >= 0)
				throw new ArgumentException("Illegal characters in path.", "localPath");

			return DoTaskAsync<object>(this, ScpOperation.GetFiles2, state, remotePath, localPath, new ChannelContext(state));
		}

		internal void EndDownload(IAsyncResult asyncResult)
		{
			EndAsync(asyncResult, this, "Download", ScpOperation.GetFiles2);
		}

		internal IAsyncResult BeginCreateDirectory(string remotePath, AsyncCallback callback, object state)
		{
			CheckRemotePath(remotePath);

			return BeginAsync(false, this, ScpOperation.CreateDirectory2, callback, state, remotePath, new ChannelContext(state));
		}

		/// <summary>
		/// Starts an asynchronous creation of directory on the remote server.
		/// </summary>
		/// <param name="remotePath">Remote path to create.</param>
		/// <param name="state"></param>
		/// <returns>Task object that can be used to wait for the directory creation to complete.</returns>
		public Task CreateDirectoryAsync(string remotePath, object state = null)
		{
			CheckRemotePath(remotePath);

			return DoTaskAsync<object>(this, ScpOperation.CreateDirectory2, state, remotePath, new ChannelContext(state));
		}

		internal void EndCreateDirectory(IAsyncResult asyncResult)
		{
			EndAsync(asyncResult, this, "CreateDirectory", ScpOperation.CreateDirectory2);
		}

		internal IAsyncResult BeginPutFileFromStream(Stream sourceStream, string remotePath, AsyncCallback callback, object state)
		{
			return BeginAsync(false, this, ScpOperation.PutFileFromStream, callback, state, sourceStream, remotePath, new ChannelContext(state));
		}

		/// <summary>
		/// Starts an asynchronous transfer of file contents.
		/// </summary>
		/// <param name="sourceStream">Source stream.</param>
		/// <param name="remotePath">Target file path (on remote server).</param>
		/// <param name="state"></param>
		/// <returns>Task object that can be used to wait for the upload to complete.</returns>
		public Task<long> PutFileAsync(Stream sourceStream, string remotePath, object state = null)
		{
			return DoTaskAsync<long>(this, ScpOperation.PutFileFromStream, state, sourceStream, remotePath, new ChannelContext(state));
		}

		internal IAsyncResult BeginPutFileFromPath(string localPath, string remotePath, AsyncCallback callback, object state)
		{
			return BeginAsync(false, this, ScpOperation.PutFileFromPath, callback, state, localPath, remotePath, new ChannelContext(state));
		}

		/// <summary>
		/// Starts an asynchronous upload of a file to the remote server.
		/// </summary>
		/// <param name="localPath">Local file to upload.</param>
		/// <param name="remotePath">Target path on remote server to store the file.</param>
		/// <param name="state"></param>
		/// <returns>Task object that can be used to wait for the upload to complete.</returns>
		public Task<long> PutFileAsync(string localPath, string remotePath, object state = null)
		{
			return DoTaskAsync<long>(this, ScpOperation.PutFileFromPath, state, localPath, remotePath, new ChannelContext(state));
		}

		internal long EndPutFile(IAsyncResult asyncResult)
		{
			return (long) EndAsync(asyncResult, this, "PutFile", ScpOperation.PutFileFromStream, ScpOperation.PutFileFromPath);
		}

		internal IAsyncResult BeginGetFileToPath(string remotePath, string localPath, AsyncCallback callback, object state)
		{
			return BeginAsync(false, this, ScpOperation.GetFileToPath, callback, state, remotePath, localPath, new ChannelContext(state));
		}

		/// <summary>
		/// Starts an asynchronous download of a file from the remote server.
		/// </summary>
		/// <param name="remotePath">Remote path of the file to download.</param>
		/// <param name="localPath">Local path to store the downloaded file.</param>
		/// <param name="state"></param>
		/// <returns>Task object that can be used to wait for the download to complete.</returns>
		public Task<long> GetFileAsync(string remotePath, string localPath, object state = null)
		{
			return DoTaskAsync<long>(this, ScpOperation.GetFileToPath, state, remotePath, localPath, new ChannelContext(state));
		}

		internal IAsyncResult BeginGetFileToStream(string remotePath, Stream outputStream, AsyncCallback callback, object state)
		{
			return BeginAsync(false, this, ScpOperation.GetFileToStream, callback, state, remotePath, outputStream, new ChannelContext(state));
		}

		/// <summary>
		/// Starts an asynchronous download of a file from the remote server.
		/// </summary>
		/// <param name="remotePath">Remote path of the file to download.</param>
		/// <param name="outputStream">Destination stream to write downloaded file to.</param>
		/// <param name="state"></param>
		/// <returns>Task object that can be used to wait for the download to complete.</returns>
		public Task<long> GetFileAsync(string remotePath, Stream outputStream, object state = null)
		{
			return DoTaskAsync<long>(this, ScpOperation.GetFileToStream, state, remotePath, outputStream, new ChannelContext(state));
		}

		internal long EndGetFile(IAsyncResult asyncResult)
		{
			return (long) EndAsync(asyncResult, this, "GetFile", ScpOperation.GetFileToPath, ScpOperation.GetFileToStream);
		}

		#endregion
 
		/// @cond PRIVATE
		class ScpSession : SshSession
		{
			Scp scp;
			ChannelContext asyncResult;
			ChannelContext negotiationContext;

			// Constructor
			public ScpSession(Scp scp, ISocket socket)
				: base(socket)
			{
				this.scp = scp;
			}

			public void AuthenticateWithPasswordOrKey(string userName, string password, SshPrivateKey privateKey, ChannelContext asyncResult)
			{
				this.asyncResult = asyncResult;
				try
				{
					if (password == null && privateKey == null)
					{
						base.Authenticate(userName);
					}
					else
					{
						base.Authenticate(userName, password, privateKey);
					}
				}
				finally
				{
					this.asyncResult = null;
				}
			}

			public void AuthenticateWithGssApi(SshGssApiCredentials credentials, ChannelContext asyncResult)
			{
				this.asyncResult = asyncResult;
				try
				{
					base.Authenticate(credentials);
				}
				finally
				{
					this.asyncResult = null;
				}
			}

			public void NegotiateWithContext(ChannelContext asyncResult)
			{
				this.negotiationContext = asyncResult;
				try
				{
					base.Negotiate();
				}
				finally
				{
					this.negotiationContext = null;
				}
			}

			protected override void OnBannerReceived(SshMessageEventArgs e)
			{
				if (scp.sshMessageEventHandler != null)
					scp.OnEvent<SshMessageEventArgs>(scp.RaiseBannerReceivedEvent, e, asyncResult);
				base.OnBannerReceived(e);
			}

			protected override void OnFingerprintCheck(SshFingerprintEventArgs e)
			{
				bool handled = false;
				if (scp.sshFingerprintEventHandler != null)
				{
					scp.OnAsyncEvent<SshFingerprintEventArgs>(scp.RaiseFingerprintCheckEvent, e, negotiationContext);
					handled = true;
				}
				if (HasFingerprintEventHandler)
				{
					base.OnFingerprintCheck(e);
					handled = true;
				}
				if (!handled)
					e.Accept = true;
			}

			protected override void OnAuthenticationRequest(SshAuthnRequestEventArgs e)
			{
				bool handled = false;
				if (scp.sshAuthenticationRequestEventHandler != null)
				{
					scp.OnAsyncEvent<SshAuthnRequestEventArgs>(scp.RaiseAuthenticationRequestEvent, e, asyncResult);
					handled = true;
				}
				if (HasAuthenticationRequestEventHandler)
				{
					base.OnAuthenticationRequest(e);
					handled = true;
				}
				if (!handled)
					e.Ignore();
			}
		}
		/// @endcond

		private delegate T ResultSelector<out T, U>(U source);
	} // class Scp
} // ns
