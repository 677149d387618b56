/*
 * Builds the SFTP request that sets attributes by path rather than by handle: type byte 9, request
 * id, path string, then the caller's attributes.
 */
using AlsaVia.FileSystem;
using System.Globalization;

namespace AlsaVia.Net
{
	internal class SetStatRequest : BinarySerializable
	{
		public SetStatRequest(uint requestId, string path, SftpAttributes attributes, SftpVersionPacket serverInfo)
		{
			this.serverInfo = serverInfo;
			this.requestId = requestId;
			this.path = path;
			// The caller's SftpAttributes is kept by reference and serialized only when
			// WriteContents runs, so changes made to it before sending are included.
			this.attributes = attributes;
		}

		public override void WriteContents(PacketWriter writer)
		{
			BinarySerializable.WriteByte(writer, 9);
			BinarySerializable.WriteUInt32(writer, requestId);
			BinarySerializable.WriteString(writer, path);
			attributes.WriteAttributes(writer, serverInfo);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "SSH_FXP_SETSTAT ({0}, '{1}')", new object[]
			{
				requestId,
				path
			});
		}

		private readonly SftpVersionPacket serverInfo;

		private readonly uint requestId;

		private readonly string path;

		private readonly SftpAttributes attributes;
	}
}
