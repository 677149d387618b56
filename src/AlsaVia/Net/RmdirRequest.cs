/*
 * Builds the SFTP remove-directory request: type byte 15, the request id, then the path. Unlike
 * MkdirRequest, it carries no attribute block and no server info.
 */
using System.Globalization;

namespace AlsaVia.Net
{
	internal class RmdirRequest : BinarySerializable
	{
		public RmdirRequest(uint requestId, string path)
		{
			this.requestId = requestId;
			this.path = path;
		}

		public override void WriteContents(PacketWriter writer)
		{
			BinarySerializable.WriteByte(writer, 15);
			BinarySerializable.WriteUInt32(writer, requestId);
			BinarySerializable.WriteString(writer, path);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "SSH_FXP_RMDIR ({0}, '{1}')", new object[]
			{
				requestId,
				path
			});
		}

		private readonly uint requestId;

		private readonly string path;
	}
}
