/*
 * Negotiates the SSH algorithms from two KEXINIT packets, runs the chosen key exchange method, and
 * installs the derived keys on the session. StartKeyExchange maps local and remote onto the client
 * and server roles by channel type. It also serializes both KEXINIT packets for the method and
 * resolves every algorithm. HandlePacket then feeds method packets to the KeyExchangeBase until it
 * reports completion, and ApplyNewKeys derives the keys, sends NEWKEYS and switches outbound
 * traffic at once. Inbound traffic switches only when the peer's NEWKEYS arrives, using the
 * transform staged in the pending fields.
 */
namespace AlsaVia.Net.Protocols.Ssh
{
    using System.Text;

    using AlsaVia.Net.Protocols.Ssh.Packets;
    using AlsaVia.Security;
    using AlsaVia.Security.Cryptography;

    /// <summary>
    /// StartKeyExchange must run before HandlePacket, because HandlePacket relies on keyExchange
    /// and the negotiated algorithms that StartKeyExchange sets.
    /// </summary>
    internal class KeyExchange
    {
        private readonly ISshAlgorithmRegistry algorithmRegistry;

        private readonly SshSession session;

        /// <summary>
        /// Direct means the remote peer is the SSH client and this side is the server; every role
        /// mapping below branches on it.
        /// </summary>
        private readonly ChannelType channelType;

        /// <summary>
        /// Identification lines and KEXINIT bytes are stored by role (client or server), not by
        /// local or remote, because Initialize takes them in client-then-server order.
        /// </summary>
        private byte[] clientIdentification;

        private byte[] serverIdentification;

        private byte[] serverKexInit;

        private byte[] clientKexInit;

        /// <summary>
        /// Cipher/MAC name pairs used only in log messages; the encryptor is the direction this
        /// side sends in.
        /// </summary>
        private string encryptorDescription;

        private string decryptorDescription;

        private CipherAlgorithm clientToServerCipher;

        private CipherAlgorithm serverToClientCipher;

        private HashingAlgorithm clientToServerMac;

        private HashingAlgorithm serverToClientMac;

        /// <summary>
        /// MAC key lengths reported by GetMac are passed unchanged to DeriveKey for letters E and
        /// F, unlike cipher sizes, which are divided by 8.
        /// </summary>
        private int clientToServerMacKeyLength;

        private int serverToClientMacKeyLength;

        private string clientToServerCompression;

        private string serverToClientCompression;

        private KeyExchangeBase keyExchange;

        private HashingAlgorithm kexHash;

        /// <summary>
        /// Set once this side has sent NEWKEYS; after that HandlePacket accepts the peer's NEWKEYS
        /// and rejects method packets.
        /// </summary>
        private bool newKeysSent;

        /// <summary>
        /// True when the peer announced a guessed first method packet built on a different
        /// preferred algorithm, so that packet must be dropped unprocessed.
        /// </summary>
        private bool ignoreNextKexPacket;

        /// <summary>
        /// The inbound MAC, cipher transform and compression name are staged by ApplyNewKeys and
        /// installed only when the peer's NEWKEYS arrives.
        /// </summary>
        private HashingAlgorithm pendingInboundMac;

        private System.Security.Cryptography.ICryptoTransform pendingInboundTransform;

        private string pendingInboundCompression;

        /// <summary>
        /// Exchange hash of the last finished exchange; null until ApplyNewKeys has run.
        /// </summary>
        private byte[] sessionId;

        public KeyExchange(ISshAlgorithmRegistry algorithmRegistry, SshSession session, ChannelType channelType)
        {
            this.algorithmRegistry = algorithmRegistry;
            this.session = session;
            this.channelType = channelType;
        }

        public byte[] SessionId
        {
            get
            {
                return this.sessionId;
            }
        }

        /// <summary>
        /// Passes the registry's name lists through unchanged, so the registry's order is the
        /// preference order this side advertises.
        /// </summary>
        public KexInitPacket CreateKexInit()
        {
            string[] kexAlgorithms = this.algorithmRegistry.GetKexAlgorithms();
            string[] ciphers = this.algorithmRegistry.GetCipherNames();
            string[] hostKeyAlgorithms = this.algorithmRegistry.GetHostKeyAlgorithms();
            string[] macs = this.algorithmRegistry.GetMacNames();
            string[] compressions = this.algorithmRegistry.GetCompressionNames();
            return new KexInitPacket(kexAlgorithms, ciphers, hostKeyAlgorithms, macs, compressions);
        }

        public void StartKeyExchange(byte[] localIdentification, byte[] remoteIdentification, KexInitPacket localKexInit, KexInitPacket remoteKexInit)
        {
            KexInitPacket clientPacket, serverPacket;
            // On a Direct channel the remote side is the client, so its identification and KEXINIT
            // fill the client slots.
            if (this.channelType == ChannelType.Direct)
            {
                this.clientIdentification = remoteIdentification;
                this.serverIdentification = localIdentification;
                clientPacket = remoteKexInit;
                serverPacket = localKexInit;
            }
            else
            {
                this.clientIdentification = localIdentification;
                this.serverIdentification = remoteIdentification;
                clientPacket = localKexInit;
                serverPacket = remoteKexInit;
            }

            // Both packets are serialized because Initialize needs their exact bytes; the buffer
            // is reset after each one so the second array holds only the client packet.
            global::FileSystem.ByteBuffer buffer = new global::FileSystem.ByteBuffer();
            buffer.WriteTo(serverPacket);
            this.serverKexInit = buffer.ToArray();
            buffer.Reset();
            buffer.WriteTo(clientPacket);
            this.clientKexInit = buffer.ToArray();
            buffer.Reset();
            // Every Match call runs on the server's packet with the client's as argument, so the
            // result depends on roles, not on which side is local.
            string kexAlgorithm = serverPacket.MatchKeyExchange(clientPacket);
            string hostKeyAlgorithm = serverPacket.MatchHostKey(clientPacket);
            // CreateVerifier is called only once a host key algorithm has been agreed.
            if (hostKeyAlgorithm != null)
            {
                this.keyExchange = this.session.CreateVerifier(kexAlgorithm, hostKeyAlgorithm);
            }

            string cipherClientToServer = serverPacket.MatchCipherClientToServer(clientPacket);
            string cipherServerToClient = serverPacket.MatchCipherServerToClient(clientPacket);
            string macClientToServer = serverPacket.MatchMacClientToServer(clientPacket);
            string macServerToClient = serverPacket.MatchMacServerToClient(clientPacket);
            // The flag is true exactly for the direction this side sends in: client-to-server when
            // local is the client, server-to-client when the channel is Direct.
            this.clientToServerCipher = this.algorithmRegistry.CreateCipher(cipherClientToServer, !(this.channelType == ChannelType.Direct));
            this.serverToClientCipher = this.algorithmRegistry.CreateCipher(cipherServerToClient, this.channelType == ChannelType.Direct);
            this.clientToServerMac = this.algorithmRegistry.GetMac(macClientToServer, out this.clientToServerMacKeyLength);
            this.serverToClientMac = this.algorithmRegistry.GetMac(macServerToClient, out this.serverToClientMacKeyLength);
            this.clientToServerCompression = serverPacket.MatchCompressionClientToServer(clientPacket);
            this.serverToClientCompression = serverPacket.MatchCompressionServerToClient(clientPacket);
            // The checks run only after all matching is done, in this order, so the first failing
            // check decides the reported reason.
            if (this.keyExchange == null)
            {
                throw new SshException(
                    true, true, DisconnectReason.KeyExchangeFailed, "No common key exchange algorithms.");
            }
            else if (hostKeyAlgorithm == null)
            {
                throw new SshException(
                    true, true, DisconnectReason.KeyExchangeFailed, "No common host key algorithms.");
            }
            else if (this.clientToServerCipher == null || this.serverToClientCipher == null)
            {
                throw new SshException(
                    true, true, DisconnectReason.KeyExchangeFailed, "No common cipher algorithms.");
            }
            else if (this.clientToServerMac == null || this.serverToClientMac == null)
            {
                throw new SshException(
                    true, true, DisconnectReason.KeyExchangeFailed, "No common MAC algorithms.");
            }
            else if (this.clientToServerCompression == null || this.serverToClientCompression == null)
            {
                throw new SshException(
                    true, true, DisconnectReason.KeyExchangeFailed, "No common compression algorithms.");
            }

            // A guess is wrong when either the first-listed kex or the first-listed host key
            // algorithm differs between the two packets. The flag then survives only if the remote
            // KEXINIT says a guessed packet follows, and HandlePacket drops that packet.
            this.ignoreNextKexPacket = serverPacket.PreferredKexAlgorithm != clientPacket.PreferredKexAlgorithm || serverPacket.PreferredHostKeyAlgorithm != clientPacket.PreferredHostKeyAlgorithm;
            this.ignoreNextKexPacket = !remoteKexInit.FirstKexPacketFollows ? false : this.ignoreNextKexPacket;
            // One hash, looked up by kex algorithm name, serves both the method and key
            // derivation; a name with no hash aborts the exchange.
            this.kexHash = this.algorithmRegistry.GetHashAlgorithm(kexAlgorithm);
            if (this.kexHash == null)
            {
                throw new SshException(false, DisconnectReason.KeyExchangeFailed, "Wrong key exchange algorithms.");
            }

            // With cipher X and MAC Y this gives "X/Y", used in the log line written when each
            // direction switches keys.
            string serverToClientDescription = string.Format("{0}/{1}", cipherServerToClient, macServerToClient);
            string clientToServerDescription = string.Format("{0}/{1}", cipherClientToServer, macClientToServer);
            if (this.channelType == ChannelType.Direct)
            {
                this.encryptorDescription = serverToClientDescription;
                this.decryptorDescription = clientToServerDescription;
            }
            else
            {
                this.encryptorDescription = clientToServerDescription;
                this.decryptorDescription = serverToClientDescription;
            }

            this.session.LogFormat(
                LogLevel.Info,
                "Performing key exchange using {0} with {1}.",
                new object[] { kexAlgorithm, hostKeyAlgorithm });
            // The method receives the hash together with both identifications and both KEXINIT
            // byte arrays, in client then server order.
            this.keyExchange.Initialize(
                this.kexHash, this.clientIdentification, this.serverIdentification, this.clientKexInit, this.serverKexInit);
        }

        /// <summary>
        /// Runs when the method reports completion. It derives the IVs, keys and MAC keys for both
        /// directions, sends NEWKEYS, switches outbound at once and stages inbound.
        /// </summary>
        private void ApplyNewKeys()
        {
            byte[] sharedSecret = this.keyExchange.SharedSecret;
            // The new exchange hash becomes SessionId. When the session already has an identifier,
            // that identifier is used for derivation; on a first exchange, where it is null, the
            // new hash serves for both.
            this.sessionId = this.keyExchange.ExchangeHash;
            byte[] sessionIdentifier = this.session.SessionIdentifier;
            if (sessionIdentifier == null)
            {
                sessionIdentifier = this.sessionId;
            }

            KeyDeriver deriver = new KeyDeriver(this.kexHash, sharedSecret, this.sessionId, sessionIdentifier);
            // Letters A to F select the IV, key and MAC key for each direction. Cipher sizes are
            // in bits and divided by 8: a 128-bit block gives a 16-byte IV, and a 256-bit key
            // gives 32 bytes.
            this.clientToServerCipher.SetIV(deriver.DeriveKey('A', this.clientToServerCipher.BlockSize / 8));
            this.serverToClientCipher.SetIV(deriver.DeriveKey('B', this.serverToClientCipher.BlockSize / 8));
            this.clientToServerCipher.SetKey(deriver.DeriveKey('C', this.clientToServerCipher.KeySize / 8));
            this.serverToClientCipher.SetKey(deriver.DeriveKey('D', this.serverToClientCipher.KeySize / 8));
            this.clientToServerMac.SetKey(deriver.DeriveKey('E', this.clientToServerMacKeyLength));
            this.serverToClientMac.SetKey(deriver.DeriveKey('F', this.serverToClientMacKeyLength));
            HashingAlgorithm outboundMac;
            CipherAlgorithm outboundCipher;
            HashingAlgorithm inboundMac;
            CipherAlgorithm inboundCipher;
            string inboundCompression, outboundCompression;
            // Direct makes this side the server, so it reads client-to-server traffic and writes
            // server-to-client traffic.
            if (this.channelType == ChannelType.Direct)
            {
                inboundCipher = this.clientToServerCipher;
                inboundMac = this.clientToServerMac;
                outboundCipher = this.serverToClientCipher;
                outboundMac = this.serverToClientMac;
                outboundCompression = this.serverToClientCompression;
                inboundCompression = this.clientToServerCompression;
            }
            else
            {
                inboundCipher = this.serverToClientCipher;
                inboundMac = this.serverToClientMac;
                outboundCipher = this.clientToServerCipher;
                outboundMac = this.clientToServerMac;
                outboundCompression = this.clientToServerCompression;
                inboundCompression = this.serverToClientCompression;
            }

            // NEWKEYS is sent before the outbound transform is pushed, so it still travels under
            // the old keys and only later packets use the new ones.
            this.session.SendPacket(new NewKeysPacket());
            // When CreateCompression returns null, the log message omits the compression note.
            ISshRequestHandler compressor = this.algorithmRegistry.CreateCompression(outboundCompression, true);
            this.session.PushOutboundTransform(outboundMac, outboundCipher.CreateTransform(), compressor);
            StringBuilder message = new StringBuilder();
            message.Append(string.Format("Current encryptor is {0}", this.encryptorDescription));
            if (compressor != null)
            {
                message.Append(string.Format(" with {0} compression", outboundCompression));
            }

            message.Append('.');
            this.session.Log(
                LogLevel.Info, message.ToString());
            // Inbound keys are only staged here, because the peer's NEWKEYS still arrives under
            // the old keys and must be decoded with them.
            this.pendingInboundMac = inboundMac;
            this.pendingInboundTransform = inboundCipher.CreateTransform();
            this.pendingInboundCompression = inboundCompression;
            this.newKeysSent = true;
        }

        /// <summary>
        /// Accepts method packets before this side's NEWKEYS and the peer's NEWKEYS after it.
        /// Anything else, including a NEWKEYS that arrives before ours is sent, falls through to
        /// the protocol error at the end.
        /// </summary>
        internal void HandlePacket(MessageType messageType, global::FileSystem.ByteBuffer buffer)
        {
            try
            {
                if (messageType == MessageType.NewKeys)
                {
                    if (this.newKeysSent)
                    {
                        // The packet object is discarded; constructing it only parses the buffer.
                        new NewKeysPacket(buffer);
                        ISshRequestHandler decompressor = this.algorithmRegistry.CreateCompression(this.pendingInboundCompression, false);
                        this.session.PushInboundTransform(
                            this.pendingInboundMac, this.pendingInboundTransform, decompressor);
                        StringBuilder message = new StringBuilder();
                        message.Append(string.Format("Current decryptor is {0}", this.decryptorDescription));
                        if (decompressor != null)
                        {
                            message.Append(string.Format(" with {0} compression", this.pendingInboundCompression));
                        }

                        message.Append('.');
                        this.session.Log(
                            LogLevel.Info, message.ToString());
                        return;
                    }
                }
                else if (!this.newKeysSent && (int)messageType >= 30 && (int)messageType <= 49)
                {
                    // The peer's wrong guess is consumed here without reaching the method, and
                    // only that one packet is dropped.
                    if (this.ignoreNextKexPacket)
                    {
                        this.ignoreNextKexPacket = false;
                    }
                    else if (!this.keyExchange.ProcessPacket(messageType, buffer))
                    {
                        this.ApplyNewKeys();
                    }

                    return;
                }
            }
            catch (SshException ex)
            {
                throw new SshException(ex);
            }
            catch (System.Exception ex)
            {
                throw new SshException(
                    false, DisconnectReason.KeyExchangeFailed, "Key exchange failed.", ex);
            }

            // This throw sits outside the try block, so the protocol error is raised unwrapped.
            throw new SshException(
                true, DisconnectReason.ProtocolError, "Unexpected packet received.");
        }
    }
}
