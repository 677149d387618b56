/*
 * MemoryStream that holds a caller-chosen text encoding, replaceable through TextEncoding, without
 * applying it to the stored bytes.
 */
using System.Text;

namespace AlsaVia.Net
{
	internal class EncodedMemoryStream : System.IO.MemoryStream
	{
		private System.Text.Encoding encoding;

		public EncodedMemoryStream(System.Text.Encoding textEncoding)
		{
			this.encoding = textEncoding;
		}

		public System.Text.Encoding TextEncoding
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
	}
}
