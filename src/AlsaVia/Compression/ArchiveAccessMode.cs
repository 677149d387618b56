/*
 * Archive access modes. Auto is 0, so an unset value means Auto.
 */
namespace AlsaVia.Compression
{
	public enum ArchiveAccessMode
	{
		Auto = 0,
		Read = 1,
		ReadWrite = 2
	}
}
