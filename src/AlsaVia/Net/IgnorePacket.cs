/*
 * A message of type 2 that carries an opaque byte block. It is parsed from received bytes or
 * wrapped for sending, and Empty is one shared instance with a zero-length array.
 */
using System.Globalization;
using System.Text;

namespace AlsaVia.Net
{
	internal class IgnorePacket : SshPacket
	{
		public IgnorePacket(byte[] data)
		{
			this.data = data;
		}

		public IgnorePacket(byte[] packet, int offset, int count, Encoding encoding)
		{
			SshPacketReader reader = new SshPacketReader(packet, offset, count, encoding);
			byte messageType = reader.ReadByte();
			if ((int)messageType != 2)
			{
				throw new SshException(ZlibReturnCode.StreamError, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", new object[]
				{
					messageType
				}));
			}
			// The block is taken as a whole with ReadBlock, and its contents are never looked at.
			this.data = reader.ReadBlock();
		}

		public override void Serialize(EncodingStream stream)
		{
			SshPacket.WriteByte(stream, 2);
			// When data is null, a zero UInt32 is written in place of the block.
			if (this.data != null)
			{
				SshPacket.WriteBytes(stream, this.data, false);
				return;
			}
			SshPacket.WriteUInt32(stream, 0u);
		}

		public static readonly IgnorePacket Empty = new IgnorePacket(new byte[0]);

		private byte[] data;
	}
}
