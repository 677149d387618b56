/*
 * Defines the contract for packet ciphers. Receiving calls DecryptFirstBlock, ParsePacketHeader
 * and DecodePacket in that order, and sending calls EncodePacket. DisposeResources and
 * EnableCompression do nothing unless a subclass overrides them.
 */
namespace AlsaVia.Net
{
	internal abstract class PacketCipher
	{
		public abstract uint SequenceNumber { get; }

		public abstract int DecryptFirstBlock(byte[] packet);

		public abstract int ParsePacketHeader(byte[] packet);

		public abstract int DecodePacket(byte[] packet, out byte[] payload);

		public abstract int EncodePacket(byte[] payload, int length, byte[] packet);

		public abstract int BlockSize { get; }

		public abstract int MacLength { get; }

		protected PacketCipher()
		{
		}

		public virtual void DisposeResources()
		{
		}

		public virtual void EnableCompression()
		{
		}
	}
}
