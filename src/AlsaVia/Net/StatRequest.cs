/*
 * Builds an SFTP attribute query by path. The followLinks choice picks the message type and its
 * log name, and the attribute flags are sent only to servers above version 3.
 */
using AlsaVia.FileSystem;
using System.Globalization;

namespace AlsaVia.Net
{
	internal class StatRequest : BinarySerializable
	{
		public StatRequest(uint requestId, string path, bool followLinks, SftpAttributeFlags flags, int version)
		{
			this.version = version;
			this.requestId = requestId;
			this.path = path;
			this.followLinks = followLinks;
			this.flags = flags;
		}

		public override void WriteContents(PacketWriter writer)
		{
			// When followLinks is true, type 17 is sent and SSH_FXP_STAT is logged. When it is
			// false, type 7 is sent and SSH_FXP_LSTAT is logged; this asks about the link itself.
			if (followLinks)
			{
				BinarySerializable.WriteByte(writer, 17);
			}
			else
			{
				BinarySerializable.WriteByte(writer, 7);
			}
			BinarySerializable.WriteUInt32(writer, requestId);
			BinarySerializable.WriteString(writer, path);
			// For version 3 or lower the packet ends after the path.
			if (version > 3)
			{
				BinarySerializable.WriteUInt32(writer, (uint)flags);
			}
		}

		public override string ToString()
		{
			if (followLinks)
			{
				return string.Format(CultureInfo.InvariantCulture, "SSH_FXP_STAT ({0}, '{1}')", new object[]
				{
					requestId,
					path
				});
			}
			return string.Format(CultureInfo.InvariantCulture, "SSH_FXP_LSTAT ({0}, '{1}')", new object[]
			{
				requestId,
				path
			});
		}

		private readonly int version;

		private readonly bool followLinks;

		private readonly uint requestId;

		private readonly string path;

		private readonly SftpAttributeFlags flags;
	}
}
