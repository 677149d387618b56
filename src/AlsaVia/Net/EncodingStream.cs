/*
 * A MemoryStream that carries the Encoding SshPacket.WriteString uses to turn strings into bytes.
 */
using System.IO;
using System.Text;

namespace AlsaVia.Net
{
	internal class EncodingStream : MemoryStream
	{
		public EncodingStream(Encoding encoding)
		{
			this.encoding = encoding;
		}

		public Encoding Encoding
		{
			get
			{
				return this.encoding;
			}
			set
			{
				this.encoding = value;
			}
		}

		private Encoding encoding;
	}
}
