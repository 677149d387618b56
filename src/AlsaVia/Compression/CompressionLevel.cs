/*
 * Ordered compression levels: members after Fast count up from 3, so Default is 4 and Good is 6,
 * while Maximum jumps to 15.
 */
namespace AlsaVia.Compression
{
	internal enum CompressionLevel
	{
		NoCompression,
		Fastest,
		Fast = 3,
		Default,
		Better,
		Good,
		Maximum = 15
	}
}
