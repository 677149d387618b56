/*
 * Record kinds: Open (0), Active (1) and Closing (2).
 */
namespace AlsaVia.Net
{
	internal enum TlsRecordKind
	{
		Open,
		Active,
		Closing
	}
}
