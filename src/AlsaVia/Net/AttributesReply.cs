/*
 * Parses an SFTP attributes reply from a received byte range into a request id and an
 * SftpAttributes value. Both are fixed at construction and exposed read-only.
 */
using AlsaVia.FileSystem;
using System;
using System.Globalization;
using System.Text;

namespace AlsaVia.Net
{
	internal class AttributesReply : BinarySerializable
	{
		public AttributesReply(byte[] buffer, int offset, int length, Encoding encoding, int version)
		{
			PacketReader reader = new PacketReader(buffer, offset, length, encoding);
			byte type = reader.ReadByte();
			// Only type byte 105, the SSH_FXP_ATTRS message that ToString names, is accepted. Any
			// other buffer is rejected before more bytes are read.
			if (type != 105)
			{
				throw new InvalidOperationException("Invalid message.");
			}
			requestId = reader.ReadUInt32();
			attributes = new SftpAttributes(reader, version);
		}

		public uint RequestId
		{
			get
			{
				return requestId;
			}
		}

		public SftpAttributes Attributes
		{
			get
			{
				return attributes;
			}
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "SSH_FXP_ATTRS ({0})", new object[]
			{
				requestId
			});
		}

		private readonly uint requestId;

		private readonly SftpAttributes attributes;
	}
}
