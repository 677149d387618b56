/*
 * Entry location tag. Unspecified is 0 and the default, followed by Local and Central.
 */
namespace AlsaVia.Compression
{
	internal enum EntryLocation
	{
		Unspecified,
		Local,
		Central
	}
}
