/*
 * Names the two block kinds, Stored (value 0, the default) and Fixed (value 1).
 */
namespace AlsaVia.Compression
{
	internal enum BlockType
	{
		Stored,
		Fixed
	}
}
