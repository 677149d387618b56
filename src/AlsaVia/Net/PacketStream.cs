using System.Text;

namespace AlsaVia.Net
{
	/// <summary>
	/// The stream packets are written to: an EncodingStream (bytes plus the text encoding).
	/// </summary>
	internal class PacketStream : EncodingStream
	{
		public PacketStream(Encoding encoding) : base(encoding)
		{
		}
	}
}
