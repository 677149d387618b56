/*
 * Three block parts numbered 0 to 2, with Header as the default.
 */
namespace AlsaVia.Compression
{
	internal enum BlockPart
	{
		Header,
		Body,
		Trailer
	}
}
