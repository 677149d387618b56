/*
 * Builds the SFTP request that asks for the attributes of an open handle, writing type byte 8, the
 * request id and the handle bytes.
 */
using System.Globalization;

namespace AlsaVia.Net
{
	internal class FstatRequest : BinarySerializable
	{
		public FstatRequest(uint requestId, byte[] handle, SftpAttributeFlags flags, int version)
		{
			this.version = version;
			this.requestId = requestId;
			this.handle = handle;
			this.flags = flags;
		}

		public override void WriteContents(PacketWriter writer)
		{
			BinarySerializable.WriteByte(writer, 8);
			BinarySerializable.WriteUInt32(writer, requestId);
			BinarySerializable.WriteBytes(writer, handle, false);
			// The flags word is appended only when the negotiated version is above 3. For version
			// 3 or lower the packet ends after the handle, so any flags passed in are not sent.
			if (version > 3)
			{
				BinarySerializable.WriteUInt32(writer, (uint)flags);
			}
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "SSH_FXP_FSTAT ({0}, 0x{1})", new object[]
			{
				requestId,
				BinarySerializable.ToHexStringTrimmed(handle)
			});
		}

		private readonly int version;

		private readonly uint requestId;

		private readonly byte[] handle;

		private readonly SftpAttributeFlags flags;
	}
}
