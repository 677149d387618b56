/*
 * Wraps one POP3 connection. The constructor connects a socket, and UpgradeToTls can layer a
 * TlsSocket over it; from then on Poll, ReceiveBlock, Send and Close use the TLS socket instead of
 * the plain one. Responses are read into a single 4096-byte buffer. ReadLine cuts off
 * CRLF-terminated lines and leaves any extra bytes counted in _bufferedCount, and the next
 * ReceiveData hands those to its output stream before reading the network again. Waits poll in
 * short rounds and call the owner's CheckAbortAndTimeout between them, and traffic is logged
 * through the owner.
 */
namespace AlsaVia.Net {
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Text;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using AlsaVia.Mime;
    using AlsaVia.Mime.Headers;
    using IAsyncResult = System.IAsyncResult;

    internal class Pop3Channel {

        private const int BufferSize = 4096;
        private bool _disposed;
        private readonly ISocket _socket;
        private readonly EndPoint _remoteEndPoint;
        /// <summary>
        /// Number of bytes at the start of _buffer that were received but not yet consumed;
        /// ReadLine leaves them here and ReceiveData drains them first.
        /// </summary>
        private int _bufferedCount;

        private readonly Pop3 _owner;
        private TlsSocket _tlsSocket;
        private byte[] _buffer = new byte[BufferSize];

        /// <summary>
        /// Kept so that a level and handler set before TLS starts can be applied when UpgradeToTls
        /// creates the TLS socket.
        /// </summary>
        private TlsDebugLevel _tlsDebugLevel = TlsDebugLevel.Detailed;
        private TlsDebugEventHandler _tlsDebugHandler;
        /// <summary>
        /// Non-null only while OnTlsDebug is subscribed to the TLS socket's Debug event, so it is
        /// added or removed at most once.
        /// </summary>
        private TlsDebugEventHandler _tlsDebugForwarder;

        public ISocket Socket {
            get { return _socket; }
        }

        public EndPoint LocalEndPoint {
            get { return _socket.LocalEndPoint; }
        }

        public EndPoint RemoteEndPoint {
            get { return _remoteEndPoint; }
        }

        public TlsSocket SecureSocket {
            get { return _tlsSocket; }
        }

        public Pop3Channel(Pop3 owner, ISocketFactory socketFactory, string serverName, int serverPort) {
            socketFactory = SocketFactoryHelper.WithLogger(socketFactory, owner.Logger);
            _owner = owner;

            ISocket socket = socketFactory.CreateSocket();
            // Connects asynchronously and polls for completion, so abort and timeout checks can
            // run while the connect is pending.
            IAsyncResult asyncResult = socket.BeginConnect(serverName, serverPort, null, null);
            try {
                WaitForCompletion(asyncResult);
                socket.EndConnect(asyncResult);
                _remoteEndPoint = socket.RemoteEndPoint;
                _socket = socket;
            }
            catch {
                // A failed connect closes the new socket before rethrowing, so no half-connected
                // socket is kept.
                socket.Close();
                throw;
            }
            _owner.WriteLog(LogLevel.Info, "Info", "Connection succeeded.");
        }

        public void Close() {
            if (_disposed) {
                return;
            }

            // Once TLS is active, only the TLS socket (built over _socket) is closed; otherwise
            // the plain socket is closed.
            if (_tlsSocket != null) {
                _tlsSocket.Close();
                _disposed = true;
                GC.SuppressFinalize(this);
            }
            else {
                _socket.Close();
                _disposed = true;
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Always stores the level and handler so UpgradeToTls can reapply them; before TLS exists,
        /// nothing else happens.
        /// </summary>
        public void SetTlsDebug(TlsDebugLevel level, TlsDebugEventHandler handler) {
            _tlsDebugHandler = handler;
            _tlsDebugLevel = level;

            if (_tlsSocket == null) {
                return;
            }

            // The first non-null handler subscribes the forwarder; a later null handler sets the
            // level to None and unsubscribes it.
            if (_tlsDebugForwarder == null) {
                if (handler == null) {
                    return;
                }
                _tlsDebugForwarder = OnTlsDebug;
                _tlsSocket.DebugLevel = level;
                _tlsSocket.Debug += _tlsDebugForwarder;
            }
            else {
                if (handler != null) {
                    _tlsSocket.DebugLevel = level;
                }
                else {
                    _tlsSocket.DebugLevel = TlsDebugLevel.None;
                    _tlsSocket.Debug -= _tlsDebugForwarder;
                    _tlsDebugForwarder = null;
                }
            }
        }

        private void OnTlsDebug(
            object sender,
            TlsDebugEventArgs e) {
            // Copies the handler first so it cannot turn null between the check and the call; the
            // owner is passed on as the sender.
            TlsDebugEventHandler fn = _tlsDebugHandler;
            if (fn == null) {
                return;
            }
            fn(_owner, e);
        }

        public void UpgradeToTls(TlsParameters parameters) {
            _owner.WriteLog(LogLevel.Info, "Info", "Upgrading connection to TLS/SSL.");

            _tlsSocket = new TlsSocket(_socket);
            // Runs after _tlsSocket is assigned, so a handler stored earlier gets attached to the
            // new socket.
            SetTlsDebug(_tlsDebugLevel, _tlsDebugHandler);
            _tlsSocket.Parameters = parameters;
            _tlsSocket.Timeout = _owner.Timeout;

            IVerboseLogger logger = _owner.Logger;
            if (logger != null) {
                _tlsSocket.LogWriter = logger;
            }

            try {
                _tlsSocket.Negotiate();
            }
            catch {
                // On failed negotiation the TLS socket is closed and dropped, so later calls route
                // back to the plain socket.
                _tlsSocket.Close();
                _tlsSocket = null;
                throw;
            }
            _owner.WriteLog(LogLevel.Info, "Info", "Connection upgraded to TLS/SSL.");
        }

        private void WaitForCompletion(IAsyncResult asyncResult) {
            // Checks every 1 ms, calling CheckAbortAndTimeout on each round while the operation is
            // pending.
            int sleepTime = 1;
            while (!asyncResult.IsCompleted) {
                _owner.CheckAbortAndTimeout();
                Thread.Sleep(sleepTime);
            }
        }

        private bool Poll(int microSeconds) {
            if (_tlsSocket != null) {
                return _tlsSocket.Poll(microSeconds, SocketSelectMode.SelectRead);
            }
            return _socket.Poll(microSeconds, SocketSelectMode.SelectRead);
        }

        /// <summary>
        /// Feeds one block to output, preferring bytes left over by ReadLine, and returns how many
        /// bytes the stream reported as written, which can differ from the bytes read.
        /// </summary>
        public int ReceiveData(Pop3DataStream output, bool ignoreInvalidEndings) {
            int count;
            if (_bufferedCount > 0) {
                count = _bufferedCount;
                _bufferedCount = 0;
            }
            else {
                count = ReceiveBlock(_buffer, 0, _buffer.Length);
            }

            long written = output.BytesWritten;
            output.Write(_buffer, 0, count);
            count = (int)(output.BytesWritten - written);

            if (output.IsComplete) {
                // After the end of data, waits 10 ms (10000 µs); extra data is a protocol
                // violation unless invalid endings are ignored, in which case the stream is
                // finished instead.
                bool dataAvailable = Poll(10000);
                if (dataAvailable) {
                    if (!ignoreInvalidEndings) {
                        throw new Pop3Exception("Unexpected data following end of data.", Pop3ExceptionStatus.ServerProtocolViolation);
                    }
                    else {
                        output.Finish();
                    }
                }
            }
            else if (ignoreInvalidEndings) {
                // When ignoring invalid endings, a partial ending followed by 10 ms of silence is
                // taken as the end of data.
                bool dataAvailable = Poll(10000);
                if (output.HasPartialEnding && !dataAvailable) {
                    output.Finish();
                }
            }

            return count;
        }

        /// <summary>
        /// Returns one line without its CRLF; bytesReceived counts only bytes read from the network
        /// during this call, not ones already buffered.
        /// </summary>
        public string ReadLine(out int bytesReceived) {
            bytesReceived = 0;

            int lineEnd = FindLineEnd(_buffer, 0, _bufferedCount);
            while (lineEnd < 0) {
                int received = ReceiveBlock(_buffer, _bufferedCount, _buffer.Length - _bufferedCount);
                _bufferedCount += received;
                bytesReceived += received;

                lineEnd = FindLineEnd(_buffer, 0, _bufferedCount);
                if (lineEnd < 0) {
                    // A full 4096-byte buffer with no CRLF cannot grow, so the response is
                    // rejected.
                    if (_bufferedCount >= _buffer.Length) {
                        throw new Pop3Exception("POP3 response is too long.", Pop3ExceptionStatus.ServerProtocolViolation);
                    }
                }
                else {
                    break;
                }
            }

            // lineEnd points just past the LF. For example, with buffer "+OK\r\nab" (7 bytes),
            // lineEnd is 5 and the line is "+OK"; then the 2 bytes "ab" move to index 0 and
            // _bufferedCount becomes 2.
            string line = _owner.Encoding.GetString(_buffer, 0, lineEnd - 2);
            _bufferedCount -= lineEnd;
            Array.Copy(_buffer, lineEnd, _buffer, 0, _bufferedCount);
            return line;
        }

        private int ReceiveBlock(byte[] buffer, int offset, int count) {
            // Polls in 1-second rounds before the blocking Receive; CheckAbortAndTimeout runs on
            // each idle round, and at once if an abort is requested.
            while (true) {
                if (_owner.AbortRequested) {
                    _owner.CheckAbortAndTimeout();
                }
                bool ready = Poll(1000000);
                if (ready) {
                    break;
                }
                else {
                    _owner.CheckAbortAndTimeout();
                }
            }

            int received = 0;
            if (_tlsSocket != null) {
                received = _tlsSocket.Receive(buffer, offset, count, SocketFlags.None);
            }
            else {
                received = _socket.Receive(buffer, offset, count, SocketFlags.None);
            }

            // Zero bytes received means the server closed the connection.
            if (received == 0) {
                _owner.WriteLog(LogLevel.Info, "Info", "Connection closed.");
                throw new Pop3Exception("The server has closed the connection.", Pop3ExceptionStatus.ConnectionClosed);
            }

            _owner.WriteLog(LogLevel.Trace, "Info", "Received data: ", buffer, offset, received);
            return received;
        }

        public void Send(byte[] data) {
            byte[] buffer = data;
            int offset = 0;
            int count = buffer.Length;

            // Send may accept fewer bytes than asked, so the loop continues until all bytes are
            // sent.
            while (count > 0) {
                int sent;
                if (_tlsSocket != null) {
                    sent = _tlsSocket.Send(buffer, offset, count, SocketFlags.None);
                }
                else {
                    sent = _socket.Send(buffer, offset, count, SocketFlags.None);
                }

                _owner.WriteLog(LogLevel.Trace, "Info", "Sent data: ", buffer, offset, sent);

                offset += sent;
                count -= sent;
            }
        }

        private static int FindLineEnd(
            byte[] buffer,
            int offset,
            int count) {
            int end = offset + count;
            // Starts at offset+1 so buffer[i-1] stays in range; fewer than 2 bytes gives -1, and a
            // match returns the index just past the LF.
            for (int i = offset + 1; i < end; i++) {
                if (buffer[i] == 0x0a && buffer[i - 1] == 0x0d) {
                    return i + 1;
                }
            }
            return -1;
        }
    }
}
