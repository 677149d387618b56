/*
 * Runs the server half of a Diffie-Hellman key exchange, with a fixed key size or with a group
 * size negotiated from the client's request. In group mode the first packet is a size request: a
 * size is chosen from the provider's list and P and G are returned. The next packet carries the
 * client value e. In both modes the final stage computes K and f, builds the exchange hash H from
 * the inputs stored by Initialize, signs H with the host key and sends the reply. ProcessPacket
 * returns true while more packets are expected.
 */
using System;
using System.Linq;
using AlsaVia.Security;
using AlsaVia.Net.Protocols.Ssh.Packets;
using global::FileSystem;

namespace AlsaVia.Net.Protocols.Ssh
{
    internal class DiffieHellmanServerExchange : KeyExchangeBase
    {
        private readonly bool group;
        private readonly ISshAlgorithmRegistry provider;
        protected readonly SshServerTransport transport;
        protected readonly SshPrivateKey hostKey;
        protected readonly SignatureHashAlgorithm signatureHash;
        private readonly int keySize;

        private int state = 0;
        private DiffieHellmanParameters group_params;
        private byte[] K;
        private byte[] hash_H;
        /// <summary>
        /// Stored because its sizes, and whether it is old-style, decide what goes into H.
        /// </summary>
        private DhGroupRequest request;

        public DiffieHellmanServerExchange(SshServerTransport transport, ISshAlgorithmRegistry provider, SshPrivateKey hostKey, SignatureHashAlgorithm signatureHash, int keySize)
            : this(transport, provider, hostKey, signatureHash)
        {
            this.group = false;
            this.keySize = keySize;
        }
        /// <summary>
        /// Initializes a new instance using negotiated key size.
        /// </summary>
        /// <param name="transport">Server transport.</param>
        /// <param name="provider">Group exchange provider to retrieve Diffie-Hellman groups.</param>
        /// <param name="hostKey">Private key to sign the result of the exchange.</param>
        /// <param name="signatureHash">Algorithm used to sign the result of the exchange.</param>
        public DiffieHellmanServerExchange(SshServerTransport transport, ISshAlgorithmRegistry provider, SshPrivateKey hostKey, SignatureHashAlgorithm signatureHash)
        {
            this.group = true;
            this.transport = transport;
            this.provider = provider;
            this.hostKey = hostKey;
            this.signatureHash = signatureHash;
        }

        public override byte[] SharedSecret
        {
            get { return K; }
        }

        public override byte[] ExchangeHash
        {
            get { return hash_H; }
        }

        public override bool ProcessPacket(MessageType type, ByteBuffer reader)
        {
            DhExchangeMessage init;
            MessageType reply;
            if (this.state == 0 && group)
            {
                switch (type)
                {
                    case MessageType.KexGssGroupRequest:
                        // The reply type follows the request type, and KexDhInit is also accepted
                        // as the first packet in group mode.
                        reply = MessageType.KexGssGroup;
                        break;
                    case MessageType.KexDhInit:
                    case MessageType.KexGexRequest:
                        reply = MessageType.KexDhReply;
                        break;
                    default:
                        throw new SshException(true, DisconnectReason.ProtocolError, "Unexpected packet received.");
                }

                request = new DhGroupRequest(reader, type);
                int[] e_sizes = provider.GetKeySizes();
                int n = request.PreferredSize;
                int size = 0;
                // Keeps the last listed size within [min, max] and stops at the first one that
                // reaches the preferred size. For sizes {1024, 2048, 4096} with min 1024, n 2048
                // and max 8192, the loop keeps 1024, then stops at 2048. With max 2048 and n 3072,
                // it ends holding 2048. If no size fits, size stays 0.
                for (int i = 0; i < e_sizes.Length; i++)
                {
                    int e_size = e_sizes[i];
                    if (request.MinimumSize <= e_size && e_size <= request.MaximumSize)
                    {
                        size = e_size;
                        if (size >= n)
                            break;
                    }
                }

                // The connection ends if no size fits or the provider has no parameters for the
                // chosen size.
                if (size != 0 && this.provider.TryGetDhParameters(size, out group_params))
                {
                    DhGroupReply msg = new DhGroupReply(group_params.P, group_params.G, reply);
                    transport.SendPacket(msg);
                }
                else
                    throw new SshException(true, DisconnectReason.ProtocolError, "Requested key size is not supported.");

                this.state++;
                return true;
            }
            else
            {
                if (group)
                {
                    if (type != MessageType.KexGexInit)
                        throw new SshException(true, DisconnectReason.ProtocolError, "Unexpected packet received.");
                    init = new GexInitPacket(reader);
                }
                else
                {
                    if (type != MessageType.KexDhInit)
                        throw new SshException(true, DisconnectReason.ProtocolError, "Unexpected packet received.");
                    init = new KeyExchangeInitPacket(reader);
                }
                byte[] e, f;

                // e is the client value taken from the packet, and f is the server's own public
                // value; both are hashed and f is also sent.
                this.ComputeSharedSecret(init, out e, out f);

                // The public host key blob is included both in H and in the reply.
                byte[] K_S = hostKey.GetPublicKey();
                this.ComputeExchangeHash(K_S, e, f);
                
                // Signs H, so the client can only verify it if its hash input matches this one
                // byte for byte.
                byte[] signature = hostKey.CreateSignature(ExchangeHash, signatureHash);
                DhExchangeBase reply_init;
                if (group)
                    reply_init = new GexReplyPacket(K_S, f, signature);
                else
                    reply_init = new KeyExchangeReplyPacket(K_S, f, signature);
                transport.SendPacket(reply_init);
                // The exchange ends here.
                return false;
            }
        }

        protected void ComputeSharedSecret(DhExchangeMessage init, out byte[] e, out byte[] f)
        {
            // A fresh key is created for each exchange and disposed once K and f have been taken
            // from it.
            using (AsymmetricKeyAlgorithm keyAlg = new AsymmetricKeyAlgorithm())
            {
                if (group)
                    keyAlg.ImportKey(group_params);
                else
                    keyAlg.GenerateKey(AsymmetricKeyAlgorithmId.DiffieHellman, this.keySize);
                e = init.Q_c;
                this.K = keyAlg.Decrypt(e);
                // Encrypt on an empty input gives the server's public value f.
                f = keyAlg.Encrypt(new byte[0]);
            }
        }

        protected void ComputeExchangeHash(byte[] K_S, byte[] e, byte[] f)
        {
            ByteBuffer writer = new ByteBuffer();
            writer.WriteSizedBytes(this.clientIdentification);
            writer.WriteSizedBytes(this.serverIdentification);
            writer.WriteSizedBytes(this.clientKexInit);
            writer.WriteSizedBytes(this.serverKexInit);
            writer.WriteSizedBytes(K_S);
            if (group)
            {
                // An old-style request contributes only the preferred size to H; otherwise min, n
                // and max are written in that order.
                if (!request.IsRequestOld)
                    writer.WriteInt32(request.MinimumSize);
                writer.WriteInt32(request.PreferredSize);
                if (!request.IsRequestOld)
                    writer.WriteInt32(request.MaximumSize);
                writer.WriteMpInt(this.group_params.P);
                writer.WriteMpInt(this.group_params.G);
            }
            writer.WriteMpInt(e);
            writer.WriteMpInt(f);
            writer.WriteMpInt(this.K);

            this.hash_H = this.hashAlgorithm.ComputeHash(writer.ToArray());
        }
    }
}
