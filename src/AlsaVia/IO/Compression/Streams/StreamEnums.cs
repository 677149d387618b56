/*
 * Declares the container formats and the read-or-write direction for compression streams.
 */
namespace AlsaVia.IO.Compression.Streams
{
	public enum CompressionFormat
	{
		Deflate = 0,
		Zlib = 1,
		Gzip = 2,
	}

	public enum OpenMode
	{
		Read = 0,
		Write = 1,
	}
}
