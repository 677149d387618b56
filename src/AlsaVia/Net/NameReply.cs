/*
 * Parses an SFTP name reply from a received byte range. After checking the type byte it reads the
 * request id and an item count, then reads that many SftpItem entries in sequence from the same
 * reader, using the version and the compatibility flag.
 */
using AlsaVia.FileSystem;
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace AlsaVia.Net
{
	internal class NameReply : BinarySerializable
	{
		public NameReply(byte[] buffer, int offset, int length, Encoding encoding, int version, bool compatibilityMode)
		{
			PacketReader reader = new PacketReader(buffer, offset, length, encoding);
			byte type = reader.ReadByte();
			if (type != 104)
			{
				throw new InvalidOperationException("Invalid message.");
			}
			requestId = reader.ReadUInt32();
			// A count of 0 gives an empty Items array, never null, and ToString then reports "0
			// items".
			uint count = reader.ReadUInt32();
			ArrayList arrayList = new ArrayList();
			for (int i = 0; i < count; i++)
			{
				SftpItem item = new SftpItem(reader, version, compatibilityMode);
				arrayList.Add(item);
			}
			items = (SftpItem[])arrayList.ToArray(typeof(SftpItem));
		}

		public uint RequestId
		{
			get
			{
				return requestId;
			}
		}

		public SftpItem[] Items
		{
			get
			{
				return items;
			}
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "SSH_FXP_NAME ({0}, {1} item{2})", new object[]
			{
				requestId,
				items.Length,
				(items.Length == 1) ? "" : "s"
			});
		}

		private readonly uint requestId;

		private readonly SftpItem[] items;
	}
}
