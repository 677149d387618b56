/*
 * Builds the SFTP write request for an open handle: type byte 6, request id, handle bytes, a
 * 64-bit file offset, then a slice of a caller buffer as the data.
 */
using AlsaVia.FileSystem;
using System.Globalization;

namespace AlsaVia.Net
{
	internal class WriteRequest : BinarySerializable
	{
		public WriteRequest(uint requestId, byte[] handle, long offset, byte[] data, int dataOffset, int dataLength)
		{
			this.requestId = requestId;
			this.handle = handle;
			this.offset = offset;
			// Only the reference and the slice bounds are kept. The bytes are read from data when
			// WriteContents runs, so the buffer must stay unchanged until then.
			this.data = data;
			this.dataOffset = dataOffset;
			this.dataLength = dataLength;
		}

		public override void WriteContents(PacketWriter writer)
		{
			BinarySerializable.WriteByte(writer, 6);
			BinarySerializable.WriteUInt32(writer, requestId);
			BinarySerializable.WriteBytes(writer, handle, false);
			BinarySerializable.WriteInt64(writer, offset);
			BinarySerializable.WriteBytesRange(writer, data, dataOffset, dataLength, false);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "SSH_FXP_WRITE ({0}, 0x{1}, {2}, {3} byte{4})", new object[]
			{
				requestId,
				BinarySerializable.ToHexStringTrimmed(handle),
				offset,
				dataLength,
				(dataLength == 1) ? "" : "s"
			});
		}

		private readonly uint requestId;

		private readonly byte[] handle;

		private readonly long offset;

		private readonly byte[] data;

		private readonly int dataOffset;

		private readonly int dataLength;
	}
}
