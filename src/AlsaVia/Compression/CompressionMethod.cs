/*
 * ZIP method codes: 0 for stored data, 8 for Deflate and 9 for enhanced Deflate.
 */
namespace AlsaVia.Compression
{
	public enum CompressionMethod
	{
		NoCompression = 0,
		Deflate = 8,
		EnhancedDeflate = 9
	}
}
