/*
 * Accepts SSH connections, gives each one a session id, builds an SshServerTransport for it and
 * tracks it until the transport reports an error or a close. Modules are registered under their
 * subsystem name, and channel and tunnel requests from sessions are sent to them by that name. The
 * nested provider gives each transport its negotiation lists (key exchange, host key, cipher, MAC
 * and compression), built from SshOptions and the server's keys, and creates the matching
 * algorithm objects once a name is chosen. SshOptions and DiffieHellmanCache are read again on
 * every call, so replacing them affects only later handshakes. _sessionsLock guards the session
 * table.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using AlsaVia.Net.Protocols.Ssh;
using AlsaVia.Net.Servers.Core;
using AlsaVia.Security;
using AlsaVia.Security.Cryptography;
using global::FileSystem;
using Streams;

namespace AlsaVia.Net.Servers
{
    using StreamState = global::Streams.StreamState; // 019's AlsaVia.Net.StreamState would hide it
    /// <summary>
    /// Adds socket acceptance and session bookkeeping to ServerModuleHost, and admits only
    /// SshSubsystemModule instances as modules.
    /// </summary>
    class SshSubsystemHost : ServerModuleHost
    {
        /// <summary>
        /// Guards _sessions and _lastSessionId, which the accept path, the disconnect handler and
        /// the session queries all touch.
        /// </summary>
        private readonly object _sessionsLock = new object();
        private readonly Server _server;
        private readonly Type _serverType;
        private readonly int _serverId;
        /// <summary>
        /// Last id handed out; the next id search starts just after it.
        /// </summary>
        private int _lastSessionId;
        private SshParameters _sshParameters;
        /// <summary>
        /// Stays null until DiffieHellmanCache is assigned; after that the setter never stores
        /// null.
        /// </summary>
        private DiffieHellmanParametersCache _diffieHellmanParametersCache;
        /// <summary>
        /// Maps a session id to its ServerSession; the value is null while OnAccepted has reserved
        /// the id but not yet built the transport.
        /// </summary>
        private readonly Dictionary<int, ServerSession> _sessions;
        private readonly SshAlgorithmProvider _algorithmProvider;
        /// <summary>
        /// Keyed by SubsystemName, so each name has at most one module.
        /// </summary>
        private readonly Dictionary<string, SshSubsystemModule> _subsystems;
        public SshSubsystemHost(Server server) :
            base(server)
        {
            _server = server;
            _serverType = _server.GetType();
            _serverId = _server.Id;
            _sessions = new Dictionary<int, ServerSession>();
            _sshParameters = new SshParameters();
            _algorithmProvider = new SshAlgorithmProvider(server, this);
            _subsystems = new Dictionary<string, SshSubsystemModule>();
        }

        /// <summary>
        /// Both checks run before either collection changes, so a rejected module leaves
        /// _subsystems and the base registration as they were.
        /// </summary>
        protected internal override void Add(ServerModule module)
        {
            SshSubsystemModule subsystem = module as SshSubsystemModule;
            if (subsystem == null)
                throw new NotSupportedException("This module cannot be hosted as an SSH subsystem.");
            if (_subsystems.ContainsKey(subsystem.SubsystemName))
                throw new InvalidOperationException("Module of same kind is already bound.");
            _subsystems.Add(subsystem.SubsystemName, subsystem);
            base.Add(module);
        }

        /// <summary>
        /// The name entry is dropped only when the base actually removed the module; the cast
        /// relies on Add having admitted only SshSubsystemModule instances.
        /// </summary>
        protected internal override bool Remove(ServerModule module)
        {
            bool result;
            if (result = base.Remove(module))
                _subsystems.Remove(((SshSubsystemModule)module).SubsystemName);
            return result;
        }

        /// <summary>
        /// The setter turns null into a new empty cache, so after any assignment the getter returns
        /// a usable cache.
        /// </summary>
        internal DiffieHellmanParametersCache DiffieHellmanCache
        {
            get
            {
                return _diffieHellmanParametersCache;
            }

            set
            {
                _diffieHellmanParametersCache = value ?? new DiffieHellmanParametersCache();
            }
        }

        /// <summary>
        /// The constructor sets a default and the setter swaps null for new SshParameters, so this
        /// never returns null.
        /// </summary>
        internal SshParameters SshOptions
        {
            get
            {
                return _sshParameters;
            }

            set
            {
                _sshParameters = value ?? new SshParameters();
            }
        }

        /// <summary>
        /// A null name falls back to "shell". A name with no module, or a module whose StartChannel
        /// declines, yields null and a "Rejected" log entry. For example, a request for "sftp" with
        /// nothing registered under that name leaves subsystem null and returns null. Each accepted
        /// request gets its own new SshSubsystemSession.
        /// </summary>
        internal override ISshChannel OpenSubsystem(
            ServerUser user,
            ISshServer session,
            string subsystemName)
        {
            if (subsystemName == null)
                subsystemName = "shell";

            ISshChannel result = null;
            SshSubsystemModule subsystem;
            _subsystems.TryGetValue(subsystemName, out subsystem);
            if (subsystem != null)
            {
                SshSubsystemSession channel = new SshSubsystemSession(_server, subsystem, this, user);
                _server.LogSession(
                    LogLevel.Debug,
                    _serverType,
                    session.Id,
                    "Starting {0}({1}) subsystem.",
                    subsystem.GetType().Name,
                    channel.Id);
                // StartChannel may return null to decline, which falls through to the rejection
                // log below.
                result = subsystem.StartChannel(channel);
            }
            if (result == null)
            {
                _server.LogSession(
                    LogLevel.Debug,
                    _serverType,
                    session.Id,
                    "Rejected '{0}' subsystem.",
                    subsystemName);
            }
            return result;
        }

        /// <summary>
        /// Tunneling is enabled only when the module registered under "tunneling" is a
        /// TunnelingModule. That module is used only for the type check and its log name.
        /// TunnelChannel.Open does the work and its result is returned, with the callback passed
        /// through unchanged.
        /// </summary>
        internal override bool OpenTunnel(
            ServerUser user,
            ISshServer session,
            string host,
            int port,
            Action<ISshChannel> callback)
        {
            SshSubsystemModule subsystem;
            _subsystems.TryGetValue("tunneling", out subsystem);
            if (subsystem is TunnelingModule)
            {
                // The id comes from SshSubsystemSession's counter, so tunnel channels share the
                // numbering of subsystem channels in the logs.
                int id = SshSubsystemSession.NextId();
                _server.LogSession(
                    LogLevel.Debug,
                    _serverType,
                    session.Id,
                    "Starting {0}({1}) subsystem.",
                    subsystem.GetType().Name,
                    id);
                return TunnelChannel.Open(
                    _server,
                    user,
                    session,
                    id,
                    host,
                    port,
                    callback);
            }
            _server.LogSession(
                LogLevel.Debug,
                _serverType,
                session.Id,
                "Rejected tunneling request to '{0}:{1}'. Tunneling not enabled.",
                host,
                port);
            return false;
        }

        /// <summary>
        /// Returns all sessions managed by server host.
        /// </summary>
        /// <returns>Sessions.</returns>
        internal override IEnumerable<ServerSession> GetSessions()
        {
            // The copy is taken under the lock, so callers can enumerate it while sessions are
            // added or removed. It may contain null for ids reserved mid-accept.
            List<ServerSession> result = new List<ServerSession>();
            lock (_sessionsLock)
            {
                foreach (ServerSession session in _sessions.Values)
                    result.Add(session);
            }
            return result;
        }

        /// <summary>
        /// Returns server session with specified identifier.
        /// </summary>
        /// <returns>Session with specified ID, otherwise null.</returns>
        internal override ServerSession GetSession(int id)
        {
            lock (_sessionsLock)
            {
                ServerSession session;
                if (_sessions.TryGetValue(id, out session))
                    return session;
                return null;
            }
        }

        /// <summary>
        /// Closes and releases all sessions managed by server host.
        /// </summary>
        internal override void CloseAllSessions()
        {
            // Iterates a snapshot, so removals made while sessions close cannot disturb the loop.
            // The null check skips ids that OnAccepted has reserved but not yet filled.
            foreach (ServerSession session in GetSessions())
                if (session != null)
                    session.Close();
        }

        /// <summary>
        /// Runs in two phases. Setup reserves an id, builds the transport and registers it; a
        /// failure there logs and releases the id. Start then hooks events and starts the
        /// transport; a failure there also releases the id and is classified before being reported.
        /// </summary>
        protected internal override void OnAccepted(Socket socket)
        {
            EndPoint endPoint;
            int sessionId = -1;
            ISshServer session;
            try
            {
                // Get remote endpoint.
                endPoint = socket.RemoteEndPoint;
                _server.Log(
                    LogLevel.Debug,
                    "Accepted connection from {0}.",
                    endPoint);

                // Let listeners decide whether client should be accepted or rejected.
                ConnectingEventArgs connectedArgs = new ConnectingEventArgs(endPoint);
                // OnConnecting listeners may clear Accept; the socket is then closed before any
                // session id is reserved.
                _server.OnConnecting(connectedArgs);
                if (!connectedArgs.Accept)
                {
                    // Client rejected.
                    _server.Log(LogLevel.Debug, "Rejecting connection from {0}.", endPoint);
                    socket.Close();
                    return;
                }

                // Acquire session id.
                lock (_sessionsLock)
                {
                    // Advances the id and masks it to 20 bits, skipping ids still in use. For
                    // example, after 0xfffff the next candidate is (0x100000 & 0xfffff) = 0; if 0
                    // is taken, 1 is tried next.
                    do
                    {
                        _lastSessionId = (_lastSessionId + 1) & 0xfffff;
                    }
                    while (_sessions.ContainsKey(_lastSessionId));
                    sessionId = _lastSessionId;
                    // A null placeholder reserves the id, so a concurrent accept cannot pick it
                    // while the transport is built outside the lock.
                    _sessions.Add(sessionId, null);
                }

                // Create session.
                session = CreateSession(socket, sessionId);
                if (session == null)
                    throw new NotSupportedException("Unsupported protocol.");
                lock (_sessionsLock)
                    _sessions[sessionId] = new ServerSession(session);
            }
            catch (Exception x)
            {
                _server.Log(
                    LogLevel.Error,
                    "Error while initializing session: {0}",
                    x);
                // If the failure came before reservation, sessionId is still -1; masked ids are
                // never negative, so this Remove does nothing.
                lock (_sessionsLock)
                    _sessions.Remove(sessionId);
                return;
            }

            try
            {
                // Hook events.
                _server.LogSession(
                    LogLevel.Error,
                    _serverType,
                    sessionId,
                    "Started on connection from {0}.",
                    endPoint);
                // The log writer and the error handler are attached before Start, so events raised
                // during startup are still handled.
                session.LogWriter = _server.LogWriter;
                // The handler removes the session from the table, which is how a started session
                // leaves it.
                session.ErrorOccurred += HandleSessionDisconnected;
                session.Start();
            }
            catch (Exception x)
            {
                lock (_sessionsLock)
                    _sessions.Remove(sessionId);
                // The two socket error codes are logged as a client abort before negotiation, as
                // the message says, and are not raised through OnError. Every other exception goes
                // to OnError.
                SocketException socketError = x as SocketException;
                if (socketError != null && (
                    (int)socketError.SocketErrorCode == 10053 ||
                    (int)socketError.SocketErrorCode == 10054))
                {
                    _server.LogSession(
                        LogLevel.Error,
                        _serverType,
                        sessionId,
                        "Connection from {0} aborted by client before negotiation.",
                        endPoint);
                }
                else
                {
                    _server.OnError(sessionId, _serverType, x);
                }
            }
        }

        /// <summary>
        /// Called through ErrorOccurred. A null Data means the session ended without an error and
        /// only the close is reported. The order is: remove from the table, report any error, log,
        /// then raise OnDisconnected with the session's remote endpoint.
        /// </summary>
        private void HandleSessionDisconnected(object sender, DataEventArgs<Exception> e)
        {
            // Remove session.
            ISshServer session = (ISshServer)sender;
            // The id is read from the sender, so this matches the entry OnAccepted stored under
            // the same id.
            int sessionId = session.Id;
            lock (_sessionsLock)
                _sessions.Remove(sessionId);

            // Handle any error.
            if (e.Data != null)
                _server.OnError(sessionId, _serverType, e.Data);

            // Raise client disconnected event.
            var endpoint = session.RemoteEndPoint;
            _server.LogSession(
                LogLevel.Error,
                _serverType,
                sessionId,
                "Closed connection from {0}.",
                endpoint);
            var disconnectedArgs = new DisconnectedEventArgs(endpoint);
            _server.OnDisconnected(disconnectedArgs);
        }

        /// <summary>
        /// Copies server settings onto the transport: the banner, the authentication attempt limit,
        /// and the rekey thresholds taken from the maximum transferred bytes and the maximum
        /// duration.
        /// </summary>
        private ISshServer CreateSession(Socket socket, int sessionId)
        {
            SshServerTransport result = new SshServerTransport(socket, _serverType, _serverId, sessionId, _algorithmProvider);
            result.Banner = _server.Settings.Banner;
            result.MaxAuthenticationAttempts = _server.Settings.MaxAuthenticationAttempts;
            result.RekeyByteLimit = _server.Settings.MaxSessionTransferredBytes;
            result.RekeyInterval = _server.Settings.MaxSessionDuration;
            return result;
        }

        /// <summary>
        /// Returns the first key in _server.Keys order whose algorithm matches, or null. With two
        /// RSA keys configured, the earlier one always wins.
        /// </summary>
        private SshPrivateKey FindPrivateKey(SshHostKeyAlgorithm algorithm)
        {
            foreach (SshPrivateKey key in _server.Keys)
                if (key.KeyAlgorithm == algorithm)
                    return key;
            return null;
        }

        /// <summary>
        /// Serves as both the factory and the registry: GetAlgorithmRegistry returns this instance.
        /// Each method reads _host.SshOptions afresh rather than caching it.
        /// </summary>
        private class SshAlgorithmProvider : IAlgorithmProviderFactory, ISshAlgorithmRegistry
        {
            private readonly Server _server;
            private readonly SshSubsystemHost _host;
            public SshAlgorithmProvider(Server server, SshSubsystemHost host)
            {
                _server = server;
                _host = host;
            }

            /// <summary>
            /// Refuses sizes below the configured minimum. For example, with a minimum of 2048 a
            /// request for 1024 returns false with default parameters; 2048 or larger is passed on
            /// to the cache.
            /// </summary>
            bool ISshAlgorithmRegistry.TryGetDhParameters(int keySize, out DiffieHellmanParameters parameters)
            {
                SshParameters options = _host.SshOptions;
                if (keySize < options.MinimumDiffieHellmanKeySize)
                {
                    parameters = default(DiffieHellmanParameters);
                    return false;
                }
                parameters = _host.DiffieHellmanCache.GetDiffieHellmanParameters(keySize);
                return true;
            }

            int[] ISshAlgorithmRegistry.GetKeySizes()
            {
                // The cache filters its sizes against the same minimum that TryGetDhParameters
                // enforces.
                return _host.DiffieHellmanCache.GetSupportedKeySizes(_host.SshOptions.MinimumDiffieHellmanKeySize);
            }

            SshPrivateKey ISshAlgorithmRegistry.LoadPrivateKey(
                string name,
                out SignatureHashAlgorithm signatureHashAlgorithm)
            {
                signatureHashAlgorithm = SignatureHashAlgorithm.Sha1;
                switch (name)
                {
                    case "ssh-rsa-sha256@ssh.com":
                        signatureHashAlgorithm = SignatureHashAlgorithm.Sha256;
                        return _host.FindPrivateKey(SshHostKeyAlgorithm.RSA);
                    case "ssh-rsa":
                        return _host.FindPrivateKey(SshHostKeyAlgorithm.RSA);

                    case "ssh-dss":
                        return _host.FindPrivateKey(SshHostKeyAlgorithm.DSS);

                    case "x509v3-sign-rsa-sha256@ssh.com":
                        signatureHashAlgorithm = SignatureHashAlgorithm.Sha256;
                        return _host.FindPrivateKey(SshHostKeyAlgorithm.Certificate);
                    case "x509v3-sign-rsa":
                    case "x509v3-sign-dss":
                        return _host.FindPrivateKey(SshHostKeyAlgorithm.Certificate);

                    default:
                        return null;
                }
            }

            /// <summary>
            /// Each session gets its own SshServerAuth, bound to the server, this host and that
            /// session.
            /// </summary>
            ISshClient IAlgorithmProviderFactory.CreateClient(ISshServer session)
            {
                return new SshServerAuth(_server, _host, session);
            }

            ISshAlgorithmRegistry IAlgorithmProviderFactory.GetAlgorithmRegistry()
            {
                return this;
            }

            /// <summary>
            /// keySize is the digest length in bytes of each hash: 20 for SHA-1, 16 for MD5, 32 for
            /// SHA-256 and 64 for SHA-512. An unknown name gives null and 0. The names accepted
            /// here are the ones GetMacNames offers.
            /// </summary>
            HashingAlgorithm ISshAlgorithmRegistry.GetMac(string encryptionAlgorithmName, out int keySize)
            {
                switch (encryptionAlgorithmName)
                {
                    case "hmac-sha1":
                        keySize = 20;
                        return new HashingAlgorithm(HashingAlgorithmId.Sha1)
                        {
                            KeyMode = HashingAlgorithmKeyMode.Hmac,
                        };

                    case "hmac-md5":
                        keySize = 16;
                        return new HashingAlgorithm(HashingAlgorithmId.Md5)
                        {
                            KeyMode = HashingAlgorithmKeyMode.Hmac,
                        };

                    case "hmac-sha2-256":
                        keySize = 32;
                        return new HashingAlgorithm(HashingAlgorithmId.Sha256)
                        {
                            KeyMode = HashingAlgorithmKeyMode.Hmac,
                        };

                    case "hmac-sha2-512":
                        keySize = 64;
                        return new HashingAlgorithm(HashingAlgorithmId.Sha512)
                        {
                            KeyMode = HashingAlgorithmKeyMode.Hmac,
                        };

                    default:
                        keySize = 0;
                        return null;
                }
            }

            /// <summary>
            /// Maps a key-exchange name to its exchange hash. An unknown name returns null before
            /// any object is created.
            /// </summary>
            HashingAlgorithm ISshAlgorithmRegistry.GetHashAlgorithm(string name)
            {
                HashingAlgorithmId algorithmIdentifier;
                switch (name)
                {
                    case "diffie-hellman-group1-sha1":
                    case "diffie-hellman-group14-sha1":
                    case "diffie-hellman-group-exchange-sha1":
                        algorithmIdentifier = HashingAlgorithmId.Sha1;
                        break;

                    case "diffie-hellman-group-exchange-sha256":
                        algorithmIdentifier = HashingAlgorithmId.Sha256;
                        break;

                    default:
                        return null;
                }
                return new HashingAlgorithm(algorithmIdentifier);
            }

            /// <summary>
            /// Only "zlib" produces a handler, and a new one on every call; any other name,
            /// including "none", gives null.
            /// </summary>
            ISshRequestHandler ISshAlgorithmRegistry.CreateCompression(string name, bool compress)
            {
                if (name == "zlib")
                    return new ZlibCompressor(5);
                return null;
            }

            /// <summary>
            /// Process inflates incoming data and Respond deflates outgoing data. Both transforms
            /// are created on first use and kept, so each call continues the same stream. _buffer
            /// is reused, so the buffer returned by Process is overwritten by the next call.
            /// </summary>
            private class ZlibCompressor : ISshRequestHandler
            {
                private readonly ByteBuffer _buffer;
                private readonly int _level;
                private DeflateTransform _deflater;
                private InflateTransform _inflater;
                private bool _headerDone;

                public ZlibCompressor(int level)
                {
                    _buffer = new ByteBuffer();
                    _level = level;
                }

                public ByteBuffer Process(ByteBuffer buffer)
                {
                    if (_inflater == null)
                        _inflater = new InflateTransform();
                    // On the first call, two header bytes are skipped before the inflater sees any
                    // data.
                    if (!_headerDone)
                    {
                        buffer.ReadByte();
                        buffer.ReadByte();
                        _headerDone = true;
                    }
                    _buffer.Reset();
                    // Feeds only the unread part of the packet, from its current position to its
                    // length.
                    _inflater.Transform(buffer.GetBuffer(), buffer.Position, buffer.Length - buffer.Position, TransformFlags.None);
                    int read;
                    // Drains output into _buffer, stopping when the inflater reports Open and
                    // otherwise growing the buffer by 4096 bytes before reading again.
                    while (true)
                    {
                        read = _inflater.Read(_buffer.GetBuffer(), _buffer.Position, _buffer.Capacity - _buffer.Position);
                        _buffer.Position += read;
                        if (_inflater.State == StreamState.Open)
                            break;
                        _buffer.EnsureCapacity(_buffer.Capacity + 4096);
                    }
                    // Rewound so the caller reads the inflated data from its start.
                    _buffer.Position = 0;
                    return _buffer;
                }

                /// <summary>
                /// The sink fills _buffer with plaintext through Notify. The result is then
                /// compressed and appended to output at its current position, and output grows by
                /// 4096 bytes whenever the deflater is not yet Open.
                /// </summary>
                public void Respond(IRequestSink sink, ByteBuffer output)
                {
                    if (_deflater == null)
                        _deflater = new DeflateTransform(_level);
                    // On the first call, two header bytes are written ahead of the compressed
                    // data.
                    if (!_headerDone)
                    {
                        output.WriteByte(0x78);
                        output.WriteByte(0x9C);
                        _headerDone = true;
                    }
                    _buffer.Reset();
                    sink.Notify(_buffer);
                    _deflater.Transform(_buffer.GetBuffer(), 0, _buffer.Length, TransformFlags.Flush);
                    int written;
                    while (true)
                    {
                        written = _deflater.Read(output.GetBuffer(), output.Position, output.Capacity - output.Position);
                        output.Position += written;
                        if (_deflater.State == StreamState.Open)
                            break;
                        output.EnsureCapacity(output.Capacity + 4096);
                    }
                }
            }

            /// <summary>
            /// Lists key exchanges in preference order, each gated by its option flag:
            /// group-exchange-sha256 first (only when the platform supports SHA-256), then
            /// group-exchange-sha1, group14 and group1.
            /// </summary>
            string[] ISshAlgorithmRegistry.GetKexAlgorithms()
            {
                SshParameters parameters = _host.SshOptions;
                List<string> authenticationMethods = new List<string>();

                if (HashingAlgorithm.IsSupported(HashingAlgorithmId.Sha256) &&
                    (parameters.KeyExchangeAlgorithms & SshKeyExchangeAlgorithm.DiffieHellmanGroupExchangeSHA256) != 0)
                    authenticationMethods.Add("diffie-hellman-group-exchange-sha256");
                if ((parameters.KeyExchangeAlgorithms & SshKeyExchangeAlgorithm.DiffieHellmanGroupExchangeSHA1) != 0)
                    authenticationMethods.Add("diffie-hellman-group-exchange-sha1");
                if ((parameters.KeyExchangeAlgorithms & SshKeyExchangeAlgorithm.DiffieHellmanGroup14SHA1) != 0)
                    authenticationMethods.Add("diffie-hellman-group14-sha1");
                if ((parameters.KeyExchangeAlgorithms & SshKeyExchangeAlgorithm.DiffieHellmanGroup1SHA1) != 0)
                    authenticationMethods.Add("diffie-hellman-group1-sha1");

                return authenticationMethods.ToArray();
            }

            /// <summary>
            /// "none" is always offered first; "zlib" follows only when Compression is enabled.
            /// </summary>
            string[] ISshAlgorithmRegistry.GetCompressionNames()
            {
                SshParameters parameters = _host.SshOptions;
                List<string> compressionAlgorithms = new List<string>();
                compressionAlgorithms.Add("none");
                if (parameters.Compression)
                    compressionAlgorithms.Add("zlib");
                return compressionAlgorithms.ToArray();
            }

            /// <summary>
            /// Builds the host-key signature names from the server's actual keys, filtered by
            /// HostKeyAlgorithms. The seenAlgorithms bitmask adds each key type once: with two RSA
            /// keys, "ssh-rsa" (and the sha256 variant when supported) is added only for the first.
            /// </summary>
            string[] ISshAlgorithmRegistry.GetCipherNames()
            {
                SshParameters parameters = _host.SshOptions;

                bool isSha256Supported = HashingAlgorithm.IsSupported(HashingAlgorithmId.Sha256);

                List<string> result = new List<string>();

                SshHostKeyAlgorithm seenAlgorithms = 0;

                // Append all key algorithms that are supported.
                foreach (SshPrivateKey key in _server.Keys)
                {
                    SshHostKeyAlgorithm algorithm = key.KeyAlgorithm;
                    // The raw key algorithm is recorded before masking, so a key type disabled in
                    // the options is still marked as seen and contributes nothing.
                    if ((seenAlgorithms & algorithm) != 0)
                        continue;
                    seenAlgorithms |= algorithm;
                    algorithm &= parameters.HostKeyAlgorithms;

                    if ((algorithm & SshHostKeyAlgorithm.RSA) != 0)
                    {
                        result.Add("ssh-rsa");
                        if (isSha256Supported)
                            result.Add("ssh-rsa-sha256@ssh.com");
                    }
                    if ((algorithm & SshHostKeyAlgorithm.DSS) != 0)
                        result.Add("ssh-dss");

                    if ((algorithm & SshHostKeyAlgorithm.Certificate) != 0)
                    {
                        // Add all X.509 algorithms.
                        SysCertificate certificate = key.GetCertificate();
                        // The certificate's public key type picks the x509 names, with RSA checked
                        // first. A certificate with neither key type adds no names.
                        switch (certificate.GetRSAPublicKey() != null ? KeyAlgorithm.RSA : certificate.GetDSAPublicKey() != null ? KeyAlgorithm.DSA : KeyAlgorithm.Unsupported)
                        {
                            case KeyAlgorithm.RSA:
                                result.Add("x509v3-sign-rsa");
                                if (isSha256Supported)
                                    result.Add("x509v3-sign-rsa-sha256@ssh.com");
                                break;

                            case KeyAlgorithm.DSA:
                                result.Add("x509v3-sign-dss");
                                break;
                        }
                    }
                }

                return result.ToArray();
            }

            /// <summary>
            /// Builds the cipher list: CTR modes before CBC, each in AES, 3DES, Twofish, Blowfish
            /// order, then the arcfour names when RC4 is enabled. A non-null engine list then
            /// decides the final order and membership.
            /// </summary>
            string[] ISshAlgorithmRegistry.GetHostKeyAlgorithms()
            {
                SshParameters parameters = _host.SshOptions;
                string[] engineAlgorithms = parameters.GetEncryptionAlgorithms();
                List<string> result = new List<string>();
                if ((parameters.EncryptionModes & SshEncryptionMode.CTR) != 0)
                {
                    if ((parameters.EncryptionAlgorithms & SshEncryptionAlgorithm.AES) != 0)
                        result.AddRange(new string[] { "aes256-ctr", "aes192-ctr", "aes128-ctr" });
                    if ((parameters.EncryptionAlgorithms & SshEncryptionAlgorithm.TripleDES) != 0)
                        result.AddRange(new string[] { "3des-ctr" });
                    if ((parameters.EncryptionAlgorithms & SshEncryptionAlgorithm.Twofish) != 0)
                        result.AddRange(new string[] { "twofish256-ctr", "twofish192-ctr", "twofish128-ctr" });
                    if ((parameters.EncryptionAlgorithms & SshEncryptionAlgorithm.Blowfish) != 0)
                        result.AddRange(new string[] { "blowfish-ctr" });
                }
                if ((parameters.EncryptionModes & SshEncryptionMode.CBC) != 0)
                {
                    if ((parameters.EncryptionAlgorithms & SshEncryptionAlgorithm.AES) != 0)
                        result.AddRange(new string[] { "aes256-cbc", "aes192-cbc", "aes128-cbc" });
                    if ((parameters.EncryptionAlgorithms & SshEncryptionAlgorithm.TripleDES) != 0)
                        result.AddRange(new string[] { "3des-cbc" });
                    if ((parameters.EncryptionAlgorithms & SshEncryptionAlgorithm.Twofish) != 0)
                        result.AddRange(new string[] { "twofish256-cbc", "twofish192-cbc", "twofish128-cbc", "twofish-cbc" });
                    if ((parameters.EncryptionAlgorithms & SshEncryptionAlgorithm.Blowfish) != 0)
                        result.AddRange(new string[] { "blowfish-cbc" });
                }
                if ((parameters.EncryptionAlgorithms & SshEncryptionAlgorithm.RC4) != 0)
                {
                    result.AddRange(new string[] { "arcfour256", "arcfour128" });
                    // Plain "arcfour" is offered only when the engine list names it.
                    if (engineAlgorithms != null && Array.IndexOf(engineAlgorithms, "arcfour") >= 0)
                        result.Add("arcfour");
                }
                // Reorders to the engine list and keeps only names present in both. For example,
                // with an engine list {"aes128-ctr","3des-cbc","x"} and a result of
                // {"aes256-ctr","aes128-ctr","3des-cbc"}, the final list is
                // {"aes128-ctr","3des-cbc"}.
                if (engineAlgorithms != null)
                {
                    List<string> orderedResult = new List<string>();
                    foreach (string algorithm in engineAlgorithms)
                        if (result.Contains(algorithm))
                            orderedResult.Add(algorithm);
                    result = orderedResult;
                }
                return result.ToArray();
            }

            /// <summary>
            /// A null name yields null; any other name is passed straight to CipherAlgorithm.
            /// </summary>
            CipherAlgorithm ISshAlgorithmRegistry.CreateCipher(string name, bool encrypt)
            {
                if (name == null)
                    return null;
                return new CipherAlgorithm(name, encrypt);
            }

            /// <summary>
            /// Offers MACs in the order sha1, md5, sha2-256, sha2-512, each gated by its option
            /// flag. MD5 also needs platform support, and both SHA-2 entries sit inside the SHA-256
            /// support check.
            /// </summary>
            string[] ISshAlgorithmRegistry.GetMacNames()
            {
                SshParameters parameters = _host.SshOptions;
                List<string> result = new List<string>();
                if ((parameters.MacAlgorithms & SshMacAlgorithm.SHA1) != 0)
                    result.Add("hmac-sha1");
                if (HashingAlgorithm.IsSupported(HashingAlgorithmId.Md5) &&
                    (parameters.MacAlgorithms & SshMacAlgorithm.MD5) != 0)
                    result.Add("hmac-md5");
                if (HashingAlgorithm.IsSupported(HashingAlgorithmId.Sha256))
                {
                    if ((parameters.MacAlgorithms & SshMacAlgorithm.SHA256) != 0)
                        result.Add("hmac-sha2-256");
                    if ((parameters.MacAlgorithms & SshMacAlgorithm.SHA512) != 0)
                        result.Add("hmac-sha2-512");
                }
                return result.ToArray();
            }
        }
    }
}
