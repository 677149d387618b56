/*
 * Window-bit constants: 15 as the default and 16 for Gzip.
 */
namespace AlsaVia.Compression
{
	internal static class DeflateWindowBits
	{
		internal const int DefaultWindowBits = 15;
		internal const int GzipWindowBits = 16;
	}
}
