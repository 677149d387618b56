/*
 * Runs the client half of a Diffie-Hellman key exchange, using either a fixed key size or a group
 * chosen by the server. Initialize stores the hash inputs through the base class. It then either
 * sends a group request or, in fixed mode, generates a key and sends the client value Q_c at once.
 * ProcessPacket handles each reply. In group mode the first reply carries P and G, after which Q_c
 * is sent. The final reply yields K, the exchange hash H and the server host key, whose algorithm
 * and signature over H are checked before the transport is asked to accept the key.
 */
using System;
using System.Linq;
using AlsaVia.Security;
using AlsaVia.Net.Protocols.Ssh.Packets;
using global::FileSystem;

namespace AlsaVia.Net.Protocols.Ssh
{
    internal class DiffieHellmanClientExchange : KeyExchangeBase
    {
        /// <summary>
        /// True for the negotiated-size constructor and false for the fixed-size one; it selects
        /// the packet types and the hash layout.
        /// </summary>
        private readonly bool group;
        private readonly SshClientTransport transport;
        private readonly int keySize;
        private readonly string keyAlgorithm;

        /// <summary>
        /// Only consulted in group mode: it is 0 until P and G arrive and 1 afterwards.
        /// </summary>
        private int state = 0;
        private AsymmetricKeyAlgorithm keyAlg;
        private DiffieHellmanParameters group_params;
        private int group_size;
        private DhGroupRequest group_request;

        /// <summary>
        /// Set by GenerateHash and needed again in the final hash; K and hash_H stay null until the
        /// final reply has been processed.
        /// </summary>
        private byte[] Q_c;
        private byte[] K;
        private byte[] hash_H;

        /// <summary>
        /// Initializes a new instance using fixed key size.
        /// </summary>
        /// <param name="transport">Client transport.</param>
        /// <param name="keyAlgorithm">Requested key algorithm.</param>
        /// <param name="keySize">Size of the Diffie-Hellman key.</param>
        public DiffieHellmanClientExchange(SshClientTransport transport, string keyAlgorithm, int keySize)
            : this(transport, keyAlgorithm)
        {
            // The chained constructor sets group to true, so it has to be overwritten here;
            // keySize is only used when group is false.
            this.group = false;
            this.keySize = keySize;
        }

        /// <summary>
        /// Initializes a new instance using negotiated key size.
        /// </summary>
        /// <param name="transport">Client transport.</param>
        /// <param name="keyAlgorithm">Requested key algorithm.</param>
        public DiffieHellmanClientExchange(SshClientTransport transport, string keyAlgorithm)
        {
            this.group = true;
            this.transport = transport;
            this.keyAlgorithm = keyAlgorithm;
        }

        /// <summary>
        /// Value <strong>K</strong>.
        /// </summary>
        public override byte[] SharedSecret
        {
            get { return K; }
        }

        /// <summary>
        /// Value <strong>H</strong>.
        /// </summary>
        public override byte[] ExchangeHash
        {
            get { return hash_H; }
        }

        /// <summary>
        /// Handles packets received from the remote party.
        /// </summary>
        /// <param name="type">Type of the packet.</param>
        /// <param name="reader">Buffer containing the packet data.</param>
        /// <returns><c>true</c> if more packets are expected; otherwise <c>false</c>.</returns>
        public override bool ProcessPacket(MessageType type, ByteBuffer reader)
        {
            if (this.state == 0 && group)
            {
                if (type != MessageType.KexDhReply)
                    throw new SshException(true, DisconnectReason.ProtocolError, "Unexpected packet received.");

                DhGroupReply msg = new DhGroupReply(reader, type);
                this.group_params = new DiffieHellmanParameters();
                this.group_params.P = msg.P;
                this.group_params.G = msg.G;
                
                // The bit size is the byte length of P times 8, so a 128-byte P gives 1024 and
                // passes, while a 127-byte P gives 1016 and is refused.
                int size = group_params.P.Length * 8;
                if (size < 1024)
                    throw new SshException(true, DisconnectReason.ByApplication, "Weak Diffie-Hellman key received.");

                // Imports P and G, derives Q_c and sends it; no hash is computed at this point.
                GenerateHash();

                this.state++;
                return true;
            }
            else
            {
                // Reached for the final reply in group mode, and for the only reply in fixed mode.
                DhExchangeBase init;
                if (group)
                {
                    if (type != MessageType.KexGexReply)
                        throw new SshException(true, DisconnectReason.ProtocolError, "Unexpected packet received.");

                    init = new GexReplyPacket(reader);
                }
                else
                {
                    if (type != MessageType.KexDhReply)
                        throw new SshException(true, DisconnectReason.ProtocolError, "Unexpected packet received.");

                    init = new KeyExchangeReplyPacket(reader);
                }

                byte[] K_S = init.K_S;
                byte[] Q_s = init.Q_s;
                byte[] signature = init.Signature;

                // Decrypt applied to the server value Q_s with the local key produces K.
                this.K = keyAlg.Decrypt(Q_s);

                ByteBuffer writer = new ByteBuffer();

                // The field order is V_C, V_S, I_C, I_S, K_S, then the sizes with P and G in group
                // mode, then e, f and K; any other order makes H differ from the server's H, and
                // the signature check then fails.
                writer.WriteSizedBytes(this.clientIdentification);
                writer.WriteSizedBytes(this.serverIdentification);
                writer.WriteSizedBytes(this.clientKexInit);
                writer.WriteSizedBytes(this.serverKexInit);
                writer.WriteSizedBytes(K_S);
                if (group)
                {
                    // These must equal the sizes sent in the group request during Initialize
                    // (min, n, max), otherwise the two sides hash different data.
                    writer.WriteInt32(this.group_request.MinimumSize);
                    writer.WriteInt32(this.group_size);
                    writer.WriteInt32(this.group_request.MaximumSize);
                    writer.WriteMpInt(this.group_params.P);
                    writer.WriteMpInt(this.group_params.G);
                }
                writer.WriteMpInt(this.Q_c);
                writer.WriteMpInt(Q_s);
                writer.WriteMpInt(this.K);

                this.hash_H = this.hashAlgorithm.ComputeHash(writer.ToArray());

                SshPublicKey pubKey = new SshPublicKey(K_S);
                // The host key must use the negotiated algorithm before its signature is even
                // checked.
                if (pubKey.KeyAlgorithmId != this.keyAlgorithm)
                    throw new SshException(true, DisconnectReason.KeyExchangeFailed, "Unexpected server key algorithm.");
                // The server's signature must cover exactly the H computed above, and it is
                // checked with SHA-1.
                if (!pubKey.VerifySignature(ExchangeHash, signature, SignatureHashAlgorithm.Sha1))
                    throw new SshException(true, DisconnectReason.KeyExchangeFailed, "Server signature is not valid.");
                
                // Called only after the signature has passed; returning false tells the caller
                // that the exchange is complete.
                this.transport.VerifyServerKey(pubKey);
                return false;
            }
        }

        private void GenerateHash()
        {
            try
            {
                if (group)
                    this.keyAlg.ImportKey(group_params);
                else
                    this.keyAlg.GenerateKey(AsymmetricKeyAlgorithmId.DiffieHellman, this.keySize);
                // Encrypt on an empty input yields the public client value Q_c from the generated
                // or imported key.
                Q_c = keyAlg.Encrypt(new byte[0]);
            }
            catch (Exception ex)
            {
                // Any import or generation failure is rethrown as KeyExchangeFailed, with the
                // original exception kept as the inner exception.
                throw new SshException(true, DisconnectReason.KeyExchangeFailed, "Unable to import Diffie-Hellman parameters supplied by the server.", ex);
            }

            DhExchangeMessage msg;
            if (group)
                msg = new GexInitPacket(Q_c);
            else
                msg = new KeyExchangeInitPacket(Q_c);
            this.transport.SendPacket(msg);
        }

        /// <summary>
        /// Initiates the Diffie-Hellman exchange.
        /// </summary>
        /// <param name="hash">Hashing algorithm for key exchange.</param>
        /// <param name="v_c">Client identification string.</param>
        /// <param name="v_s">Server identification string.</param>
        /// <param name="I_c">Client key exchange data.</param>
        /// <param name="I_s">Server key exchange data.</param>
        public override void Initialize(HashingAlgorithm hash, byte[] v_c, byte[] v_s, byte[] I_c, byte[] I_s)
        {
            base.Initialize(hash, v_c, v_s, I_c, I_s);

            this.keyAlg = new AsymmetricKeyAlgorithm();
            if (group)
            {
                // The request is built from this size, and the same field is written into H later
                // as the preferred size.
                this.group_size = 1024;

                this.group_request = new DhGroupRequest(this.group_size);
                // Returns without sending Q_c, which has to wait until the server's P and G
                // arrive.
                this.transport.SendPacket(this.group_request);
                return;
            }
            
            this.GenerateHash();
        }
    }
}
