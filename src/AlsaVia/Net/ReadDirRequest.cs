/*
 * Builds the SFTP request that reads the next batch of entries from an open directory handle: type
 * byte 12, request id, then the handle bytes.
 */
using System.Globalization;

namespace AlsaVia.Net
{
	internal class ReadDirRequest : BinarySerializable
	{
		public ReadDirRequest(uint requestId, byte[] handle)
		{
			this.requestId = requestId;
			this.handle = handle;
		}

		public override void WriteContents(PacketWriter writer)
		{
			BinarySerializable.WriteByte(writer, 12);
			BinarySerializable.WriteUInt32(writer, requestId);
			// The handle is written the same way as in the other handle-carrying requests.
			BinarySerializable.WriteBytes(writer, handle, false);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "SSH_FXP_READDIR ({0}, 0x{1})", new object[]
			{
				requestId,
				BinarySerializable.ToHexStringTrimmed(handle)
			});
		}

		private readonly uint requestId;

		private readonly byte[] handle;
	}
}
