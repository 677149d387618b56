/*
 * Levels start at 1, so Medium is 2 and High is 3, and 0 has no name.
 */
namespace AlsaVia.Compression
{
	internal enum DecoderLevel
	{
		Low = 1,
		Medium,
		High
	}
}
