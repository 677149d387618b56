/*
 * Runs the transport side of one SSH connection over a socket: it swaps identification lines, then
 * loops on reads that decrypt, check and dispatch binary packets by message number to transport
 * handling, key exchange, authentication or a bound service. Start sends the local version line
 * and arms a timer, and ReceiveData, OnReceived and ProcessReceived then chain asynchronous reads,
 * handing off to the thread pool when enough bytes are already buffered. Sends go through
 * SendPacket under syncRoot, which makes other threads wait on keyExchangeDone for higher message
 * numbers while a key exchange runs. Subclasses supply the key exchange and authenticator objects.
 * OnTimer enforces timeouts, rekeying and keep-alives, and Close and Disconnect tear the session
 * down.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

using global::FileSystem;

using AlsaVia;
using AlsaVia.Net.Protocols.Ssh.Packets;
using AlsaVia.Security;

namespace AlsaVia.Net.Protocols.Ssh {
     /// <summary>
     /// Abstract per-connection session. The mode passed to the constructor decides which side
     /// starts authentication: Direct waits for the peer's service request, and Session starts an
     /// authenticator itself after the first key exchange.
     /// </summary>
     [SuppressMessage("Microsoft.Performance", "CA1812")]
    internal abstract class SshSession : ISshServer {
        /// <summary>
        /// The timer fires every 60 seconds, so every timeout below is checked at most once a
        /// minute. A 30 second limit therefore triggers on the first tick after at least 30 idle
        /// seconds.
        /// </summary>
        private const int TimerPeriod = 60000;
        /// <summary>
        /// Compared in whole seconds (30000 / 1000 = 30) against idle time while the state is still
        /// VersionExchange.
        /// </summary>
        private const int VersionExchangeTimeout = 30000;
        /// <summary>
        /// Used both as the key exchange inactivity limit in OnTimer (120 seconds) and as the
        /// longest a non-worker sender waits on keyExchangeDone in SendPacket.
        /// </summary>
        private const int KeyExchangeTimeout = 120000;

        /// <summary>
        /// Protocol state: Created until Start, VersionExchange until the peer's identification
        /// line is parsed, AwaitingKexInit until the first NEWKEYS, then Established. Disconnecting
        /// is entered when a peer Disconnect arrives, and Closed is entered by Disconnect or Close.
        /// </summary>
        internal enum SessionState {
            Created,
            VersionExchange,
            AwaitingKexInit,
            Established,
            Disconnecting,
            Closed
        }

        /// <summary>
        /// Guards state, keyExchange, sendBuffer and the outbound transform. Monitor is reentrant,
        /// so StartKeyExchange and Stop can hold it while calling SendPacket or Disconnect, which
        /// take it again.
        /// </summary>
        private readonly object syncRoot;
        /// <summary>
        /// Starts signaled so sends are never blocked before the first negotiation.
        /// StartKeyExchange resets it and OnKeyExchangeFinished sets it again.
        /// </summary>
        private readonly ManualResetEvent keyExchangeDone;
        private readonly AsyncSocket transport;
        private readonly Type ownerType;
        private readonly int ownerId;
        private readonly ChannelType mode;
        /// <summary>
        /// Created disabled (due time -1) and only armed in Start, so no timeout check runs before
        /// the version line has been sent.
        /// </summary>
        private readonly Timer timer;
        private readonly int id;
        private readonly DateTime startedAt;
        private readonly EndPoint localEndPoint;
        private readonly EndPoint remoteEndPoint;

        /// <summary>
        /// Set to the thread dispatching a received packet for the length of that dispatch.
        /// SendPacket uses it so the receive path never blocks waiting for a key exchange that only
        /// that same path can finish.
        /// </summary>
        private Thread workerThread;

        /// <summary>
        /// Zero means the next packet header has not been decrypted yet. Otherwise it holds that
        /// packet's length across partial reads so the header is decrypted only once.
        /// </summary>
        private int pendingPacketLength;

        /// <summary>
        /// Position marks the first unconsumed byte and Length the end of the bytes received so
        /// far.
        /// </summary>
        private readonly ByteBuffer receiveBuffer;
        private InboundPacketTransform inboundTransform;
        private ISshRequestHandler inboundHandler;

        /// <summary>
        /// Reused for every send. Its encoded form is written ahead of channel data when a real
        /// cipher is active.
        /// </summary>
        private readonly OptionalDataPacket ignorePacket;
        private readonly ByteBuffer sendBuffer;
        private OutboundPacketTransform outboundTransform;
        private ISshRequestHandler outboundHandler;

        /// <summary>
        /// state drives protocol decisions, while phase is only what ISshServer.Phase reports.
        /// </summary>
        private SessionState state;

        private ConnectionPhase phase;
        private string name;
        private byte[] remoteVersion;
        private byte[] localVersion;
        /// <summary>
        /// Taken from the first completed key exchange only. Later rekeys keep the original value.
        /// </summary>
        private byte[] sessionIdentifier;

        /// <summary>
        /// Both init packets are non-null only while a negotiation is in progress. A non-null
        /// remoteKexInit makes a second peer KEXINIT a protocol error.
        /// </summary>
        private KexInitPacket localKexInit;
        private KexInitPacket remoteKexInit;
        /// <summary>
        /// Non-null from StartKeyExchange until NEWKEYS has been handled. While it is set,
        /// SendPacket holds back authentication and higher messages from other threads.
        /// </summary>
        private KeyExchange keyExchange;
        private SshAuthenticationHandler authentication;
        private SshService service;

        /// <summary>
        /// Tick values from Environment.TickCount. OnTimer only uses differences, and int
        /// subtraction stays correct across the counter's wrap-around for gaps under about 24 days.
        /// </summary>
        private int keyExchangeTime;
        private int lastActivity;
        /// <summary>
        /// Counts sent and received bytes since the last negotiation started or finished. OnTimer
        /// compares it with rekeyByteLimit.
        /// </summary>
        private long bytesSinceRekey;

        private IVerboseLogger logWriter;

        /// <summary>
        /// All four settings are in seconds and are read by OnTimer on each tick, so a change takes
        /// effect at the next tick. Any value below 10 turns that check off.
        /// </summary>
        private int inactivityTimeout;
        private int keepAliveInterval;
        private int authenticationTimeout;
        private int rekeyInterval;
        private long rekeyByteLimit;
        private bool negotiateOnStart;

        public event EventHandler Initialized;
        public event EventHandler Authenticated;
        public event EventHandler<DataEventArgs<Exception>> ErrorOccurred;

        /// <summary>
        /// CreateKeyExchange is called once per negotiation by StartKeyExchange.
        /// CreateAuthenticator is called on a ssh-userauth service request in Direct mode, or after
        /// the first key exchange in Session mode.
        /// </summary>
        internal abstract KeyExchange CreateKeyExchange();
        internal abstract KeyExchangeBase CreateVerifier(string keyExchangeAlgorithm, string hostKeyAlgorithm);
        internal abstract SshAuthenticationHandler CreateAuthenticator();

        /// <summary>
        /// Rejects a null socket and any kind other than Direct or Session. Endpoints are captured
        /// once here, so they stay readable after the transport closes.
        /// </summary>
        internal SshSession(Socket socket, Type ownerType, int ownerId, int id, ChannelType kind) {
            if (socket == null) {
                throw new ArgumentNullException("socket");
            }

            if (kind != ChannelType.Direct && kind != ChannelType.Session) {
                throw new ArgumentOutOfRangeException("kind");
            }

            this.syncRoot = new object();
            this.keyExchangeDone = new ManualResetEvent(true);
            // Stored in UTC.
            startedAt = DateTime.Now.ToUniversalTime();
            // Seeds the idle clock, so the version exchange timeout counts from construction.
            lastActivity = Environment.TickCount;

            transport = new AsyncSocket(socket);
            this.ownerType = ownerType;
            this.ownerId = ownerId;
            mode = kind;

            localEndPoint = transport.LocalEndPoint;
            remoteEndPoint = transport.RemoteEndPoint;
            this.id = id;

            receiveBuffer = new ByteBuffer();
            inboundTransform = new InboundPacketTransform();

            sendBuffer = new ByteBuffer();
            outboundTransform = new OutboundPacketTransform();

            ignorePacket = new OptionalDataPacket((byte[])null);
            // A due time of -1 keeps the timer stopped until Start calls Change.
            timer = new Timer(new TimerCallback(OnTimer), null, -1, TimerPeriod);

            // phase only reports progress: Connecting here, Authenticating once a key exchange
            // starts, Active after the first one, and Idle or Closed at the end.
            phase = ConnectionPhase.Connecting;
        }

        #region ISshServer members

        internal AsyncSocket Transport {
            get {
                return this.transport;
            }
        }

        public int Id {
            get {
                return this.id;
            }
        }

        /// <summary>
        /// Null until ProcessVersion has parsed the peer's identification line. It then holds the
        /// text after the second dash.
        /// </summary>
        public string Name {
            get {
                return this.name;
            }
        }

        /// <summary>
        /// Null until the first key exchange completes.
        /// </summary>
        public byte[] SessionIdentifier {
            get {
                return this.sessionIdentifier;
            }
        }

        EndPoint ISshServer.RemoteEndPoint {
            get {
                return this.remoteEndPoint;
            }
        }

        /// <summary>
        /// Returns an empty array until authentication has bound a service.
        /// </summary>
        IChannel[] ISshServer.GetChannels() {
            if (service == null) {
                return new IChannel[0];
            }
            return service.GetChannels();
        }

        /// <summary>
        /// Only a ChannelOpenHandler service supplies a value. With no service, or another service
        /// type, the result is null.
        /// </summary>
        object ISshServer.Tag {
            get {
                var handler = service as ChannelOpenHandler;
                if (handler == null) {
                    return null;
                }
                return handler.GetHostState();
            }
        }

        ConnectionPhase ISshServer.Phase {
            get {
                return this.phase;
            }
        }

        DateTime ISshServer.StartedAt {
            get {
                return this.startedAt;
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the logger.
        /// <para>Messages of the session are written to the log backend configured
        /// for this logger (for example into a text file).</para>
        /// </summary>
        public IVerboseLogger LogWriter {
            get {
                return this.logWriter;
            }
            set {
                logWriter = value;
            }
        }

        /// <summary>
        /// Gets or sets the idle timeout in seconds. The session is closed when the idle timeout is reached.
        /// </summary>
        /// <value>
        /// The idle timeout in seconds. Values below 10 disable the idle timeout.
        /// </value>
        public int InactivityTimeout {
            get {
                return this.inactivityTimeout;
            }
            // Not validated. OnTimer applies the below-10 cut-off when it reads the value.
            set {
                this.inactivityTimeout = value;
            }
        }

        /// <summary>
        /// Gets or sets the keep-alive interval in seconds. A keep-alive packet is sent when the interval is reached and no other data packets are received.
        /// </summary>
        /// <value>
        /// The keep-alive interval in seconds. Values below 10 disable keep-alive packets.
        /// </value>
        public int KeepAliveInterval {
            get {
                return this.keepAliveInterval;
            }
            set {
                this.keepAliveInterval = value;
            }
        }

        /// <summary>
        /// Gets or sets the authentication timeout in seconds. The session is closed when the authetication timeout is reached.
        /// </summary>
        /// <value>
        /// The authentication timeout in seconds. Values below 10 disable the authentication timeout.
        /// </value>
        public int AuthenticationTimeout {
            get {
                return this.authenticationTimeout;
            }
            set {
                this.authenticationTimeout = value;
            }
        }

        /// <summary>
        /// Gets or sets the rekey time in seconds. Key re-exhange is performed when the rekey time is reached.
        /// </summary>
        /// <value>
        /// The rekey time in seconds. Values below 10 disable rekey by time.
        /// </value>
        public int RekeyInterval {
            get {
                return this.rekeyInterval;
            }
            set {
                this.rekeyInterval = value;
            }
        }

        /// <summary>
        /// Gets or sets the rekey data limit in bytes. Key re-exhange is performed when the rekey data limit is reached.
        /// </summary>
        /// <value>
        /// The rekey data limit in bytes. The value 0 means rekey by cumulative size is disabled.
        /// </value>
        public long RekeyByteLimit {
            get {
                return this.rekeyByteLimit;
            }
            set {
                this.rekeyByteLimit = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the key exchange is started right after the local version has been sent.
        /// </summary>
        public bool NegotiateOnStart {
            get {
                return this.negotiateOnStart;
            }
            set {
                this.negotiateOnStart = value;
            }
        }


        #region Transport layer methods

        /// <summary>
        /// Drops the message when no logger is set or the level is below the logger's threshold.
        /// Otherwise it prefixes the session id, so session 7 logging "x" writes "Session 7: x".
        /// </summary>
        public void Log(LogLevel level, string message) {
            var w = logWriter;
            if (w == null) {
                return;
            }

            if (level < w.Level) {
                return;
            }

            w.Write(level, this.ownerType, this.ownerId, "SSH", string.Format("Session {0}: {1}", this.id, message));
        }

        /// <summary>
        /// Repeats the logger and level checks before formatting, so filtered messages never have
        /// their arguments formatted.
        /// </summary>
        public void LogFormat(LogLevel level, string format, params object[] arg) {
            var w = logWriter;
            if (w == null) {
                return;
            }

            if (level < w.Level) {
                return;
            }

            this.Log(level, Base32Util.FormatOrDefault(format, arg));
        }

        #endregion

        /// <summary>
        /// The new transform takes the current one as its predecessor. The handler replaces the
        /// previous outbound handler and runs on every later packet.
        /// </summary>
        internal void PushOutboundTransform(HashingAlgorithm hashAlgorithm, ICryptoTransform cipher, ISshRequestHandler handler) {
            this.outboundTransform = new OutboundPacketTransform(this.outboundTransform, hashAlgorithm, cipher);
            this.outboundHandler = handler;
        }

        /// <summary>
        /// Mirrors PushOutboundTransform for received packets. The handler is applied to each
        /// payload in HandlePacket.
        /// </summary>
        internal void PushInboundTransform(HashingAlgorithm hashAlgorithm, ICryptoTransform cipher, ISshRequestHandler handler) {
            this.inboundTransform = new InboundPacketTransform(this.inboundTransform, hashAlgorithm, cipher);
            this.inboundHandler = handler;
        }

        /// <summary>
        /// Sends one message. The loop retries after waiting because a key exchange may start or
        /// finish between attempts. Disconnecting lets only Disconnect through, and Closed drops
        /// every message. Exceptions are wrapped as SshException, except socket errors on the
        /// worker thread, which are rethrown as they are.
        /// </summary>
        internal void SendPacket(SshMessage message) {
            try {
                var type = message.MessageType;
                while (true) {
                    lock (this.syncRoot) {
                        switch (this.state) {
                        case SessionState.Disconnecting:
                            // This break only leaves the switch, so a Disconnect message goes on
                            // to be sent.
                            if (type == MessageType.Disconnect) {
                                break;
                            }
                            goto case SessionState.Closed;
                        case SessionState.Closed:
                            LogFormat(LogLevel.Info, "Ignoring outgoing packet {0}.", type);
                            return;
                        }

                        // Message numbers below UserAuthRequest are transport and key exchange
                        // traffic and may be sent mid-negotiation. Everything else goes out only
                        // when no negotiation is running.
                        if (type < MessageType.UserAuthRequest || this.keyExchange == null) {
                            int ignoreLength;
                            LogLevel level;
                            // sendBuffer is shared by all senders. The lock ensures it holds
                            // exactly one outgoing batch at a time.
                            this.sendBuffer.Reset();
                            switch (type) {
                            case MessageType.ChannelData:
                            case MessageType.ChannelExtendedData:
                                // With a real cipher, an ignore packet is encoded in front of
                                // channel data in the same buffer, and both go out in one Send.
                                if (!outboundTransform.IsNoneCipher) {
                                    ignoreLength = this.outboundTransform.WritePacket(this.ignorePacket, this.sendBuffer, this.outboundHandler);
                                } else {
                                    ignoreLength = 0;
                                }
                                level = LogLevel.Debug;
                                break;

                            default:
                                level = LogLevel.Debug;
                                ignoreLength = 0;
                                break;
                            }

                            int length = outboundTransform.WritePacket(message, this.sendBuffer, this.outboundHandler);
                            // Sends both packets together. For example a 32 byte ignore packet
                            // plus a 64 byte data packet gives a 96 byte send, and bytesSinceRekey
                            // grows by 96.
                            transport.Send(sendBuffer.GetBuffer(), 0, ignoreLength + length);
                            bytesSinceRekey += ignoreLength + length;

                            // Ignore messages do not refresh lastActivity, so they do not delay
                            // the idle and keep-alive checks in OnTimer.
                            if (type != MessageType.Ignore) {
                                this.lastActivity = Environment.TickCount;
                            }

                            if (ignoreLength > 0) {
                                LogFormat(level, "Sent packet {0} ({1} bytes).", GetMessageName(MessageType.Ignore), ignoreLength);
                            }

                            LogFormat(level, "Sent packet {0} ({1} bytes).", GetMessageName(type), length);
                            // After Disconnect only the send direction is shut, so reads can still
                            // finish.
                            if (type == MessageType.Disconnect) {
                                this.transport.Shutdown(SocketShutdown.Send);
                            }
                            return;
                        }
                    }

                    // The worker thread is the one that handles NEWKEYS, so waiting here would
                    // stall until the timeout. It fails at once instead.
                    if (this.workerThread == Thread.CurrentThread) {
                        throw new SshException(false, DisconnectReason.ByApplication, "Worker thread tried sending a packet not allowed in the current state.");
                    }
                    // Waits up to 120 seconds for OnKeyExchangeFinished, then loops to re-check
                    // state and retry.
                    if (!this.keyExchangeDone.WaitOne(KeyExchangeTimeout, true)) {
                        throw new SshException(false, DisconnectReason.ByApplication, "Timed out while waiting for a key exchange to complete.");
                    }
                }
            } catch (SshException ex) {
                // Errors on the worker thread are logged later by HandleError, so only other
                // threads log here before wrapping.
                if (this.workerThread != Thread.CurrentThread) {
                    LogFormat(LogLevel.Error, "Error while sending packet: {0}", ex);
                }
                throw new SshException(ex);
            } catch (SocketException ex2) {
                if (this.workerThread != Thread.CurrentThread) {
                    // Code 10053, which OnReceived reports as "Connection aborted.", is logged
                    // only as a warning. On a non-worker thread the error propagates only when the
                    // message expects a reply, so fire-and-forget sends fail quietly.
                    if ((int)ex2.SocketErrorCode == 10053) {
                        Log(LogLevel.Warning, ex2.Message);
                    } else {
                        LogFormat(LogLevel.Error, "Error while sending packet data: {0}", ex2);
                    }
                    if (message.IsReplyExpected) {
                        throw new SshException(false, DisconnectReason.ConnectionLost, "Error while sending packet data.");
                    }
                } else {
                    throw;
                }
            } catch (Exception ex3) {
                if (this.workerThread != Thread.CurrentThread) {
                    // A disposed transport is ignored for messages that expect no reply.
                    if (!message.IsReplyExpected && ex3 is ObjectDisposedException) {
                        return;
                    }
                    LogFormat(LogLevel.Error, "Error while sending packet: {0}", ex3);
                }
                throw new SshException(false, DisconnectReason.ByApplication, "Error while sending packet.", ex3);
            }
        }

        /// <summary>
        /// The identification is kept without CR LF in localVersion because it is later handed to
        /// the key exchange. The wire form adds CR LF.
        /// </summary>
        void SendVersion() {

            var version = AssemblyVersionHelper.GetVersion(GetType());
            string effectiveServerVersion = "SSH-2.0-AlsaViaSSH_" + version;
            LogFormat(LogLevel.Info, "Local SSH version: {0}", effectiveServerVersion);

            this.localVersion = Encoding.UTF8.GetBytes(effectiveServerVersion);
            byte[] bytes = Encoding.UTF8.GetBytes(effectiveServerVersion + "\r\n");
            this.transport.Send(bytes, 0, bytes.Length);

            // Runs while state is still Created. SendPacket only blocks Disconnecting and Closed,
            // so the KEXINIT goes out before the peer's version is read.
            if (this.negotiateOnStart) {
                this.StartKeyExchange();
            }
        }

        /// <summary>
        /// If enough unread bytes are already buffered, processing is queued to the thread pool so
        /// the current call returns first. Otherwise the buffer is compacted and an asynchronous
        /// read fills its free tail.
        /// </summary>
        void ReceiveData(int bytesNeeded) {
            var end = this.receiveBuffer.Length;
            var start = this.receiveBuffer.Position;
            if (end - start >= bytesNeeded) {
                ThreadPool.QueueUserWorkItem(new WaitCallback(this.ProcessQueued));
                return;
            }
            // A fully consumed buffer is reset. A partly consumed one is only shifted once over
            // 36000 bytes have been consumed. For example start 40000, end 40100 and need 200
            // shift 100 bytes to the front and read into offset 100.
            if (start > 0) {
                if (end == start) {
                    this.receiveBuffer.Reset();
                    end = (start = 0);
                } else if (start > 36000) {
                    this.receiveBuffer.DiscardPrefix(start);
                    end = this.receiveBuffer.Length;
                    start = 0;
                }
            }

            // Capacity covers at least the unread start plus the bytes needed. The read may take
            // more than that, up to the end of the array.
            this.receiveBuffer.EnsureCapacity(start + bytesNeeded);
            var array = this.receiveBuffer.GetBuffer();
            // start and end are captured now. OnReceived adds the received count to this end.
            this.transport.BeginReceive(array, end, array.Length - end, delegate(SocketException error, int count)
            {
                this.OnReceived(start, end, bytesNeeded, count, error);
            });
        }

        /// <summary>
        /// Continues a read started by ReceiveData. Known socket errors and a zero-byte read close
        /// the session without an error. Other socket errors are thrown into HandleError.
        /// </summary>
        void OnReceived(int start, int end, int bytesNeeded, int count, SocketException error) {

            try {
                if (error != null) {
                    string text;
                    // These four codes are treated as normal disconnects and only logged as
                    // warnings.
                    switch ((int)error.SocketErrorCode) {
                    case 10053:
                        text = "Connection aborted.";
                        break;
                    case 10054:
                        text = "Connection reset by peer.";
                        break;
                    case 10004:
                        text = "Connection terminated.";
                        break;
                    case 10058:
                        text = "Connection already closed.";
                        break;
                    default:
                        throw error;
                    }
                    Log(LogLevel.Warning, text);
                    Close(null);
                    return;
                }
                if (count == 0) {
                    Log(LogLevel.Warning, "Connection closed by the remote host.");
                    Close(null);
                    return;
                }
                // Received bytes count toward the rekey limit only once the session is
                // Established.
                if (this.state == SessionState.Established) {
                    this.bytesSinceRekey += (long)count;
                }
                end += count;
                // For example start 0, end 10, need 16 and count 4 gives end 14, which is 2 short,
                // so another read is issued. Length is updated first so that read appends after
                // the new bytes.
                if (end - start < bytesNeeded) {
                    this.receiveBuffer.Length = end;
                    ReceiveData(bytesNeeded);
                } else {
                    this.receiveBuffer.Length = end;
                    ProcessReceived();
                }
            } catch (Exception exception) {
                HandleError(exception);
            }
            return;

        }

        /// <summary>
        /// Thread-pool entry queued by ReceiveData. It routes failures to HandleError just as
        /// OnReceived does.
        /// </summary>
        void ProcessQueued(object stateInfo) {
            try {
                this.ProcessReceived();
            } catch (Exception exception) {
                this.HandleError(exception);
            }
        }

        /// <summary>
        /// Logs a non-SSH exception in full, an SshException flagged IsRemote by message only, and
        /// any other SshException with both. Failures while logging are swallowed so Close always
        /// runs.
        /// </summary>
        void HandleError(Exception exception) {
            try {
                var sshException = exception as SshException;
                if ( sshException == null) {
                    LogFormat(LogLevel.Error, "Error while processing packet: {0}", new object[] { exception });
                } else if (sshException.IsRemote) {
                    Log(LogLevel.Error, exception.Message);
                } else {
                    LogFormat(LogLevel.Error, "{0} Error: {1}", new object[] { exception.Message, exception });
                }
            } catch {
            }
            Close(exception);
        }

        /// <summary>
        /// Scans for the first LF. Lines that are shorter than four bytes or do not start with
        /// "SSH-" are discarded, and reading continues. For "SSH-2.0-abc\r\n" the LF is at 12, the
        /// CR is dropped so 11 bytes are read, and the CR LF pair is skipped.
        /// </summary>
        void ProcessVersion() {
            int i;
            bool flag = false;
            for (i = 0; i < this.receiveBuffer.Length; i++) {
                if (receiveBuffer[i] == 10) {
                    flag = true;
                    break;
                }
            }

            if (!flag) {
                // With no LF after more than 8192 bytes the peer is rejected. Otherwise one more
                // byte than is buffered is requested.
                if (receiveBuffer.Length > 8192) {
                    throw new SshException(true, DisconnectReason.ProtocolError, "Invalid welcome message.");
                }
                ReceiveData(receiveBuffer.Length + 1);
                return;
            }

            string str = null;
            byte[] array = null;
            flag = false;
            // Needs at least four bytes before the LF, the length of "SSH-".
            if (i > 3) {
                int num = i;
                if (receiveBuffer[num - 1] == 13) {
                    num--;
                }
                array = receiveBuffer.ReadBytes(num);
                str = Encoding.UTF8.GetString(array, 0, num);
                if (str.StartsWith("SSH-")) {
                    this.receiveBuffer.Skip(i + 1 - num);
                    flag = true;
                }
            }
            if (!flag) {
                // Removes the non-identification line and its LF, then waits for more data.
                this.receiveBuffer.DiscardPrefix(i + 1);
                ReceiveData(receiveBuffer.Length + 1);
                return;
            }
            this.remoteVersion = array;
            var text = str;
            LogFormat(LogLevel.Info, "Remote SSH version: {0}", text);
            // The state moves on before validation, so a rejection below is sent as a Disconnect
            // packet rather than as raw text.
            this.state = SessionState.AwaitingKexInit;

            // Accepts "SSH-2." versions and "SSH-1.99". Anything else is refused.
            if (!text.StartsWith("SSH-1.99") && !text.StartsWith("SSH-2.")) {
                throw new SshException(true, DisconnectReason.ProtocolVersionNotSupported, "Unsupported protocol version.");
            }
            // The name is everything after the second dash. If there is no second dash, IndexOf
            // returns -1, nameStart becomes 0, and the line is rejected.
            int nameStart = text.IndexOf('-', 4) + 1;
            // For "SSH-2.0-abc" the second dash is at 7, so the name is "abc". "SSH-2.0-" gives
            // nameStart 8, equal to the length, and is rejected.
            if (nameStart >= 4 && nameStart < text.Length) {
                this.name = text.Substring(nameStart);
                if (this.name.Length == 0) {
                    throw new SshException(true, DisconnectReason.ProtocolError, "Invalid welcome message.");
                }
            } else {
                throw new SshException(true, DisconnectReason.ProtocolError, "Invalid welcome message.");
            }

            // Does nothing if NegotiateOnStart already began a negotiation. The next read asks for
            // one cipher block so the first packet header can be decrypted.
            StartKeyExchange();
            ReceiveData(inboundTransform.AlignmentSize);
        }

        /// <summary>
        /// May be called once. The state check is locked, but the start-up steps are not. Any
        /// failure marks the session Closed, closes the socket and disposes the timer. Socket
        /// errors are rethrown as they are and other errors are wrapped.
        /// </summary>
        public void Start() {
            object obj = null;
            try {
                Monitor.Enter(obj = this.syncRoot);
                if (this.state != SessionState.Created) {
                    throw new InvalidOperationException("Session has already been started.");
                }
            } finally {
                Monitor.Exit(obj);
            }
            try {
                this.SendVersion();
                this.state = SessionState.VersionExchange;
                // Arms the periodic check only after the version line has gone out.
                this.timer.Change(TimerPeriod, TimerPeriod);
                // One byte is enough to start scanning for the identification line.
                this.ReceiveData(1);
            } catch (Exception ex) {
                this.phase = ConnectionPhase.Idle;
                this.state = SessionState.Closed;
                this.transport.Close();
                this.timer.Dispose();
                if (ex is SocketException) {
                    throw;
                }
                throw new SshException(false, DisconnectReason.ByApplication, "Session initialization failure.", ex);
            }
        }

        /// <summary>
        /// Dispatches on state: version parsing, ignoring data after close, or binary packet
        /// handling. When HandlePacket returns false the session closes, and otherwise the next
        /// header read begins.
        /// </summary>
        void ProcessReceived() {
            switch (this.state) {
            case SessionState.VersionExchange:
                this.ProcessVersion();
                return;
            case SessionState.Closed:
                this.Log(LogLevel.Warning, "Session closed.");
                return;
            default:
                if (this.pendingPacketLength == 0) {
                    this.pendingPacketLength = this.inboundTransform.DecryptHeader(this.receiveBuffer);
                    // The decrypted length must lie between one cipher block and 131072. For
                    // example 200000 is rejected as a protocol error.
                    if (this.pendingPacketLength > 131072) {
                        throw new SshException(true, DisconnectReason.ProtocolError, string.Format("Packet is too long ({0} bytes).", this.pendingPacketLength));
                    }
                    if (this.pendingPacketLength < this.inboundTransform.AlignmentSize) {
                        throw new SshException(true, DisconnectReason.ProtocolError, string.Format("Packet is too short ({0} bytes).", this.pendingPacketLength));
                    }
                }
                // Waits until the whole packet is buffered beyond Position. pendingPacketLength
                // keeps the header from being decrypted again.
                if (this.pendingPacketLength > this.receiveBuffer.Length - this.receiveBuffer.Position) {
                    this.ReceiveData(this.pendingPacketLength);
                    return;
                }
                // The result is used as the payload length for HandlePacket.
                int num = this.inboundTransform.VerifyMac(this.receiveBuffer, this.pendingPacketLength);
                bool flag = this.HandlePacket(this.pendingPacketLength, num);
                // Cleared before continuing so the next call decrypts a fresh header.
                this.pendingPacketLength = 0;
                if (flag) {
                    this.ReceiveData(this.inboundTransform.AlignmentSize);
                    return;
                }
                this.Log(LogLevel.Warning, "Connection close requested.");
                this.Close(null);
                return;
            }
        }

        /// <summary>
        /// Narrows receiveBuffer to the payload by skipping 5 bytes (the 4-byte packet length and
        /// 1-byte padding length), then dispatches by message number divided by 10. For example 94
        /// goes to group 9, the service, and 21 goes to group 2, transport. The finally block
        /// restores Length and moves Position to the next packet however much a handler read.
        /// </summary>
        private bool HandlePacket(int packetLength, int payloadLength) {
            this.lastActivity = Environment.TickCount;
            int savedLength = this.receiveBuffer.Length;
            int nextPosition = this.receiveBuffer.Position + packetLength;
            this.receiveBuffer.Skip(5);
            // Trims Length so handlers cannot read past the payload into padding or the next
            // packet.
            this.receiveBuffer.Length = this.receiveBuffer.Position + payloadLength;
            ByteBuffer payload;
            // The handler may return a different buffer, so later code reads from payload and not
            // from receiveBuffer.
            if (this.inboundHandler != null) {
                try {
                    payload = this.inboundHandler.Process(this.receiveBuffer);
                } catch (Exception ex) {
                    throw new SshException(true, DisconnectReason.CompressionError, "Error while decompressing data packet.", ex);
                }
            } else {
                payload = this.receiveBuffer;
            }
            int num = payload.Position;
            var messageType = (MessageType)payload.ReadByte();

            // Switches state before dispatch, so any reply is limited by SendPacket to a
            // Disconnect message.
            if (messageType == MessageType.Disconnect) {
                phase = ConnectionPhase.Closed;
                state = SessionState.Disconnecting;
            }
            LogFormat(LogLevel.Debug, "Received packet {0} ({1} bytes).", GetMessageName(messageType), packetLength);
            var verboseLogger = this.logWriter;
            // Payload bytes are dumped only when the logger level is below Debug.
            if (verboseLogger != null && verboseLogger.Level < LogLevel.Debug) {
                verboseLogger.Write(LogLevel.Verbose, ownerType, ownerId, "SSH", "Received packet data:", payload.GetBuffer(), num, payload.Length - num);
            }
            int group = (int)messageType / 10;
            workerThread = Thread.CurrentThread;
            bool result;
            try {
                switch (group) {
                case 0:
                case 1:
                case 2:
                    result = this.HandleTransportPacket(messageType, payload);
                    break;
                // Groups 3 and 4 (message numbers 30 to 49) go straight to the running key
                // exchange.
                case 3:
                case 4:
                    if (this.keyExchange == null) {
                        throw new SshException(true, DisconnectReason.ProtocolError, "No negotiation in progress.");
                    }
                    this.keyExchange.HandlePacket(messageType, payload);
                    result = true;
                    break;
                case 5:
                case 6:
                case 7:
                    if (this.authentication == null) {
                        throw new SshException(true, DisconnectReason.ProtocolError, "No authentication in progress.");
                    }
                    // Authentication messages are refused while a negotiation is running.
                    if (this.keyExchange != null) {
                        throw new SshException(true, DisconnectReason.ProtocolError, "Authentication protocol packet received while negotiation was in progress.");
                    }
                    // A false result is treated as authentication having completed, which binds
                    // the service.
                    if (!this.authentication.ProcessPacket(messageType, payload)) {
                        this.OnAuthenticated();
                    }
                    result = true;
                    break;
                default:
                    if (this.service == null) {
                        throw new SshException(true, DisconnectReason.ProtocolError, "No service started yet.");
                    }
                    this.service.HandleMessage(messageType, payload);
                    result = true;
                    break;
                }
            } catch (Exception ex) {
                var text = string.Format("Error while processing packet {0}.", messageType);
                var sshException = ex as SshException;
                if (sshException == null) {
                    throw new SshException(false, DisconnectReason.ProtocolError, text, ex);
                }
                if (sshException.IsFatal) {
                    throw new SshException(sshException);
                }
                throw new SshException(false, sshException.Reason, text + " " + sshException.Message, (Exception)sshException);
            } finally {
                workerThread = null;
                receiveBuffer.Length = savedLength;
                receiveBuffer.Position = nextPosition;
            }
            return result;
        }

        /// <summary>
        /// Handles message numbers 0 to 29. It returns false only for a peer Disconnect, which
        /// makes ProcessReceived close the session.
        /// </summary>
        private bool HandleTransportPacket(MessageType messageType, ByteBuffer buffer) {
            switch (messageType) {
            case MessageType.KexInit:
                // Only one peer KEXINIT is accepted per negotiation. OnKeyExchangeFinished clears
                // it again.
                if (this.remoteKexInit != null) {
                    throw new SshException(true, DisconnectReason.ProtocolError, "Key exchange is already in progress.");
                }
                this.remoteKexInit = new KexInitPacket(buffer);
                this.OnKexInitReceived();
                break;
            case MessageType.NewKeys:
                if (this.keyExchange == null) {
                    throw new SshException(true, DisconnectReason.ProtocolError, "No negotiation in progress.");
                }
                this.keyExchange.HandlePacket(messageType, buffer);
                // Called after the key exchange has processed NEWKEYS, so the new keys are in
                // place before the state becomes Established.
                this.OnKeyExchangeFinished();
                break;
            case MessageType.Disconnect:
                this.phase = ConnectionPhase.Closed;
                this.state = SessionState.Disconnecting;
                // The packet is parsed but not used. A Disconnect is sent back because
                // Disconnecting still allows that message.
                new DisconnectPacket(buffer);
                this.Disconnect("Disconnect requested by the remote side.", DisconnectReason.ByApplication);
                return false;
            case MessageType.Unimplemented:
                new UnimplementedPacket(buffer);
                throw new SshException(false, DisconnectReason.ByApplication, "Not implemented by the remote end.");
            case MessageType.Debug:
                new DebugPacket(buffer);
                break;

            case MessageType.ServiceRequest:
                // Only Direct mode accepts a service request, only once Established, only once,
                // and only for "ssh-userauth".
                if (this.mode != ChannelType.Direct) {
                    throw new SshException(true, DisconnectReason.ProtocolError, "Only the client can initiate an authentication.");
                }
                if (this.state != SessionState.Established) {
                    throw new SshException(true, DisconnectReason.ByApplication, "Authentication is only allowed over a secure channel.");
                }
                if (this.authentication != null) {
                    throw new SshException(true, DisconnectReason.ProtocolError, "Authentication is already in progress.");
                }
                var request = new ServiceRequestPacket(buffer);
                if (request.ServiceName != "ssh-userauth") {
                    throw new SshException(true, DisconnectReason.ServiceNotAvailable, "Requested service not supported.");
                }
                Log(LogLevel.Info, "Performing authentication.");
                authentication = this.CreateAuthenticator();
                authentication.Start();
                var accept = new ServiceAcceptPacket(request.ServiceName);
                // The accept is sent after the authenticator has started.
                SendPacket(accept);
                break;

            case MessageType.ServiceAccept:
                if (this.authentication == null) {
                    throw new SshException(true, DisconnectReason.ProtocolError, "No authentication in progress.");
                }
                this.authentication.ProcessPacket(messageType, buffer);
                break;
            case MessageType.Ignore:
                break;
            default:
                // Unknown transport messages get an Unimplemented reply carrying the inbound
                // sequence number less one.
                this.SendPacket(new UnimplementedPacket(inboundTransform.SequenceNumber - 1u));
                break;
            }
            return true;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public void StartKeyExchange() {
            object obj = null;
            try {
                Monitor.Enter(obj = this.syncRoot);
                if (this.keyExchange != null) {
                    return;
                }
                Log(LogLevel.Info, "Performing algorithm negotiation and key exchange.");
                phase = ConnectionPhase.Authenticating;
                var exchange = CreateKeyExchange();
                this.localKexInit = exchange.CreateKexInit();
                this.SendPacket(this.localKexInit);
                this.bytesSinceRekey = 0L;
                this.keyExchange = exchange;
                this.keyExchangeDone.Reset();
            } finally {
                Monitor.Exit(obj);
            }
        }

        /// <summary>
        /// If the peer started the negotiation, StartKeyExchange sends our KEXINIT first. Then both
        /// version strings and both init packets go to the key exchange.
        /// </summary>
        void OnKexInitReceived() {
            this.StartKeyExchange();
            this.keyExchange.StartKeyExchange(this.localVersion, this.remoteVersion, this.localKexInit, this.remoteKexInit);
        }

        /// <summary>
        /// Keeps the first session id, clears the negotiation state and wakes blocked senders.
        /// After the first exchange it raises Initialized, where an exception from a handler is
        /// only logged. In Session mode it also starts authentication.
        /// </summary>
        void OnKeyExchangeFinished() {
            object obj = null;
            try {
                Monitor.Enter(obj = this.syncRoot);
                if (this.sessionIdentifier == null) {
                    this.sessionIdentifier = this.keyExchange.SessionId;
                }
                this.keyExchange = null;
                this.remoteKexInit = null;
                this.localKexInit = null;
                this.state = SessionState.Established;
                this.keyExchangeTime = Environment.TickCount;
                this.bytesSinceRekey = 0L;
                this.keyExchangeDone.Set();
            } finally {
                Monitor.Exit(obj);
            }
            Log(LogLevel.Info, "Key exchange finished.");
            if (this.service == null) {
                this.phase = ConnectionPhase.Active;
                try {
                    var eventHandler = this.Initialized;
                    if (eventHandler != null) {
                        eventHandler(this, EventArgs.Empty);
                    }
                } catch (Exception exception) {
                    LogFormat(LogLevel.Error, "Error while raising 'Initialized' event: {0}", exception);
                }
                if (this.mode == ChannelType.Session && this.authentication == null) {
                    this.authentication = this.CreateAuthenticator();
                    this.authentication.Start();
                    return;
                }
            } else {
                // This branch runs when a service is already bound, which means the exchange was a
                // rekey.
                this.phase = ConnectionPhase.Closing;
            }
        }

        /// <summary>
        /// Takes the user name and the new service from the authenticator under the lock, then
        /// clears it, so authentication messages are refused from then on. The service is bound to
        /// this session before Authenticated is raised.
        /// </summary>
        void OnAuthenticated() {
            object obj = null;
            string text;
            try {
                Monitor.Enter(obj = this.syncRoot);
                text = this.authentication.UserName;
                this.service = this.authentication.CreateService();
                this.authentication = null;
            } finally {
                Monitor.Exit(obj);
            }
            if (this.mode == ChannelType.Direct) {
                LogFormat(LogLevel.Info, "Authenticated as '{0}' for '{1}'.", new object[]
                {
                    text,
                    this.service.ServiceName
                });
            } else {
                LogFormat(LogLevel.Info, "Authentication for '{0}' succeeded.", this.service.ServiceName);
            }
            this.phase = ConnectionPhase.Closing;
            this.service.Bind(this);
            try {
                var eventHandler = this.Authenticated;
                if (eventHandler != null) {
                    eventHandler(this, EventArgs.Empty);
                }
            } catch (Exception exception) {
                LogFormat(LogLevel.Error, "Error while raising 'Authenticated' event: {0}", exception);
            }
        }

        /// <summary>
        /// Runs at most one action per tick, in this order: version timeout, key exchange timeout,
        /// authentication timeout, inactivity, rekey, keep-alive. For example, with
        /// authenticationTimeout 300 and a key exchange finished at T, the first tick at or after
        /// T+300 seconds without a bound service disconnects.
        /// </summary>
        void OnTimer(object stateInfo) {
            int tickCount = Environment.TickCount;
            int idleSeconds = (tickCount - this.lastActivity) / 1000;
            if (this.state == SessionState.VersionExchange) {
                if (idleSeconds >= VersionExchangeTimeout / 1000) {
                    LogFormat(LogLevel.Warning, "Session initialization timed out after {0} seconds of inactivity.", idleSeconds);
                    Disconnect("Session initialization timed out.", DisconnectReason.ByApplication);
                }
                return;
            }
            if (keyExchange != null) {
                if (idleSeconds >= KeyExchangeTimeout / 1000) {
                    LogFormat(LogLevel.Warning, "Key exchange timed out after {0} seconds of inactivity.", idleSeconds);
                    Disconnect("Key exchange timed out.", DisconnectReason.KeyExchangeFailed);
                }
                return;
            }
            int secondsSinceKeyExchange = (tickCount - this.keyExchangeTime) / 1000;
            if (this.service == null) {
                // The authentication limit counts from the last key exchange. In Direct mode it
                // applies even before the peer has asked for authentication.
                if ((this.authentication != null || this.mode == ChannelType.Direct) && authenticationTimeout >= 10 && secondsSinceKeyExchange >= authenticationTimeout) {
                    LogFormat(LogLevel.Warning, "Closing session because of incomplete authentication after {0} seconds.", secondsSinceKeyExchange);
                    Disconnect("Closing session because of incomplete authentication.", DisconnectReason.ByApplication);
                }
                return;
            }
            if (this.inactivityTimeout >= 10 && idleSeconds >= this.inactivityTimeout) {
                LogFormat(LogLevel.Warning, "Closing session because of inactivity after {0} seconds.", idleSeconds);
                Disconnect("Closing session because of inactivity.", DisconnectReason.ByApplication);
                return;
            }
            // Rekeys when the interval has passed or the byte limit is reached. For example a
            // limit of 1000000 and 1048576 bytes counted starts a negotiation.
            if ((this.rekeyInterval >= 10 && secondsSinceKeyExchange >= this.rekeyInterval) || (this.rekeyByteLimit > 0L && this.bytesSinceRekey >= this.rekeyByteLimit)) {
                StartKeyExchange();
                return;
            }
            if (this.keepAliveInterval >= 10 && idleSeconds >= this.keepAliveInterval) {
                Log(LogLevel.Info, "Sending keep-alive packet.");
                // The keep-alive carries 4 random bytes.
                SendPacket(new OptionalDataPacket(System.Security.Cryptography.RandomNumberGenerator.GetBytes(4)));
            }
        }

        /// <summary>
        /// Holds the lock while disconnecting. Monitor is reentrant, so the nested locking in
        /// SendPacket and Disconnect still works.
        /// </summary>
        public void Stop() {
            object obj = null;
            try {
                Monitor.Enter(obj = this.syncRoot);
                Disconnect("Session closed.", DisconnectReason.ByApplication);
            } finally {
                Monitor.Exit(obj);
            }
        }

        /// <summary>
        /// In Created only raw text can be written because no packets have been exchanged yet. In
        /// VersionExchange nothing is sent. Later states send a Disconnect packet. The session is
        /// then always marked Closed and the socket closed.
        /// </summary>
        void Disconnect(string message, DisconnectReason reason) {
            if (this.state != SessionState.Closed) {
                try {
                    switch (this.state) {
                    case SessionState.Created: {
                        var bytes = Encoding.ASCII.GetBytes(message);
                        this.transport.Send(bytes, 0, bytes.Length);
                        break;
                    }
                
                    case SessionState.AwaitingKexInit:
                    case SessionState.Established:
                    case SessionState.Disconnecting: {
                        var disconnectPacket = new DisconnectPacket(reason, message);
                        this.SendPacket(disconnectPacket);
                        break;
                    }
                
                }
                } catch (ObjectDisposedException) {
                    Log(LogLevel.Info, "Disconnect message not sent, session already closed.");
                } catch (SocketException ex3) {
                    int num = (int)ex3.SocketErrorCode;
                    // Only code 10053 and a disposed socket are tolerated. Other socket errors are
                    // rethrown with the same code.
                    if (num != 10053) {
                        throw new SocketException(num);
                    }
                    Log(LogLevel.Info, "Disconnect message not sent, session already closed.");
                }
            }
            object obj = null;
            try {
                Monitor.Enter(obj = this.syncRoot);
                this.phase = ConnectionPhase.Idle;
                this.state = SessionState.Closed;
                try {
                    this.transport.Close();
                } catch (ObjectDisposedException) {
                }
            } finally {
                Monitor.Exit(obj);
            }
        }

        /// <summary>
        /// A fatal SshException sends its own reason, other non-socket errors send a generic
        /// message, and socket errors send nothing. The session is then marked closed, the timer
        /// disposed, and the service shut down outside the lock. ErrorOccurred is raised with the
        /// exception, which is null for a normal close. Every failure here is swallowed.
        /// </summary>
        void Close(Exception exception) {
            try {
                try {
                    if (exception != null) {
                        var sshException = exception as SshException;
                        if (sshException != null && sshException.IsFatal) {
                            Disconnect(sshException.Message, sshException.Reason);
                        } else if (!(exception is SocketException)) {
                            Disconnect("Internal server error.", DisconnectReason.ByApplication);
                        }
                    }
                } catch {
                }
                try {
                    SshService currentService;
                    object obj = null;
                    try {
                        Monitor.Enter(obj = this.syncRoot);
                        this.phase = ConnectionPhase.Idle;
                        this.state = SessionState.Closed;
                        this.transport.Close();
                        this.timer.Dispose();
                        currentService = this.service;
                    } finally {
                        Monitor.Exit(obj);
                    }
                    if (currentService != null) {
                        currentService.Shutdown();
                    }
                } catch (Exception ex) {
                    Log(LogLevel.Error, ex.Message);
                }
                try {
                    var eventHandler = this.ErrorOccurred;
                    if (eventHandler != null) {
                        eventHandler(this, new DataEventArgs<Exception>(exception));
                    }
                } catch (Exception raiseException) {
                    LogFormat(LogLevel.Error, "Error while raising 'Closed' event: {0}", new object[]
                    {
                        raiseException
                    });
                }
            } catch {
            }
        }

        /// <summary>
        /// Unlisted types fall back to their number, for example 99 gives "SSH_MSG_PACKET99".
        /// </summary>
        static string GetMessageName(MessageType messageType) {
            switch (messageType) {
            case MessageType.Disconnect:
                return "SSH_MSG_DISCONNECT";
            case MessageType.Ignore:
                return "SSH_MSG_IGNORE";
            case MessageType.Unimplemented:
                return "SSH_MSG_UNIMPLEMENTED";
            case MessageType.Debug:
                return "SSH_MSG_DEBUG";
            case MessageType.ServiceRequest:
                return "SSH_MSG_SERVICE_REQUEST";
            case MessageType.ServiceAccept:
                return "SSH_MSG_SERVICE_ACCEPT";
            case MessageType.KexInit:
                return "SSH_MSG_KEXINIT";
            case MessageType.NewKeys:
                return "SSH_MSG_NEWKEYS";
            case MessageType.KexDhInit:
                return "SSH_MSG_KEXDH_INIT";
            case MessageType.KexDhReply:
                return "SSH_MSG_KEXDH_REPLY";
            case MessageType.UserAuthRequest:
                return "SSH_MSG_USERAUTH_REQUEST";
            case MessageType.UserAuthFailure:
                return "SSH_MSG_USERAUTH_FAILURE";
            case MessageType.UserAuthSuccess:
                return "SSH_MSG_USERAUTH_SUCCESS";
            case MessageType.UserAuthBanner:
                return "SSH_MSG_USERAUTH_BANNER";
            case MessageType.UserAuthInfoResponse:
                return "SSH_MSG_USERAUTH_INFO_RESPONSE";
            case MessageType.GlobalRequest:
                return "SSH_MSG_GLOBAL_REQUEST";
            case MessageType.RequestSuccess:
                return "SSH_MSG_REQUEST_SUCCESS";
            case MessageType.RequestFailure:
                return "SSH_MSG_REQUEST_FAILURE";
            case MessageType.ChannelOpen:
                return "SSH_MSG_CHANNEL_OPEN";
            case MessageType.ChannelOpenConfirm:
                return "SSH_MSG_CHANNEL_OPEN_CONFIRMATION";
            case MessageType.ChannelOpenFailure:
                return "SSH_MSG_CHANNEL_OPEN_FAILURE";
            case MessageType.ChannelWindowAdjust:
                return "SSH_MSG_CHANNEL_WINDOW_ADJUST";
            case MessageType.ChannelData:
                return "SSH_MSG_CHANNEL_DATA";
            case MessageType.ChannelExtendedData:
                return "SSH_MSG_CHANNEL_EXTENDED_DATA";
            case MessageType.ChannelEof:
                return "SSH_MSG_CHANNEL_EOF";
            case MessageType.ChannelClose:
                return "SSH_MSG_CHANNEL_CLOSE";
            case MessageType.ChannelRequest:
                return "SSH_MSG_CHANNEL_REQUEST";
            case MessageType.ChannelSuccess:
                return "SSH_MSG_CHANNEL_SUCCESS";
            case MessageType.ChannelFailure:
                return "SSH_MSG_CHANNEL_FAILURE";
            }
            return "SSH_MSG_PACKET" + (int)messageType;
        }

        /// <summary>
        /// Builds a new array on each call, so a caller may change it without affecting others.
        /// </summary>
        public static string[] KeyExchangeAlgorithms() {
            return new string[]
            {
                "gss-gex-sha1-toWM5Slw5Ew8Mqkay+al2g==",
                "gss-group14-sha1-toWM5Slw5Ew8Mqkay+al2g==",
                "gss-group1-sha1-toWM5Slw5Ew8Mqkay+al2g==",
                "diffie-hellman-group-exchange-sha1",
                "diffie-hellman-group14-sha1",
                "diffie-hellman-group1-sha1"
            };
        }

        /// <summary>
        /// Also builds a new array on each call.
        /// </summary>
        public static string[] HostKeyAlgorithms() {
            return new string[]
            {
                "ssh-rsa",
                "ssh-dss"
            };
        }
    }
}
