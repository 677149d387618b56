/*
 * Diffie-Hellman init message: it passes the buffer or data to DhExchangeMessage and only fixes
 * the KexDhInit type.
 */
using global::FileSystem;
using AlsaVia.Net.Protocols.Ssh;

namespace AlsaVia.Net.Protocols.Ssh.Packets
{
	internal class KeyExchangeInitPacket : DhExchangeMessage
	{
		public KeyExchangeInitPacket(ByteBuffer buffer) : base(buffer, MessageType.KexDhInit)
		{
		}

		public KeyExchangeInitPacket(byte[] data)
		: base(data, MessageType.KexDhInit)
		{
		}
	}
}
