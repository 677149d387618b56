using System;
using System.Linq;
using AlsaVia.Security;
using AlsaVia.Net.Protocols.Ssh.Packets;
using global::FileSystem;

namespace AlsaVia.Net.Protocols.Ssh
{
    /// <summary>
    /// Base class for Diffie-Hellman key exchange.
    /// </summary>
    internal abstract class KeyExchangeBase
    {
        /// <summary>
        /// Hashing algorithm for key exchange.
        /// </summary>
        protected HashingAlgorithm hashAlgorithm;

        /// <summary>
        /// Client identification string.
        /// </summary>
        protected byte[] clientIdentification;

        /// <summary>
        /// Server identification string.
        /// </summary>
        protected byte[] serverIdentification;

        /// <summary>
        /// Client key exchange data.
        /// </summary>
        protected byte[] clientKexInit;

        /// <summary>
        /// Server key exchange data.
        /// </summary>
        protected byte[] serverKexInit;

        /// <summary>
        /// Value <strong>K</strong>.
        /// </summary>
        public abstract byte[] SharedSecret { get; }

        /// <summary>
        /// Value <strong>H</strong>.
        /// </summary>
        public abstract byte[] ExchangeHash { get; }

        /// <summary>
        /// Handles packets received from the remote party.
        /// </summary>
        /// <param name="type">Type of the packet.</param>
        /// <param name="reader">Buffer containing the packet data.</param>
        /// <returns><c>true</c> if more packets are expected; otherwise <c>false</c>.</returns>
        public abstract bool ProcessPacket(MessageType type, ByteBuffer reader);

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        protected KeyExchangeBase()
        {
        }

        /// <summary>
        /// Initiates the Diffie-Hellman exchange.
        /// </summary>
        /// <param name="hash">Hashing algorithm for key exchange.</param>
        /// <param name="v_c">Client identification string.</param>
        /// <param name="v_s">Server identification string.</param>
        /// <param name="I_c">Client key exchange data.</param>
        /// <param name="I_s">Server key exchange data.</param>
        public virtual void Initialize(HashingAlgorithm hash, byte[] v_c, byte[] v_s, byte[] I_c, byte[] I_s)
        {
            // The arrays are stored as given. Subclasses write them into the exchange hash in the
            // order client id, server id, client kex data, server kex data, so they must be set
            // before any packet is processed.
            this.hashAlgorithm = hash;
            this.clientIdentification = v_c;
            this.serverIdentification = v_s;
            this.clientKexInit = I_c;
            this.serverKexInit = I_s;
        }
    }
}
