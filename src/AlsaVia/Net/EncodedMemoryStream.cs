/*
 * Memory stream paired with a text encoding that callers can read or replace; the stream itself
 * never uses it.
 */
namespace AlsaVia.Net
{
	using System.IO;
	using System.Text;

	class EncodedMemoryStream : MemoryStream
	{
		private Encoding textEncoding;

		// Methods
		public EncodedMemoryStream(Encoding encoding)
		{
			textEncoding = encoding;
		}

		// Properties
		public Encoding TextEncoding
		{
			get
			{
				return textEncoding;
			}
			set
			{
				textEncoding = value;
			}
		}
	}
}
