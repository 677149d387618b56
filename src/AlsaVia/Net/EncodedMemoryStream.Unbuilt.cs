/*
 * Memory stream that also holds a settable Encoding; the stream's own code never applies it to the
 * bytes.
 */
using System.Text;
using System.IO;

namespace AlsaVia.Net
{
    internal class EncodedMemoryStream : MemoryStream
    {
        private Encoding encoding;

        public EncodedMemoryStream(Encoding encoding)
        {
            this.encoding = encoding;
        }

        public Encoding Encoding
        {
            get { return encoding; }
            set { encoding = value; }
        }
    }
}
