/*
 * Diffie-Hellman reply message: DhExchangeBase receives the buffer or the three blobs, and this
 * class supplies KexDhReply.
 */
using global::FileSystem;
using AlsaVia.Net.Protocols.Ssh;

namespace AlsaVia.Net.Protocols.Ssh.Packets
{
	internal class KeyExchangeReplyPacket : DhExchangeBase
	{
		public KeyExchangeReplyPacket(ByteBuffer buffer) : base(buffer, MessageType.KexDhReply)
		{
		}

		public KeyExchangeReplyPacket(byte[] firstBlob, byte[] secondBlob, byte[] thirdBlob) : base(firstBlob, secondBlob, thirdBlob, MessageType.KexDhReply)
		{
		}
	}
}
