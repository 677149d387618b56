/*
 * Builds the SFTP request that sets attributes on an open handle: type byte 10, request id, handle
 * bytes, then the attributes.
 */
using System.Globalization;

namespace AlsaVia.Net
{
	internal class FSetStatRequest : BinarySerializable
	{
		public FSetStatRequest(uint requestId, byte[] handle, SftpAttributes attributes, SftpVersionPacket serverInfo)
		{
			this.serverInfo = serverInfo;
			this.requestId = requestId;
			this.handle = handle;
			this.attributes = attributes;
		}

		public override void WriteContents(PacketWriter writer)
		{
			BinarySerializable.WriteByte(writer, 10);
			BinarySerializable.WriteUInt32(writer, requestId);
			BinarySerializable.WriteBytes(writer, handle, false);
			// The attribute layout is left to SftpAttributes.WriteAttributes, which receives the
			// server's version packet kept from construction.
			attributes.WriteAttributes(writer, serverInfo);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "SSH_FXP_FSETSTAT ({0}, 0x{1})", new object[]
			{
				requestId,
				BinarySerializable.ToHexStringTrimmed(handle)
			});
		}

		private readonly SftpVersionPacket serverInfo;

		private readonly uint requestId;

		private readonly byte[] handle;

		private readonly SftpAttributes attributes;
	}
}
