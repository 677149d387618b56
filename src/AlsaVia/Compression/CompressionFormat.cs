/*
 * Stream formats Deflate, Zlib and Gzip as 0 to 2, so Deflate is the default.
 */
using System.Security;
using System.Security.Cryptography;

namespace AlsaVia.Compression
{
	public enum CompressionFormat
	{
		Deflate = 0,
		Zlib = 1,
		Gzip = 2
	}
}
