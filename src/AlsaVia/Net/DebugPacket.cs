/*
 * Parses a received message of type 4 into its display flag, message text and language tag. Only
 * the text is exposed.
 */
using System.Globalization;
using System.Text;

namespace AlsaVia.Net
{
	internal class DebugPacket : SshPacket
	{
		public DebugPacket(byte[] data, int offset, int count, Encoding encoding)
		{
			SshPacketReader reader = new SshPacketReader(data, offset, count, encoding);
			byte messageType = reader.ReadByte();
			if ((int)messageType != 4)
			{
				throw new SshException(ZlibReturnCode.StreamError, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", new object[]
				{
					messageType
				}));
			}
			// The fields are read in a fixed order (boolean, string, string) after the type byte,
			// and a short buffer fails inside the reader.
			this.alwaysDisplay = reader.ReadBoolean();
			this.message = reader.ReadString();
			this.language = reader.ReadString();
		}

		public string Message
		{
			get
			{
				return this.message;
			}
		}

		private bool alwaysDisplay;

		private string message;

		private string language;
	}
}
