/*
 * Runs an FTP control connection. The constructor picks a socket, chooses either the proxy or the
 * server as the target, optionally resolves the name, connects while calling the owner's waiting
 * callback, and records the endpoint. Commands go out through `_activeSocket`, which is the plain
 * socket or, after StartTls, the TLS wrapper. Replies come in through FillBuffer, then ReadLine,
 * then ReadResponseCore: raw bytes are decoded into `_pending`, split into lines, and fed to a
 * state machine (0 idle, 1 first line read, 2 inside a multiline reply). That state persists
 * across calls, so a reply cut off by a timeout resumes on the next read.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using AlsaVia;

namespace AlsaVia.Net
{
    // Represents a control connection.
	internal class FtpControlConnection
	{
		/// <summary>
		/// When socketFactory is null the socket comes from the owner's active proxy, so ftp must
		/// not be null either way. The proxy's host, port and type are read before the switch
		/// decides which of them are used.
		/// </summary>
		public FtpControlConnection(Ftp ftp, ISocketFactory socketFactory, string serverHost, int serverPort)
		{
			if (socketFactory != null)
				_socket = socketFactory.CreateSocket();
			else _socket = ftp.ActiveProxy.CreateSocket();
			_activeSocket = _socket;
			_ftp = ftp;

			string host = ftp.ActiveProxy.Host;
			int port = ftp.ActiveProxy.Port;
			FtpProxyType proxyType = ftp.ActiveProxy.ProxyType;

			// The four FTP-style proxy types connect to the proxy's host and port. Every other
			// type, including None, connects to serverHost and serverPort directly.
			switch (proxyType)
			{
				case FtpProxyType.FtpSite:
				case FtpProxyType.FtpUser:
				case FtpProxyType.FtpOpen:
                case FtpProxyType.FtpDoubleLogin:
					break;
				default:
					host = serverHost;
					port = serverPort;
					break;
			}

			ftp.PrepareConnect();
			// PrepareConnect runs before any lookup or connect. The parsed endpoint is kept so the
			// DNS lookup below can be skipped when it is already set.
			IPEndPoint ep = DnsHelper.TryParseEndPoint(host, port);

			bool resolve = ftp.Settings.AlwaysResolveServerName;

			// With resolving on and no parsed endpoint, an asynchronous DNS lookup is polled
			// through WaitFor. Either way, host is replaced by the address text so the socket
			// connects to that address.
			if (resolve)
			{
				if (ep == null)
				{
					IAsyncResult ar = DnsHelper.BeginGetHostEntry(host, null);
					WaitFor(ar);
					IPHostEntry ipHostEntry = DnsHelper.EndGetHostEntry(ar);

                    ep = ProxySocket.ToEndPoint(ipHostEntry, port);
				}
				host = ep.Address.ToString();
			}

			// The connect is asynchronous and polled so the owner's OnWaiting keeps running. On
			// any failure the socket is closed before the exception is rethrown.
			IAsyncResult iar = _socket.BeginConnect(host, port, null, null);
			try
			{
				WaitFor(iar);

				_socket.EndConnect(iar);
			}
			catch
			{
				_socket.Close();
				throw;
			}

			// Without resolving, only the None and Socks4 types take the endpoint from the
			// connected socket. Other types leave `_endPoint` null, so RemoteEndPoint falls back
			// to the socket.
			if (!resolve && ep == null)
			{
				switch (proxyType)
				{
					case FtpProxyType.None:
					case FtpProxyType.Socks4:
						ep = _socket.RemoteEndPoint as IPEndPoint;
						break;
				}
			}

			_endPoint = ep;
			_ftp.WriteLog(LogLevel.Information, "Info", "Connection succeeded.");

			// This is the tick count in milliseconds; ReceiveData refreshes it on every receive.
			_lastActivity = Environment.TickCount;
		}

        /// <summary>
        /// SendAbort sends this array in two parts: the first four bytes as urgent data, then the
        /// six-byte ABOR line starting at offset 4.
        /// </summary>
        private static readonly byte[] AbortCommand = new byte[] { 0xFF, 0xF4, 0xFF, 0xF2, (byte)'A', (byte)'B', (byte)'O', (byte)'R', (byte)'\r', (byte)'\n' };
		private static readonly byte[] NoopCommand = new byte[] { (byte)'N', (byte)'O', (byte)'O', (byte)'P', (byte)'\r', (byte)'\n' };

        public FtpResponse GetCurrentResponse()
        {
            return _currentResponse.Copy();
        }

        public bool GreetingChecked
        {
            get { return _greetingChecked; }
        }

        public int ResponseState
        {
            get { return _state; }
        }

        public int ReceivedByteCount
        {
            get { return _received; }
        }

        public int LastActivityTick
        {
            get { return _lastActivity; }
        }

        public IPEndPoint ResolvedEndPoint
        {
            get
            {
                if (_endPoint == null)
                    return null;
                return _endPoint;
            }
        }

        public EndPoint LocalEndPoint
        {
            get { return _socket.LocalEndPoint; }
        }

        /// <summary>
        /// Prefers the endpoint recorded by the constructor and otherwise asks the socket.
        /// </summary>
        public EndPoint RemoteEndPoint
        {
            get
            {
                if (_endPoint != null)
                    return _endPoint;
                return _socket.RemoteEndPoint;
            }
        }

        public ISocket RawSocket
        {
            get { return _socket; }
        }

        public TlsSocket SecureSocket
        {
            get { return _tlsSocket; }
        }

        /// <summary>
        /// Repeated calls do nothing once `_closed` is set. In secure mode only the TLS socket is
        /// closed, since it was built around `_socket`.
        /// </summary>
        public void Close()
        {
            if (_closed)
                return;
            if (_secure)
            {
                _tlsSocket.Close();
                _closed = true;
                _secure = false;
                GC.SuppressFinalize(this);
            }
            else
            {
                _socket.Close();
                _closed = true;
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// The handler and level are always stored, so StartTls can apply them later. While not
        /// secure nothing else happens. Once secure, OnTlsDebug is subscribed only when a handler
        /// first arrives. A later non-null handler only updates the level. A null handler sets the
        /// level to None and unsubscribes.
        /// </summary>
        public void SetTlsDebug(TlsDebugLevel level, FtpTlsDebugEventHandler handler)
        {
            _debugHandler = handler;
            _tlsDebugLevel = level;
            if (!_secure)
                return;
            if (_tlsDebugHandler == null)
            {
                if (handler == null)
                    return;
                _tlsDebugHandler = new TlsDebugEventHandler(OnTlsDebug);
                _tlsSocket.DebugLevel = level;
                _tlsSocket.Debug += _tlsDebugHandler;
            }
            else if (handler != null)
            {
                _tlsSocket.DebugLevel = level;
            }
            else
            {
                _tlsSocket.DebugLevel = TlsDebugLevel.None;
                _tlsSocket.Debug -= _tlsDebugHandler;
                _tlsDebugHandler = null;
            }
        }

        /// <summary>
        /// The handler is read once into a local and checked for null before use. Events are tagged
        /// as coming from the control connection and passed on with the Ftp owner as sender. Raw
        /// data is included only when the TLS event supplies it.
        /// </summary>
        private void OnTlsDebug(object sender, TlsDebugEventArgs e)
        {
            FtpTlsDebugEventHandler ftpTlsDebugEventHandler = _debugHandler;
            if (ftpTlsDebugEventHandler == null)
                return;
            byte[] rawData = e.GetRawData();
            FtpTlsDebugEventArgs e2;
            if (rawData == null)
            {
                e2 = new FtpTlsDebugEventArgs(FtpConnection.Control, e);
            }
            else
            {
                e2 = new FtpTlsDebugEventArgs(FtpConnection.Control, e, rawData);
            }

            ftpTlsDebugEventHandler(_ftp, e2);
        }

        /// <summary>
        /// `_activeSocket` is switched and `_secure` set before negotiating, so the SetTlsDebug
        /// call below actually attaches to the new TLS socket. If negotiation fails, `_secure` is
        /// cleared and the TLS socket closed before the exception is rethrown.
        /// </summary>
        public void StartTls(TlsParameters parameters)
        {
            _ftp.WriteLog(LogLevel.Information, "Info", "Upgrading control connection to TLS/SSL.");

            _tlsSocket = new TlsSocket(_socket);
            _activeSocket = _tlsSocket;
            _secure = true;
            SetTlsDebug(_tlsDebugLevel, _debugHandler);

            _tlsSocket.Parameters = parameters;
            _tlsSocket.Timeout = _ftp.Timeout;

            IVerboseLogger iverboseLogger = _ftp.LogWriter;
            if (iverboseLogger != null)
            {
                _tlsSocket.LogWriter = new PrefixedVerboseLogger(iverboseLogger, _ftp.GetType(), _ftp.ReadBufferSize, null);
            }

            try
            {
                _tlsSocket.Negotiate();
            }
            catch
            {
                _secure = false;
                _tlsSocket.Close();
                throw;
            }
            _ftp.WriteLog(LogLevel.Information, "Info", "Control connection upgraded to TLS/SSL.");
        }

        /// <summary>
        /// Clearing `_secure` sends PollSocket and Close back to the raw `_socket`. The timeout is
        /// copied from the owner before Unprotect runs.
        /// </summary>
        public void StopTls()
        {
            _ftp.WriteLog(LogLevel.Information, "Info", "Downgrading control connection from TLS/SSL.");

            _secure = false;

            _tlsSocket.Timeout = _ftp.Timeout;
            _tlsSocket.Unprotect();
            _tlsSocket = null;

            _ftp.WriteLog(LogLevel.Information, "Info", "Control connection downgraded.");
        }

        /// <summary>
        /// Busy-waits in 1 ms sleeps, calling OnWaiting on every pass. It has no timeout of its
        /// own, so it relies on the async operation completing or failing.
        /// </summary>
        private void WaitFor(IAsyncResult asyncResult)
        {
            while (!asyncResult.IsCompleted)
            {
                _ftp.OnWaiting();
                System.Threading.Thread.Sleep(1);
            }
        }

		/// <summary>
		/// The first four bytes are sent as out-of-band data on the raw socket only when urgent is
		/// set and TLS is off. The "ABOR\r\n" line (offset 4, length 6) always goes through the
		/// active socket, so under TLS it is encrypted.
		/// </summary>
		public void SendAbort(bool urgent)
		{
			if (urgent && !_secure)
			{
				this._socket.Send(AbortCommand, 0, 4, SocketFlags.OutOfBand);
				this._ftp.LogData(LogLevel.Debug, "Info", "Sent data over control connection: ", AbortCommand, 0, 4);
			}
			this._activeSocket.Send(AbortCommand, 4, 6, SocketFlags.None);
			this._ftp.LogData(LogLevel.Debug, "Info", "Sent data over control connection: ", AbortCommand, 4, 6);
		}

        public void SendNoop()
        {
            this._activeSocket.Send(NoopCommand, 0, 6, SocketFlags.None);
            this._ftp.LogData(LogLevel.Debug, "Info", "Sent data over control connection: ", NoopCommand, 0, 6);
        }

        public void ResetState()
        {
            _state = 0;
            _currentResponse.Reset();
        }

		/// <summary>
		/// Returns false only when the raw socket reports it is not connected. Returns true when
		/// nothing arrives within the 1000 poll timeout. Otherwise the result of ReceiveData is
		/// returned.
		/// </summary>
		public bool PollForData()
		{
			if (this._socket.GetConnectionState() != SocketState.Connected)
			{
				return false;
			}
			if (!this._socket.Poll(1000, SocketSelectMode.SelectRead))
			{
				return true;
			}
			return this.ReceiveData();
		}

		/// <summary>
		/// Appends at offset `_received` into the 4096-byte buffer. A full buffer returns true
		/// without reading anything. A zero-byte receive means the peer closed the connection, so
		/// it logs and returns false.
		/// </summary>
		private bool ReceiveData()
		{
			int num = this._buffer.Length - this._received;
			if (num == 0)
			{
				return true;
			}
			int num2 = this._activeSocket.Receive(this._buffer, this._received, num, SocketFlags.None);
			this._lastActivity = Environment.TickCount;
            if (num2 == 0)
            {
                _ftp.WriteLog(LogLevel.Information, "Info", "Control connection closed.");
                return false;
            }

            this._ftp.LogData(LogLevel.Debug, "Info", "Received data over control connection: ", this._buffer, this._received, num2);
			this._received += num2;
			return true;
		}

        /// <summary>
        /// With flushing enabled, any reply already waiting is first drained through
        /// ReadResponseCore with a 50000 timeout. Its lines still reach OnResponseRead, but the
        /// drained reply is not returned to the caller.
        /// </summary>
        public void SendRaw(byte[] data)
        {
            if (_ftp.Settings.EnableControlConnectionFlushing)
                ReadResponseCore(50000);

            _activeSocket.Send(data, 0, data.Length, SocketFlags.None);

            _ftp.LogData(LogLevel.Debug, "Info", "Sent data over control connection: ", data, 0, data.Length);
        }

        /// <summary>
        /// If undecoded bytes are already buffered, the poll timeout becomes 0 so they are returned
        /// without waiting. The result is the byte count in `_buffer`, and 0 means nothing arrived.
        /// A TLS ConnectionClosed status becomes an FtpException with the ConnectionClosed status.
        /// </summary>
        private int FillBuffer(int timeout)
		{
			try
			{
                if (_received > 0)
					timeout = 0;

				if (PollSocket(timeout))
				{
					if (!ReceiveData())
					{
						throw new FtpException("The server has closed the connection.", FtpExceptionStatus.ConnectionClosed);
					}
					if (_received == 0)
					{
						_ftp.WriteLog(LogLevel.Debug, "Info", "No response available on control connection.");
					}
				}
				return _received;
			}
			catch (TlsException ex)
			{
				if (ex.Status == NetConnectionExceptionStatus.ConnectionClosed)
				{
					this._ftp.WriteLog(LogLevel.Information, "Info", "Control connection was forcibly closed.");
					throw new FtpException("The server has closed the connection.", ex, FtpExceptionStatus.ConnectionClosed);
				}
				throw;
			}
		}

        /// <summary>
        /// Polls the TLS socket in secure mode so that data already decrypted or buffered there is
        /// seen.
        /// </summary>
        private bool PollSocket(int timeout)
        {
            ISocket socket = _socket;
            if (_secure)
                socket = _tlsSocket;
            return socket.Poll(timeout, SocketSelectMode.SelectRead);
        }

		/// <summary>
		/// Decoded text already held in `_pending` counts as a pending response without touching
		/// the socket.
		/// </summary>
		public bool HasPendingResponse(int timeout)
		{
			try
			{
				if (_pending.Length > 0)
				{
					return true;
				}
				return PollSocket(timeout);
			}
			catch (TlsException ex)
			{
				if (ex.Status == NetConnectionExceptionStatus.ConnectionClosed)
				{
					this._ftp.WriteLog(LogLevel.Information, "Info", "Control connection was forcibly closed.");
					throw new FtpException("The server has closed the connection.", ex, FtpExceptionStatus.ConnectionClosed);
				}
				throw;
			}
		}

        /// <summary>
        /// Takes the next line out of `_pending`, accepting both CRLF and a bare LF. For example,
        /// with `_pending` = "220 Hi\r\n331", '\n' is at index 7 and index 6 is '\r', so text
        /// becomes "220 Hi", "220 Hi\r\n" is appended to response, and `_pending` becomes "331".
        /// The first line of a reply moves `_state` from 0 to 1.
        /// </summary>
        private bool ReadLine(ref string response, int timeout)
        {
            while (true)
            {
                if (_pending.Length > 0)
                {
                    int num2 = _pending.IndexOf('\n');
                    if (num2 >= 0)
                    {
                        string text;
                        if (num2 == 0)
                        {
                            text = "";
                        }
                        else if (_pending[num2 - 1] == '\r')
                        {
                            text = _pending.Substring(0, num2 - 1);
                        }
                        else
                        {
                            text = _pending.Substring(0, num2);
                        }

                        // If the owner unwraps a protected reply, text can hold several lines. CRs
                        // are stripped and each line is reported separately, while the whole text
                        // is appended as one entry.
                        if (_ftp.UnwrapProtectedReply(ref text))
                        {
                            text = text.Replace("\r", "");
                            string[] array = text.Split(new char[]
                            {
                                '\n'
                            });
                            for (int i = 0; i < array.Length; i++)
                                _ftp.OnResponseRead(array[i]);
                        }
                        else
                        {
                            _ftp.OnResponseRead(text);
                        }

                        response = response + text + "\r\n";
                        _pending = _pending.Substring(num2 + 1);

                        if (_state == 0)
                            _state = 1;

                        return true;
                    }
                }

                // When no complete line is available, it reads more bytes. A result of 0 means the
                // timeout passed with nothing, so it returns false and leaves `_pending` and
                // `_state` intact for a later resume.
                int num = FillBuffer(timeout);
                if (num == 0)
                    return false;

                // Each chunk is decoded with the owner's current encoding, and `_received` returns
                // to 0 because those bytes now live in `_pending`. If more than 65536 characters
                // build up without a line being taken, the read throws.
                _pending += _ftp.GetEffectiveEncoding().GetString(_buffer, 0, num);
                _received = 0;
                if (_pending.Length > 65536)
                    throw new FtpException("FTP response is too long.", FtpExceptionStatus.ServerProtocolViolation);
            }
        }

        public FtpResponse ReadResponse()
        {
            // Uses 1000000 as the timeout, compared with 50000 when SendRaw flushes.
            return ReadResponseCore(1000000);
        }

        private FtpResponse ReadResponseCore(int timeout)
        {
            // Accumulators are cleared only when starting a fresh reply. In states 1 and 2 a
            // previous partial reply is continued.
            if (_state == 0)
            {
                _response = "";
                _firstLineEnd = 0;
                _terminator = null;
                _currentResponse.Reset();
            }

            while (ReadLine(ref _response, timeout))
            {
                if (_state == 1)
                {
                    // The first line must be at least four characters long (a code plus a
                    // separator). For example, "200\r\n" gives index 3 and throws with detail
                    // "B3".
                    _firstLineEnd = _response.IndexOf("\r\n", StringComparison.Ordinal);
                    if (_firstLineEnd < 4)
                        throw new FtpException(String.Format("Invalid FTP response ({0}).", "B" + _firstLineEnd), FtpExceptionStatus.ServerProtocolViolation);

                    // Only the very first line on the connection is checked for an SSH banner.
                    if (!_greetingChecked)
                    {
                        _greetingChecked = true;
                        if (_response.StartsWith("SSH-", StringComparison.Ordinal))
                            throw new FtpException("AlsaVia FTP/SSL does not support SFTP/SSH protocol. " +
                                "Use AlsaVia SFTP or SSH component instead.", FtpExceptionStatus.ServerProtocolViolation);
                    }
                    // The fourth character decides the form. A space means a single-line reply, a
                    // hyphen starts a multiline reply, and 'E' is accepted only for a line
                    // beginning "27 Entering". That line is stored raw and given code 227.
                    switch (_response[3])
                    {
                        case 'E':
                            if (_response.StartsWith("27 Entering", StringComparison.Ordinal))
                            {
                                _currentResponse.SetRaw(_response, -1);
                                _currentResponse.SetCode(227);
                                _state = 0;
                                return _currentResponse.Copy();
                            }
                            throw new FtpException(String.Format("Invalid FTP response ({0}).", "A"), FtpExceptionStatus.ServerProtocolViolation);
                        case ' ':
                            _currentResponse.Parse(_response, _firstLineEnd);
                            _state = 0;
                            return _currentResponse.Copy();
                        case '-':
                            _currentResponse.Parse(_response, _firstLineEnd);
                            // For example, code 230 gives the terminator "\r\n230 ". The reply
                            // ends at the first later line that begins with "230 ".
                            _terminator = "\r\n" + _currentResponse.Code + " ";
                            _state = 2;
                            break;
                        default:
                            throw new FtpException(String.Format("Invalid FTP response ({0}).", "A"), FtpExceptionStatus.ServerProtocolViolation);
                    }
                }
                if (_state == 2)
                {
                    // The search starts at the first line's CRLF so that this CRLF can begin the
                    // match for the second line. The raw reply is set with num2 + 2, which points
                    // at the start of the final line.
                    int num2 = _response.IndexOf(_terminator, _firstLineEnd, StringComparison.Ordinal);
                    if (num2 >= 0)
                    {
                        _state = 0;
                        _currentResponse.SetRaw(_response, num2 + 2);
                        return _currentResponse.Copy();
                    }
                }
            }
            // Returns null when the lines ran out before a reply was complete. `_state` keeps the
            // partial progress.
            return null;
        }

        private bool _closed;
        private Ftp _ftp;
        private ISocket _socket;
        private IPEndPoint _endPoint;
        /// <summary>
        /// Holds raw bytes received but not yet decoded; `_received` counts them.
        /// </summary>
        private byte[] _buffer = new byte[4096];
        private string _response;
        private bool _secure;
        private TlsSocket _tlsSocket;
        /// <summary>
        /// Either `_socket` or `_tlsSocket`; all sends go through it.
        /// </summary>
        private ISocket _activeSocket;
        /// <summary>
        /// Decoded text not yet split into lines; it can hold the start of the next reply.
        /// </summary>
        private string _pending = "";
        private FtpResponse _currentResponse = new FtpResponse();
        private bool _greetingChecked;
        private int _firstLineEnd;
        private string _terminator;
        /// <summary>
        /// Tracks reply parsing: 0 before a reply, 1 after its first line, 2 while waiting for a
        /// multiline terminator.
        /// </summary>
        private int _state;
        private int _received;
        private int _lastActivity;
        private TlsDebugLevel _tlsDebugLevel = TlsDebugLevel.Important;
        private FtpTlsDebugEventHandler _debugHandler;
        private TlsDebugEventHandler _tlsDebugHandler;
    }
}
