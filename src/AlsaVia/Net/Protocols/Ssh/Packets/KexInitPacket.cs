/*
 * Holds the algorithm negotiation message: a 16-byte cookie, ten name lists and a
 * first-packet-follows flag. The parsing constructor reads them in wire order, the list
 * constructor builds the local offer, and WriteTo emits the same order. To negotiate, call a Match
 * method on the local instance with the peer's packet. Each one picks the first name in the peer's
 * list that the local list also holds.
 */
using System;
using AlsaVia.Security;
using AlsaVia.Net.Protocols.Ssh;

namespace AlsaVia.Net.Protocols.Ssh.Packets
{
	internal class KexInitPacket : SshMessage
	{
		/// <summary>
		/// Random for locally built packets; copied as received when parsed.
		/// </summary>
		private readonly byte[] cookie;

		private readonly string[] kexAlgorithms;

		private readonly string[] hostKeyAlgorithms;

		private readonly string[] ciphersClientToServer;

		private readonly string[] ciphersServerToClient;

		private readonly string[] macsClientToServer;

		private readonly string[] macsServerToClient;

		private readonly string[] compressionClientToServer;

		private readonly string[] compressionServerToClient;

		private readonly string[] languagesClientToServer;

		private readonly string[] languagesServerToClient;

		/// <summary>
		/// Only the parsing constructor sets this, so locally built packets always send false.
		/// </summary>
		private readonly bool firstKexPacketFollows;

		public bool FirstKexPacketFollows
		{
			get
			{
				return this.firstKexPacketFollows;
			}
		}

		/// <summary>
		/// First key exchange name, or null when the list is empty.
		/// </summary>
		public string PreferredKexAlgorithm
		{
			get
			{
				if (this.kexAlgorithms.Length == 0)
				{
					return null;
				}
				return this.kexAlgorithms[0];
			}
		}

		public string PreferredHostKeyAlgorithm
		{
			get
			{
				if (this.hostKeyAlgorithms.Length == 0)
				{
					return null;
				}
				return this.hostKeyAlgorithms[0];
			}
		}

		public KexInitPacket(global::FileSystem.ByteBuffer buffer) : base(MessageType.KexInit)
		{
			try
			{
				this.cookie = buffer.ReadBytes(16);
				this.kexAlgorithms = buffer.ReadNameList();
				this.hostKeyAlgorithms = buffer.ReadNameList();
				this.ciphersClientToServer = buffer.ReadNameList();
				this.ciphersServerToClient = buffer.ReadNameList();
				this.macsClientToServer = buffer.ReadNameList();
				this.macsServerToClient = buffer.ReadNameList();
				this.compressionClientToServer = buffer.ReadNameList();
				this.compressionServerToClient = buffer.ReadNameList();
				this.languagesClientToServer = buffer.ReadNameList();
				this.languagesServerToClient = buffer.ReadNameList();
				this.firstKexPacketFollows = buffer.ReadBoolean();
				// The trailing reserved uint32 is read only to advance past it.
				buffer.ReadUInt32();
			}
			catch (Exception exception)
			{
				SshException sshException = new SshException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
				throw sshException;
			}
		}

		public KexInitPacket(string[] kexAlgorithms, string[] hostKeyAlgorithms, string[] ciphers, string[] macs, string[] compressions)
		: base(MessageType.KexInit)
		{
			// Fresh cookie per packet from the cryptographic random number generator.
			this.cookie = System.Security.Cryptography.RandomNumberGenerator.GetBytes(16);
			this.kexAlgorithms = kexAlgorithms;
			this.hostKeyAlgorithms = hostKeyAlgorithms;
			// The same cipher, MAC and compression lists are offered for both directions. Both
			// language fields share one empty array.
			this.ciphersClientToServer = ciphers;
			this.ciphersServerToClient = ciphers;
			this.macsClientToServer = macs;
			this.macsServerToClient = macs;
			this.compressionClientToServer = compressions;
			this.compressionServerToClient = compressions;
			this.languagesClientToServer = new string[0];
			this.languagesServerToClient = this.languagesClientToServer;
		}

		/// <summary>
		/// Walks preferred in order and returns the first entry also found in supported, comparing
		/// with default string equality. It returns null when nothing matches or preferred is
		/// empty. Example: preferred {a, b, c} with supported {c, b} returns b, because b comes
		/// before c in preferred.
		/// </summary>
		private static string FindFirstMatch(string[] preferred, string[] supported)
		{
			string name;
			int index;
			for (int i = 0; i < preferred.Length; i++)
			{
				name = preferred[i];
				index = Array.IndexOf<string>(supported, name);
				if (index >= 0)
				{
					return name;
				}
			}
			return null;
		}

        /// <summary>
        /// The peer's list sets the preference order and this instance's list filters it, so
        /// swapping receiver and argument can change the result.
        /// </summary>
        public string MatchKeyExchange(KexInitPacket other)
        {
            return FindFirstMatch(other.kexAlgorithms, this.kexAlgorithms);
        }

        public string MatchHostKey(KexInitPacket other)
        {
            return FindFirstMatch(other.hostKeyAlgorithms, this.hostKeyAlgorithms);
        }

        public string MatchCipherClientToServer(KexInitPacket other)
        {
            return FindFirstMatch(other.ciphersClientToServer, this.ciphersClientToServer);
        }

        public string MatchCipherServerToClient(KexInitPacket other)
        {
            return FindFirstMatch(other.ciphersServerToClient, this.ciphersServerToClient);
        }

        public string MatchMacClientToServer(KexInitPacket other)
        {
            return FindFirstMatch(other.macsClientToServer, this.macsClientToServer);
        }

        public string MatchMacServerToClient(KexInitPacket other)
        {
            return FindFirstMatch(other.macsServerToClient, this.macsServerToClient);
        }

        public string MatchCompressionClientToServer(KexInitPacket other)
        {
            return FindFirstMatch(other.compressionClientToServer, this.compressionClientToServer);
        }

        public string MatchCompressionServerToClient(KexInitPacket other)
        {
            return FindFirstMatch(other.compressionServerToClient, this.compressionServerToClient);
        }

        protected override void WriteTo(global::FileSystem.ByteBuffer buffer)
        {
            // The cookie is written raw with no length prefix, matching the fixed 16-byte read in
            // the parsing constructor.
            buffer.WriteBytes(this.cookie, 0, this.cookie.Length);
            buffer.WriteNameList(this.kexAlgorithms);
            buffer.WriteNameList(this.hostKeyAlgorithms);
            buffer.WriteNameList(this.ciphersClientToServer);
            buffer.WriteNameList(this.ciphersServerToClient);
            buffer.WriteNameList(this.macsClientToServer);
            buffer.WriteNameList(this.macsServerToClient);
            buffer.WriteNameList(this.compressionClientToServer);
            buffer.WriteNameList(this.compressionServerToClient);
            buffer.WriteNameList(this.languagesClientToServer);
            buffer.WriteNameList(this.languagesServerToClient);
            buffer.WriteBool(this.firstKexPacketFollows);
            // Reserved field, always written as zero.
            buffer.WriteInt32(0);
        }
    }
}
