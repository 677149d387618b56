/*
 * Builds the SFTP request that asks the server to resolve a path to its canonical form: type byte
 * 16, the request id, then the path string.
 */
using AlsaVia.FileSystem;
using System.Globalization;

namespace AlsaVia.Net
{
	internal class RealPathRequest : BinarySerializable
	{
		public RealPathRequest(uint requestId, string path)
		{
			this.requestId = requestId;
			this.path = path;
		}

		public override void WriteContents(PacketWriter writer)
		{
			BinarySerializable.WriteByte(writer, 16);
			BinarySerializable.WriteUInt32(writer, requestId);
			// No attribute or flag fields follow the path, whatever the protocol version.
			BinarySerializable.WriteString(writer, path);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "SSH_FXP_REALPATH ({0}, '{1}')", new object[]
			{
				requestId,
				path
			});
		}

		private readonly uint requestId;

		private readonly string path;
	}
}
