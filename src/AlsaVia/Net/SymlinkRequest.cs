/*
 * Builds the SFTP symbolic-link request: type byte 20, the request id, then two path strings whose
 * order is chosen at construction.
 */
using AlsaVia.FileSystem;
using System.Globalization;

namespace AlsaVia.Net
{
	internal class SymlinkRequest : BinarySerializable
	{
		public SymlinkRequest(uint requestId, string linkPath, string targetPath, bool reverseArguments)
		{
			this.requestId = requestId;
			// With reverseArguments the target path is written first and the link path second;
			// otherwise the link path comes first. ToString logs the order as written, so logs
			// match what is sent.
			if (reverseArguments)
			{
				firstPath = targetPath;
				secondPath = linkPath;
				return;
			}
			firstPath = linkPath;
			secondPath = targetPath;
		}

		public override void WriteContents(PacketWriter writer)
		{
			BinarySerializable.WriteByte(writer, 20);
			BinarySerializable.WriteUInt32(writer, requestId);
			BinarySerializable.WriteString(writer, firstPath);
			BinarySerializable.WriteString(writer, secondPath);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "SSH_FXP_SYMLINK ({0}, '{1}', '{2}')", new object[]
			{
				requestId,
				firstPath,
				secondPath
			});
		}

		private readonly uint requestId;

		private readonly string firstPath;

		private readonly string secondPath;
	}
}
