/*
 * Names two compile-time window-bit constants, 15 and 16.
 */
namespace AlsaVia.Compression
{
	internal static class ZlibConstants
	{
		internal const int MaxWindowBits = 15;
		internal const int GzipWindowBits = 16;
	}
}
