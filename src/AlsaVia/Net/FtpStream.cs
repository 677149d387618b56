/*
 * Abstract base for the stream over one FTP data connection, plus an upload subclass. The base
 * class refuses reads, writes and seeking. It manages the data socket: a new stream can take over
 * a predecessor's still-connected socket, InitDataSocket either reuses the socket or replaces it,
 * and SetupTlsConnection can wrap it in a TlsSocket. Connect and Accept poll asynchronous socket
 * calls so the control connection is kept alive meanwhile. FtpWriteStream frames uploads in block
 * mode, watches for early server replies, and on close either ends the block stream or shuts the
 * socket down, reporting the end position through ftp.OnDataClosed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace AlsaVia.Net
{
	internal abstract class FtpStream : CloseNotifyingStream, IDisposable
	{
		/// <summary>
		/// Largest block-mode payload, 16384 bytes; the block buffer adds three header bytes, so it
		/// is 16387 bytes long.
		/// </summary>
		protected const int maxChunkSize = 0x4000;

		/// <summary>
		/// Set once CloseDataConnection has run or the socket has passed to a successor stream;
		/// after that CloseDataConnection does nothing.
		/// </summary>
		protected bool closed;
		/// <summary>
		/// Taken from the constructor's upload argument and passed on unchanged as the last
		/// argument of ftp.OnDataClosed.
		/// </summary>
		protected bool ssl;
		protected Ftp ftp;
		protected ISocket dataSocket;
		protected FtpResponse transferResponse;
		/// <summary>
		/// Counts payload bytes only, without block headers; restart + count is the file position
		/// reported when the connection ends.
		/// </summary>
		protected long count;
		protected string remotePath;
		protected long restart;
		protected string verb;
		/// <summary>
		/// currentMode, currentStatus and lastActive record how the current socket was set up and
		/// last used; InitDataSocket compares them to decide whether to reuse the socket.
		/// </summary>
		protected FtpTransferMode currentMode;
		protected DataConnectionMode currentStatus;
		protected int lastActive;
		/// <summary>
		/// Block-mode frame buffer, allocated once and handed on to a successor stream together
		/// with the socket.
		/// </summary>
		protected byte[] block;
		protected TlsSocket tlsData;
		private TlsSession session;
		private FtpTlsDebugEventHandler debugHandler;
		private TlsDebugEventHandler debugProxy;

		/// <summary>
		/// The base stream allows no I/O; FtpWriteStream overrides Write and CanWrite for uploads.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException("This stream does not support reading.");
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException("This stream does not support writing.");
		}

		public override bool CanRead
		{
			get { return false; }
		}

		public override bool CanWrite
		{
			get { return false; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override long Length
		{
			get { throw new NotSupportedException("This stream does not support seek operations."); }
		}

		public override long Position
		{
			get { throw new NotSupportedException("This stream does not support seek operations."); }
			set { throw new NotSupportedException("This stream does not support seek operations."); }
		}

		public override void SetLength(long length)
		{
			throw new NotSupportedException("This stream does not support seek operations.");
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException("This stream does not support seek operations.");
		}

		public override void Flush()
		{
		}

		/// <summary>
		/// Returns true only when the existing socket can be reused: same mode and status, Block
		/// mode, still connected, and last used under 300000 ms ago. Otherwise it closes the old
		/// connection and builds a new socket, then returns false so the caller knows a fresh data
		/// connection must be made.
		/// </summary>
		public bool InitDataSocket(FtpTransferMode mode, ISocketFactory socketFactory, DataConnectionMode status)
		{
			// The TickCount difference stays correct across wraparound in unchecked int
			// arithmetic; for example, lastActive 1000 and now 200000 give 199000, which allows
			// reuse.
			if (currentMode == mode && currentStatus == status && currentMode == FtpTransferMode.Block && Environment.TickCount - lastActive < 300000 && dataSocket.Connected)
				return true;

			// With TLS active only the wrapper is closed and both references are dropped;
			// otherwise the raw socket is closed.
			if (this.tlsData != null)
			{
				this.tlsData.Close();
				this.tlsData = null;
				this.dataSocket = null;
			}
			else if (this.dataSocket != null)
			{
				this.dataSocket.Close();
				this.dataSocket = null;
			}

			currentMode = mode;
			currentStatus = status;
			if (socketFactory != null)
				dataSocket = socketFactory.CreateSocket();
			else
				dataSocket = ftp.proxy.CreateControlSocket(this.ftp.DataPortRange, this.ftp.Logger);
			this.dataSocket.Timeout = this.ftp.Timeout;

			if (this.ftp.Settings.UseLargeBuffers)
			{
				ProxySocket proxySocket = this.dataSocket as ProxySocket;
				if (proxySocket != null)
				{
					// Buffers of 256 KiB for sending and 4 MiB for receiving, applied only when
					// the socket is a ProxySocket.
					proxySocket.SendBufferSize = 0x40000;
					proxySocket.ReceiveBufferSize = 0x400000;
				}
			}

			if (currentMode == FtpTransferMode.Block && this.block == null)
			{
				this.block = new byte[maxChunkSize + 3];
			}

			return false;
		}

		/// <summary>
		/// Debug level used by SetupTlsConnection until SetTlsDebugging sets another.
		/// </summary>
		private TlsDebugLevel debugLevel = TlsDebugLevel.Full;

		#region constructors

		/// <summary>
		/// Initializes new instance of the FtpStream class.
		/// </summary>
		/// <param name="upload">Indicates whether direction of the transfer is from the client to the host.</param>
		/// <param name="ftp">Instance of the FTP client.</param>
		/// <param name="prev">Previous stream whose data connection may be reused.</param>
		/// <param name="remotePath">Any path related to the command.</param>
		/// <param name="restart">Position in the file to restart the transfer at.</param>
		/// <param name="verb">FTP command used for the transfer.</param>
		public FtpStream(bool upload, Ftp ftp, FtpStream prev, string remotePath, long restart, string verb)
		{
			this.ftp = ftp;
			ssl = upload;

			// A connected predecessor gives up its socket, TLS wrapper, block buffer and state.
			// Its fields are nulled and it is marked closed, so closing it later does not close
			// the socket now owned here. An unconnected predecessor is simply closed.
			if (prev != null)
			{
				if (prev.dataSocket != null && prev.dataSocket.Connected)
				{
					this.lastActive = prev.lastActive;
					this.currentMode = prev.currentMode;
					this.block = prev.block;
					this.currentStatus = prev.currentStatus;
					this.dataSocket = prev.dataSocket;
					prev.dataSocket = null;
					this.tlsData = prev.tlsData;
					prev.tlsData = null;
					prev.closed = true;
				}
				else
				{
					prev.CloseDataConnection(DataConnectionStatus.CloseConnection);
				}
			}

			this.remotePath = remotePath;
			this.restart = restart;
			this.verb = verb;
		}

		/// <summary>
		/// The handler and level are always stored so a later SetupTlsConnection can apply them.
		/// With TLS active, the first non-null handler subscribes OnTlsDebug once, later calls only
		/// change the level, and a null handler unsubscribes and sets the level to None.
		/// </summary>
		public void SetTlsDebugging(TlsDebugLevel level, FtpTlsDebugEventHandler handler)
		{
			this.debugHandler = handler;
			this.debugLevel = level;

			if (this.tlsData == null)
				return;

			if (this.debugProxy == null)
			{
				if (handler == null)
					return;

				this.debugProxy = new TlsDebugEventHandler(OnTlsDebug);

				this.tlsData.DebugLevel = level;
				this.tlsData.Debug += this.debugProxy;
			}
			else if (handler != null)
			{
				this.tlsData.DebugLevel = level;
			}
			else
			{
				this.tlsData.DebugLevel = TlsDebugLevel.None;
				this.tlsData.Debug -= this.debugProxy;

				this.debugProxy = null;
			}
		}

		private void OnTlsDebug(object sender, TlsDebugEventArgs e)
		{
			// Reads the handler once into a local, so the null check and the call use the same
			// delegate.
			FtpTlsDebugEventHandler handler = this.debugHandler;

			if (handler == null)
				return;

			byte[] rowData = e.GetRawData();

			FtpTlsDebugEventArgs eDebug;
			if (rowData == null)
				eDebug = new FtpTlsDebugEventArgs(FtpConnection.Data, e);
			else
				eDebug = new FtpTlsDebugEventArgs(FtpConnection.Data, e, rowData);

			// Events are tagged as coming from the data connection and raised with the Ftp client
			// as sender; raw bytes are included only when present.
			handler(this.ftp, eDebug);
		}

		public TlsSession SslInfo
		{
			get { return this.session; }
		}

		/// <summary>
		/// Debug settings are attached before Negotiate so the handshake is logged too. The last
		/// session is offered for resumption only when NoFreeSess is clear and SslReuseSessions is
		/// on.
		/// </summary>
		public virtual void SetupTlsConnection(TlsParameters tlsParameters, TlsSession lastSessionInfo, FtpTransferState transferState, bool connectionAccepted)
		{
			this.ftp.WriteLog(LogLevel.Debug, "Info", "Upgrading data connection to TLS/SSL.");
			tlsData = new TlsSocket(dataSocket);

			this.SetTlsDebugging(this.debugLevel, this.debugHandler);

			tlsData.Parameters = tlsParameters;

			// Set session
			if ((tlsParameters.Options & TlsOptions.NoFreeSess) == 0 && this.ftp.Settings.SslReuseSessions)
				tlsData.Parameters.Session = lastSessionInfo;

			bool storeSession = true;
			switch (this.ftp.SslDataProtectionMode)
			{
				case DataProtectionMode.Same:
					this.tlsData.Parameters.Options |= TlsOptions.IgnoreCloseNotify;
					break;
				case DataProtectionMode.Private:
					// Don't store data connection sessions
					if (this.ftp.ConnectionProtocol <= 20)
						storeSession = false;
					break;
			}

			tlsData.Timeout = this.ftp.Timeout;

			ILogger logger = ftp.Logger;
			if (logger != null)
				tlsData.Logger = new SafeLogger(logger, this.ftp.GetType(), this.ftp.isCore, "Data connection: ");

			// If negotiation fails, the wrapper is closed and dropped before rethrowing;
			// dataSocket keeps its reference.
			try
			{
				tlsData.Negotiate();
				if (storeSession)
					session = tlsData.Session;
				else
					session = null;
			}
			catch
			{
				tlsData.Close();
				tlsData = null;
				throw;
			}

			this.ftp.WriteLog(LogLevel.Debug, "Info", "Data connection upgraded to TLS/SSL.");
		}
		#endregion
		#region method WaitForSocketLoop

		/// <summary>
		/// Waits for operation over FTP socket to finish while keeping FTP control socket alive.
		/// </summary>
		/// <param name="ar">IAsyncResult corresponding to the operation you are waiting on.</param>
		/// <param name="sleepInterval">The number of milliseconds the thread sleeps for between event watcher spins. This value should not be zero or Thread.Sleep will not allow other threads to run.</param>
		protected void WaitForSocketLoop(IAsyncResult ar, int sleepInterval)
		{
			// Spins until the operation completes, calling KeepControlConnectionAlive between
			// sleeps; the callers here pass 1 ms.
			while (!ar.IsCompleted)
			{
				ftp.KeepControlConnectionAlive();
				Thread.Sleep(sleepInterval);
			}
		}
		#endregion

		#region method Connect

		/// <summary>
		/// Establishes client connection to the server.
		/// </summary>
		/// <param name="endpoint">Remote end point to connect to.</param>
		public void Connect(IPEndPoint endpoint)
		{
			ftp.WriteLog(LogLevel.Debug, "Info", "Establishing data connection to {0}.", endpoint);
			ftp.CheckControlConnection();

			// Any connect failure closes the data socket; a ProxySocketException is rethrown as an
			// FtpException with ConnectFailure status.
			IAsyncResult ar = dataSocket.BeginConnect(endpoint, null, null);
			try
			{
				WaitForSocketLoop(ar, 1);
				dataSocket.EndConnect(ar);
			}
			catch (ProxySocketException ex)
			{
				dataSocket.Close();

				throw new FtpException(ex.Message, ex, FtpExceptionStatus.ConnectFailure);
			}
			catch
			{
				dataSocket.Close();
				throw;
			}
		}
		#endregion
		#region method Accept

		/// <summary>
		/// Listens on dataSocket with the given socket and returns the endpoint from EndListen.
		/// Errors are handled as in Connect.
		/// </summary>
		public EndPoint Accept(ISocket socket)
		{
			ISocket sock = this.dataSocket;

			ftp.CheckControlConnection();

			// loop to allow us to monitor our control socket
			ftp.WriteLog(LogLevel.Debug, "Info", "Accepting data connection.");
			IAsyncResult ar = sock.BeginListen(socket, null, null);
			try
			{
				WaitForSocketLoop(ar, 1);
				return sock.EndListen(ar);
			}
			catch (ProxySocketException ex)
			{
				sock.Close();
				throw new FtpException(ex.Message, ex, FtpExceptionStatus.ConnectFailure);
			}
			catch
			{
				sock.Close();
				throw;
			}
		}
		#endregion

		#region Async
		public IAsyncResult AcceptAsyncBegin()
		{
			ISocket socket = this.dataSocket;

			return socket.BeginAccept(null, null);
		}

		/// <summary>
		/// With exit set, the listening socket is closed and nothing is accepted. Otherwise the
		/// accepted client socket replaces the dataSocket reference. Any exception closes
		/// dataSocket before rethrowing.
		/// </summary>
		public void AcceptAsyncContinue(IAsyncResult ar, bool exit)
		{
			ISocket socket = this.dataSocket;

			try
			{
				if (exit)
				{
					dataSocket.Close();
					ftp.WriteLog(LogLevel.Debug, "Info", "Data connection not accepted.");
				}
				else
				{
					ISocket clientSocket = socket.EndAccept(ar);
					this.dataSocket = clientSocket;
					ftp.WriteLog(LogLevel.Debug, "Info", "Data connection accepted from {0}.", this.dataSocket.RemoteEndPoint);
					return;
				}
			}
			catch
			{
				dataSocket.Close();
				throw;
			}
		}
		#endregion

		public FtpResponse transferOpenResponse
		{
			get { return transferResponse; }
		}

		/// <summary>
		/// Stores the reply that opened the transfer; it is passed to ftp.OnDataClosed when the
		/// upload ends.
		/// </summary>
		internal void OnTransferOpen(FtpResponse result)
		{
			transferResponse = result;
		}

		/// <summary>
		/// The reason only selects the log text. Aborting shares the ConnectionFailed text, and
		/// reasons not listed, such as Disposed, get the generic one.
		/// </summary>
		internal void CloseDataConnection(DataConnectionStatus reason)
		{
			if (closed)
				return;

			string detail;
			switch (reason)
			{
				case DataConnectionStatus.ConnectionClosed:
					detail = "Control connection was closed, closing current data connection as well.";
					break;
				case DataConnectionStatus.ConnectionFailed:
				case DataConnectionStatus.Aborting:
					detail = "Control connection failed, closing current data connection.";
					break;
				case DataConnectionStatus.Abandoned:
					detail = "Unable to abort, closing data connection instead.";
					break;
				case DataConnectionStatus.Stor:
					detail = "Error while initializing data connection.";
					break;
				case DataConnectionStatus.CloseConnection:
					detail = "Closing currently open block mode data connection.";
					break;
				case DataConnectionStatus.PrematureResponse:
					detail = "Premature server response while transfering data. Closing data connection.";
					break;
				case DataConnectionStatus.UnexpectedResponse:
					detail = "Unexpected server response while transfering data. Closing data connection.";
					break;
				case DataConnectionStatus.Error:
					detail = "Error received from the server while transfering data. Closing data connection.";
					break;
				case DataConnectionStatus.Normal:
				default:
					detail = "Closing data connection.";
					break;
			}
			this.ftp.WriteLog(LogLevel.Debug, "Info", detail);

			try
			{
				if (this.tlsData != null)
				{
					this.tlsData.Close();
				}
				else
				{
					if (this.dataSocket != null)
						this.dataSocket.Close();

				}
			}
			finally
			{
				// Set in finally, so a Close that throws still leaves the stream marked closed and
				// a repeat call is a no-op.
				this.closed = true;
			}
		}

		protected override void Dispose(bool disposing)
		{
			// After base disposal, disposing closes the data connection with reason Disposed,
			// unless it was already closed or handed on.
			base.Dispose(disposing);
			if (disposing)
			{
				CloseDataConnection(DataConnectionStatus.Disposed);
			}
		}
	}
	#region class FtpWriteStream

	internal class FtpWriteStream : FtpStream
	{
		/// <summary>
		/// Set on upload from connectionAccepted; it adds a 500 ms pause before the send side is
		/// shut down on close.
		/// </summary>
		private bool needStorSeparation;
		/// <summary>
		/// Guards OnStreamClose against a second run. It is also set when SendBlock sees the peer
		/// close the connection.
		/// </summary>
		private bool streamClosed;
		/// <summary>
		/// Tick of the last premature-response check. It starts at 0, so the first check runs once
		/// TickCount passes 5000.
		/// </summary>
		private int lastStorTick;

		public FtpWriteStream(bool upload, Ftp ftp, FtpStream prev, string remotePath, long restart, string verb) : base(upload, ftp, prev, remotePath, restart, verb)
		{
		}

		public override bool CanWrite
		{
			get { return true; }
		}

		public override void SetupTlsConnection(TlsParameters tlsParameters, TlsSession lastSessionInfo, FtpTransferState transferState, bool connectionAccepted)
		{
			base.SetupTlsConnection(tlsParameters, lastSessionInfo, transferState, connectionAccepted);

			// In Compatible mode the Force option is added when the negotiated protocol value
			// equals 770.
			if (this.ftp.SslDataProtectionMode == DataProtectionMode.Compatible && (int)this.tlsData.Cipher.Protocol == 770)
			{
				this.tlsData.Parameters.Options |= TlsOptions.Force;
			}

			if (transferState == FtpTransferState.Uploading)
			{
				needStorSeparation = connectionAccepted;
				// For uploads, Required mode sends an empty TLS record at once, and Optional mode
				// waits 500 ms before data starts.
				switch (this.ftp.SslDataProtectionMode)
				{
					case DataProtectionMode.Required:
						this.tlsData.Send(new byte[0]);
						break;
					case DataProtectionMode.Optional:
						// allow the server some time to process the transfer
						System.Threading.Thread.Sleep(500);
						break;
				}
			}

		}

		#region method SendBlock

		/// <summary>
		/// A dropped socket raises ObjectDisposedException. Over TLS, after each send the raw
		/// socket is polled briefly; any byte arriving during an upload aborts it with an
		/// FtpException.
		/// </summary>
		private void SendBlock(byte[] buffer, int offset, int size)
		{
			if (dataSocket == null)
				throw new ObjectDisposedException("FtpStream");

			try
			{
				if (this.tlsData != null)
				{
					this.tlsData.Send(buffer, offset, size, SocketFlags.None);
					if (dataSocket.Poll(1, SocketSelectMode.Read))
					{
						byte[] peekBuf = new byte[1];
						int rc = dataSocket.Receive(peekBuf, 0, 1, SocketFlags.None);
						if (rc > 0)
							throw new FtpException("Incoming data detected during upload.", FtpExceptionStatus.SocketError);
					}
				}
				else
				{
					this.dataSocket.Send(buffer, offset, size, SocketFlags.None);
				}
				// Block headers are not counted: a 16387-byte frame adds 16384, and the 3-byte EOF
				// frame adds 0.
				count += currentMode == FtpTransferMode.Block ? size - 3 : size;
				ftp.CheckControlConnection();
			}
			catch (SocketException ex)
			{
				// 10053 - software caused connection to be closed
				// 10054 - connection reset by peer.
				if (ex.ErrorCode == 10054 || ex.ErrorCode == 10053)
				{
					ftp.WriteLog(LogLevel.Debug, "Info", "Data connection closed: {0}", ex);
					this.dataSocket.Close();
					this.dataSocket = null;
					this.streamClosed = true;
					ftp.OnDataClosed(this, transferResponse, remotePath, restart + count, verb, true, this.ssl);
				}
				else
				{
					dataSocket.Close();
					this.dataSocket = null;

					throw;
				}
			}
		}
		#endregion
		#region method CheckPrematureTransferResponse

		/// <summary>
		/// Asks the server for a transfer reply at most every 5000 ms. For example, with
		/// lastStorTick at 10000, a call at 13000 skips and one at 16000 checks. A negative span
		/// from TickCount wrap also triggers a check.
		/// </summary>
		private void CheckPrematureTransferResponse()
		{
			int now = Environment.TickCount;
			int CheckingTimeSpan = now - lastStorTick;
			// check for now being less than last to catch wrapping
			if (CheckingTimeSpan < 0 || CheckingTimeSpan > 5000)
			{
				this.lastStorTick = now;

				FtpResponse checkResponse = this.ftp.CheckTransferResponse(true);
				// Any reply during the upload closes the data connection. A 2xx reply becomes an
				// OperationFailure exception; any other reply is raised as an FtpException built
				// from it.
				if (checkResponse != null)
				{
					CloseDataConnection(DataConnectionStatus.PrematureResponse);
					if (checkResponse.Group == 2)
					{
						throw new FtpException("Premature success response was received from the server even though the upload is still in progress.", FtpExceptionStatus.OperationFailure);
					}
					throw new FtpException(checkResponse);
				}
			}
		}
		#endregion
		/// <summary>
		/// Writes a sequence of bytes to the current stream, advances the current position within this stream by the number of bytes written, and monitors the control connection.
		/// </summary>
		/// <param name="buffer">An array of bytes. This method copies count bytes from buffer to the current stream.</param>
		/// <param name="offset">The zero-based byte offset in buffer at which to begin copying bytes to the current stream.</param>
		/// <param name="count">The number of bytes to be written to the current stream.</param>
		public override void Write(byte[] buffer, int offset, int count)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer", "Buffer cannot be null.");
			if (offset < 0)
				throw Error.ArgOutOfRange("offset", offset, "Argument is out of range of valid values.");
			if (count < 0)
				throw Error.ArgOutOfRange("count", count, "Argument is out of range of valid values.");
			// A count of 0 passes validation. Block mode then sends nothing, while stream mode
			// sends a zero-length buffer.
			if (buffer.Length - offset < count)
				throw new ArgumentException("Invalid offset.", "offset");

			try
			{
				// if we are in block mode, we are going to send blocks limited to 16KB
				if (currentMode == FtpTransferMode.Block)
				{
					while (count > 0)
					{
						// Example: 40000 bytes go out as 16384, 16384 and 7232. The last header is
						// 0, 0x1C, 0x40, because 7232 is 0x1C40 as a big-endian length.
						int chunkSize = Math.Min(count, maxChunkSize);
						// header
						block[0] = 0;
						block[1] = (byte)((chunkSize >> 8) & 0xff);
						block[2] = (byte)(chunkSize & 0xff);
						// payload
						Array.Copy(buffer, offset, block, 3, chunkSize);

						SendBlock(block, 0, chunkSize + 3);
						ftp.WriteLog(LogLevel.Trace, "Info", "Sent {0} bytes of data through data connection.", chunkSize + 3);

						count -= chunkSize;
						offset += chunkSize;
						// The server is checked after every frame, so an error reply stops a long
						// write between chunks.
						CheckPrematureTransferResponse();
					}
				}
				else
				{
					SendBlock(buffer, offset, count);
					ftp.WriteLog(LogLevel.Trace, "Info", "Sent {0} bytes of data through data connection.", count);
					CheckPrematureTransferResponse();
				}
			}
			catch (Exception ex)
			{
				// Any failure is logged as an error and rethrown unchanged.
				ftp.WriteLog(LogLevel.Error, "Info", "Error while writing data: {0}", ex);
				throw;
			}
		}
		#region method OnStreamClose

		/// <summary>
		/// In block mode the connection stays open: a 64-descriptor EOF frame with zero length is
		/// sent and lastActive is stamped for reuse. The return still runs the finally block, so
		/// OnDataClosed is called, but the closing log line is skipped. In stream mode the socket
		/// is shut down and closed.
		/// </summary>
		protected override void OnStreamClose()
		{
			base.OnStreamClose();
			// it appears that we have already closed this connection, so don't do it again.
			if (streamClosed)
				return;

			// Close the data socket
			ftp.WriteLog(LogLevel.Debug, "Info", "Closing uploading data connection.");
			try
			{
				try
				{
					if (currentMode == FtpTransferMode.Block)
					{
						// send eof block
						block[0] = 64;
						block[1] = 0;
						block[2] = 0;
						SendBlock(block, 0, 3);
						lastActive = Environment.TickCount;
						streamClosed = true;
						return;
					}

					// Failures while ending the send side are logged at Trace and ignored so that
					// the socket is still closed.
					try
					{
						if (this.tlsData != null && this.ftp.SslDataProtectionMode == DataProtectionMode.Required)
						{
							this.tlsData.Send(new byte[0]);
						}
						if (needStorSeparation)
						{
							System.Threading.Thread.Sleep(500);
						}
						if (this.tlsData == null && dataSocket != null)
						{
							dataSocket.Shutdown(SocketShutdown.Send);
						}
					}
					catch (Exception ex)
					{
						ftp.WriteLog(LogLevel.Trace, "Info", "Error while closing data connection: {0}", ex);
					}
					if (this.tlsData != null)
					{
						tlsData.Close();
						tlsData = null;
						dataSocket = null;
					}
					else if (this.dataSocket != null)
					{
						dataSocket.Close();
						dataSocket = null;
					}

					closed = true;
				}
				finally
				{
					// Runs even on failure: the stream is marked closed and the client is told the
					// upload ended at restart + count, with the flag false.
					streamClosed = true;
					ftp.OnDataClosed(this, transferResponse, remotePath, restart + count, verb, false, this.ssl);
				}

				ftp.WriteLog(LogLevel.Debug, "Info", "Data connection closed.");
			}
			catch (Exception ex)
			{
				ftp.WriteLog(LogLevel.Error, "Info", "Error while closing data connection: {0}", ex);
				throw;
			}
		}
		#endregion
	}
	#endregion
}
