/*
 * Flush modes, ordered from NoFlush (0) to FullFlush (3).
 */
namespace AlsaVia
{
	internal enum StreamFlush
	{
		NoFlush,
		PartialFlush,
		SyncFlush,
		FullFlush
	}
}
