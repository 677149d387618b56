/*
 * Runs one SFTP session over either an SSH channel or a raw socket: it negotiates the protocol
 * version, then turns each file operation into a numbered request packet and matches the reply
 * that comes back. One of the ___ddQ2C overloads must run first, because later requests and reply
 * parsing read the stored version reply. Synchronous operations go through Execute, which
 * registers the request id, sends, and waits. Pipelined reads and writes split the send and the
 * wait, so replies can arrive out of order. A shared table keyed by request id holds either a
 * placeholder, a data handler, or a reply that was read early by another waiter.
 */
using System;
using System.Globalization;
using AlsaVia.Net;

// ReSharper disable once CheckNamespace
namespace AlsaVia.Net
{
    internal class ___ddUDK
    {
        /// <summary>
        /// Starting size of the receive buffer; FillBuffer doubles it as often as needed to hold a
        /// larger packet.
        /// </summary>
        private const int InitialBufferSize = 32768;

        /// <summary>
        /// Upper bound on a whole packet, counting its 4-byte length prefix; ReadPacket rejects any
        /// length field above this minus 4.
        /// </summary>
        private const int MaxPacketLength = 2097152;

        private readonly Sftp _client;

        private System.Text.Encoding _encoding;

        private ___ddVDK _encodingMode;

        private int _protocolVersion;

        /// <summary>
        /// Set only when the mode is ___ddV3C; while it is set, the ___ddH4E setter is ignored.
        /// </summary>
        private bool _encodingLocked;

        /// <summary>
        /// At most one of _channel and _socket is set, by the ___ddQ2C overload that was called;
        /// sending, receiving and polling all prefer _channel when it is non-null.
        /// </summary>
        private ___ddW9J _channel;

        private ISocket _socket;

        /// <summary>
        /// Count of valid bytes at the start of _receiveBuffer. It can exceed the current packet,
        /// because one receive may pull in part of the next packet; ReadPacket shifts that
        /// remainder down.
        /// </summary>
        private int _receivedLength;

        private byte[] _receiveBuffer = new byte[InitialBufferSize];

        /// <summary>
        /// Serializes packet assembly, so the shared _packetWriter is never filled by two senders
        /// at once and packets are never interleaved on the wire.
        /// </summary>
        private readonly object _sendLock = new object();

        /// <summary>
        /// Only one thread reads from the transport at a time; it is always taken before
        /// _pendingRequests.SyncRoot, never the other way round.
        /// </summary>
        private readonly object _receiveLock = new object();

        /// <summary>
        /// Reusable buffer for outgoing packets; its encoding follows _encoding and is switched
        /// together with it.
        /// </summary>
        private readonly ___ddCVH _packetWriter;
        #region Properties
        /// <summary>
        /// Reply wait limit in milliseconds, compared against Environment.TickCount differences in
        /// WaitForReply.
        /// </summary>
        public int ___ddNBD
        {
            set
            {
                _timeout = value;
            }
        }

        /// <summary>
        /// Protocol version that the server reported; this is only valid after initialization,
        /// because it reads _versionReply.
        /// </summary>
        public int ___ddPSB
        {
            get
            {
                return _versionReply.___ddPSB;
            }
        }

        /// <summary>
        /// Shared counter advanced with Interlocked, so concurrent callers never get the same id
        /// before the counter wraps.
        /// </summary>
        private int _lastRequestId;

        /// <summary>
        /// Environment.TickCount at construction and at each successful receive in FillBuffer.
        /// </summary>
        private int _lastActivity;

        public System.Text.Encoding ___ddH4E
        {
            set
            {
                // With a locked encoding, the assignment is dropped silently instead of throwing.
                if (_encodingLocked)
                {
                    return;
                }
                _encoding = value;
                _packetWriter.___ddH4E = value;
            }
        }

        public int ___ddHHD
        {
            get
            {
                return _lastActivity;
            }
        }

        /// <summary>
        /// Masks the sign bit so the id stays positive, with one exception. When the counter wraps
        /// from int.MaxValue to int.MinValue, the mask yields 0, and 0 is replaced by 2147483648.
        /// The next call yields 1 again.
        /// </summary>
        private UInt32 NextRequestId()
        {
            uint requestId = (uint)(System.Threading.Interlocked.Increment(ref _lastRequestId) & int.MaxValue);
            if (requestId == 0)
            {
                requestId = unchecked(((uint)int.MaxValue) + 1);
            }

            return requestId;
        }

        private ___ddCMK _versionReply;

        #endregion

        private int _timeout = 60000;

        /// <summary>
        /// Values are one of three kinds: this session object as a placeholder for a plain request,
        /// a ___ddLFK handler for a streamed read, or a ___ddDVH reply that was read by a thread
        /// waiting for a different id.
        /// </summary>
        private readonly System.Collections.Hashtable _pendingRequests = new System.Collections.Hashtable();

        /// <summary>
        /// Set during initialization when the server advertises the posix-rename extension with
        /// value "1"; ___ddQ then uses the overwriting rename request.
        /// </summary>
        private bool _posixRenameSupported;

        // ReSharper disable once InconsistentNaming
        public ___ddUDK(Sftp client, System.Text.Encoding encoding, ___ddVDK encodingMode)
        {
            // ___ddV3C forces UTF-8 and locks it. ___ddOEK starts with UTF-8 but leaves the setter
            // usable. Any other mode keeps the caller's encoding.
            ___ddVDK mode = encodingMode;
            switch (mode)
            {
                case ___ddVDK.___ddV3C:
                    _encodingLocked = true;

                    encoding = System.Text.Encoding.UTF8;
                    break;
                case ___ddVDK.___ddOEK:
                    encoding = System.Text.Encoding.UTF8;
                    break;
            }

            _client = client;

            _encoding = encoding;
            _packetWriter = new ___ddCVH(encoding);

            // Version offered in the first packet: 3 when the client settings disable SFTP v4,
            // otherwise 4.
            _protocolVersion = client.Settings.DisableSftp4 ? 3 : 4;

            _encodingMode = encodingMode;
            _lastActivity = System.Environment.TickCount;
        }

        // ReSharper disable once InconsistentNaming
        public SftpServerType ___ddQ2C(___ddW9J channel, SftpServerType defaultServerType, ___ddS9J context)
        {
            _channel = channel;
            return Initialize(defaultServerType, context);
        }

        // ReSharper disable once InconsistentNaming
        public SftpServerType ___ddQ2C(ISocket socket, ___ddS9J context)
        {
            _socket = socket;
            return Initialize(SftpServerType.Unknown, context);
        }

        /// <summary>
        /// The version exchange bypasses the request table. It sends directly and reads one packet,
        /// because the version reply carries no request id for WaitForReply to match.
        /// </summary>
        private SftpServerType Initialize(SftpServerType defaultServerType, ___ddS9J context)
        {
            var request = new ___ddDMK(_protocolVersion);
            SendPacket(request, context);

            ___ddDVH reply;
            ReadPacket(out reply);

            // Hands the request type and reply to the client before the type check, so an
            // unexpected reply is still reported to it.
            _client.___ddYAD(request.GetType(), reply, context);
            EnsureReply(reply, typeof(___ddCMK));

            _versionReply = (___ddCMK)reply;
            _versionReply.___ddXLK = _encodingMode;

            // For any negotiated version above 3, both reading and writing switch to UTF-8, even
            // when the encoding was locked to something else.
            if (_versionReply.___ddPSB > 3)
            {
                _encoding = System.Text.Encoding.UTF8;
                _packetWriter.___ddH4E = System.Text.Encoding.UTF8;
            }

            string platformInfo = "";
            SftpServerType serverType;
            // Guesses the platform from the server's "newline" extension value: CRLF gives
            // Windows, LF gives Unix, absence gives the default type, and anything else gives
            // Unknown.
            switch (_versionReply.___ddGMK("newline"))
            {
                case "\r\n":
                    serverType = SftpServerType.Windows;
                    break;
                case "\n":
                    serverType = SftpServerType.Unix;
                    break;
                case null:
                    serverType = defaultServerType;
                    break;
                default:
                    serverType = SftpServerType.Unknown;
                    platformInfo = " on an unknown platform";
                break;
            }

            // A server that supports posix-rename is treated as Unix-like, overriding the newline
            // guess.
            if (_versionReply.___ddGMK("posix-rename@openssh.com") == "1")
            {
                serverType = SftpServerType.Unix;
                _posixRenameSupported = true;
            }

            switch (serverType)
            {
                case SftpServerType.Windows:
                    platformInfo = " on a Windows-like platform";
                break;
                case SftpServerType.Unix:
                    platformInfo = " on a Unix-like platform";
                break;
            }

            _client.___ddQAC(AlsaVia.LogLevel.Info, "Info", "Using SFTP v{0}{1}.", _versionReply.___ddPSB, platformInfo);

            return serverType;
        }

        // ReSharper disable once InconsistentNaming
        public ___ddAFK ___ddMPE(string path, ___ddXEK openMode, bool throwOnError, ___ddS9J context)
        {
            var requestId = NextRequestId();

            var request = new ___ddKMK(requestId, path, openMode, _versionReply);
            var reply = Execute(request, requestId, context);

            if (reply is ___ddZDK && ((___ddZDK)reply).___ddKHK == 2 && !throwOnError)
            {
                return null;
            }

            EnsureReply(reply, typeof(___ddMMK));

            var handleReply = (___ddMMK)reply;
            return new ___ddAFK(handleReply.___ddZLK);
        }

        // ReSharper disable once InconsistentNaming
        public ___ddAFK ___ddPFK(string path, bool throwOnError, out ___ddZDK error, ___ddS9J context)
        {
            var requestId = NextRequestId();

            var request = new ___ddLMK(requestId, path);
            var reply = Execute(request, requestId, context);

            error = reply as ___ddZDK;
            if (error != null && !throwOnError)
            {
                return null;
            }

            EnsureReply(reply, typeof(___ddMMK));

            var handleReply = (___ddMMK)reply;
            return new ___ddAFK(handleReply.___ddZLK);
        }

        // ReSharper disable once InconsistentNaming
        public void ___ddNZ(___ddAFK handle, bool ignoreErrors, ___ddS9J context)
        {
            var requestId = NextRequestId();

            var request = new ___ddNMK(requestId, handle.___ddW4);

            AlsaVia.Net.___ddDVH reply;
            try
            {
                reply = Execute(request, requestId, context);
            }
            catch
            {
                if (ignoreErrors)
                {
                    return;
                }

                throw;
            }

            EnsureReply(reply, null);
        }

        // ReSharper disable once InconsistentNaming
        public byte[] ___ddYYC(___ddAFK handle, long offset, int length, ___ddS9J context)
        {
            var requestId = NextRequestId();

            var request = new ___ddWDK(requestId, handle.___ddW4, offset, length);
            var reply = Execute(request, requestId, context);

            if (reply is ___ddZDK && ((___ddZDK)reply).___ddKHK == 1)
            {
                return new byte[0];
            }

            EnsureReply(reply, typeof(___ddYDK));

            var dataReply = (___ddYDK)reply;
            return dataReply.___ddRP;
        }

        // ReSharper disable once InconsistentNaming
        public void ___ddNFK(___ddAFK handle, long offset, int length, ___ddLFK dataHandler, ___ddS9J context)
        {
            var requestId = NextRequestId();
            dataHandler.___ddDJK = requestId;

            var request = new ___ddWDK(requestId, handle.___ddW4, offset, length);
            SendRequest(request, requestId, dataHandler, context);
        }

        // ReSharper disable once InconsistentNaming
        public int ___ddOFK(uint requestId, ___ddS9J context)
        {
            var reply = WaitForReply(requestId, false);

            _client.___ddYAD(typeof(___ddWDK), reply, context);

            if (reply is ___ddZDK && ((___ddZDK)reply).___ddKHK == 1)
            {
                return 0;
            }

            EnsureReply(reply, typeof(___ddYDK));

            var dataReply = (___ddYDK)reply;
            return dataReply.___ddC5;
        }

        // ReSharper disable once InconsistentNaming
        public void ___ddKZ(___ddAFK handle, long offset, byte[] buffer, int bufferOffset, int count, ___ddS9J context)
        {
            var requestId = NextRequestId();
            var request = new ___ddXDK(requestId, handle.___ddW4, offset, buffer, bufferOffset, count);
            var reply = Execute(request, requestId, context);

            EnsureReply(reply, null);
        }

        // ReSharper disable once InconsistentNaming
        public uint ___ddCFK(___ddAFK handle, long offset, byte[] buffer, int bufferOffset, int count, ___ddS9J context)
        {
            uint requestId = NextRequestId();

            var request = new ___ddXDK(requestId, handle.___ddW4, offset, buffer, bufferOffset, count);
            SendRequest(request, requestId, null, context);

            return requestId;
        }

        // ReSharper disable once InconsistentNaming
        public void ___ddDFK(uint requestId, ___ddS9J context)
        {
            var reply = WaitForReply(requestId, false);

            _client.___ddYAD(typeof(___ddXDK), reply, context);
            EnsureReply(reply, null);
        }

        // ReSharper disable once InconsistentNaming
        public SftpItem ___ddMFK(___ddAFK handle, ___ddJFK attributeFlags, bool throwOnError, ___ddS9J context)
        {
            var requestId = NextRequestId();
            var request = new ___ddOMK(requestId, handle.___ddW4, attributeFlags, _versionReply.___ddPSB);
            var reply = Execute(request, requestId, context);

            if (reply is ___ddZDK && !throwOnError)
            {
                return null;
            }

            EnsureReply(reply, typeof(___ddPMK));

            var attributesReply = (___ddPMK)reply;
            return new SftpItem(null, null, attributesReply.___ddKQB);
        }

        // ReSharper disable once InconsistentNaming
        public SftpItem ___ddL7J(string path, bool followLinks, bool throwIfMissing, bool throwIfDenied, ___ddJFK attributeFlags, out ___ddZDK error, ___ddS9J context)
        {
            var requestId = NextRequestId();

            var request = new ___ddQMK(requestId, path, followLinks, attributeFlags, _versionReply.___ddPSB);
            var reply = Execute(request, requestId, context);

            error = reply as ___ddZDK;
            // The && operators bind tighter than ||, so each status code pairs only with its own
            // flag.
            if (error != null && (error.___ddKHK == 2 && !throwIfMissing || error.___ddKHK == 10 && !throwIfMissing || error.___ddKHK == 3 && !throwIfDenied))
            {
                return null;
            }

            EnsureReply(reply, typeof(___ddPMK));

            var attributesReply = (___ddPMK)reply;
            return new SftpItem(path, path, attributesReply.___ddKQB);
        }

        // ReSharper disable once InconsistentNaming
        public void ___ddEGK(string path, SftpAttributes attributes, ___ddS9J context)
        {
            var requestId = NextRequestId();
            var request = new ___ddRMK(requestId, path, attributes, _versionReply);
            var reply = Execute(request, requestId, context);

            EnsureReply(reply, null);
        }

        // ReSharper disable once InconsistentNaming
        public void ___ddHNK(___ddAFK handle, SftpAttributes attributes, ___ddS9J context)
        {
            var requestId = NextRequestId();
            var request = new ___ddSMK(requestId, handle.___ddW4, attributes, _versionReply);
            var reply = Execute(request, requestId, context);

            EnsureReply(reply, null);
        }

        // ReSharper disable once InconsistentNaming
        public SftpItem[] ___ddTFK(___ddAFK handle, ___ddS9J context)
        {
            var requestId = NextRequestId();

            var request = new ___ddTMK(requestId, handle.___ddW4);
            var reply = Execute(request, requestId, context);

            if (reply is ___ddZDK && ((___ddZDK)reply).___ddKHK == 1)
            {
                return null;
            }

            EnsureReply(reply, typeof(___ddUMK));

            var nameReply = (___ddUMK)reply;
            return nameReply.___ddKRB;
        }

        // ReSharper disable once InconsistentNaming
        public void ___ddAGK(string path, ___ddS9J context)
        {
            uint requestId = NextRequestId();

            var request = new ___ddVMK(requestId, path);
            var reply = Execute(request, requestId, context);

            EnsureReply(reply, null);
        }

        // ReSharper disable once InconsistentNaming
        public void ___ddZFK(string path, ___ddS9J context)
        {
            var requestId = NextRequestId();

            var request = new ___ddWMK(requestId, path, _versionReply);
            var reply = Execute(request, requestId, context);

            EnsureReply(reply, null);
        }

        // ReSharper disable once InconsistentNaming
        public void ___ddEGA(string path, ___ddS9J context)
        {
            var requestId = NextRequestId();

            var request = new ___ddXMK(requestId, path);
            var reply = Execute(request, requestId, context);

            EnsureReply(reply, null);
        }

        // ReSharper disable once InconsistentNaming
        public void ___ddQ(string sourcePath, string targetPath, bool overwrite, ___ddS9J context)
        {
            var requestId = NextRequestId();

            ___ddDVH request;
            if (overwrite && _posixRenameSupported)
            {
                request = new ___ddHMK(requestId, sourcePath, targetPath);
            }
            else
            {
                request = new ___ddYMK(requestId, sourcePath, targetPath);
            }

            var reply = Execute(request, requestId, context);

            EnsureReply(reply, null);
        }

        // ReSharper disable once InconsistentNaming
        public string ___ddCGK(string path, ___ddS9J context)
        {
            var requestId = NextRequestId();

            var request = new ___ddZMK(requestId, path);
            var reply = Execute(request, requestId, context);

            EnsureReply(reply, typeof(___ddUMK));

            var nameReply = (___ddUMK)reply;
            var items = nameReply.___ddKRB;
            if (items.Length != 1)
            {
                throw new SftpException("A name reply with a single item was expected.", SftpExceptionStatus.ServerProtocolViolation);
            }

            return items[0].Name;
        }

        // ReSharper disable once InconsistentNaming
        public string ___ddBEK(string path, ___ddS9J context)
        {
            var requestId = NextRequestId();

            var request = new ___ddALK(requestId, path);
            var reply = Execute(request, requestId, context);

            if (reply is ___ddZDK && ((___ddZDK)reply).___ddKHK == 2)
            {
                return null;
            }

            EnsureReply(reply, typeof(___ddUMK));

            var nameReply = (___ddUMK)reply;
            var items = nameReply.___ddKRB;
            if (items.Length != 1)
            {
                throw new SftpException("A name reply with a single item was expected.", SftpExceptionStatus.ServerProtocolViolation);
            }

            return items[0].Name;
        }

        // ReSharper disable once InconsistentNaming
        public uint ___ddKGK()
        {
            var requestId = NextRequestId();

            var request = new ___ddALK(requestId, ".");
            SendRequest(request, requestId, null, null);

            return requestId;
        }

        // ReSharper disable once InconsistentNaming
        public bool ___ddJGK(uint requestId)
        {
            var reply = WaitForReply(requestId, true);
            if (reply is null)
            {
                return false;
            }

            _client.___ddYAD(typeof(___ddALK), reply, null);
            return true;
        }

        /// <summary>
        /// Accepts the reply when its type equals expectedType. A null expectedType accepts only a
        /// status reply with code 0. Any other non-status reply, or a code-0 status when a typed
        /// reply was expected, is a protocol violation. A status with a nonzero code becomes an
        /// SftpException built from that status.
        /// </summary>
        private static void EnsureReply(___ddDVH reply, Type expectedType)
        {
            if (reply.GetType() == expectedType)
            {
                return;
            }

            var status = reply as ___ddZDK;
            if (status == null)
            {
                throw new SftpException(string.Format(CultureInfo.InvariantCulture, "Unexpected reply {0} was received.", reply.GetType().Name), SftpExceptionStatus.ServerProtocolViolation);
            }

            if (status.___ddKHK == 0)
            {
                if (expectedType is null)
                {
                    return;
                }

                throw new SftpException(string.Format(CultureInfo.InvariantCulture, "Unexpected reply {0} was received.", reply.GetType().Name), SftpExceptionStatus.ServerProtocolViolation);
            }

            throw new SftpException(status);
        }

        private void SendPacket(___ddDVH packet, ___ddS9J context)
        {
            lock (_sendLock)
            {
                // Four zero bytes reserve room for the length prefix, which is only known after
                // the packet body is written.
                _packetWriter.SetLength(0);
                _packetWriter.WriteByte(0);
                _packetWriter.WriteByte(0);
                _packetWriter.WriteByte(0);
                _packetWriter.WriteByte(0);
                packet.___ddKZ(_packetWriter);

                var buffer = _packetWriter.GetBuffer();
                // The prefix counts the body only. Example: a 9-byte body leaves Length at 13, so
                // the prefix becomes 00 00 00 09 and 13 bytes are sent.
                int length = (int)(_packetWriter.Length - 4);
                buffer[0] = (byte)((length & 0xff000000) >> 24);
                buffer[1] = (byte)((length & 0x00ff0000) >> 16);
                buffer[2] = (byte)((length & 0x0000ff00) >> 8);
                buffer[3] = (byte)(length & 0x000000ff);

                if (_channel != null)
                {
                    _channel.___ddVWD(buffer, 0, length + 4);
                }
                else
                {
                    _socket.Send(buffer, 0, length + 4, System.Net.Sockets.SocketFlags.None);
                }

                // Clears the writer after sending, so the next packet always starts from an empty
                // buffer.
                _packetWriter.SetLength(0);
            }

            // The client is notified after the lock is released, so this call does not hold up
            // other senders.
            _client.___ddH1C(packet, context);
        }

        /// <summary>
        /// Registers the id before sending so a fast reply always finds an entry. If sending
        /// throws, the entry is removed so it does not linger. A duplicate id makes Hashtable.Add
        /// throw before anything is sent.
        /// </summary>
        private void SendRequest(___ddDVH request, uint requestId, ___ddLFK dataHandler, ___ddS9J context)
        {
            object handler;
            lock (_pendingRequests.SyncRoot)
            {
                handler = dataHandler ?? (object)this;
                _pendingRequests.Add(requestId, handler);
            }

            try
            {
                SendPacket(request, context);
            }
            catch
            {
                lock (_pendingRequests.SyncRoot)
                {
                    _pendingRequests.Remove(requestId);
                }

                throw;
            }
        }

        /// <summary>
        /// Send, then block until the reply arrives; the client sees every reply with its request
        /// type before the caller checks it.
        /// </summary>
        private ___ddDVH Execute(___ddDVH request, uint requestId, ___ddS9J context)
        {
            SendRequest(request, requestId, null, context);

            var reply = WaitForReply(requestId, false);

            _client.___ddYAD(request.GetType(), reply, context);

            return reply;
        }

        /// <summary>
        /// Loops one packet at a time. It first takes a reply stored earlier by another waiter.
        /// Otherwise it reads the next packet: if the id matches, it returns it; if not, it stores
        /// it in place of that request's handler for its own waiter to find.
        /// </summary>
        private ___ddDVH WaitForReply(uint requestId, bool poll)
        {
            int startTickCount = Environment.TickCount;
            while (true)
            {
                lock (_receiveLock)
                {
                    lock (_pendingRequests.SyncRoot)
                    {
                        if (_pendingRequests[requestId] is ___ddDVH storedReply)
                        {
                            _pendingRequests.Remove(requestId);
                            return storedReply;
                        }
                    }

                    // Poll mode returns null without reading when no bytes are buffered and the
                    // transport reports nothing readable. Buffered bytes skip this check, because
                    // they may already hold a whole packet.
                    if (poll && _receivedLength == 0)
                    {
                        bool ready;
                        if (_channel != null)
                        {
                            ready = _channel.___ddP4.Poll(0, SocketSelectMode.SelectRead);
                        }
                        else
                        {
                            ready = _socket.Poll(0, SocketSelectMode.SelectRead);
                        }

                        if (!ready)
                        {
                            return null;
                        }
                    }

                    uint receivedId;
                    ___ddDVH received;
                    receivedId = ReadPacket(out received);

                    lock (_pendingRequests.SyncRoot)
                    {
                        if (receivedId == requestId)
                        {
                            _pendingRequests.Remove(requestId);
                            return received;
                        }

                        var pending = _pendingRequests[receivedId];
                        // A missing entry, or one that already holds a reply, means a reply nobody
                        // is waiting for, or a second reply to the same request.
                        if (pending is null || pending is ___ddDVH)
                        {
                            throw new SftpException("Reply for an unknown request was received.", SftpExceptionStatus.ServerProtocolViolation);
                        }

                        _pendingRequests[receivedId] = received;
                    }
                }

                // A poll reads at most one packet. If that packet was for a different request, it
                // returns null and leaves that reply stored.
                if (poll)
                {
                    return null;
                }

                // Elapsed time uses int subtraction of tick counts, so it survives a TickCount
                // wraparound. The check runs only after a packet has been fully read, never during
                // a read.
                if (Environment.TickCount - startTickCount > _timeout)
                {
                    throw new SftpException("Timeout exceeded.", SftpExceptionStatus.ServerProtocolViolation);
                }
            }
        }

        /// <summary>
        /// Ensures at least requiredLength bytes are buffered. Example: with a 32768-byte buffer
        /// and 40000 required, the size doubles once to 65536, and the _receivedLength bytes
        /// already held are copied over. Each receive may fill all the free space, so it can
        /// overshoot into the next packet.
        /// </summary>
        private void FillBuffer(int requiredLength)
        {
            if (requiredLength > _receiveBuffer.Length)
            {
                int size = _receiveBuffer.Length;
                while (size < requiredLength)
                {
                    size *= 2;
                }

                var newBuffer = new byte[size];
                System.Array.Copy(_receiveBuffer, 0, newBuffer, 0, _receivedLength);
                _receiveBuffer = newBuffer;
            }

            while (_receivedLength < requiredLength)
            {
                int read;
                if (_channel != null)
                {
                    read = _channel.___ddSOD(_receiveBuffer, _receivedLength, _receiveBuffer.Length - _receivedLength);
                }
                else
                {
                    read = _socket.Receive(_receiveBuffer, _receivedLength, _receiveBuffer.Length - _receivedLength, System.Net.Sockets.SocketFlags.None);
                }

                // A zero-byte read is treated as the peer closing; the loop would otherwise spin
                // forever.
                if (read == 0)
                {
                    throw new SftpException("The server has closed the connection.", SftpExceptionStatus.ConnectionClosed);
                }

                _lastActivity = Environment.TickCount;
                _receivedLength += read;
            }
        }

        // ReSharper disable once InconsistentNaming
        public static uint ___ddE3D(byte[] buffer, int offset)
        {
            uint value = ((uint)buffer[offset] << 24) + ((uint)buffer[offset + 1] << 16) + ((uint)buffer[offset + 2] << 8) + buffer[offset + 3];
            return value;
        }

        private uint ReadPacket(out ___ddDVH reply)
        {
            int packetLength;
            while (true)
            {
                FillBuffer(4);

                uint length = ___ddE3D(_receiveBuffer, 0);
                // A valid length covers at least the type byte and a 4-byte id, so it is 5 or
                // more, and at most MaxPacketLength - 4, so that prefix plus body fits the limit.
                if (length >= 1 + 4 && length <= MaxPacketLength - 4)
                {
                    packetLength = unchecked((int)length) + 4;
                    if (packetLength <= MaxPacketLength)
                    {
                        FillBuffer(packetLength);
                        break;
                    }
                }

                // Once the version reply exists, a bad length is fatal. Before that, everything
                // buffered is logged, discarded, and the read retried.
                if (_versionReply != null)
                {
                    throw new SftpException(string.Format("Message with invalid length {0} was received.", length), SftpExceptionStatus.ServerProtocolViolation);
                }

                _client.___ddQAC(AlsaVia.LogLevel.Info, "Info", "Received invalid SFTP data, ignoring {0} bytes.", _receivedLength);
                _receivedLength = 0;
            }

            var packetType = _receiveBuffer[4];

            uint requestId;
            // The version packet, type 2, has no request id at offset 5, so it is reported as id
            // 0.
            if (packetType != 2)
            {
                requestId = ___ddE3D(_receiveBuffer, 5);
            }
            else
            {
                requestId = 0;
            }

            try
            {
                // A type-103 packet whose id maps to a ___ddLFK handler is streamed to that
                // handler instead of being parsed into a byte array. Type 103 with no such handler
                // falls through to the normal case below.
                if (packetType == 103)
                {
                    ___ddLFK dataHandler;
                    lock (_pendingRequests.SyncRoot)
                    {
                        dataHandler = _pendingRequests[requestId] as ___ddLFK;
                    }

                    if (dataHandler != null)
                    {
                        reply = HandleDataReply(dataHandler, _receiveBuffer, 4, packetLength - 4);
                        return requestId;
                    }
                }

                switch (packetType)
                {
                    case 2:
                        reply = new ___ddCMK(_receiveBuffer, 4, packetLength - 4, _encoding);
                        break;
                    case 101:
                        reply = new ___ddZDK(_receiveBuffer, 4, packetLength - 4, _encoding);
                        break;
                    case 102:
                        reply = new ___ddMMK(_receiveBuffer, 4, packetLength - 4, _encoding);
                        break;
                    case 103:
                        reply = new ___ddYDK(_receiveBuffer, 4, packetLength - 4, _encoding);
                        break;
                    case 104:
                        reply = new ___ddUMK(_receiveBuffer, 4, packetLength - 4, _encoding, _versionReply.___ddPSB, _encodingLocked);
                        break;
                    case 105:
                        reply = new ___ddPMK(_receiveBuffer, 4, packetLength - 4, _encoding, _versionReply.___ddPSB);
                        break;
                    default:
                        throw new SftpException(string.Format(CultureInfo.InvariantCulture, "Unsupported reply {0} was received.", packetType), SftpExceptionStatus.ServerProtocolViolation);
                }
            }
            finally
            {
                // Runs even when parsing throws, so the bad packet is dropped and any bytes that
                // follow it are moved to the front for the next read.
                _receivedLength -= packetLength;
                System.Array.Copy(_receiveBuffer, packetLength, _receiveBuffer, 0, _receivedLength);
            }

            return requestId;
        }

        /// <summary>
        /// The body starts with a type byte, a 4-byte id and a 4-byte data length, so fewer than 9
        /// bytes cannot hold one. A data length above 65536, or one that wraps negative after the
        /// cast, is rejected, as is one longer than the bytes that remain.
        /// </summary>
        private ___ddDVH HandleDataReply(___ddLFK dataHandler, byte[] buffer, int offset, int length)
        {
            if (length < 1 + 4 + 4)
            {
                throw new System.InvalidOperationException("Not enough data.");
            }

            offset += 1 + 4;
            length -= 1 + 4;

            int dataLength = (int)___ddE3D(buffer, offset);
            offset += 4;
            length -= 4;
            if (dataLength > 65536 || (dataLength < 0))
            {
                throw new System.InvalidOperationException("Data too long.");
            }

            if (dataLength > length)
            {
                throw new System.InvalidOperationException("Not enough data.");
            }

            try
            {
                // Once the target's ___ddZHK flag is set, later data for it is skipped, but a
                // reply is still built so the waiter completes.
                var target = dataHandler.___ddHK;
                if (!target.___ddZHK)
                {
                    var stream = target.___ddKLK;
                    // Inserts CR before each LF that does not follow a CR, tracking the last byte
                    // in ___ddLLK across packets. Example: with last byte 'x', "a\nb" is written
                    // as "a", CR, LF, then "b". With last byte 13, a leading LF is copied as it
                    // is.
                    if (target.___ddMLK)
                    {
                        int start = offset;
                        for (int i = 0; i < dataLength; i++)
                        {
                            int position = i + offset;
                            if (buffer[position] == 10 && target.___ddLLK != 13)
                            {
                                stream.Write(buffer, start, position - start);
                                stream.WriteByte(13);
                                stream.WriteByte(10);
                                start = position + 1;
                            }

                            target.___ddLLK = buffer[position];
                        }

                        stream.Write(buffer, start, dataLength + offset - start);
                    }
                    else
                    {
                        stream.Write(buffer, offset, dataLength);
                    }

                    // A chunk whose length differs from the handler's ___ddY5D sets ___ddZHK,
                    // which stops all later writes to this target.
                    if (dataHandler.___ddY5D != dataLength)
                    {
                        target.___ddZHK = true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A write failure is stored on the handler instead of thrown, so the packet is
                // still consumed and the receive buffer stays aligned.
                dataHandler.___ddHWC = ex;
            }

            return new ___ddYDK(dataHandler.___ddDJK, dataLength);
        }
    }
}
