using global::FileSystem;
using AlsaVia.Net.Protocols.Ssh;

namespace AlsaVia.Net.Protocols.Ssh.Packets
{
	/// <summary>
	/// Only the message type differs from KeyExchangeInitPacket.
	/// </summary>
	internal class KeyExchangeReplyPacket : DhExchangeMessage
	{
		public KeyExchangeReplyPacket(ByteBuffer buffer) : base(buffer, MessageType.KexGexInit)
		{
		}

		public KeyExchangeReplyPacket(byte[] data)
		: base(data, MessageType.KexGexInit)
		{
		}
	}
}
