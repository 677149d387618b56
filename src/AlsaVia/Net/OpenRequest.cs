/*
 * Builds the SFTP open-file request: type byte 3, request id, path, the open flags as a 32-bit
 * word, then an attribute block written for the server's version.
 */
using AlsaVia.FileSystem;
using System.Globalization;

namespace AlsaVia.Net
{
	internal class OpenRequest : BinarySerializable
	{
		public OpenRequest(uint requestId, string path, SftpOpenFlags openFlags, SftpVersionPacket serverInfo)
		{
			this.serverInfo = serverInfo;
			this.requestId = requestId;
			this.path = path;
			// The flags enum is stored as its raw uint, so it is written and logged as a plain
			// number.
			flags = (uint)openFlags;
			// The attributes are always default-constructed, so callers cannot pass attributes for
			// a created file.
			attributes = new SftpAttributes();
		}

		public override void WriteContents(PacketWriter writer)
		{
			BinarySerializable.WriteByte(writer, 3);
			BinarySerializable.WriteUInt32(writer, requestId);
			BinarySerializable.WriteString(writer, path);
			BinarySerializable.WriteUInt32(writer, flags);
			attributes.WriteAttributes(writer, serverInfo);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "SSH_FXP_OPEN ({0}, '{1}', {2})", new object[]
			{
				requestId,
				path,
				flags
			});
		}

		private readonly SftpVersionPacket serverInfo;

		private readonly uint requestId;

		private readonly string path;

		private readonly uint flags;

		private readonly SftpAttributes attributes;
	}
}
