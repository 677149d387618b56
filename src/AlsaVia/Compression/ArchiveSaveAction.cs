/*
 * Save-time actions. Auto is 0 and therefore the default value.
 */
namespace AlsaVia.Compression
{
	public enum ArchiveSaveAction
	{
		Auto = 0,
		None = 1,
		Shrink = 2
	}
}
