/*
 * Holds FTP proxy settings and the base for a single FTP data connection. FtpProxy extends
 * NetProxy and maps FTP proxy kinds onto the base proxy types, keeping its own fields and the
 * base's in step through its property setters. It also clones itself to build data sockets.
 * FtpDataConnection is an abstract stream that cannot be read, written or seeked. It owns the data
 * socket and, after a TLS upgrade, the TlsSocket wrapped around it. PrepareSocket must run first
 * to reuse or create the socket; Connect, Listen or the accept pair then use it, UpgradeToTls can
 * secure it, and CloseConnection releases it.
 */
using System;
using System.Net;

namespace AlsaVia.Net {
	[Serializable]
	public class FtpProxy : NetProxy {
		/// <summary>
		/// Holds the full FTP proxy kind, including the FTP command based kinds that the base
		/// NetProxyType cannot express.
		/// </summary>
		private FtpProxyType _type;
		private FtpProxyAuthentication _authentication;

		public FtpProxy() {
			// The proxy type is not set here, so _type keeps the enum's default value; CreateClone
			// relies on this constructor.
			Port = 21;
		}

		public FtpProxy(FtpProxyType proxyType, string host, int port)
			: base(FtpProxyTypeToNetProxyType(proxyType), host, port) {
			// Assigning through the property re-validates the kind and writes the mapped
			// NetProxyType to the base again.
			ProxyType = proxyType;
		}

		public FtpProxy(FtpProxyType proxyType, string host, int port, string username)
			: base(FtpProxyTypeToNetProxyType(proxyType), host, port, username) {
			ProxyType = proxyType;
		}

		public FtpProxy(FtpProxyType proxyType, string host, int port, NetworkCredential credentials)
			: base(FtpProxyTypeToNetProxyType(proxyType), ProxyAuthenticationType.Basic, host, port, credentials) {
			ProxyType = proxyType;
		}

		public FtpProxy(FtpProxyType proxyType, string host, int port, bool bypassOnLocal, NetworkCredential credentials)
			: base(FtpProxyTypeToNetProxyType(proxyType), ProxyAuthenticationType.Basic, host, port, bypassOnLocal, credentials) {
			ProxyType = proxyType;
		}

		public FtpProxy(FtpProxyType proxyType, FtpProxyAuthentication authenticationMethod, string host, int port, bool bypassOnLocal, NetworkCredential credentials)
			: base(FtpProxyTypeToNetProxyType(proxyType), (ProxyAuthenticationType)authenticationMethod, host, port, bypassOnLocal, credentials) {
			ProxyType = proxyType;
			AuthenticationMethod = authenticationMethod;
		}

		public FtpProxy(FtpProxyType proxyType, string host, int port, bool bypassOnLocal, string[] bypassList, NetworkCredential credentials)
			: base(FtpProxyTypeToNetProxyType(proxyType), ProxyAuthenticationType.Basic, host, port, bypassOnLocal, bypassList, credentials) {
			ProxyType = proxyType;
		}

		/// <summary>
		/// None returns "none" with no address; every other kind prints its label, host and port,
		/// so Socks5 on host h, port 1080 gives "SOCKS5 h:1080".
		/// </summary>
		public override string ToString() {
			string proxyType;
			switch (_type) {
				default:
					proxyType = "UNKNOWN";
					break;
				case FtpProxyType.None:
					return "none";
				case FtpProxyType.Socks4:
					proxyType = "SOCKS4";
					break;
				case FtpProxyType.Socks4a:
					proxyType = "SOCKS4A";
					break;
				case FtpProxyType.Socks5:
					proxyType = "SOCKS5";
					break;
				case FtpProxyType.HttpConnect:
					proxyType = "HTTP CONNECT";
					break;
				case FtpProxyType.FtpSite:
					proxyType = "FTP SITE";
					break;
				case FtpProxyType.FtpUser:
					proxyType = "FTP USER";
					break;
				case FtpProxyType.FtpOpen:
					proxyType = "FTP OPEN";
					break;
				case FtpProxyType.FtpDoubleLogin:
					proxyType = "FTP DOUBLE LOGIN";
					break;
			}
			return string.Format("{0} {1}:{2}", proxyType, Host, Port);
		}

		public override NetProxy Clone() {
			// The cast holds only if the base Clone builds its copy through CreateClone, which
			// here returns an FtpProxy; the two FTP fields are then copied through their setters
			// so the base fields follow.
			FtpProxy wp = (FtpProxy)base.Clone();
			wp.ProxyType = ProxyType;
			wp.AuthenticationMethod = AuthenticationMethod;
			return wp;
		}

		protected override NetProxy CreateClone() {
			return new FtpProxy();
		}

		public FtpProxyType ProxyType {
			get {
				return _type;
			}
			set {
				// Enum.IsDefined rejects any number that is not a declared member, including
				// combinations, and the setter throws before changing any state.
				if (!Enum.IsDefined(typeof(FtpProxyType), value))
					throw ArgumentChecks.CreateArgumentOutOfRange("value", value, "Argument is out of range of valid values.");

				_type = value;
				// FTP command based kinds map to NetProxyType.None, so the base treats them as a
				// direct connection.
				base.ProxyType = FtpProxyTypeToNetProxyType(_type);
			}
		}

		public FtpProxyAuthentication AuthenticationMethod {
			get {
				return _authentication;
			}
			set {
				if (!Enum.IsDefined(typeof(FtpProxyAuthentication), value))
					throw ArgumentChecks.CreateArgumentOutOfRange("value", value, "Argument is out of range of valid values.");

				_authentication = value;
				base.AuthenticationMethod = (ProxyAuthenticationType)_authentication;
			}
		}

		protected Uri GetProxyAddress() {
			string proxyScheme;
			switch (_type) {
				default:
					proxyScheme = "ftp";
					break;
				case FtpProxyType.None:
					return null;
				case FtpProxyType.Socks4:
					proxyScheme = "socks4";
					break;
				case FtpProxyType.Socks4a:
					proxyScheme = "socks4a";
					break;
				case FtpProxyType.Socks5:
					proxyScheme = "socks5";
					break;
				case FtpProxyType.HttpConnect:
					proxyScheme = "http";
					break;
			}
			return new UriBuilder(proxyScheme, Host, Port).Uri;
		}

		/// <summary>
		/// Only the four socket-level kinds have a base equivalent; None and all the FTP command
		/// kinds return NetProxyType.None.
		/// </summary>
		private static NetProxyType FtpProxyTypeToNetProxyType(FtpProxyType ftpProxyType) {
			switch (ftpProxyType) {
				default:
					return NetProxyType.None;
				case FtpProxyType.Socks4:
					return NetProxyType.Socks4;
				case FtpProxyType.Socks4a:
					return NetProxyType.Socks4a;
				case FtpProxyType.Socks5:
					return NetProxyType.Socks5;
				case FtpProxyType.HttpConnect:
					return NetProxyType.HttpConnect;
			}
		}

		/// <summary>
		/// Determines whether or not proxy settings should be bypassed for the specified host.
		/// </summary>
		public bool IsBypassed(string hostName, int port) {
			return base.IsBypassed(hostName);
		}

		internal bool PassiveOnly {
			get {
				// True only for HttpConnect.
				return _type == FtpProxyType.HttpConnect;
			}
		}

		internal ISocket CreateDataSocket(NetPortRange portRange, IVerboseLogger logWriter) {
			// The port range and logger are set on a clone, so each data socket gets its own
			// configured copy and this proxy's settings are left unchanged.
			NetProxy proxy = Clone();
			proxy.LocalPortRange = portRange;
			proxy.LogWriter = logWriter;
			// NetProxy is used directly as the ISocketFactory that produces the socket.
			ISocketFactory factory = proxy;
			return factory.CreateSocket();
		}
	}
}

namespace AlsaVia.Net {
	using System.IO;
	using System.Threading;

	internal abstract class FtpDataConnection : CleanupStream, IDisposable {
		/// <summary>
		/// Block mode allocates buffer as BufferSize plus three bytes, which is 16387 bytes.
		/// </summary>
		protected const int BufferSize = 16 * 1024;
		protected bool isUpload;
		protected bool isClosed = false;
		protected Ftp control;
		protected ISocket socket;
		protected FtpResponse response;

		protected long transferredBytes;
		protected string fileName;
		protected long restartOffset;
		protected string remotePath;
		protected FtpTransferMode transferMode;
		protected ConnectionMode connectionMode;
		/// <summary>
		/// Compared against Environment.TickCount in PrepareSocket to decide whether an idle block
		/// mode socket may be reused.
		/// </summary>
		protected int lastActivityTicks;
		protected byte[] buffer;

		/// <summary>
		/// Set only by UpgradeToTls. When it is non-null, close calls go to this wrapper instead of
		/// the plain socket.
		/// </summary>
		protected TlsSocket secureSocket;

		public FtpDataConnection(bool isUpload, Ftp control,
			FtpDataConnection previous, string fileName, long restartOffset, string remotePath) {
			this.control = control;
			this.isUpload = isUpload;
			// If the previous connection is still connected, this one takes over its socket, TLS
			// wrapper, buffer and modes. It then clears the previous object's references and marks
			// it closed, so a later CloseConnection or Dispose there cannot close the handed-over
			// socket. Otherwise the previous connection is closed with ByNextStream.
			if (previous != null) {
				if (previous.socket != null && previous.socket.Connected) {
					transferMode = previous.transferMode;
					connectionMode = previous.connectionMode;
					lastActivityTicks = previous.lastActivityTicks;
					buffer = previous.buffer;
					socket = previous.socket;
					previous.socket = null;
					secureSocket = previous.secureSocket;
					previous.secureSocket = null;
					previous.isClosed = true;
				}
				else {
					previous.CloseConnection(CloseReason.ByNextStream);
				}
			}
			this.fileName = fileName;
			this.restartOffset = restartOffset;
			this.remotePath = remotePath;
		}

		/// <summary>
		/// The base exposes no data: CanRead and CanWrite are false, and Read and Write always
		/// throw.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count) {
			throw new NotSupportedException("This stream does not support reading.");
		}

		public override void Write(byte[] buffer, int offset, int count) {
			throw new NotSupportedException("This stream does not support writing.");
		}

		public override bool CanRead {
			get {
				return false;
			}
		}

		public override bool CanWrite {
			get {
				return false;
			}
		}

		public override bool CanSeek {
			get {
				return false;
			}
		}

		public override long Length {
			get {
				throw new NotSupportedException("This stream does not support seek operations.");
			}
		}

		public override long Position {
			get {
				throw new NotSupportedException("This stream does not support seek operations.");
			}
			set {
				throw new NotSupportedException("This stream does not support seek operations.");
			}
		}

		public override void SetLength(long length) {
			throw new NotSupportedException("This stream does not support seek operations.");
		}

		public override long Seek(long offset, SeekOrigin origin) {
			throw new NotSupportedException("This stream does not support seek operations.");
		}

		/// <summary>
		/// Does nothing, because this base buffers no output.
		/// </summary>
		public override void Flush() {
		}

		public bool PrepareSocket(FtpTransferMode mode, ISocketFactory socketFactory, ConnectionMode connectionMode) {
			// Returns true and keeps the socket only when the transfer mode and connection mode
			// are unchanged, the mode is Block, the socket is connected, and it has been idle
			// under 300000 ms. For example, last activity at tick 1000 and now 200000 gives
			// 199000, so the socket is reused. The int subtraction also stays correct when
			// TickCount wraps.
			if (transferMode == mode && this.connectionMode == connectionMode
				&& transferMode == FtpTransferMode.Block) {
				int time = Environment.TickCount - lastActivityTicks;
				if (socket.Connected && time < 5 * 60 * 1000)
					return true;
			}
			// When TLS is active, only the wrapper is closed, and both references are cleared.
			if (secureSocket != null) {
				secureSocket.Close();
				secureSocket = null;
				socket = null;
			}
			else if (socket != null) {
				socket.Close();
				socket = null;
			}
			transferMode = mode;
			this.connectionMode = connectionMode;
			if (socketFactory != null) {
				socket = socketFactory.CreateSocket();
			}
			else {
				// Without a factory, the socket comes from the control's active proxy, configured
				// with the control's data port range and logger.
				socket = control.ActiveProxy.CreateDataSocket(control.DataPortRange, control.LogWriter);
			}
			socket.Timeout = control.Timeout;
			// Large buffers are applied only to a ProxySocket: 256 KiB for sending and 4 MiB for
			// receiving.
			if (control.Settings.UseLargeBuffers) {
				ProxySocket proxy = socket as ProxySocket;
				if (proxy != null) {
					proxy.SendBufferSize = 256 * 1024;
					proxy.ReceiveBufferSize = 4 * 1024 * 1024;
				}
			}
			if (transferMode == FtpTransferMode.Block && buffer == null)
				buffer = new byte[BufferSize + 3];

			// False tells the caller the socket is new and not yet connected.
			return false;
		}

		/// <summary>
		/// The handler and level are always stored, so UpgradeToTls can apply them later. With a
		/// live TLS socket, this registers, updates or unregisters the one bridging delegate
		/// according to whether a handler was registered before and whether one is given now.
		/// </summary>
		public void SetTlsDebug(TlsDebugLevel debugLevel, FtpTlsDebugEventHandler handler) {
			tlsDebug = handler;
			tlsDebugLevel = debugLevel;
			if (secureSocket == null)
				return;
			if (tlsDebugHandler == null) {
				if (handler == null)
					return;

				// Register handler
				tlsDebugHandler = new TlsDebugEventHandler(HandleTlsDebug);
				secureSocket.DebugLevel = debugLevel;
				secureSocket.Debug += tlsDebugHandler;
				return;
			}
			else if (handler != null) {
				// The handler is already up. We need only update the level.
				secureSocket.DebugLevel = debugLevel;
				return;
			}
			// Un-register handler
			secureSocket.DebugLevel = TlsDebugLevel.None;
			secureSocket.Debug -= tlsDebugHandler;
			tlsDebugHandler = null;
		}

		TlsDebugLevel tlsDebugLevel = TlsDebugLevel.Important;
		FtpTlsDebugEventHandler tlsDebug;
		TlsDebugEventHandler tlsDebugHandler;

		/// <summary>
		/// The handler is copied to a local so that a concurrent SetTlsDebug(…, null) cannot null
		/// it between the check and the call. Events are re-raised with the control as sender and
		/// tagged as coming from the data connection.
		/// </summary>
		void HandleTlsDebug(object sender, TlsDebugEventArgs e) {
			FtpTlsDebugEventHandler handler = tlsDebug;
			if (handler == null)
				return;

			byte[] rawData = e.GetRawData();
			FtpTlsDebugEventArgs ftpArgs;
			if (rawData == null)
				ftpArgs = new FtpTlsDebugEventArgs(FtpConnection.Data, e);
			else
				ftpArgs = new FtpTlsDebugEventArgs(FtpConnection.Data, e, rawData);

			handler(control, ftpArgs);
		}

		TlsSession negotiatedSession;

		public TlsSession NegotiatedSession {
			get {
				return negotiatedSession;
			}
		}

		public virtual void UpgradeToTls(TlsParameters parameters, TlsSession session, FtpTransferState transferState, bool reuseSession) {
			control.WriteLog(LogLevel.Verbose, "Info", "Upgrading data connection to TLS/SSL.");

			secureSocket = new TlsSocket(socket);
			SetTlsDebug(tlsDebugLevel, tlsDebug);
			secureSocket.Parameters = parameters;
			// A cached session is offered for resumption only when acting as a client and the
			// SslReuseSessions setting is on.
			if ((parameters.Options & TlsOptions.Server) == 0 && control.Settings.SslReuseSessions) {
				secureSocket.Parameters.Session = session;
			}

			bool keepSession = true;
			// GssApi adds TlsOptions.Reserved to the handshake. Adat with an OutstandingCount of
			// 20 or less discards the negotiated session afterwards, so NegotiatedSession becomes
			// null.
			switch (control.SecurityMechanism) {
				case FtpNamingFormat.GssApi:
					secureSocket.Parameters.Options |= TlsOptions.Reserved;
					break;
				case FtpNamingFormat.Adat:
					if (control.OutstandingCount <= 20) {
						keepSession = false;
					}
					break;
			}

			// Set timeout for handshake
			secureSocket.Timeout = control.Timeout;

			IVerboseLogger wlog = control.LogWriter;
			if (wlog != null) {
				secureSocket.LogWriter = new PrefixedVerboseLogger(wlog, control.GetType(), control.ReadBufferSize, "Data connection: ");
			}

			// On a failed handshake the wrapper is closed and cleared before rethrowing, which
			// leaves secureSocket null; the socket field still holds the original reference.
			try {
				secureSocket.Negotiate();

				if (keepSession) {
					negotiatedSession = secureSocket.Session;
				}
				else {
					negotiatedSession = null;
				}
			}
			catch {
				secureSocket.Close();
				secureSocket = null;
				throw;
			}
			control.WriteLog(LogLevel.Verbose, "Info", "Data connection upgraded to TLS/SSL.");
		}

		/// <summary>
		/// Polls completion every millisecondsTimeout ms and checks for an abort before each sleep.
		/// The loop has no limit of its own and ends only on completion or when ThrowIfAborted
		/// throws.
		/// </summary>
		protected void WaitForCompletion(IAsyncResult result, int millisecondsTimeout) {
			while (!result.IsCompleted) {
				control.ThrowIfAborted();
				Thread.Sleep(millisecondsTimeout);
			}
		}

		/// <summary>
		/// IPAddress.None as the address means no usable IP is known, so the connect goes to the
		/// control's server name and port, and the log shows the quoted name.
		/// </summary>
		public void Connect(System.Net.IPEndPoint remoteIP) {
			control.WriteLog(LogLevel.Verbose, "Info", "Establishing data connection to {0}.",
				remoteIP.Address != IPAddress.None ? remoteIP.ToString() : "'" + control.ServerName + "'");
			control.GetLock();

			IAsyncResult iResult;
			if (remoteIP.Address != IPAddress.None) {
				iResult = socket.BeginConnect(remoteIP, null, null);
			}
			else {
				// Firewall compatibility with proxy tunnel request
				iResult = socket.BeginConnect(control.ServerName, remoteIP.Port, null, null);
			}
			try {
				WaitForCompletion(iResult, 1);
				socket.EndConnect(iResult);
			}
			catch (ProxySocketException e) {
				socket.Close();
				throw new FtpException(e.Message, e, FtpExceptionStatus.ConnectFailure);
			}
			catch {
				socket.Close();
				throw;
			}
			control.WriteLog(LogLevel.Verbose, "Info", "Established data connection from {0}.", socket.LocalEndPoint);
		}

		/// <summary>
		/// Waits on socket.BeginListen for listenSocket and returns the endpoint from EndListen.
		/// Failures close the socket and are wrapped or rethrown the same way as in Connect.
		/// </summary>
		public EndPoint Listen(ISocket listenSocket) {
			control.GetLock();
			control.WriteLog(LogLevel.Verbose, "Info", "Listening for data connection at {0}.", listenSocket.LocalEndPoint);
			IAsyncResult iResult = socket.BeginListen(listenSocket, null, null);
			EndPoint loc;
			try {
				WaitForCompletion(iResult, 1);
				loc = socket.EndListen(iResult);
			}
			catch (ProxySocketException e) {
				socket.Close();
				throw new FtpException(e.Message, e, FtpExceptionStatus.ConnectFailure);
			}
			catch {
				socket.Close();
				throw;
			}
			return loc;
		}

		public IAsyncResult StartAccept() {
			return socket.BeginAccept(null, null);
		}

		/// <summary>
		/// With closeOnly, the listening socket is closed without calling EndAccept. Otherwise the
		/// accepted socket replaces the field, and any failure closes the current socket and
		/// rethrows.
		/// </summary>
		public void FinishAccept(IAsyncResult iResult, bool closeOnly) {
			try {
				if (closeOnly) {
					socket.Close();
					control.WriteLog(LogLevel.Verbose, "Info", "Data connection not accepted.");
				}
				else {
					ISocket acceptSocket = socket.EndAccept(iResult);
					socket = acceptSocket;
					control.WriteLog(LogLevel.Verbose, "Info", "Accepted data connection from {0}.", socket.RemoteEndPoint);
				}
			}
			catch {
				socket.Close();
				throw;
			}
		}

		public FtpResponse Response {
			get {
				return response;
			}
		}

		internal void SetResponse(FtpResponse response) {
			this.response = response;
		}

		/// <summary>
		/// Repeated calls do nothing. The finally block marks the connection closed even if Close
		/// throws, so a failing close is never retried. ByDispose and any unlisted reason log the
		/// generic message.
		/// </summary>
		internal void CloseConnection(CloseReason reason) {
			if (isClosed)
				return;

			string logMessage;
			switch (reason) {
				default:
					logMessage = "Closing data connection.";
					break;
				case CloseReason.WithCC:
					logMessage = "Control connection was closed, closing current data connection as well.";
					break;
				case CloseReason.CCError:
				case CloseReason.CCQuit:
					logMessage = "Control connection failed, closing current data connection.";
					break;
				case CloseReason.AbortException:
					logMessage = "Unable to abort, closing data connection instead.";
					break;
				case CloseReason.ByError:
					logMessage = "Error while initializing data connection.";
					break;
				case CloseReason.ByNextStream:
					logMessage = "Closing currently open block mode data connection.";
					break;
				case CloseReason.ServerClosed:
					logMessage = "Premature server response while transfering data. Closing data connection.";
					break;
				case CloseReason.ServerProblem:
					logMessage = "Unexpected server response while transfering data. Closing data connection.";
					break;
				case CloseReason.ServerFaulted:
					logMessage = "Error received from the server while transfering data. Closing data connection.";
					break;
			}
			control.WriteLog(LogLevel.Verbose, "Info", logMessage);
			try {
				if (secureSocket != null) {
					secureSocket.Close();
				}
				else if (socket != null) {
					socket.Close();
				}
			}
			finally {
				isClosed = true;
			}
		}

		/// <summary>
		/// The base is disposed first, and the socket is closed only on an explicit Dispose, not
		/// from a finalizer path.
		/// </summary>
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
			if (disposing)
				CloseConnection(CloseReason.ByDispose);
		}
	}
}
