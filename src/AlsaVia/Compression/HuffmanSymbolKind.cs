/*
 * Symbol kinds with gaps in their numbering. Empty is 0 and Terminator is 15.
 */
namespace AlsaVia.Compression
{
	internal enum HuffmanSymbolKind
	{
		Empty = 0,
		Literal = 1,
		Match = 3,
		Distance = 4,
		Length = 5,
		Symbol = 6,
		Terminator = 15
	}
}
