using global::FileSystem;
using AlsaVia.Net.Protocols.Ssh;

namespace AlsaVia.Net.Protocols.Ssh.Packets
{
	/// <summary>
	/// Only the message type differs from ExtendedKeyExchangeInitPacket.
	/// </summary>
	internal class ExtendedKeyExchangeReplyPacket : DhExchangeBase
	{
		public ExtendedKeyExchangeReplyPacket(ByteBuffer buffer) : base(buffer, MessageType.KexGexReply)
		{
		}

		public ExtendedKeyExchangeReplyPacket(byte[] firstBlob, byte[] secondBlob, byte[] thirdBlob) : base(firstBlob, secondBlob, thirdBlob, MessageType.KexGexReply)
		{
		}
	}
}
