/*
 * Builds the SFTP read request for a byte range of an open handle: type byte 5, request id, handle
 * bytes, a 64-bit file offset and a 32-bit length.
 */
using AlsaVia.FileSystem;
using System.Globalization;

namespace AlsaVia.Net
{
	internal class ReadRequest : BinarySerializable
	{
		public ReadRequest(uint requestId, byte[] handle, long offset, int length)
		{
			this.requestId = requestId;
			this.handle = handle;
			this.offset = offset;
			// The int length is cast to uint for the wire. For example, 28672 is written
			// unchanged, while a negative int would become a large unsigned number.
			this.length = (uint)length;
		}

		public override void WriteContents(PacketWriter writer)
		{
			BinarySerializable.WriteByte(writer, 5);
			BinarySerializable.WriteUInt32(writer, requestId);
			BinarySerializable.WriteBytes(writer, handle, false);
			BinarySerializable.WriteInt64(writer, offset);
			BinarySerializable.WriteUInt32(writer, length);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "SSH_FXP_READ ({0}, 0x{1}, {2}, {3})", new object[]
			{
				requestId,
				BinarySerializable.ToHexStringTrimmed(handle),
				offset,
				length
			});
		}

		private readonly uint requestId;

		private readonly byte[] handle;

		private readonly long offset;

		private readonly uint length;
	}
}
