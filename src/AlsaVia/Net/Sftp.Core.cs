using System;
using System.Globalization;
using System.Net.Sockets;
using AlsaVia.FileSystem;

namespace AlsaVia.Net
{
	/// <summary>
	/// Sftp's logging and its command/response log, written from their callers (SftpChannel, the
	/// Sftp partials); these members stand nowhere in the parts.
	/// </summary>
	public partial class Sftp
	{
		internal void WriteLog(LogLevel level, string area, string format, params object[] args)
		{
			IVerboseLogger logger = LogWriter;
			if (logger == null || level < logger.Level)
				return;
			string message = args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
			logger.Write(level, GetType(), base.InstanceId, area, message);
		}

		/// <summary>Logs a request sent on the SFTP channel and raises CommandSent with its text.</summary>
		internal void LogRequest(object request, ChannelContext context)
		{
			string text = request.ToString();
			WriteLog(LogLevel.Debug, "Command", text);
			if (this.commandSentHandler != null)
				RaiseEvent<SftpCommandSentEventArgs>(OnCommandSent, new SftpCommandSentEventArgs(text), context);
		}

		/// <summary>Logs the reply to a request and raises ResponseRead with its text.</summary>
		internal void LogReply(Type requestType, object reply, ChannelContext context)
		{
			string text = reply == null ? "" : reply.ToString();
			WriteLog(LogLevel.Debug, "Response", text);
			if (this.responseReadHandler != null)
				RaiseEvent<SftpResponseReadEventArgs>(OnResponseRead, new SftpResponseReadEventArgs(text), context);
		}

		#region Asynchronous operations

		/// <summary>
		/// Queues the operation to the thread pool; InvokeAsyncOperation runs it with args. The
		/// first argument tells a Task-based start from a Begin call; both run the same way.
		/// </summary>
		private static IAsyncResult BeginAsyncOperation(bool fromTask, Sftp sftp, SftpOperation operation, AsyncCallback callback, object state, params object[] args)
		{
			Func<object, Enum, object[], object> run = InvokeAsyncOperation;
			MethodAsyncResult result = new MethodAsyncResult(operation.ToString(), run, callback, state, sftp, operation, args);
			result.Start();
			return result;
		}

		/// <summary>Waits for the operation and rethrows its failure.</summary>
		private static object EndAsyncOperation(IAsyncResult asyncResult, Sftp sftp, string methodName, params Enum[] operations)
		{
			Exception error;
			object result = CompleteAsyncOperation(asyncResult, sftp, methodName, out error, operations);
			if (error != null)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
			return result;
		}

		/// <summary>
		/// Waits for the operation begun on this Sftp as one of operations; its failure is handed
		/// back in error.
		/// </summary>
		private static object CompleteAsyncOperation(IAsyncResult asyncResult, Sftp sftp, string methodName, out Exception error, params Enum[] operations)
		{
			if (asyncResult == null)
				throw new ArgumentNullException("asyncResult");
			MethodAsyncResult result = asyncResult as MethodAsyncResult;
			bool known = false;
			if (result != null)
			{
				foreach (Enum operation in operations)
				{
					if (operation.ToString() == result.MethodName)
						known = true;
				}
			}
			if (!known)
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", methodName), "asyncResult");
			object value = result.WaitForResult();
			error = value as Exception;
			return error == null ? value : null;
		}

		/// <summary>Operations are always queued to the thread pool, never completed on the caller's thread.</summary>
		private static bool IsCompletedSynchronously(Sftp sftp, SftpOperation operation)
		{
			return false;
		}

		#endregion

		#region Paths

		/// <summary>The separators of remote paths: a Windows server takes the backslash too.</summary>
		internal char[] GetPathSeparators()
		{
			return this.serverType == SftpServerType.Windows ? new char[] { '/', '\\' } : new char[] { '/' };
		}

		/// <summary>
		/// A path relative to the current directory joined to it; with absolute false a relative
		/// path is returned as given. Backslashes count as separators on a Windows server.
		/// </summary>
		internal string CreatePathString(string path, bool absolute)
		{
			if (path == null)
				path = "";
			if (this.serverType == SftpServerType.Windows)
				path = path.Replace('\\', '/');
			if (!absolute || path.StartsWith("/", StringComparison.Ordinal))
				return path;
			string directory = this.currentDirectory ?? "/";
			if (path.Length == 0 || path == ".")
				return directory;
			return directory.EndsWith("/", StringComparison.Ordinal) ? directory + path : directory + "/" + path;
		}

		#endregion

		#region State and connection

		/// <summary>Sets the state and raises StateChanged when it changes.</summary>
		private void SetState(SftpState newState, ChannelContext context)
		{
			SftpState oldState;
			lock (this.syncLock)
			{
				oldState = this.state;
				if (oldState == newState || oldState == SftpState.Disposed)
					return;
				this.state = newState;
			}
			RaiseStateChanged(oldState, newState, context);
		}

		private void CheckIfDisposed()
		{
			if (this.state == SftpState.Disposed)
				throw new ObjectDisposedException(ProtocolName);
		}

		/// <summary>Throws unless an SSH session or a bound socket is there.</summary>
		private void EnsureConnected()
		{
			if (!this.isConnected || (this.session == null && this.socket == null))
				throw new InvalidOperationException("Not connected to the server.");
		}

		/// <summary>Throws unless the SFTP channel is open (connected and logged in).</summary>
		private void EnsureReady()
		{
			CheckIfDisposed();
			EnsureConnected();
			if (this.protocol == null)
				throw new InvalidOperationException("Not authenticated to the server.");
		}

		/// <summary>
		/// Closes the SFTP channel, the SSH session (when this Sftp opened it) and the bound socket,
		/// and forgets them; the state becomes Disconnected.
		/// </summary>
		private void CloseConnection(ChannelContext context, bool graceful)
		{
			SshSecureChannel oldChannel;
			SshSession oldSession;
			ISocket oldSocket;
			lock (this.syncLock)
			{
				oldChannel = this.channel;
				oldSession = this.session;
				oldSocket = this.socket;
				this.channel = null;
				this.sftpChannel = null;
				this.protocol = null;
				this.session = null;
				this.socket = null;
				this.isConnected = false;
				this.isLoggedIn = false;
				this.isBusy = false;
			}
			try
			{
				if (oldChannel != null)
					oldChannel.Close();
			}
			catch (Exception e)
			{
				WriteLog(LogLevel.Debug, "Info", "Error while closing the channel: {0}", e.Message);
			}
			try
			{
				// A session handed to Bind belongs to the caller and stays open.
				if (oldSession is AuthenticatingSshSession)
				{
					if (graceful)
						oldSession.Disconnect();
					else
						oldSession.Close();
				}
				if (oldSocket != null)
					oldSocket.Close();
			}
			catch (Exception e)
			{
				WriteLog(LogLevel.Debug, "Info", "Error while closing the connection: {0}", e.Message);
			}
			SetState(SftpState.Disconnected, context);
		}

		/// <summary>A socket failure ends the connection.</summary>
		private SftpException HandleSocketException(SocketException e, ChannelContext context)
		{
			WriteLog(LogLevel.Error, "Info", "Socket error: {0}", e.Message);
			CloseConnection(context, false);
			return new SftpException(e, e.SocketErrorCode == SocketError.ConnectionReset ? SftpExceptionStatus.ConnectionClosed : SftpExceptionStatus.SocketError);
		}

		/// <summary>An SSH failure ends the connection.</summary>
		private SftpException HandleSshException(SshException e, ChannelContext context)
		{
			WriteLog(LogLevel.Error, "Info", "SSH error: {0}", e.Message);
			CloseConnection(context, false);
			return new SftpException(e);
		}

		/// <summary>
		/// Other failures are logged; one that leaves the SFTP stream out of step or closed
		/// (ConnectionClosed, ServerProtocolViolation) ends the connection.
		/// </summary>
		private void HandleException(Exception e)
		{
			WriteLog(LogLevel.Error, "Info", "Error: {0}", e.Message);
			SftpException sftpException = e as SftpException;
			if (sftpException != null && (sftpException.Status == SftpExceptionStatus.ConnectionClosed || sftpException.Status == SftpExceptionStatus.ServerProtocolViolation))
				CloseConnection(null, false);
		}

		#endregion

		#region Events of the operations

		private void RaiseTransferProgressChanged(FileTransferProgressState progressState, TransferContext transfer, ChannelContext context)
		{
			RaiseFileTransferProgress(progressState, transfer, 0L, 0, context);
		}

		private void RaiseFileTransferProgress(FileTransferProgressState progressState, TransferContext transfer, long bytes, int count, ChannelContext context)
		{
			if (this.transferProgressChangedHandler != null || this.ftpTransferProgressChangedHandler != null)
				RaiseEvent<SftpTransferProgressChangedEventArgs>(RaiseTransferProgressChanged, new SftpTransferProgressChangedEventArgs(progressState, transfer, bytes, count), context);
		}

		private void RaiseTraversing(DirectoryScanningState scanningState, TransferContext transfer, ChannelContext context)
		{
			if (this.traversingHandler != null || this.ftpTraversingHandler != null)
				RaiseEvent<SftpTraversingEventArgs>(RaiseTraversing, new SftpTraversingEventArgs(scanningState, transfer), context);
		}

		private void RaiseDeleteProgressChanged(DeleteProgressState deleteState, TransferContext transfer, ChannelContext context)
		{
			if (this.deleteProgressChangedHandler != null || this.ftpDeleteProgressChangedHandler != null)
				RaiseEvent<SftpDeleteProgressChangedEventArgs>(RaiseDeleteProgressChanged, new SftpDeleteProgressChangedEventArgs(deleteState, transfer), context);
		}

		private void RaiseListItemReceived(SftpListItemReceivedEventArgs e, ChannelContext context)
		{
			RaiseEvent<SftpListItemReceivedEventArgs>(RaiseListItemReceived, e, context);
		}

		private TransferContext CreateTransferInfo(FileTransferType action, string remotePath, string localPath)
		{
			return TransferContext.CreateTransfer(action, remotePath, localPath, GetPathSeparators());
		}

		private TransferContext CreateTransferInfo(FileTransferType action, string remotePath, System.IO.Stream stream)
		{
			return TransferContext.CreateFromStream(action, remotePath, stream, GetPathSeparators());
		}

		private TransferContext CreateRemoteEntry(string remotePath)
		{
			return TransferContext.CreateRemoteEntry(remotePath, GetPathSeparators());
		}

		#endregion

		#region Listing helpers

		/// <summary>
		/// Splits a listing path into its directory and a wildcard pattern of the last segment
		/// (null when there is none); names match without case on a Windows server.
		/// </summary>
		private string SplitListPath(string path, out System.Text.RegularExpressions.Regex filter)
		{
			filter = null;
			if (path == null)
				return null;
			return SftpItemCollection.SplitWildcardPath(path, out filter, this.serverType == SftpServerType.Windows);
		}

		private TransferContext CreateListInfo(string path)
		{
			return new TransferContext(FileTransferType.List, true, true);
		}

		/// <summary>The server's canonical form of path.</summary>
		private string ResolveRealPath(string path, ChannelContext context)
		{
			return this.protocol.ReadLink(path, true, context);
		}

		private static LinkFollowMode ToLinkFollowMode(SftpBatchTransferOptions options)
		{
			if ((options & SftpBatchTransferOptions.SkipLinks) != 0)
				return LinkFollowMode.SkipLinks;
			if ((options & SftpBatchTransferOptions.ThrowExceptionOnLinks) != 0)
				return LinkFollowMode.ThrowException;
			return LinkFollowMode.FollowLinks;
		}

		#endregion

		#region Connect, disconnect, dispose

		private void InitializeDefaults()
		{
			this.state = SftpState.Disconnected;
			this.serverType = SftpServerType.Unknown;
			this.transferType = SftpTransferType.Binary;
			this.currentDirectory = "/";
		}

		public void Connect(string serverName)
		{
			Connect(serverName, DefaultPort, null);
		}

		public void Connect(string serverName, int serverPort)
		{
			Connect(serverName, serverPort, null);
		}

		[AsyncPattern]
		public void Connect(string serverName, int serverPort, SshParameters parameters)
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
			CheckIfDisposed();
			ConnectCore(serverName, serverPort, parameters, null);
		}

		/// <summary>
		/// Opens the socket through the socket factory (the proxy by default), negotiates the SSH
		/// session and learns the server's make from its identification string.
		/// </summary>
		private void ConnectCore(string serverName, int serverPort, SshParameters parameters, ChannelContext context)
		{
			ISocketFactory factory;
			lock (this.syncLock)
			{
				CheckIfDisposed();
				if (this.isConnected || this.isBusy)
					throw new InvalidOperationException("Already connected to the server.");
				this.isBusy = true;
				factory = this.socketFactory;
			}
			SetState(SftpState.Connecting, context);
			WriteLog(LogLevel.Info, "Info", "Connecting to {0}:{1} using {2} {3}.", serverName, serverPort, ProtocolName, Version);
			ISocket newSocket = null;
			AuthenticatingSshSession newSession = null;
			try
			{
				newSocket = factory != null ? factory.CreateSocket() : this.Proxy.CreateSocket();
				newSocket.Timeout = this.protocolVersion;
				newSocket.Connect(serverName, serverPort);
				newSession = new AuthenticatingSshSession(this, newSocket);
				newSession.LogWriter = this.LogWriter == null ? null : new PrefixedLogger(this.LogWriter, GetType(), InstanceId, null);
				newSession.Timeout = this.protocolVersion;
				if (parameters != null)
					newSession.Parameters = parameters;
				newSession.Encoding = this.encoding;
				newSession.NegotiateSession(context);
				lock (this.syncLock)
				{
					this.session = newSession;
					this.isConnected = true;
					this.isLoggedIn = false;
					this.isBusy = false;
					ServerName = serverName;
					ServerPort = serverPort;
					DetectServerFamily();
				}
			}
			catch (Exception e)
			{
				lock (this.syncLock)
				{
					this.isBusy = false;
				}
				try
				{
					if (newSession != null)
						newSession.Close();
					else if (newSocket != null)
						newSocket.Close();
				}
				catch (Exception)
				{
				}
				SetState(SftpState.Disconnected, context);
				if (e is SocketException)
					throw new SftpException((SocketException)e, SftpExceptionStatus.ConnectFailure);
				if (e is SshException)
					throw new SftpException((SshException)e);
				throw;
			}
			SetState(SftpState.Connected, context);
		}

		[AsyncPattern]
		public void Disconnect()
		{
			DisconnectCore(null);
		}

		private void DisconnectCore(ChannelContext context)
		{
			CheckIfDisposed();
			CloseConnection(context, true);
		}

		/// <summary>Asks every running operation to stop; each ends with OperationAborted.</summary>
		public void AbortTransfer()
		{
			lock (this.syncLock)
			{
				foreach (ChannelContext operation in this.activeOperations)
					operation.IsActive = true;
			}
		}

		public void Dispose()
		{
			if (this.state == SftpState.Disposed)
				return;
			CloseConnection(null, false);
			lock (this.syncLock)
			{
				this.state = SftpState.Disposed;
			}
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
