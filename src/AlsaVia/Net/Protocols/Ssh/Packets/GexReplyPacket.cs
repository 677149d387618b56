/*
 * Group-exchange reply: DhExchangeBase receives the buffer or the three blobs, and this class
 * supplies the KexGexReply type.
 */
using global::FileSystem;
using AlsaVia.Net.Protocols.Ssh;

namespace AlsaVia.Net.Protocols.Ssh.Packets
{
	/// <summary>
	/// Only the message type differs from KeyExchangeReplyPacket.
	/// </summary>
	internal class GexReplyPacket : DhExchangeBase
	{
		public GexReplyPacket(ByteBuffer buffer) : base(buffer, MessageType.KexGexReply)
		{
		}

		public GexReplyPacket(byte[] firstBlob, byte[] secondBlob, byte[] thirdBlob) : base(firstBlob, secondBlob, thirdBlob, MessageType.KexGexReply)
		{
		}
	}
}
