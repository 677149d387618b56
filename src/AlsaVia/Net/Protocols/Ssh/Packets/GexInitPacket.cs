/*
 * Group-exchange init message: it hands the buffer or data to DhExchangeMessage and only fixes the
 * KexGexInit type.
 */
using global::FileSystem;
using AlsaVia.Net.Protocols.Ssh;

namespace AlsaVia.Net.Protocols.Ssh.Packets
{
	internal class GexInitPacket : DhExchangeMessage
	{
		public GexInitPacket(ByteBuffer buffer) : base(buffer, MessageType.KexGexInit)
		{
		}

		public GexInitPacket(byte[] data)
		: base(data, MessageType.KexGexInit)
		{
		}
	}
}
