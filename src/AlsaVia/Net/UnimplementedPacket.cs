/*
 * A message of type 3 that carries a single sequence number. It is built for sending or parsed
 * from received bytes, and Serialize writes the type byte followed by the number as a UInt32.
 */
using System.Globalization;
using System.Text;

namespace AlsaVia.Net
{
	internal class UnimplementedPacket : SshPacket
	{
		public UnimplementedPacket(uint sequenceNumber)
		{
			this.sequenceNumber = sequenceNumber;
		}

		public UnimplementedPacket(byte[] data, int offset, int count, Encoding encoding)
		{
			SshPacketReader reader = new SshPacketReader(data, offset, count, encoding);
			byte messageType = reader.ReadByte();
			if ((int)messageType != 3)
			{
				throw new SshException(ZlibReturnCode.StreamError, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", new object[]
				{
					messageType
				}));
			}
			// The parsed value is a packet sequence number, not the type byte just checked.
			this.sequenceNumber = reader.ReadUInt32();
		}

		public override void Serialize(EncodingStream stream)
		{
			SshPacket.WriteByte(stream, 3);
			SshPacket.WriteUInt32(stream, this.sequenceNumber);
		}

		private uint sequenceNumber;
	}
}
