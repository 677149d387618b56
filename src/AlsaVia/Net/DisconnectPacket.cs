/*
 * A message of type 1 carrying a reason code, description and language. It is either built for
 * sending, with the language empty, or parsed from received bytes, and Reason maps the raw code
 * onto ZlibReturnCode.
 */
using System;
using System.Globalization;
using System.Text;

namespace AlsaVia.Net
{
	internal class DisconnectPacket : SshPacket
	{
		public DisconnectPacket(uint reasonCode, string description)
		{
			this.reasonCode = reasonCode;
			// All trailing periods are removed, so "Closed." and "Closed..." are both sent as
			// "Closed".
			this.description = description.TrimEnd(new char[]
			{
				'.'
			});
			this.language = "";
		}

		public DisconnectPacket(byte[] data, int offset, int count, Encoding encoding)
		{
			SshPacketReader reader = new SshPacketReader(data, offset, count, encoding);
			byte messageType = reader.ReadByte();
			if ((int)messageType != 1)
			{
				throw new SshException(ZlibReturnCode.StreamError, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", new object[]
				{
					messageType
				}));
			}
			this.reasonCode = reader.ReadUInt32();
			this.description = reader.ReadString();
			this.language = reader.ReadString();
		}

		public ZlibReturnCode Reason
		{
			get
			{
				// Codes 1 to 15 are cast directly. Anything else, such as 0 or 16, is reported as
				// ZlibReturnCode.Error.
				if (this.reasonCode >= 1u && this.reasonCode <= 15u)
				{
					return (ZlibReturnCode)this.reasonCode;
				}
				return ZlibReturnCode.Error;
			}
		}

		public string Description
		{
			get
			{
				return this.description;
			}
		}

		public override void Serialize(EncodingStream stream)
		{
			// The fields are written in the same order the parsing constructor reads them.
			SshPacket.WriteByte(stream, 1);
			SshPacket.WriteUInt32(stream, this.reasonCode);
			SshPacket.WriteString(stream, this.description);
			SshPacket.WriteString(stream, this.language);
		}

		private uint reasonCode;

		private string description;

		private string language;
	}
}
