using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text;
using AlsaVia;
using AlsaVia.Net;

internal class FtpControlConnection
{
    #region Constants

    // Maximum size of the unprocessed response text, used when receiving responses.
    private const int MaxResponseLength = 65536;

    // The number of bytes to receive each call, when receiving responses.
    private const int ReceiveBufferSize = 4096;

    #endregion
    #region OOB commands

    /// <summary>
    /// The first four bytes are two Telnet commands, interrupt process and data mark; the last six
    /// are the ABOR line. SendAbort splits the array at Length - 6, so the ABOR text must stay
    /// exactly six bytes at the end.
    /// </summary>
    private static readonly byte[] AbortCommand = new byte[] {
        // Telnet InteRupt Process command : IP (0xFFF4)
        255, 244, 255, 242,
        // ABOR
        65, 66, 79, 82,
        13, 10
    };

    /// <summary>
    /// Sent as-is on the active socket, so under TLS it goes through the encrypted channel like any
    /// other command.
    /// </summary>
    private static readonly byte[] NoopCommand = new byte[] {
        // NOOP
        78, 79, 79, 80,
        13, 10
    };

    #endregion
    #region Initialization

    /// <summary>
    /// Set once Close has run, so a second Close call does nothing.
    /// </summary>
    private bool m_closed;

    private Ftp m_ftp;

    private ISocket m_socket;

    /// <summary>
    /// Accumulates every line of the response being read, each ending in CRLF; reset only when a
    /// new response starts.
    /// </summary>
    private string m_responseText;

    /// <summary>
    /// True only between a successful Negotiate and Unsecure or Close; selects the TLS socket for
    /// polling and disables the out-of-band abort.
    /// </summary>
    private bool m_secure;

    // TLS/SSL connection.
    private TlsSocket m_tlsSocket;
    // The socket to use when reading and writing. This is either m_socket or m_tlsSocket.
    private ISocket m_activeSocket;

    // True if the banner has been read by now.
    private bool m_bannerRead;

    // The index of the end of the first response line.
    private int m_firstLineEnd;

    // The marker of the end of the final/last response line.
    private string m_endMarker;

    // The state of reading the response.
    private int m_readState;

    /// <summary>
    /// Raw bytes read but not yet decoded; m_received counts how many are valid from index 0.
    /// </summary>
    private byte[] m_receiveBuffer = new byte[ReceiveBufferSize];

    private int m_received;

    // The current response.
    private FtpResponse m_response = new FtpResponse();

    // The received text that has not been processed yet.
    private string m_pending = "";

    // The time of the last transmission.
    private int m_lastActivity;

    // The delegate to use when debugging data transmitted.
    private FtpTlsDebugEventHandler m_tlsDebugHandler;

    /// <summary>
    /// Non-null only while subscribed to the TLS socket's Debug event; used to tell a first
    /// subscription from an update or a removal.
    /// </summary>
    private TlsDebugEventHandler m_tlsDebugEventHandler;

    /// <summary>
    /// Kept so that a TLS socket created later by Secure gets the level chosen before it existed.
    /// </summary>
    private TlsDebugLevel m_tlsDebugLevel = TlsDebugLevel.Normal;

    /// <summary>
    /// Returns a copy of the current response.
    /// </summary>
    /// <returns></returns>
    public FtpResponse GetLastResponse()
    {
        return m_response.Clone();
    }

    /// <summary>
    /// Gets whether the banner has been read.
    /// </summary>
    public bool BannerRead
    {
        get { return m_bannerRead; }
    }

    /// <summary>
    /// 0 = no response started, 1 = a line has been read but the first line is not yet parsed, 2 =
    /// inside a multi-line response waiting for its end marker.
    /// </summary>
    public int ReadState
    {
        get { return m_readState; }
    }

    public int BufferedBytes
    {
        get { return m_received; }
    }

    public int LastActivity
    {
        get { return m_lastActivity; }
    }

    /// <summary>
    /// Gets the local endpoint of the connection.
    /// </summary>
    public EndPoint LocalEndPoint
    {
        get { return m_socket.LocalEndPoint; }
    }

    /// <summary>
    /// Gets the remote endpoint of the connection.
    /// </summary>
    public EndPoint RemoteEndPoint
    {
        get { return m_socket.RemoteEndPoint; }
    }

    /// <summary>
    /// Gets the underlying socket used by the control connection.
    /// </summary>
    public ISocket Socket
    {
        get { return m_socket; }
    }

    /// <summary>
    /// Gets the TLS socket used by the control connection.
    /// </summary>
    public TlsSocket SecureSocket
    {
        get { return m_tlsSocket; }
    }

    /// <summary>
    /// Uses the given factory when present, otherwise the proxy's socket. With an FTP-level proxy
    /// type the socket connects to the proxy host and port; in every other case it connects to host
    /// and port directly.
    /// </summary>
    public FtpControlConnection(Ftp ftp, ISocketFactory socketFactory, string host, int port)
    {
        if (socketFactory != null)
            m_socket = socketFactory.CreateSocket();
        else
            m_socket = ftp.ConnectionProxy.CreateSocket(null, ftp.Logger);

        // Set the active socket.
        m_activeSocket = m_socket;

        // Set the Ftp client.
        m_ftp = ftp;

        string remoteHost = ftp.ConnectionProxy.Host;
        int remotePort = ftp.ConnectionProxy.Port;

        // For the four FTP proxy types the proxy's own endpoint is kept, because the target host
        // is passed later through FTP commands instead of here.
        switch (ftp.ConnectionProxy.ProxyType)
        {
            case FtpProxyType.FtpSite:
                break;

            case FtpProxyType.FtpUser:
                break;

            case FtpProxyType.FtpOpen:
                break;

            case FtpProxyType.FtpDoubleLogin:
                break;

            default:
                remoteHost = host;
                remotePort = port;
                break;
        }

        // Connect the socket to the remote endpoint.
        ftp.OnConnecting();
        // Connects asynchronously and polls, so the Ftp object's waiting callback keeps running
        // during the connect.
        IAsyncResult result = m_socket.BeginConnect(remoteHost, remotePort, (AsyncCallback)null, null);
        try
        {
            WaitForCompletion(result);
            m_socket.EndConnect(result);
        }
        catch
        {
            // Frees the socket if the connect fails, since the object is never returned to the
            // caller.
            m_socket.Close();
            throw;
        }

        // Log
        m_ftp.WriteLog(LogLevel.Info, "Info", "Connection succeeded.");

        // Set the timestamp of the last transmission.
        m_lastActivity = Environment.TickCount;
    }

    /// <summary>
    /// Under TLS only the TLS socket is closed; the plain socket is closed only when no TLS is
    /// active.
    /// </summary>
    public void Close()
    {
        // Is the connection already closed?
        if (m_closed)
            return;

        // Is TLS/SSL in place?
        if (m_secure)
        {
            // Just close the TLS/SSL connection.
            m_tlsSocket.Close();

            // Set the state.
            m_closed = true;
            m_secure = false;

            GC.SuppressFinalize(this);
            return;
        }

        m_socket.Close();

        // Notifying the destructor is unneccessary.
        m_closed = true;
        GC.SuppressFinalize(this);
    }
    #endregion
    #region TLS/SSL

    /// <summary>
    /// Both values are stored even without TLS, so that Secure can apply them later. Passing a null
    /// handler unsubscribes and sets the TLS level to None.
    /// </summary>
    public void SetTlsDebug(TlsDebugLevel level, FtpTlsDebugEventHandler handler)
    {
        m_tlsDebugHandler = handler;
        m_tlsDebugLevel = level;

        // Don't bother if there's no secure connection.
        if (!m_secure)
            return;

        // Is this the first subscriber to the event?
        if (m_tlsDebugEventHandler == null)
        {
            // Has the event subscription be removed as well?
            if (handler == null)
                return;

            // Subscribe to the debug event.
            m_tlsDebugEventHandler = OnTlsDebug;
            m_tlsSocket.DebugLevel = level;
            m_tlsSocket.Debug += m_tlsDebugEventHandler;
        }
        // Is the event subscription being just updated?
        else if (handler != null)
        {
            m_tlsSocket.DebugLevel = level;
        }
        // Remove the subscription.
        else
        {
            // Unsubscribe from the debug event.
            m_tlsSocket.Debug -= m_tlsDebugEventHandler;
            m_tlsDebugEventHandler = null;
            m_tlsSocket.DebugLevel = TlsDebugLevel.None;
        }
    }

    /// <summary>
    /// Raises the Debug event.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The event arguments.</param>
    /// <remarks>
    /// This method passes the TLS debug event to the Ftp object in an Ftp-specific context.
    /// </remarks>
    private void OnTlsDebug(object sender, TlsDebugEventArgs e)
    {
        FtpTlsDebugEventHandler handler = m_tlsDebugHandler;
        if (handler == null)
            return;

        // Is the data provided?
        byte[] data = e.GetRawData();

        // Provide data where available.
        FtpTlsDebugEventArgs args;
        if (data == null)
            args = new FtpTlsDebugEventArgs(FtpConnection.Control, e);
        else
            args = new FtpTlsDebugEventArgs(FtpConnection.Control, e, data);

        handler(m_ftp, args);
    }

    /// <summary>
    /// The active socket is switched before Negotiate, so the handshake runs on the TLS socket. If
    /// negotiation fails, m_secure is cleared but m_activeSocket still refers to the closed TLS
    /// socket.
    /// </summary>
    public void Secure(TlsParameters parameters)
    {
        m_ftp.WriteLog(LogLevel.Info, "Info", "Upgrading control connection to TLS/SSL.");

        // Create the TLS connection.
        m_tlsSocket = new TlsSocket(m_socket);
        m_activeSocket = m_tlsSocket;
        m_secure = true;
        // Attaches any debug handler before negotiating, so the handshake itself can be traced.
        SetTlsDebug(m_tlsDebugLevel, m_tlsDebugHandler);

        // Setup.
        m_tlsSocket.Parameters = parameters;
        m_tlsSocket.Timeout = m_ftp.Timeout;

        // Setup logging.
        ILogger logger = m_ftp.Logger;
        if (logger != null)
            m_tlsSocket.Logger = new ConnectionLogger(logger, m_ftp.GetType(), m_ftp.LogObjectId, null);

        try
        {
            m_tlsSocket.Negotiate();
        }
        catch
        {
            // Revert to the unsecured socket.
            m_secure = false;
            m_tlsSocket.Close();
            throw;
        }

        m_ftp.WriteLog(LogLevel.Info, "Info", "Control connection upgraded to TLS/SSL.");
    }

    /// <summary>
    /// m_secure is cleared before Unprotect, so polling falls back to the plain socket.
    /// m_activeSocket still refers to the TLS socket.
    /// </summary>
    public void Unsecure()
    {
        m_ftp.WriteLog(LogLevel.Info, "Info", "Downgrading control connection from TLS/SSL.");

        m_secure = false;
        m_tlsSocket.Timeout = m_ftp.Timeout; // The Unprotect below sometimes blocks until the timeouts elapses (2.0.30.274).
        m_tlsSocket.Unprotect();
        m_tlsSocket = null;

        m_ftp.WriteLog(LogLevel.Info, "Info", "Control connection downgraded.");
    }

    #endregion
    #region Networking

    /// <summary>
    /// Busy-waits in 1 ms steps with no timeout of its own; it returns only when the operation
    /// completes.
    /// </summary>
    private void WaitForCompletion(IAsyncResult result)
    {
        while (!result.IsCompleted)
        {
            m_ftp.OnWaiting();
            Thread.Sleep(1);
        }
    }

    /// <summary>
    /// Sends the IAC ABOR command to the server.
    /// </summary>
    /// <param name="sendOutOfBand"></param>
    public void SendAbort(bool sendOutOfBand)
    {
        // Send the data as an out-of-band signal.
        if (sendOutOfBand && !m_secure)
        {
            // The Telnet prefix is sent as urgent data only on a plain connection, because
            // out-of-band bytes would bypass the TLS layer.
            m_socket.Send(AbortCommand, 0, AbortCommand.Length - 6, SocketFlags.OutOfBand);
            m_ftp.WriteLog(LogLevel.Debug, "Info", "Sent data over control connection: ", AbortCommand, 0, AbortCommand.Length - 6);
        }

        // Send the data over the main channel.
        m_activeSocket.Send(AbortCommand, AbortCommand.Length - 6, 6, SocketFlags.None);
        m_ftp.WriteLog(LogLevel.Debug, "Info", "Sent data over control connection: ", AbortCommand, AbortCommand.Length - 6, 6);
    }

    /// <summary>
    /// Sends a NOOP command to the server.
    /// </summary>
    public void SendNoop()
    {
        m_activeSocket.Send(NoopCommand, 0, NoopCommand.Length, SocketFlags.None);
        m_ftp.WriteLog(LogLevel.Debug, "Info", "Sent data over control connection: ", NoopCommand, 0, NoopCommand.Length);
    }

    /// <summary>
    /// Clears the current response.
    /// </summary>
    public void ClearResponse()
    {
        // Resetting to 0 makes the next ReadResponse drop any partly read multi-line response.
        m_readState = 0;
        m_response.Clear();
    }

    /// <summary>
    /// Checks whether the control connection is still open and reads any data the server has sent.
    /// </summary>
    public bool CheckConnection()
    {
        // Check whether we're relying on a connection.
        if (m_socket.GetConnectionState() != SocketState.Connected)
            return false;

        // Check if an error occured or the connection was closed.
        if (!m_socket.Poll(1000, SocketSelectMode.SelectRead))
            return true;

        // Check if the server sent any data as an attempt to identify any error conditions.
        return Receive();
    }

    /// <summary>
    /// Receives available data into the receive buffer.
    /// </summary>
    /// <returns><c>false</c> if the connection was closed; otherwise, <c>true</c>.</returns>
    private bool Receive()
    {
        int free = m_receiveBuffer.Length - m_received;
        if (free == 0)
            return true;

        int count = m_activeSocket.Receive(m_receiveBuffer, m_received, free, SocketFlags.None);
        m_lastActivity = Environment.TickCount;
        if (count == 0)
        {
            m_ftp.WriteLog(LogLevel.Info, "Info", "Control connection closed.");
            return false;
        }

        m_received += count;
        m_ftp.WriteLog(LogLevel.Debug, "Info", "Received data over control connection: ", m_receiveBuffer, m_received - count, count);
        return true;
    }

    /// <summary>
    /// With flushing enabled, a reply that is already waiting is read and dropped first, using a 50
    /// ms wait, so a stale line is not taken as the reply to this command.
    /// </summary>
    public void Send(byte[] data)
    {
        // Do we need to empty the receive buffer?
        if (m_ftp.Settings.EnableControlConnectionFlushing)
            ReadResponse(50000);

        // Send the data over the network.
        m_activeSocket.Send(data, 0, data.Length, SocketFlags.None);
        m_ftp.WriteLog(LogLevel.Debug, "Info", "Sent data over control connection: ", data, 0, data.Length);
    }

    /// <summary>
    /// Receives the response from the server.
    /// </summary>
    /// <returns></returns>
    private int Receive(int timeout)
    {
        // We are not using the more efficient Socket.Available property to find out how much data is available.
        // Apparently a Linux socket implementation problem (2.0.30.284).

        try
        {
            // Do not wait when there's data in the receive buffer already.
            if (m_received > 0)
                timeout = 0;

            if (PollReceive(timeout))
            {
                // Receive a response and add it to the receive buffer.
                bool received = Receive();
                // A readable socket that returns zero bytes means the server closed the
                // connection.
                if (!received)
                    throw new FtpException("The server has closed the connection.", FtpExceptionStatus.ConnectionClosed);

                // Is there no response to return?
                if (m_received == 0)
                    m_ftp.WriteLog(LogLevel.Debug, "Info", "No response available on control connection.");
            }

            return m_received;
        }
        catch (TlsException ex)
        {
            // Detect a forcible connection close.
            if (ex.Status == NetworkSessionExceptionStatus.ConnectionClosedAbruptly)
            {
                // Log
                m_ftp.WriteLog(LogLevel.Info, "Info", "Control connection was forcibly closed.");

                // Throw new FTP exception.
                throw new FtpException("The server has closed the connection.", ex, FtpExceptionStatus.ConnectionClosed);
            }
            throw;
        }
    }

    /// <summary>
    /// Tests whether there's data pending on the command channel.
    /// </summary>
    private bool PollReceive(int microSeconds)
    {
        // Under TLS the TLS socket is polled, because decrypted data may already be buffered there
        // while the raw socket shows nothing.
        ISocket socket = m_socket;
        if (m_secure)
            socket = m_tlsSocket;
        return socket.Poll(microSeconds, SocketSelectMode.SelectRead);
    }

    /// <summary>
    /// Checks if there's data pending on the command channel.
    /// </summary>
    public bool IsDataAvailable(int microSeconds)
    {
        // Text already decoded but not yet split into lines counts as available, even when the
        // socket has nothing new.
        try
        {
            // The last receive call read all available data, and only part of the buffer was processed.
            if (m_pending.Length > 0)
                return true;

            return PollReceive(microSeconds);
        }
        catch (TlsException ex)
        {
            // Detect a forcible connection close.
            if (ex.Status == NetworkSessionExceptionStatus.ConnectionClosedAbruptly)
            {
                // Log
                m_ftp.WriteLog(LogLevel.Info, "Info", "Control connection was forcibly closed.");

                // Throw new FTP exception.
                throw new FtpException("The server has closed the connection.", ex, FtpExceptionStatus.ConnectionClosed);
            }
            throw;
        }
    }

    /// <summary>
    /// Reads a line of the response into the response text.
    /// </summary>
    private bool ReadLine(ref string response, int timeout)
    {
        // Whether there's sufficient data to process, or a new response is to be read.
        while (true)
        {
            // If there is data in the buffer, process it.
            if (m_pending.Length > 0)
            {
                int index = m_pending.IndexOf('\n');
                if (index >= 0)
                {
                    string line;
                    // Extract the line.
                    if (index == 0)
                        line = "";
                    else if (m_pending[index - 1] == '\r')
                        line = m_pending.Substring(0, index - 1);
                    else
                        line = m_pending.Substring(0, index);

                    // Check if there is a protocol incompatibility.
                    if (m_ftp.FixResponseLine(ref line))
                    {
                        // Remove the last \r, introduced due to a server violation.
                        line = line.Replace("\r", "");

                        // Go throught the lines.
                        string[] lines = line.Split('\n');
                        for (int i = 0; i < lines.Length; i++)
                            m_ftp.OnResponseLineRead(lines[i]);
                    }
                    else
                        m_ftp.OnResponseLineRead(line);

                    // Process the line.
                    response = response + line + "\r\n";
                    // The text after the newline is kept for the next call, since one receive can
                    // hold several lines.
                    m_pending = m_pending.Substring(index + 1);

                    // Marks that a first line is waiting to be parsed, unless a multi-line
                    // response is already in progress.
                    if (m_readState == 0)
                        m_readState = 1;

                    return true;
                }
            }

            // Receive more data.
            int received = Receive(timeout);

            // Is there no data?
            if (received == 0)
                return false;

            // Add the bytes to the buffer.
            m_pending = m_pending + m_ftp.GetEncoding().GetString(m_receiveBuffer, 0, received);
            m_received = 0;

            // Ensure the buffer doesn't grow too large if the parsing fails for some malformed response from the server.
            if (m_pending.Length > MaxResponseLength)
                throw new FtpException("FTP response is too long.", FtpExceptionStatus.ServerProtocolViolation);
        }
    }

    /// <summary>
    /// Reads a response from the server.
    /// </summary>
    /// <returns></returns>
    public FtpResponse ReadResponse()
    {
        // A one-second wait, since the timeout is in microseconds.
        return ReadResponse(1000000);
    }

    /// <summary>
    /// Reads a (final or incomplete) response from the server.
    /// Returns null if no response was found, or,
    /// in case of no timeout, the first response from the server.
    /// </summary>
    private FtpResponse ReadResponse(int timeout)
    {
        // Do we need to start a new response?
        if (m_readState == 0)
        {
            // Clear any old responses.
            m_responseText = "";
            m_firstLineEnd = 0;
            m_endMarker = null;
            m_response.Clear();
        }

        while (true)
        {
            // Read a response from the server to the receive buffer.
            if (!ReadLine(ref m_responseText, timeout))
                return null;

            // Is the response line too short?
            // Examples of correct responses:
            //   230 Restarting at 0.
            //   227 Entering Passive Mode (10,1,1,10,130,4)
            // We process the first line only once.
            if (m_readState == 1)
            {
                // We need a response awaiting to process.
                m_firstLineEnd = m_responseText.IndexOf("\r\n", StringComparison.Ordinal);
                // The first line must hold at least a three-digit code and a separator character
                // before CRLF.
                if (m_firstLineEnd < 4)
                    throw new FtpException(string.Format("Invalid FTP response ({0}).", "B" + m_firstLineEnd), FtpExceptionStatus.ServerProtocolViolation);

                // Check for a banner, only once (i.e. first by definition).
                if (!m_bannerRead)
                {
                    // No banner now.
                    m_bannerRead = true;

                    // Detect protocol incompatiblility.
                    if (m_responseText.StartsWith("SSH-", StringComparison.Ordinal))
                        throw new FtpException("AlsaVia FTP/SSL does not support SFTP/SSH protocol. Use AlsaVia SFTP or SSH component instead.", FtpExceptionStatus.ServerProtocolViolation);
                }

                // Parse the response.
                m_response.ParseFirstLine(m_responseText, m_firstLineEnd);

                // Do we have a response code now?
                switch (m_responseText[3])
                {
                    // Single line response.
                    case ' ':
                        m_readState = 0;
                        return m_response.Clone();

                    // Multi-part response.
                    case '-':
                        // The response ends at a line starting with the same code followed by a
                        // space, e.g. "\r\n230 " for a reply that began "230-".
                        m_endMarker = string.Concat("\r\n", m_response.Code, " ");
                        m_readState = 2;
                        break;

                    // Incompatible response.
                    default:
                        throw new FtpException(string.Format("Invalid FTP response ({0}).", "A"), FtpExceptionStatus.ServerProtocolViolation);
                }
            }

            // 2. Termination marker (xxx )
            // If we are a multi-part response we come check this over and over again until
            // the final line is found.
            if (m_readState == 2)
            {
                // The search starts at the end of the first line, so the first line itself, whose
                // code is followed by '-', is never taken as the end.
                int index = m_responseText.IndexOf(m_endMarker, m_firstLineEnd, StringComparison.Ordinal);
                if (index >= 0)
                {
                    m_readState = 0;
                    // index + 2 skips the CRLF, so the last line is parsed from its code onward.
                    m_response.ParseLastLine(m_responseText, index + 2);
                    return m_response.Clone();
                }
            }
        }
    }

    #endregion
}
