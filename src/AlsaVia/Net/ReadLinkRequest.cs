/*
 * Builds the SFTP request that reads a symbolic link's target: type byte 19, the request id, then
 * the link path. ToString logs the id and the path.
 */
using System.Globalization;

namespace AlsaVia.Net
{
	internal class ReadLinkRequest : BinarySerializable
	{
		public ReadLinkRequest(uint requestId, string path)
		{
			this.requestId = requestId;
			this.path = path;
		}

		public override void WriteContents(PacketWriter writer)
		{
			BinarySerializable.WriteByte(writer, 19);
			BinarySerializable.WriteUInt32(writer, requestId);
			BinarySerializable.WriteString(writer, path);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "SSH_FXP_READLINK ({0}, '{1}')", new object[]
			{
				requestId,
				path
			});
		}

		private readonly uint requestId;

		private readonly string path;
	}
}
