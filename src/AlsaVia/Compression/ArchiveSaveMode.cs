/*
 * Two save timings. Immediate is 0 and therefore the default.
 */
namespace AlsaVia.Compression
{
	public enum ArchiveSaveMode
	{
		Immediate,
		Delayed
	}
}
