/*
 * Builds the SFTP create-directory request: type byte 14, request id, path string, then an
 * attribute block written for the server's version.
 */
using System.Globalization;

namespace AlsaVia.Net
{
	internal class MkdirRequest : BinarySerializable
	{
		public MkdirRequest(uint requestId, string path, SftpVersionPacket serverInfo)
		{
			this.serverInfo = serverInfo;
			this.requestId = requestId;
			this.path = path;
			// A default-constructed SftpAttributes is always sent, because the constructor takes
			// no attributes from the caller.
			attributes = new SftpAttributes();
		}

		public override void WriteContents(PacketWriter writer)
		{
			BinarySerializable.WriteByte(writer, 14);
			BinarySerializable.WriteUInt32(writer, requestId);
			BinarySerializable.WriteString(writer, path);
			attributes.WriteAttributes(writer, serverInfo);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "SSH_FXP_MKDIR ({0}, '{1}')", new object[]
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
